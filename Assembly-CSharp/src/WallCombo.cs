/*
 * Once all four indices are set, this object is positioned every frame from two WallTool helpers,
 * taking x and y from one and z from the other. It destroys itself when either helper is gone.
 */
using UnityEngine;

public class WallCombo : MonoBehaviour {
	Transform t0 = null;
	Transform t1 = null;
	
	public int id0 = -1;
	public int id1 = -1;
	public int i0 = -1;
	public int i1 = -1;
	
	void Start() {}
	
	void Update () {
		if (id0 == -1 || id1 == -1 || i0 == -1 || i1 == -1) { return; }
		t0 = WallTool.GetHelper(id0, i0);
		t1 = WallTool.GetHelper(id1, i1);
		if (t0 == null || t1 == null) {
			Destroy(gameObject);
			return;
		}
		Vector3 np = WallTool.helper.transform.position;
		// For example, with i0 = 0, t0 at (1,2,3) and t1 at (4,5,6), the position is (1,2,6). When
		// i0 ≥ 2 the roles swap and the position is (4,5,3).
		if (i0 < 2) {
			np = Vector3.Scale(t0.position, new Vector3(1, 1, 0)) + Vector3.Scale(t1.position, Vector3.forward);
		}
		else {
			np = Vector3.Scale(t1.position, new Vector3(1, 1, 0)) + Vector3.Scale(t0.position, Vector3.forward);
		}
		transform.position = np;
	} // Update
} // WallCombo
