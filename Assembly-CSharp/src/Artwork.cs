/*
 * Lets the player pick up a hung artwork with the mouse. Pressing hands its transform to HangTool
 * and asks the wall's parent to remove it, and releasing drops it again. Hovering marks it as
 * GLDrawing's selected art, and the grabbed flag keeps that selection while the cursor drags off
 * the artwork.
 */
using UnityEngine;

public class Artwork : MonoBehaviour
{
	public string id = "";
	public Transform wall;
	public Vector3 size = Vector3.one;
	
	public bool spot = false;
	public DataManager.Type type;
	
	public int frame = -1;
	
	public Transform	artMesh;
	public Transform	spotMesh;
	
	private bool grabbed = false;
	
	void OnMouseDown()
	{	
		// No grab starts while a button holds the shared Support.pressed flag.
		if(Support.pressed) return;
		
		grabbed = true;
		
		if(HangTool.instance)
			HangTool.instance.GrabArtwork(transform);
		
		if(wall)
			wall.parent.SendMessage("RemoveArt", transform, SendMessageOptions.DontRequireReceiver);
	}
	
	void OnMouseUp()
	{
		if(!grabbed) return;
		
		grabbed = false;
		
		if(HangTool.instance)
			HangTool.instance.DropArtwork(transform);
	}
	
	void OnMouseEnter()
	{
		GLDrawing.selectedArt2D = transform;
	}
	
	void OnMouseExit()
	{
		if(grabbed) return;
		
		GLDrawing.selectedArt2D = null;
	}
	
	public void ToggleSpotlight(bool _state)
	{
		spot = _state;
		spotMesh.gameObject.active = _state;
	}
	
	
}
