/*
 * Lets the user drag a wall block across the floor with the mouse and resize it with five scale
 * handles. Start builds the handles, begins a drag at once and spawns close and lock buttons tied
 * back to this wall. While dragging, Place raycasts the mouse onto the floor, or onto a wall and
 * then snaps to the nearest floor edge, positions trigger helper boxes, and moves the wall to the
 * nearest helper whose WallCheck reports no obstacles. The static helpers and obstacles tables are
 * shared by every instance and are replaced with empty ones when a drag ends. Artworks registered
 * with AddArt keep their offset from the wall as it moves.
 */
using System;
using UnityEngine;
using System.Collections;

public class WallTool : MonoBehaviour
{
	public static float minWallSize = 0.2f;
	
	public bool showGizmos;
	
	/// <summary>
	/// Starts true so a new wall follows the mouse from its first frame; Update ends the drag once
	/// the left button is no longer held.
	/// </summary>
	private bool dragging = true;
	/// <summary>
	/// Added to the floor point under the mouse; SetGrabOffset makes it half the wall height so the
	/// wall's centre sits above the floor and its base rests on it.
	/// </summary>
	private Vector3 grabOff = Vector3.zero;
	/// <summary>
	/// Frames Place still skips before moving the wall, so newly enabled colliders and helper
	/// triggers can report contacts first; reset to waitDelay on drag start and on each new
	/// obstacle.
	/// </summary>
	private int wait;
	private int waitDelay = 2;
	
	/// <summary>
	/// Height of the last floor point found under the mouse; UpdateScaleAndPosition uses it as the
	/// wall's bottom.
	/// </summary>
	private float floorY;
	/// <summary>
	/// Static, so the layer-13 floors are gathered once by the first wall's Start and shared by all
	/// walls.
	/// </summary>
	private static Transform[] floors;
	
	// Collider varibales
	private int[] secondaryIndex = new int[] { 2, 3, 2, 3, 0, 1, 0, 1 };
	
	/// <summary>
	/// Maps an obstacle's instance ID to its four side helpers, indexed in the same order as dir0.
	/// </summary>
	public static Hashtable helpers = new Hashtable();
	/// <summary>
	/// PlaceHelpers looks up every helpers key here, so both tables must hold the same IDs.
	/// </summary>
	public static Hashtable obstacles = new Hashtable();

	private GameObject wallColliders;
	/// <summary>
	/// The optimal helper, placed exactly at the target under the mouse; GetPosition uses it first
	/// and measures every other helper's distance from it.
	/// </summary>
	public static GameObject helper;
	private GameObject helperParent;
	/// <summary>
	/// Side and combo helpers are made this much smaller than the wall, so a helper placed flush
	/// against an obstacle face does not overlap it.
	/// </summary>
	private float colliderSkinWidth = 0.01f;
	
	// Gizmo variables
	private bool onscreen = true;
	
	/// <summary>
	/// Handle order follows gizmoDirs: 0 and 1 on ±z, 2 and 3 on ±x, 4 on top;
	/// UpdateScaleAndPosition relies on these indices.
	/// </summary>
	private Transform[] gizmo = new Transform[5];
	private Vector3[] gizmoDirs = new Vector3[] { Vector3.forward, -Vector3.forward, Vector3.right, -Vector3.right, Vector3.up };
	
	public Transform scaleHandle;
	
	private GameObject wallGizmos;
	
	/// <summary>
	/// Viewport positions of the wall's four top corners, rebuilt every frame by PlaceButtons.
	/// </summary>
	private Vector3[] corners = new Vector3[4];
	private Vector3 p = Vector3.zero;
	
	// Button variables
	private Transform closeBtn;
	public Transform closeBtnPrefab;
	
	private Transform lockBtn;
	public Transform lockBtnPrefab;
	
	// Other variables
	private Hashtable ArtOnWalls = new Hashtable();
	
