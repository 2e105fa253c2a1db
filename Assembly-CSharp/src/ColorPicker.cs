using UnityEngine;

/// <summary>
/// Palette texture pixels are read directly, so it must be readable and match the on-screen size
/// one to one.
/// </summary>
[RequireComponent (typeof(GUITexture))]
public class ColorPicker : MonoBehaviour
{
	public Texture colorDrop;
	public GUITexture highlight;
	private bool dragging = false;
	
	private Color color;
	
	private Texture2D palette;
	
	private GUITexture drop;
	private GameObject dropGo;
	
	/// <summary>
	/// Raycasts only hit layers 16 and 23.
	/// </summary>
	private int layerMask = (1 << 16) | (1 << 23);
	
	private int gridSize = 12;
	
	/// <summary>
	/// Screen rect cached in Inside, which must run before GetTexturePosition each frame.
	/// </summary>
	private Rect scrnRect;		//hacky because GetScreenRect apparently returns something wrong when in mouseevents
	
	private Transform wall;
	private Color wallColor;
	
	void Start()
	{
		palette = (Texture2D)((GUITexture)GetComponent(typeof(GUITexture))).texture;
	}
	
	void Update()
	{
		if(Support.lockInputs) return;
		
		if(Inside())
		{
			// Inside the palette the drop only follows the mouse; walls are tinted only once the
			// pointer leaves it.
			if(Input.GetMouseButton(0))
			{
				if(dropGo)
				{
					Vector3 p = CameraManager.instance.activeCamera.ScreenToViewportPoint(Input.mousePosition);
					p.z = 2;
					dropGo.transform.position = p;
				}
				
				if(dragging) return;					//bail out if dragging is true
				// A drag starts only on the first frame of a click, not when the button is held
				// while entering.
				if(!Input.GetMouseButtonDown(0)) return;	//bail if it isn't the first frame of a click
				
				if(highlight)
					highlight.pixelInset = new Rect(10, 10, 13, 13);
				
				dragging = true;
				DragColor();
			}
			else
			{
				// Releasing over the palette cancels the drag without sending any colour, and the
				// tinted wall gets its saved colour back.
				if(dragging)		//stop drag, reset gameobject
				{
					dragging = false;
					
					if(wall != null) wall.renderer.material.color = wallColor;		//clear color
					wall = null;
					
					Destroy(dropGo);
				}
				else
					PlaceHighLight();
			}
		}
		else		//remove highlight outside menu
		{
			if(highlight) highlight.pixelInset = new Rect(10, 10, 13, 13);
			
			if(!dragging) return;
			
			if(!Input.GetMouseButton(0))		//stop drag, reset gameobject
			{
				//send color to possible reflective wall
				if(wall != null && SceneManager.space == "dalleren")
					SocketListener.Send("Color:"+wall.name+":"+color.r+"x"+color.g+"x"+color.b);
				
				dragging = false;
				
				wall = null;
				
				Destroy(dropGo);
				
				return;
			}
			
			Vector3 p = CameraManager.instance.activeCamera.ScreenToViewportPoint(Input.mousePosition);
			p.z = 2;
			
			dropGo.transform.position = p;
			
			//fire raycast
			Ray r = CameraManager.instance.activeCamera.ScreenPointToRay(Input.mousePosition);
			
			RaycastHit rh;
			if(Physics.Raycast(r, out rh, 100, layerMask))
			{
				// On moving to another wall, the previous one gets its saved colour back before
				// the new one's colour is saved.
				if(wall != rh.transform)			//not same wall as previously
				{
					if(wall != null)
						wall.renderer.material.SetColor("_Color", wallColor);	//clear color
					
					wall = rh.transform;
					wallColor = wall.renderer.material.color;
				}
				
				rh.transform.renderer.material.color = color;
			}
			else
			{
				// Leaving all walls restores the last tinted wall.
				if(wall == null) return;
				
				wall.renderer.material.color = wallColor;		//clear color
				wall = null;
			}
		}
	}
	
	private void PlaceHighLight()
	{
		if(!highlight) return;
		
		Vector2 p = GetTexturePosition();
		
		// Snaps to a 12px grid, e.g. x=30 becomes cell 2 at offset 24.
		p.x = (int)p.x / gridSize;
		p.y = (int)p.y / gridSize;
		
		//offset to gui pos
		Rect r = highlight.pixelInset;					//get rect reference
		Rect g = guiTexture.pixelInset;
		// Highlight position is capped at x -272 and y 44.
		r.x = Mathf.Min(g.x + p.x * gridSize, -272);
		r.y = Mathf.Min(guiTexture.pixelInset.y + p.y * gridSize, 68-24);
		
		highlight.pixelInset = r;						//update rect
	}
	
	private void DragColor()
	{
		Vector2 p 			= GetTexturePosition();
		color 				= PickColor(p);
		
		dropGo 				= new GameObject("ColorDrop");
		// Scale forward keeps the GUITexture drawn at its pixel inset without scaling from the
		// object.
		dropGo.transform.localScale = Vector3.forward;
		drop 				= (GUITexture)dropGo.AddComponent(typeof(GUITexture));
		drop.pixelInset 	= new Rect(-8, -8, 16, 16);
		drop.texture 		= colorDrop;
		drop.color 			= color;
	}
	
	private bool Inside()
	{
		scrnRect = guiTexture.GetScreenRect();
		return scrnRect.Contains(Input.mousePosition);
	}
	
	private Vector2 GetTexturePosition()
	{
		Vector2 r = Vector2.zero;
		Vector3 m = Input.mousePosition;
		r.x = m.x - scrnRect.x;
		r.y = m.y - scrnRect.y;
		return r;
	}
	
	private Color PickColor(Vector2 _p)
	{
		// Mouse offset within the palette rect is used directly as the pixel coordinate.
		return palette.GetPixel((int)_p.x, (int)_p.y);
	}
}
