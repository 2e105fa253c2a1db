/*
 * Each frame, looks up two HangTool helpers, destroys itself if either is missing, and otherwise
 * takes one helper's X and Z and the other's height.
 */
using UnityEngine;

public class Combo : MonoBehaviour {
	public int id0;
	public int id1;

	public Vector3 a0;
	public Vector3 a1;
	public int i0;
	public int i1;

	Transform t0;	
	Transform t1;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		t0 = HangTool.instance.GetHelper(id0, i0);
		t1 = HangTool.instance.GetHelper(id1, i1);

		if(t0==null || t1==null){
			Destroy(gameObject);
			return;
		}

		Vector3 combinedPosition = HangTool.instance.hangHelper.position;
		if(i0<2){
			// With i0 below 2, t0 at (3,5,7) and t1 at (1,2,9) give (3,2,7); otherwise the roles
			// swap.
			combinedPosition = Vector3.Scale(t0.position, new Vector3(1,0,1))+Vector3.Scale(t1.position, Vector3.up);
		}else{
			combinedPosition = Vector3.Scale(t1.position, new Vector3(1,0,1))+Vector3.Scale(t0.position, Vector3.up);
		}

		transform.position = combinedPosition;
	}
}