	/// <summary>
	/// Side directions for the four helpers per obstacle: index 0 is +x, 1 is -x, 2 is +z, 3 is -z.
	/// </summary>
	private Vector3[] dir0 = new Vector3[] {
		Vector3.right,
		-Vector3.right,
		Vector3.forward,
		-Vector3.forward
	};

	/// <summary>
	/// While set, every mouse handler returns at once and the close button stays hidden.
	/// </summary>
	private bool locked;
	
	// Encapsulated methods ******************************

	private void Start()
	{	
		CreateWallGizmos();
		// Click-through skips the Support.pressed check, so a freshly created wall starts
		// following the mouse without a click on it.
		InitDrag(true);
		CreateButtons();
		
		// Get the floor
		if (floors == null)
		{
			ArrayList floorsArr = new ArrayList();
			Support.FindWithLayer(GameObject.Find("Base").transform, 13, ref floorsArr);
			
			floors = new Transform[floorsArr.Count];
			
			for (int i=0; i<floors.Length; i++)
				floors[i] = (Transform)floorsArr[i];
		}
	}
	
	private void Update()
	{
		// Polling the button ends drags that no OnMouseUp will reach, such as the one Start begins
		// without an OnMouseDown on this collider.
		if (!Input.GetMouseButton(0) && dragging)
			EndDrag();
		
		if (dragging)
			Place();
		
		UpdateGizmos();
	}
	
	private void LateUpdate()
	{
		// Update buttons last, to make sure button placement is correct
		PlaceButtons();
	}
	
	// Other methods *************************************
	private void OnBecameVisible()
	{
		onscreen = true;
	}
	
	private void OnBecameInvisible()
	{
		onscreen = false;
	}
	
	private void PlaceButtons()
	{
		// If offscreen, move the buttons out of view
		if (!onscreen)
		{		 
			if (closeBtn)
				closeBtn.position = Vector3.one * 100;
			
			if (lockBtn)
				lockBtn.position = Vector3.one * 100;
			
			return;
		}
		
		// The corners are viewport coordinates, so the buttons are placed in the camera's 0 to 1
		// viewport range rather than in world space.
		if (CameraManager.instance)
		{
			if (CameraManager.instance.activeCamera)
			{
				// Generate corner positions
				corners[0] = CameraManager.instance.activeCamera.WorldToViewportPoint(transform.TransformPoint(new Vector3(0.5f, 0.5f, 0.5f)));
				corners[1] = CameraManager.instance.activeCamera.WorldToViewportPoint(transform.TransformPoint(new Vector3(-0.5f, 0.5f, -0.5f)));
				corners[2] = CameraManager.instance.activeCamera.WorldToViewportPoint(transform.TransformPoint(new Vector3(-0.5f, 0.5f, 0.5f)));
				corners[3] = CameraManager.instance.activeCamera.WorldToViewportPoint(transform.TransformPoint(new Vector3(0.5f, 0.5f, -0.5f)));
				
				// Get the "most right" corner
				p = GetExtreme(corners);
				
				// Update button positions
				if (closeBtn)
					closeBtn.position = p;
				
				if (lockBtn)
					lockBtn.position = p;
			}
		}
		// If there is no cameramanager instance (ugly patch)
		else
		{
			if (closeBtn)
				closeBtn.position = Vector3.one * 100;
			
			if (lockBtn)
				lockBtn.position = Vector3.one * 100;
		}
	}
	
	private Vector3 GetExtreme(Vector3[] _points)
	{
		// Returns the point with the greatest viewport x, keeping the earliest on ties; for x
		// values 0.4, 0.7, 0.2, 0.7 it returns index 1. The z is then forced to -1.
		Vector3 max = _points[0];
		
		foreach (Vector3 p in _points)
			if (p.x > max.x)
				max = p;
		
		max.z = -1;
		return max;
	}
	
