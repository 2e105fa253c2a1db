/*
 * Drags one scale handle of a wall along its axis. Mouse down enables the scene's wall colliders
 * and builds two objects: a wide trigger box on layer 20 that serves as a drag plane, and a
 * physics probe carrying ScaleCheck. Each drag frame raycasts the mouse against layer 20 only and
 * moves the handle along dirAbs. The probe trails behind the handle, the handle is clamped if the
 * probe reported a contact, and WallTool then rescales the wall. Mouse up undoes all of this
 * before calling WallTool.PlaceHandles.
 */
using UnityEngine;

public class ScaleHandle : MonoBehaviour {
	Transform plane;
	bool dragging;
	Vector3 grabOffset = Vector3.zero;
	public WallTool wallTool;
	public Vector3 dir;
	public Vector3 dirAbs;
	Transform colliderObj;
	bool constrain;
	Vector3 constrainPoint;
	
	void Update() {
		AlignDragPlane();
	} // Update
	
	void OnMouseDown() {
		// With Support.pressed set, no drag starts, so dragging stays false and OnMouseUp returns
		// early.
		if (Support.pressed) { return; }
		SceneManager.instance.wallColliders.SetActiveRecursively(true);
		SceneManager.instance.wallOutsideCollider.SetActiveRecursively(true);
		dragging = true;
		CreateDragPlane();
		CreateColliderObject();
	} // OnMouseDown
	
	void OnMouseUp() {
		// Without this guard, plane and colliderObj would be null here when no drag was started.
		if (!dragging) { return; }
		SceneManager.instance.wallColliders.SetActiveRecursively(false);
		SceneManager.instance.wallOutsideCollider.SetActiveRecursively(false);
		dragging = false;
		Destroy(plane.gameObject);
		grabOffset = Vector3.zero;
		wallTool.PlaceHandles();
		Destroy(colliderObj.gameObject);
		colliderObj = null;
		constrain = false;
	} // OnMouseUp
	
	void OnMouseDrag() {
		if (Support.pressed) { return; }
		PlaceHandle();
	} // OnMouseDrag
	
	void CreateDragPlane() {
		plane = new GameObject("hitPlane").transform;
		plane.gameObject.layer = 20;
		BoxCollider bc = (BoxCollider)plane.gameObject.AddComponent(typeof(BoxCollider));
		bc.isTrigger = true;
		
		// The plane sits half a unit along the handle's local down. Its 100×100×1 scale makes it a
		// thin, wide surface for the raycast to hit.
		plane.position = transform.position + transform.TransformDirection(-Vector3.up) * 0.5f;
		plane.localScale = new Vector3(100, 100, 1);
		AlignDragPlane();
	} // CreateDragPlane
	
	void AlignDragPlane() {
		if (CameraManager.instance.activeCamera == null || plane == null) { return; }
			
		// When the handle's forward is exactly world up, the plane turns to face the camera, with
		// the target set at the plane's own height so the plane stays upright. Otherwise it copies
		// the handle's rotation and then turns by an amount that depends on CameraManager.state.
		if (transform.TransformDirection(Vector3.forward) == Vector3.up) {
			Vector3 lp = CameraManager.instance.activeCamera.transform.position;
			lp.y = plane.position.y;
			plane.LookAt(lp);
		}
		else {
			plane.rotation = transform.rotation;
			if (CameraManager.instance != null) {
				if (CameraManager.state == 0) {
					plane.Rotate(90, 90, 0);
				}
				else {
					plane.Rotate(0, 90, 0);
				}
			}
		}
	} // AlignDragPlane
	
	void PlaceHandle() {
		int rayLayerMask = 1<<20;
		Ray ray = CameraManager.instance.activeCamera.ScreenPointToRay(Input.mousePosition);
		RaycastHit hit;
		if (Physics.Raycast(ray, out hit, 100, rayLayerMask)) {
			// The offset is captured on the first hit of a drag, so the handle keeps its distance
			// from the cursor instead of jumping to it. OnMouseUp resets it to zero.
			if (grabOffset == Vector3.zero) {
				grabOffset = transform.position - hit.point;
			}
			// Only the dirAbs components of the parent-local point survive. For example, with
			// dirAbs (1,0,0) only local x is kept and the other local coordinates become 0.
			Vector3 sp = Vector3.Scale(dirAbs, transform.parent.InverseTransformPoint(hit.point + grabOffset));
			transform.localPosition = sp;
		}
		// Keeps the probe half of minWallSize behind the handle, along -dir.
		colliderObj.position = transform.position - dir * WallTool.minWallSize * 0.5f;
		if (constrain) {
			// The handle is clamped only when it is farther from the wall's center than the
			// contact point. Its dirAbs components are then replaced by those of constrainPoint.
			// For example, with dirAbs (1,0,0), position (5,2,3) and constrainPoint (4,0,0), the
			// result is (4,2,3).
			if (Vector3.Distance(transform.position, wallTool.transform.position) > Vector3.Distance(constrainPoint, wallTool.transform.position)) {
				transform.position = Vector3.Scale(Vector3.one - dirAbs, transform.position) + Vector3.Scale(dirAbs, constrainPoint);
			}
		}
		wallTool.UpdateScaleAndPosition(dir);
		
	} // PlaceHandle
	
	void CreateColliderObject() {
		colliderObj = new GameObject("ScaleCollisionCheck_" + transform.GetInstanceID()).transform;
		colliderObj.gameObject.AddComponent(typeof(Rigidbody));
		colliderObj.rigidbody.useGravity = false;
		colliderObj.rigidbody.drag = 5;
		colliderObj.rigidbody.isKinematic = false;
		colliderObj.rigidbody.freezeRotation = true;
		colliderObj.gameObject.AddComponent(typeof(BoxCollider));
		ScaleCheck sc = (ScaleCheck)colliderObj.gameObject.AddComponent(typeof(ScaleCheck));
		sc.ignore = wallTool.transform;
		sc.handle = this;
		sc.dir = dirAbs;
		
		// The probe spans the wall's scale minus 0.05 across the other axes and minWallSize along
		// dirAbs. For example, a wall of scale (4,3,0.2) with dirAbs (1,0,0) gives (minWallSize,
		// 2.95, 0.15).
		colliderObj.localScale = Vector3.Scale(Vector3.one - dirAbs, wallTool.transform.localScale - Vector3.one * 0.05f)
			+ Vector3.Scale(dirAbs, Vector3.one * WallTool.minWallSize);
		colliderObj.position = transform.position - dir * WallTool.minWallSize * 0.5f;
	} // CreateColliderObject
	
	/// <summary>
	/// Called by ScaleCheck. The point holds until OnMouseUp clears constrain.
	/// </summary>
	public void Constrain(Vector3 p) {
		constrain = true;
		constrainPoint = p;
	} // Constrain
	
	void OnDrawGizmos() {
		if (colliderObj == null) { return; }
		Gizmos.color = Color.red;
		Gizmos.DrawWireCube(colliderObj.transform.position, colliderObj.transform.localScale);
	} // OnDrawGizmos
} // ScaleHandle
