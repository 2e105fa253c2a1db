/*
 * Releasing the click unlocks inputs, restores the start texture, hides the browser comment window
 * and deactivates the parent object with its children.
 */
using UnityEngine;

public class Pause : MonoBehaviour
{
	private Texture tex;

	void Start()
	{
		tex = guiTexture.texture;
	}
	
	void OnMouseUp()
	{
		Support.lockInputs = false;
		guiTexture.texture = tex;
		
		BrowserCom.instance.ExternalComment_hide();
		
		transform.parent.gameObject.SetActiveRecursively(false);
		
	}
}