	/// <summary>
	/// Create the close and lock buttons
	/// </summary>
	private void CreateButtons()
	{
		// Instantiate the close button
		closeBtn = (Transform)Instantiate(closeBtnPrefab, Vector3.one * 100000, Quaternion.identity);
		
		// Connect script and this
		DestroyWall killScr = (DestroyWall)closeBtn.GetComponent(typeof(DestroyWall));
		// If the prefab lacks DestroyWall, GetComponent gives null and this assignment throws; the
		// lock prefab needs LockBtn in the same way.
		killScr.wt = this;
		
		// Instantiate lock button
		lockBtn = (Transform)Instantiate(lockBtnPrefab, Vector3.one * 100000, Quaternion.identity);
		
		// Get the scriptcomponent and connect it to this wall
		LockBtn lockScript = (LockBtn)lockBtn.GetComponent(typeof(LockBtn));
		lockScript.wt = this;
	}
	
	/// <summary>
	/// Locks the wall from being manipulated
	/// </summary>
	public void Lock(bool _lock)
	{
		locked = _lock;
		// Only the close button hides, so a locked wall can't be deleted but can still be
		// unlocked.
		closeBtn.gameObject.active = !locked;
		
		// With art attached, AddArt has already hidden the gizmos and RemoveArt brings them back,
		// so locking leaves them alone.
		if (ArtOnWalls.Count <= 0)
			wallGizmos.SetActiveRecursively(!locked);
	}
	
	/// <summary>
	/// Destroy this wall
	/// </summary>
	public void Kill()
	{
		BrowserCom.Log("WallTool.Kill()");
		
		// Destroy the lock and close buttons
		Destroy(lockBtn.gameObject);
		Destroy(closeBtn.gameObject);
		
		// Remove WallCheck static reference temporarily
		WallCheck.currentWall = null;
		
		// The first element of each pair is the artwork; HangTool takes each one back before this
		// wall is destroyed.
		foreach (DictionaryEntry de in ArtOnWalls)
		{
			// Restore the objects
			ArrayList data = (ArrayList)de.Value;
			Transform t = (Transform)data[0];
			HangTool.instance.RestoreArtOnDynamicWall(t);
		}
		
		// Destroy myself
		Destroy(gameObject);
		
		// Destroy wall gizmos		
		Destroy(wallGizmos);
		
		// Destroy all the helpers
		DestroyAllHelpers();
	}
	
	// Mouse methods *************************************
	
	private void OnMouseDown()
	{
		if (locked)
			return;
		
		InitDrag(false);
	}

	private void OnMouseUp()
	{
		if (locked)
			return;
		
		EndDrag();
	}

	private void OnMouseEnter()
	{
		if (locked)
			return;
		
		// Hovering publishes this wall as GLDrawing.selectedWall.
		GLDrawing.selectedWall = transform;
	}

	private void OnMouseExit()
	{
		if (locked)
			return;
		
		// The selection is kept while dragging, even when the cursor leaves the wall mid-drag.
		if (dragging)
			return;
		
		GLDrawing.selectedWall = null;
	}

	// Drag methods **************************************
	void InitDrag(bool _clickThrough)
	{
		// An ordinary click is ignored while Support.pressed is set.
		if (Support.pressed && !_clickThrough)
			return;
		
		// Show wall colliders
		SceneManager.instance.wallColliders.SetActiveRecursively(true);
		SceneManager.instance.wallOutsideCollider.SetActiveRecursively(true);
		
		// Wait x frames untill the colliders catch on
		wait = waitDelay;
		
		dragging = true;
		// Layer 18, the same layer the helper boxes use, lasts until EndDrag moves the wall to
		// layer 23.
		gameObject.layer = 18;
		// EndDrag and Kill clear this static reference again.
		WallCheck.currentWall = this;
		SetGrabOffset();
		// Each drag gets a fresh helper parent and optimal helper; PlaceHelpers then moves that
		// helper from its parking height to the wall's current position.
		CreateMoveHelper();
		PlaceHelpers(transform.position);
	}
	
