/*
 * Turns drags on the scroll handle into a 0-1 scroll fraction for the browser, keeping the handle
 * inside the screen.
 */
using UnityEngine;

public class AssetScrollbar : MonoBehaviour
{

	private float off;

	// Use this for initialization
	void Start()
	{

	}

	void OnMouseDown()
	{
		// Stores the grab offset so the handle doesn't jump to the cursor.
		off = guiTexture.pixelInset.x - Input.mousePosition.x;
	}

	void OnMouseDrag()
	{
		var r = guiTexture.pixelInset;
		r.x = Mathf.Clamp(Input.mousePosition.x + off, 0, Screen.width - r.width);

		AssetBrowser.instance.Scroll(r.x / (Screen.width - r.width));
		guiTexture.pixelInset = r;
	}

}
