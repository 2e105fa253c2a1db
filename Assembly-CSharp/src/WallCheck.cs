/*
 * Counts the objects on layer 22 or 23, other than ignore and ignore1, that currently overlap this
 * trigger. When generateHelpers is set, each enter and exit is also reported to the static
 * currentWall.
 */
using UnityEngine;

public class WallCheck : MonoBehaviour {
	public static WallTool currentWall;
	public bool generateHelpers;
	public int obstacleCount = 1;
	public Transform ignore;
	public Transform ignore1;
	void Awake() {
		// Awake sets the count to 0, overriding the initializer of 1.
		obstacleCount = 0;
	} // Awake
	
	void OnTriggerEnter(Collider other) {
		if (!Respond(other.transform)) { return; }
		// The count is not clamped; it stays correct only while every enter is matched by an exit.
		obstacleCount++;
		if (generateHelpers) {
			currentWall.AddObstacle(other.transform);
		}
	} // OnTriggerEnter
	
	void OnTriggerExit(Collider other) {
		if (!Respond(other.transform)) { return; }
		obstacleCount--;
		if (generateHelpers) {
			currentWall.RemoveObstacle(other.transform);
		}
	} // OnTriggerExit
	
	bool Respond(Transform _t) {
		if (_t.gameObject.layer != 22 && _t.gameObject.layer != 23) { return false; }
		if (ignore == _t) { return false; }
		if (ignore1 == _t) { return false; }
		return true;
	}
} // WallCheck