	void EndDrag()
	{
		// The guard stops a second call in the same frame, since both Update and OnMouseUp can end
		// a drag.
		if (!dragging)
			return;
		
		// Hide wall colliders
		SceneManager.instance.wallColliders.SetActiveRecursively(false);
		SceneManager.instance.wallOutsideCollider.SetActiveRecursively(false);
		
		dragging = false;
		gameObject.layer = 23;
		WallCheck.currentWall = null;
	
		// Replaces the static tables too, which clears them for every wall.
		DestroyAllHelpers();
		if (transform.position.y > 10000F)
			Kill();
	}
	
	private void SetGrabOffset()
	{
		grabOff = Vector3.zero;
		// For a wall 3 units tall, grabOff.y is 1.5, so a floor hit at y 0 targets a centre at y
		// 1.5.
		grabOff.y = transform.localScale.y * 0.5F;
	}
	
	private void Place()
	{
		if (!CameraManager.instance.activeCamera)
		{
			return;
		}
		
		// Set linemask depending on camerastate
		int lineMask;
		
		// Camera state 0 leaves layer 22 out of the raycast; layer 13 counts as floor, any other
		// layer hit is handled as a wall.
		if (CameraManager.state == 0)
			lineMask = (1 << 21) | (1 << 13);
		else
			lineMask = (1 << 21) | (1 << 13) | (1 << 22);
		
		Ray ray = CameraManager.instance.activeCamera.ScreenPointToRay(Input.mousePosition);
		
		// Raycast
		RaycastHit hit;
		
		// On a miss within 100 units the helpers stay where they were, but the wall still moves to
		// GetPosition below.
		if (Physics.Raycast(ray, out hit, 100, lineMask))
		{
			// Raycasted on the floor
			if (hit.transform.gameObject.layer == 13)
			{
				floorY = hit.point.y;
				PlaceHelpers(hit.point + grabOff);
			}
			// Raycasted on a wall
			else
			{
				Support.DrawCross(hit.point, 1F, Color.red);
				
				// Per floor mesh: find the vertex closest to the hit, project the hit onto each
				// edge from that vertex to its connected vertices, and keep the nearest
				// projection.
				int vertexIndex = -1;
				float smallestVertDist = 10000000;
				Vector3[] floorPoints = new Vector3[floors.Length];
				
				for (int i=0; i<floors.Length; i++)
				{
					Support.GetClosestVertexPosition(floors[i], hit.point, out vertexIndex);
					
					if (vertexIndex == -1)
						continue;

					Mesh mesh = ((MeshFilter)floors[i].GetComponent(typeof(MeshFilter))).mesh;
					Vector3[] connectedVertices = Support.GetConnectedVertices(ref mesh, vertexIndex);
					
					foreach(Vector3 v in connectedVertices)
					{
						Vector3 e = Support.ProjectPointOnEdge(hit.point, floors[i].TransformPoint(mesh.vertices[vertexIndex]), floors[i].TransformPoint(v), false);
					
						float sqrMag = (hit.point - e).sqrMagnitude;
						
						if (sqrMag < smallestVertDist)
						{
							smallestVertDist = sqrMag;
							floorPoints[i] = e;
						}
					}
					// Reset so each floor starts its own search, and so the next loop can compare
					// floors from scratch.
					smallestVertDist = 10000000;
				}
				
				// Stays the raw hit point if no floor projection comes within the 10000000 squared
				// limit.
				Vector3 closestProjPoint = hit.point;
				
				for (int i=0; i<floorPoints.Length; i++)
				{
					float newDist = (hit.point - floorPoints[i]).sqrMagnitude;
					
					if (newDist < smallestVertDist)
					{
						smallestVertDist = newDist;
						closestProjPoint = floorPoints[i];
					}
				}
				
				floorY = closestProjPoint.y;
				Support.DrawCross(closestProjPoint, 1F, Color.white);
				
				PlaceHelpers(closestProjPoint + grabOff);
			}
		}
		
		// During the wait the helpers still track the mouse but the wall stays put, 2 frames with
		// the default waitDelay.
		if (wait > 0)
		{
			wait --;
			return;
		}
		
		transform.position = GetPosition();
	
		// Each carried artwork goes to the wall's new position plus the world offset recorded in
		// AddArt, so it keeps its place relative to the wall.
		foreach (DictionaryEntry de in ArtOnWalls)
		{
			ArrayList data = (ArrayList)de.Value;
			
			Transform t = (Transform)data[0];
			Vector3 diff = (Vector3)data[1];
			t.position = transform.position + diff;
		}
	}
	
