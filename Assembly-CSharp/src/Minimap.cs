/*
 * Turns the mouse on a GUITexture minimap into world actions. The cursor is mapped to a world
 * point under the orthographic map camera and checked against the CameraBounds collider. A ray
 * along the map camera's forward direction then finds ground on layer 13. Hovering shows an
 * indicator that snaps to a nearby guide point or pulses at the free spot, and clicking moves the
 * camera or the first-person controller.
 */
using UnityEngine;

public class Minimap : MonoBehaviour {
	private Transform mapCam;
	private Transform cameraBounds;
	private Transform mouseMapIndicator;
	private int layerMask = 1 << 13;
	/// <summary>
	/// -1 means the indicator is hidden, 0 that it marks a free spot in red, 1 that it sits on a
	/// guide point in cyan; the material is changed only when this value changes.
	/// </summary>
	private int indicatorState = -1;

	private void Start () {
		mapCam = GameObject.Find("Space/Map/Camera_Map").transform;
		cameraBounds = GameObject.Find("CameraBounds").transform;
		mouseMapIndicator = GameObject.Find("MouseOnMap").transform;
	}
	private void OnMouseDown () {
		if(!mapCam) return;
		if(HangTool.activeArtwork != null) return; // WOrd around the issue with fps triggering button press

		Vector3 p = GetWorldOrigin();
		if(!InsideCameraBounds(p)) return;
		
		Support.pressed = true;
		HandleMapClick(p);
	}
	private void OnMouseUp () {
		Support.pressed = false;
	}
	private void OnMouseOver () {
		if(!mapCam) return;
		if(HangTool.activeArtwork != null) return; // WOrd around the issue with fps triggering button press

		Vector3 p = GetWorldOrigin();
		if(!InsideCameraBounds(p)) {
			if(indicatorState != -1) {
				mouseMapIndicator.gameObject.active = false;
				indicatorState = -1;
			}
			return;
		}

	    PlaceMapIndicator(p);
	}
	private void HandleMapClick (Vector3 _p) {
		MoveToPosition(_p);
	}
	private void MoveToPosition (Vector3 _p) {
		Ray ray = new Ray(_p, mapCam.TransformDirection(Vector3.forward));
		RaycastHit hit;
		if(Physics.Raycast(ray, out hit, 200, layerMask)) {
			// In build mode, camera state 0 moves the camera manager to the hit and state 1 drops
			// the controller there; other states do nothing. Outside build mode the controller is
			// placed in every case.
			if(SceneManager.mode == SceneManager.Mode.build) {
				if(CameraManager.state == 0) {
					CameraManager.instance.MoveTo(hit.point);
				}
				else if (CameraManager.state == 1) {
		 			PlaceFPC(hit.point);
		 		}
	 		}
	 		else {
				PlaceFPC(hit.point);
	 		}
		}
	}
	private void PlaceMapIndicator (Vector3 _p) {
		int nearest = OverGuidePoint();
	    if(nearest != -1) {
	    	if(indicatorState != 1) { // One of the props
				mouseMapIndicator.renderer.material.SetColor("_TintColor", new Color(0,1,1,0.5f));
				mouseMapIndicator.gameObject.active = true;
				mouseMapIndicator.renderer.material.mainTextureOffset =  new Vector2(0.5f, 0);
				indicatorState = 1;
			}
	    	DataManager.TourData td = (DataManager.TourData)GuidedTour.instance.guidePositions[nearest];
	      	mouseMapIndicator.position = td.position;
	    }
	    else {
	    	if(indicatorState != 0) {
	    		mouseMapIndicator.gameObject.active = true;
				mouseMapIndicator.renderer.material.mainTextureOffset = new Vector2(0,0);
				indicatorState = 0;
				mouseMapIndicator.renderer.material.SetColor("_TintColor", new Color(1,0,0,0.5f));
			}

			Ray ray = new Ray(_p, mapCam.TransformDirection(Vector3.forward));
			RaycastHit hit;
			if(Physics.Raycast(ray, out hit, 200, layerMask)) {
				mouseMapIndicator.position = _p-Vector3.up;

				// Pulse glow before placing camera
				Color c = mouseMapIndicator.renderer.material.GetColor("_TintColor");
				// The alpha pulses between 0.1 and 0.5: sin gives -1..1, (sin+1)*0.5 gives 0..1,
				// and that is scaled by 0.4 and raised by 0.1. With time*5 one cycle takes about
				// 1.26 seconds.
				c.a = (Mathf.Sin(Time.time*5.0f)+1)*0.5f*0.4f + 0.1f;
				mouseMapIndicator.renderer.material.SetColor("_TintColor", c);
	     	}else{
	      		mouseMapIndicator.position = Vector3.up*200.0f;
			}
		}
	}
	private void PlaceFPC (Vector3 _p) {
		Transform playFPC = Support.GetFPC();
		if(playFPC == null) return;
		CharacterController cc = (CharacterController)playFPC.GetComponent(typeof(CharacterController));
  		// Lifts the controller by half its height plus 0.05 so the capsule rests just above the
  		// hit; with a height of 2 it ends up 1.05 above the point.
  		playFPC.position =_p + (Vector3.up*(cc.height*0.5f)) + 0.05f*Vector3.up;
	}
	private int OverGuidePoint() {
	    return GuidedTour.instance.FindClosest(0.2f);
	}
	private bool InsideCameraBounds (Vector3 _p) {
		if(CameraManager.instance && CameraManager.instance.inTransition) return false;

		Bounds b = cameraBounds.collider.bounds;
		Rect r = new Rect(b.min.x, b.min.z, b.size.x, b.size.z);
		Vector2 p = new Vector2(_p.x, _p.z);
		return r.Contains(p);
	}
	private Vector3 GetWorldOrigin () {
		Rect pixelRect = guiTexture.pixelInset;
		Vector3 pm = Input.mousePosition;

		Vector3 pixelCoords;
		// The inset's x and y are taken relative to the screen's width and height, so this gives
		// the map's lower-left corner and pixelCoords runs 0..1 across the map.
		Vector3 mapCorner = new Vector3(Screen.width + pixelRect.x,Screen.height + pixelRect.y,0);
		pixelCoords = pm - mapCorner;
		pixelCoords.x = pixelCoords.x/pixelRect.width;
		pixelCoords.y = pixelCoords.y/pixelRect.height;

		float h = mapCam.camera.orthographicSize*2;
		float w = h*mapCam.camera.aspect;

		Vector3 pos = mapCam.position;
		// Screen x spans h (twice the orthographic size) along world x, and screen y spans w along
		// world z, centred on the map camera. With size 10, the map's centre pixel gives zero
		// offset and its right edge gives +10 in x.
		Vector3 off = new Vector3(h*pixelCoords.x - h*0.5f, 0, w*pixelCoords.y - w*0.5f);
		return pos + off;
	}
}
