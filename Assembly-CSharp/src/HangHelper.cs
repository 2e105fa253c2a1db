/*
 * Counts overlapping trigger colliders that pass a filter, turning this object's material red on
 * entry and green once the count drops back to zero.
 */
using UnityEngine;

public class HangHelper : MonoBehaviour {
	public int obstacleCount = 1;

	// Use this for initialization
	void Start () {
		obstacleCount = 0;
	}
	
	void OnTriggerEnter(Collider other){
		if(!Respond(other.transform)) return;

		obstacleCount++;
		renderer.material.color = new Color(1,0,0,1);
	}

	void OnTriggerExit(Collider other){
		if(!Respond(other.transform)) return;

		obstacleCount--;
		if(obstacleCount==0) renderer.material.color = new Color(0,1,0,1);
	}

	/// <summary>
	/// Ignores colliders on this object's own layer, HangTool's active artwork, and layers 12, 21
	/// and 22.
	/// </summary>
	bool Respond(Transform _t){
		if(_t.gameObject.layer == gameObject.layer) return false;
		if(_t==HangTool.activeArtwork) return false;
		if(_t.gameObject.layer == 12) return false;
		if(_t.gameObject.layer == 22) return false;
		if(_t.gameObject.layer == 21) return false;	
		return true;
	}
}