	/// <summary>
	/// Uses the optimal helper if it touches nothing; otherwise picks the nearest free side helper
	/// or combo helper. OnFloor returns true for any position, so only obstacleCount filters
	/// candidates.
	/// </summary>
	private Vector3 GetPosition()
	{
		// Get initial wall check script
		WallCheck wc = (WallCheck)helper.GetComponent(typeof(WallCheck));
		
		// If start one is ok, return it
		if (wc.obstacleCount == 0)
			return helper.transform.position;
		
		// OTHERWISE! Search for the closest helper not touching anything
		Vector3 bestPos = Vector3.zero;
		// A squared limit of 10000 means candidates farther than 100 units from the optimal helper
		// are never chosen.
		float bestSqrDist = 10000;
		
		// Loop all helpers
		foreach (DictionaryEntry de in helpers)
		{
			GameObject[] arr = (GameObject[])de.Value;

			for (int i=0; i<arr.Length; i++)
			{
				wc = (WallCheck)arr[i].GetComponent(typeof(WallCheck));
				
				// Is this wall free? And is it positioned on the floor?
				if (wc.obstacleCount == 0 && OnFloor(arr[i].transform.position))
				{
					float dist = (helper.transform.position - arr[i].transform.position).sqrMagnitude;
					
					if (dist < bestSqrDist)
					{
						bestSqrDist = dist;
						bestPos = arr[i].transform.position;
					}
				}
			}
		}
		
		// Also iterate through all the combohelpers
		GameObject[] combos = GameObject.FindGameObjectsWithTag("Combo");
		
		foreach (GameObject g in combos)
		{
			wc = (WallCheck)g.GetComponent(typeof(WallCheck));
			
			// Is this wall free? And is it positioned on the floor?
			if (wc.obstacleCount == 0 && OnFloor(g.transform.position))
			{
				float dist = (helper.transform.position - g.transform.position).sqrMagnitude;
				
				if (dist < bestSqrDist)
				{
					bestSqrDist = dist;
					bestPos = g.transform.position;
				}
			}
		}
		
		// Vector3.zero when no free candidate lies within range.
		return bestPos;
	}
	
	/// <summary>
	/// Rebuilds the box from handle world positions: with the +x and -x handles at x 3 and 1, the
	/// centre x is 2 and the width 2; with the top handle at y 3 and floorY 0, the centre y is 1.5
	/// and the height 3.
	/// </summary>
	public void UpdateScaleAndPosition(Vector3 _dir)
	{
		// Get size
		float x = (gizmo[2].position.x + gizmo[3].position.x) * 0.5F;
		float xScale = (gizmo[2].position - gizmo[3].position).magnitude;
		
		float y = (gizmo[4].position.y + floorY) * 0.5F;
		float yScale = Mathf.Abs(gizmo[4].position.y - floorY);
		
		float z = (gizmo[0].position.z + gizmo[1].position.z) * 0.5F;
		float zScale = (gizmo[0].position - gizmo[1].position).magnitude;
		
		// Apply scale
		transform.localScale = new Vector3(xScale, yScale, zScale);
		
		// Apply position
		transform.position = new Vector3(x, y, z);
	}
	
