/*
 * Clicking an artwork sends its id, size and texture to the hang tool, removes it from the
 * browser, then destroys it.
 */
using UnityEngine;

public class BrowserArt : MonoBehaviour
{
	public string id;
	public Vector3 size = new Vector3(1, 1, 0.1f);

	void OnMouseDown()
	{
		BrowserCom.Log("Drag " + transform.name);

		if (HangTool.instance)
			HangTool.instance.AddArtworkAndGrab(id, size, guiTexture.texture);

		if (AssetBrowser.instance)
			AssetBrowser.instance.GrabArt(transform);


		Destroy(gameObject);
	}
}
