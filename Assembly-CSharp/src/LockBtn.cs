/*
 * Each click toggles a flag and passes it to WallTool.Lock; the first click passes true.
 */
using UnityEngine;

public class LockBtn : MonoBehaviour {
	public WallTool wt;
	bool state;
	void OnMouseDown() {
		state = !state;
		wt.Lock(state);
	} // OnMouseDown
} // LockBtn