	/// <summary>
	/// Handles sit half the wall's scale along their direction; scale (4, 3, 0.2) puts the +x
	/// handle at local (2, 0, 0).
	/// </summary>
	public void PlaceHandles()
	{
		wallGizmos.transform.position = transform.position;
		
		for (int i=0; i<gizmoDirs.Length; i++)
			gizmo[i].transform.localPosition = Vector3.Scale(transform.localScale, gizmoDirs[i]) * 0.5F;
	}
	
	private void UpdateGizmos()
	{
		// If there is no cameramanager instance (ugly patch)
		if (!CameraManager.instance)
			return;
		
		if (CameraManager.instance.activeCamera == null)
			return;
		
		// While dragging, the gizmo root follows the wall and the handles keep their local
		// offsets.
		if (dragging)
		{
			wallGizmos.transform.position = transform.position;
			return;
		}
	}
	
	// WALL AND ART CLASSING METHODS *******************************************
	
	/// <summary>
	/// Wall tool can move an artwork along
	/// </summary>
	public void AddArt(Transform _t)
	{
		// Hide gizmos
		wallGizmos.SetActiveRecursively(false); 
		
		// Only the world-space position offset is stored, not rotation; adding the same artwork
		// twice throws, since Hashtable.Add rejects a duplicate key.
		Vector3 diff = _t.position - transform.position;
		ArrayList pair = new ArrayList(2);
		
		pair.Add(_t);
		pair.Add(diff);
		
		ArtOnWalls.Add(_t.GetInstanceID(), pair);
	}
	
	public void RemoveArt(Transform _t)
	{
		if (ArtOnWalls.ContainsKey(_t.GetInstanceID()))
			ArtOnWalls.Remove(_t.GetInstanceID());
		
		// Gizmos return only after the last artwork leaves an unlocked wall.
		if (ArtOnWalls.Count <= 0 && !locked)
			wallGizmos.SetActiveRecursively(true);
	}
	
	private void CreateWallGizmos()
	{
		// The root is not a child of the wall, so the handles' 0.25 scale is not multiplied by the
		// wall's scale.
		wallGizmos = new GameObject("WallGizmos_" + transform.GetInstanceID());
		wallGizmos.transform.position = transform.position;
		
		for (int i=0; i<gizmoDirs.Length; i++)
		{
			Transform h = (Transform)Instantiate(scaleHandle, wallGizmos.transform.position, Quaternion.identity);
			h.tag = "Gizmo";
			h.name = "ScaleHandle" + i;
			
			gizmo[i] = h;
			gizmo[i].transform.parent = wallGizmos.transform; // Set parent
			
			h.localScale = Vector3.one * 0.25F; // Scale
			h.localPosition = Vector3.Scale(transform.localScale, gizmoDirs[i]) * 0.5F; // Place
			h.rotation = Quaternion.LookRotation(gizmoDirs[i]); // Rotate
			
			ScaleHandle script = (ScaleHandle)h.GetComponent(typeof(ScaleHandle));
			script.wallTool = this; // Connect script with this
			script.dir = gizmoDirs[i]; // Set direction
			// Componentwise max of a direction and its negation gives its absolute axis, e.g. (0,
			// 0, -1) becomes (0, 0, 1).
			script.dirAbs = Vector3.Max(gizmoDirs[i], -gizmoDirs[i]);
		}
	}
	
	// OBSTACLE METHODS *********************************************************
	
	public void AddObstacle(Transform _obst)
	{
		// Duplicates are ignored. Combos are built against every obstacle already known before
		// this one is added, so it is never paired with itself; with two obstacles known, a third
		// adds 16 combos and 4 side helpers.
		if (obstacles.ContainsKey(_obst.GetInstanceID()))
			return;
		
		wait = waitDelay;
		
		// Generate combo helpers beforehand
		foreach(int id in obstacles.Keys)
		{
			CreateObstacleCombos(_obst, id);
		}
		
		// Add this obstacle to the obstacle hashtable
		obstacles.Add(_obst.GetInstanceID(), _obst);
		
		CreateObstacleHelpers(_obst);
	}
	
