/*
 * Swaps a GUITexture's image for hover, press and toggle states, and holds the shared
 * Support.pressed flag while its button is down so other mouse handlers can skip the click. The
 * texture found at Start is the standard image that exits and releases fall back to.
 */
using UnityEngine;

public class BtnStates : MonoBehaviour
{
	public Texture2D over;
	public Texture2D overToggled;
	public Texture2D down;
	public Texture2D inactive;
	public Texture2D toggle;
	private Texture2D std;

	public bool toggleBtn;
	public bool toggleState = false;

	private bool inside = false;
	private bool dwn = false;

	public bool isActive = true;

	void Start()
	{
		// Saved once here, so it must be assigned before Start to serve as the plain state.
		std = (Texture2D)guiTexture.texture;
	}
	
	void OnDisable()
	{
		// Releases the shared flag this button set on press.
		if(dwn)
		{
			Support.pressed = false;
		}
	}
	
	void OnMouseEnter()
	{
		inside = true;
		
		if(!isActive) return;
		if(!over) return;
		if(Support.pressed) return;
		// Shows no hover image while the mouse is held from a press that began elsewhere.
		if(Input.GetMouseButton(0) && !dwn) return;
		
		if(toggleBtn)
			guiTexture.texture = !toggleState ? over : overToggled;
		else
			guiTexture.texture = over;
	}
	
	void OnMouseExit()
	{
		inside = false;
		
		if(!over) return;
		if(Support.pressed) return;
		
		if(toggleBtn)
			guiTexture.texture = !toggleState ? std : toggle;
		else
			guiTexture.texture = std;
	}
	
	void OnMouseDown()
	{
		if(!isActive) return;
		
		Support.pressed = true;
		dwn = true;
		
		if(toggleBtn && toggle)
		{
			toggleState = !toggleState;
			guiTexture.texture = !toggleState ? std : toggle;
			return;
		}
		
		if(down)
			guiTexture.texture = down;
		else if(over)
			guiTexture.texture = over;
	}
	
	void OnMouseUp()
	{
		Support.pressed = false;
		dwn = false;
		
		// Toggles pick the hover or plain variant of their current state, depending on whether the
		// cursor is still inside.
		if(toggleBtn)
			guiTexture.texture = !inside ? !toggleState ? std : toggle : !toggleState ? over : overToggled;
		else
			guiTexture.texture = !inside ? std : !over ? std : over;
	}
}
