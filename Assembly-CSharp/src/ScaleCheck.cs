/*
 * Runs on the probe body that ScaleHandle creates for a drag. On the first trigger or collision
 * with an object on layer 22 or 23 other than ignore, it sends the point on that object's bounds
 * nearest ignore to handle.Constrain.
 */
using UnityEngine;

public class ScaleCheck : MonoBehaviour {
	public Transform ignore;
	public Vector3 dir;
	public ScaleHandle handle;
	bool limited;
	Vector3 contact;
	
	void OnTriggerEnter(Collider other) {
		if (!Respond(other.transform)) { return; }
		// Only the first contact per probe is reported. ScaleHandle destroys the probe on mouse
		// up, so each drag gets a new one.
		if (limited) { return; }
		limited = true;
		Vector3 i = other.collider.ClosestPointOnBounds(ignore.position);
		handle.Constrain(i);
	} // OnTriggerEnter
	
	void OnCollisionEnter(Collision info) {
		if (!Respond(info.transform)) { return; }
		if (limited) { return; }
		limited = true;
		Vector3 i = info.collider.ClosestPointOnBounds(ignore.position);
		handle.Constrain(i);
	} // OnCollisionEnter
	
	bool Respond(Transform _t) {
		if (_t.gameObject.layer != 22 && _t.gameObject.layer != 23) { return false; }
		if (ignore == _t) { return false; }
		return true;
	}
	
	
} // ScaleCheck
