/*
 * A button that adds a wall. Clicking spawns a wall clone tagged "DynamicWall", hides the button's
 * GUI texture and schedules it to fade back in after 2 seconds. Releasing the mouse restarts that
 * fade at once.
 */
using UnityEngine;
using System.Collections;

public class AddWall : MonoBehaviour {
	public Transform WallPrefab;
	Texture std;
	
	void Start() {
		// Keeps the starting texture so OnMouseDown can put it back.
		std = guiTexture.texture;			
	} // Start
	
	void OnMouseDown() {
		AddWallPrefab();
		guiTexture.enabled = false;
		guiTexture.texture = std;
		StartCoroutine("DelayedShow", 2);
	} // OnMouseDown
	
	void OnMouseUp() {
		Show();
	} // OnMouseUp
	
	
	
	void AddWallPrefab() {
		// The clone appears at (1000000, 1000000, 1000000). Support.GetAllArtwalls finds clones by
		// the "DynamicWall" tag.
		Transform clone = (Transform)Instantiate(WallPrefab, Vector3.one * 1000000f, Quaternion.identity);
		clone.tag = "DynamicWall";
	} // AddWallPrefab
	
	void Show() {
		if (showStarted) { return; }
		if (guiTexture.enabled) { return; }
		// Cancels the pending 2-second fade by name and starts a fresh one with no delay.
		StopCoroutine("DelayedShow");
		StartCoroutine("DelayedShow", 0);
	} // Show
	
	bool showStarted;
	IEnumerator DelayedShow(float _delay) {
		yield return new WaitForSeconds(_delay);
		Color c = guiTexture.color;
		float t = 0;
		float fn = 0.25f;
		guiTexture.enabled = true;
		while (t < fn) {
			// Alpha rises from 0 to 1 over 0.25 s. For example, at t = 0.125 the alpha is 0.5.
			c.a = Mathf.Lerp(0, 1, t / fn);
			guiTexture.color = c;
			t += Time.deltaTime;
			yield return true;
		}
		showStarted = false;
		c.a = 1;
		guiTexture.color = c;
		guiTexture.enabled = true;
	} // DelayedShow
	
} // AddWall
