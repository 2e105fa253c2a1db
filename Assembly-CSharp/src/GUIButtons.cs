/*
 * Drives the camera and first-person walker from on-screen buttons chosen by index i. Buttons 0–3
 * move, 5–6 turn and 7–8 zoom on every frame the button is held. Button 4 starts a camera
 * transition and 9 toggles HangTool guides once per press. The walker is found on the first press
 * and shared statically by all buttons.
 */
using UnityEngine;

public class GUIButtons : MonoBehaviour
{
	public int i;
	
	private bool isPressed = false;
	
	private static FPCSimpleWalker FPCScript;
	
	public Texture2D[] tex;
	
	void Update()
	{
		if(!isPressed) return;
		
		if(i == 0)
		{
			CameraManager.instance.Move(0, -1);
			FPCScript.Move(0, -1);
		}
		else if(i == 1)
		{
			CameraManager.instance.Move(-1, 0);
			FPCScript.Move(-1, 0);
		}
		else if(i == 2)
		{
			CameraManager.instance.Move(1, 0);
			FPCScript.Move(1, 0);
		}
		else if(i == 3)
		{
			CameraManager.instance.Move(0, 1);
			FPCScript.Move(0, 1);
		}
		else if(i == 5)
		{
			CameraManager.instance.camBirdseyeMover.Rotate(0, -Time.deltaTime*CameraManager.instance.orthoTurnSpeed, 0);
			FPCScript.Turn(-0.75f);
		}
		else if(i == 6)
		{
			CameraManager.instance.camBirdseyeMover.Rotate(0, Time.deltaTime*CameraManager.instance.orthoTurnSpeed, 0);
			FPCScript.Turn(0.75f);
		}
		else if(i == 7)
		{
			CameraManager.instance.Zoom(-1);
		}
		else if(i == 8)
		{
			CameraManager.instance.Zoom(1);
		}
		
	}
	
	void OnMouseDown()
	{
		if(!FPCScript)
			FPCScript = (FPCSimpleWalker)CameraManager.instance.FPC.GetComponent(typeof(FPCSimpleWalker));
		
		isPressed = true;
		if(i == 4)
			CameraManager.instance.InitCameraTransition();
		else if(i == 9)
		{
			HangTool.instance.useGuides = !HangTool.instance.useGuides;
			if(HangTool.instance.useGuides)
				guiTexture.texture = tex[1];
			else
				guiTexture.texture = tex[0];
		}
	}
	
	void OnMouseUp()
	{
		isPressed = false;
		
		// Indices below 5 zero the walker's movement when released.
		if(i < 5)
			FPCScript.Move(0, 0);
	}
}