	public void RemoveObstacle(Transform _obst)
	{
		// Only the side helpers go; combos that reference this obstacle stay under helperParent
		// until DestroyAllHelpers.
		if (!obstacles.ContainsKey(_obst.GetInstanceID()))
			return;
		
		// Remove all the obstacles helpers
		RemoveObstacleHelpers(_obst);
		
		// Remove the object itselv
		obstacles.Remove(_obst.GetInstanceID());
	}
	
	private void RemoveObstacleHelpers(Transform _obst)
	{
		if (!helpers.ContainsKey(_obst.GetInstanceID()))
			return;
		
		GameObject[] arr = (GameObject[])helpers[_obst.GetInstanceID()];
		
		foreach (GameObject g in arr)
			Destroy(g);
		
		helpers.Remove(_obst.GetInstanceID());
	}
	
	/// <summary>
	/// Each side helper is pushed out from the obstacle's bounds centre by the extents plus half
	/// its own size along dir0[i], taking the other axes from the target. For centre (0, 1, 0),
	/// extent x 0.1 and helper width 4, the +x helper lands at x 2.1.
	/// </summary>
	private void PlaceHelpers(Vector3 _optimalPos)
	{
		helper.transform.position = _optimalPos;
		
		foreach (DictionaryEntry de in helpers)
		{
			Transform t = (Transform)obstacles[de.Key];
			Bounds b = t.collider.bounds;
			
			GameObject[] arr = (GameObject[])de.Value;
			
			for (int i=0; i<arr.Length; i++)
			{
				Vector3 p = b.center + Vector3.Scale(dir0[i], b.extents + arr[i].transform.localScale * 0.5F);

				arr[i].transform.position = new Vector3(dir0[i].x != 0 ? p.x : _optimalPos.x, dir0[i].y != 0 ? p.y : _optimalPos.y, dir0[i].z != 0 ? p.z : _optimalPos.z);
			}
		}
	}
	
	// some methods which store walls *******************************************
	
	private void CreateMoveHelper()
	{
		// The kinematic rigidbody without gravity lets the trigger box report contacts without
		// physics moving it; the helper waits 1000000 units up until PlaceHelpers moves it.
		helperParent = new GameObject("WallHelpers");
		helper = new GameObject("Helper_OPTIMAL");
		helper.layer = 18;
		helper.transform.parent = helperParent.transform;
		helper.AddComponent(typeof(Rigidbody));
		helper.rigidbody.useGravity = false;
		helper.rigidbody.isKinematic = true;
		helper.AddComponent(typeof(BoxCollider));
		helper.collider.isTrigger = true;
		
		WallCheck script = (WallCheck)helper.AddComponent(typeof(WallCheck));
		// Only the optimal helper has generateHelpers set.
		script.generateHelpers = true;
	
		helper.transform.position = Vector3.up * 1000000;
		helper.transform.localScale = transform.localScale;
		helper.transform.rotation = transform.rotation;
	}
	
	// ***************************************************************************
	
	private void CreateObstacleHelpers(Transform _obst)
	{
		// If "this" is gone, return
		if (!this)
			return;
			
		// If there already are helpers for this wall, return
		if (helpers.ContainsKey(_obst.GetInstanceID()))
			return;
		
		// Should be four helpers behind the wall (one per side)
		GameObject[] helperArr = new GameObject[4];
		
		for (int i=0; i<helperArr.Length; i++)
		{
			helperArr[i] = new GameObject("helper_wall" + _obst.GetInstanceID() + "_" + i);
			helperArr[i].layer = 18;
			helperArr[i].transform.parent = helperParent.transform;
			helperArr[i].AddComponent(typeof(Rigidbody));
			helperArr[i].rigidbody.useGravity = false;
			helperArr[i].rigidbody.isKinematic = true;
			helperArr[i].AddComponent(typeof(BoxCollider));
			helperArr[i].collider.isTrigger = true;
			
			WallCheck script = (WallCheck)helperArr[i].AddComponent(typeof(WallCheck));
			// Each side helper's WallCheck gets its own obstacle as ignore.
			script.ignore = _obst;
			
			// Starts at the wall; PlaceHelpers moves it beside the obstacle on the next call.
			helperArr[i].transform.position = transform.position;
			helperArr[i].transform.localScale = transform.localScale - Vector3.one * colliderSkinWidth;
			helperArr[i].transform.rotation = transform.rotation;
		}
		
		helpers.Add(_obst.GetInstanceID(), helperArr);
	}
	
