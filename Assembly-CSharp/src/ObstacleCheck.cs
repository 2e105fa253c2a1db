/*
 * Reports colliders on layers 8, 9 or 10 (other than its own layer) to HangTool as obstacles on
 * entry, and removes any collider when it leaves.
 */
using UnityEngine;

public class ObstacleCheck : MonoBehaviour {
	void OnTriggerEnter (Collider other) {	
		if(other.gameObject.layer == gameObject.layer) return; // can't hit self
		if(other.gameObject.layer != 8 &&
			other.gameObject.layer != 9 &&
			other.gameObject.layer != 10
		) return;

		HangTool.instance.AddObstacle(other.transform, null);
	}
	void OnTriggerExit (Collider other) {	
		HangTool.instance.RemoveObstacle(other.transform);
	}
}