	private void CreateObstacleCombos(Transform _obst, int _id1)
	{
		int id0 = _obst.GetInstanceID();
		
		// Create 8 helpers, yeah
		for (int i=0; i<8; i++)
		{
			GameObject combo = new GameObject("combo_wall" + id0 + "_" + _id1 + "_" + i);
			combo.layer = 18;
			combo.tag = "Combo";
			combo.transform.parent = helperParent.transform;
			combo.AddComponent(typeof(Rigidbody));
			combo.rigidbody.useGravity = false;
			combo.rigidbody.isKinematic = true;
			combo.AddComponent(typeof(BoxCollider));
			combo.collider.isTrigger = true;
			
				WallCheck script = (WallCheck)combo.AddComponent(typeof(WallCheck));
				script.ignore = _obst;
				script.ignore1 = (Transform)obstacles[_id1];
			
			WallCombo helperScript = (WallCombo)combo.AddComponent(typeof(WallCombo));
			helperScript.id0 = id0;
			helperScript.id1 = _id1;
			// Pairs a side of obstacle id0 with a side of id1: for i 0 to 7, i0 is 0,0,1,1,2,2,3,3
			// and i1 is 2,3,2,3,0,1,0,1, so each x side meets both z sides and each z side meets
			// both x sides.
			helperScript.i0 = i / 2;
			helperScript.i1 = secondaryIndex[i];
			
			// Combos are not moved by PlaceHelpers, so until something else places them they sit
			// far from the optimal helper and fall outside GetPosition's 100-unit range.
			combo.transform.position = Vector3.up * 1000000; // Hide as default
			combo.transform.localScale = transform.localScale - Vector3.one * colliderSkinWidth;
			combo.transform.rotation = transform.rotation;
		}
	}
	
	private void DestroyAllHelpers()
	{
		// Destroying the parent takes every helper and combo with it.
		Destroy(helperParent);
		helperParent = null;
		
		helpers = new Hashtable();
		obstacles = new Hashtable();
	}
	
	// static methods to retrieve helpers *****************************************
	
	public static Transform GetHelper(int _id, int _i)
	{
		// Returns null for an unknown ID; an index outside 0 to 3 throws.
		if (!helpers.ContainsKey(_id))
			return null;
		
		GameObject[] arr = (GameObject[])helpers[_id];
		return arr[_i].transform;
	}
	
	// ***************************************************************************
	
	private bool OnFloor(Vector3 _pos)
	{
		return true;
	}
	
	// Debug methods

	private void OnDrawGizmos()
	{
		// Editor wire boxes: green for a helper touching nothing, red for a blocked one, white for
		// the optimal helper.
		if (helperParent == null)
			return;
		
		Gizmos.color = Color.yellow;
		
		foreach (Transform h in helperParent.transform)
		{
			
			WallCheck wc = (WallCheck)h.GetComponent(typeof(WallCheck));
			
			if (wc)
				Gizmos.color = wc.obstacleCount == 0 ? Color.green : Color.red;
			
			Gizmos.DrawWireCube(h.transform.position, h.transform.localScale);
		}
		
		Gizmos.color = Color.white;
		Gizmos.DrawWireCube(helper.transform.position, helper.transform.localScale);
	}
}
