using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class HangTool : MonoBehaviour {

	// DECLARE OBJECTS
	public Transform dragArt;
	public Transform artPrefab;
	public Transform artParent;
	public Transform hangHelper;
	public Transform helperParent;
	public Transform hangCheckPrefab;
	public Transform comboCheckPrefab;
	public Transform comboParent;

	// DECLARE VARIABLES
	private Hashtable guidelineObjects = new Hashtable();
		
	public bool useGuides = true;
	private Vector3[] guidesH = new Vector3[0];
 	private Vector3[] guidesV = new Vector3[0];
 	private Transform currentWall;
 	private float snapRange = 0.1f;

 	public Material guildeLineMaterial;

 	private int obstacleCount = 0;

 	private int layerMask = 1<<9;

 	private float wallOffset = 0.05f;

 	public ParticleEmitter ArtOnMapParticles;

 	private Vector3[] obstacleExtents = new Vector3[4];

 	private Hashtable obst = new Hashtable();

 	private bool edgeSnapping = false;

 	// PUBLIC STATICS
 	public static Transform activeArtwork;

 	// DROPBOX 
 	public Transform dropboxArtPrefab;
 	private Texture2D dropboxTexture;
 	private string dropboxID = "";
	private int dropboxArtHeight = 90;
	public Texture2D DEVTex;

	// SINGLETON DECLARATION
	private static HangTool s_Instance;

	/// <summary>
	/// Maps combo slot i (0..7) to a helper index of the second obstacle: slots 0-1 pair with
	/// helpers 2,3; 4-5 pair with 0,1. The first index is i/2, so each helper of the first obstacle
	/// meets two of the second's.
	/// </summary>
	private int[] secondaryIndex = new int[]{2,3,2,3,0,1,0,1};

	// ASSET LOAD GUI
	private GameObject[] assetLoadGUI;

	private float distToWallLimit = 0.1f;

	public bool useTexNamesForScale = true;

	// SINGLETON REFERENCE
	public static HangTool instance
	{
		
		get
		{
			// If _instance hasn't been set yet, we grab it from the scene!
			// This will only happen the first time this reference is used.
			if(s_Instance == null)
				s_Instance = FindObjectOfType(typeof(HangTool)) as HangTool;
			
			return s_Instance;
		}
	}
	
	void OnApplicationQuit()
	{
		// Release reference on exit
		s_Instance = null;
	}

	void Start () {

		// Networked placement reporting runs only in this space; PlaceNetworkedArt checks the same
		// condition again.
		if(SceneManager.space == "dalleren")
		{
			StartCoroutine("NetworkedArt");
		}

		ArtOnMapParticles = GameObject.Find("ArtOnMap").particleEmitter;

		useGuides = true;

		assetLoadGUI = new GameObject[3];
		assetLoadGUI[0] = GameObject.Find("FIND_art_invalid");
		assetLoadGUI[1] = GameObject.Find("FIND_art_loading");
		assetLoadGUI[2] = GameObject.Find("FIND_art_bg");

		assetLoadGUI[1].SetActiveRecursively(false);	

		Rect _px = assetLoadGUI[2].guiTexture.pixelInset;
		_px.width  = dropboxArtHeight + 10;
		_px.height = dropboxArtHeight + 10;
		assetLoadGUI[2].guiTexture.pixelInset = _px;

		GameObject ttl = GameObject.Find("FIND_ttl_art");
		_px = ttl.guiTexture.pixelInset;
		_px.y = assetLoadGUI[2].guiTexture.GetScreenRect().yMax+1;
		ttl.guiTexture.pixelInset = _px;

	}

	IEnumerator NetworkedArt() 
	{
		while(gameObject.active)
		{
			PlaceNetworkedArt();
			yield return new WaitForSeconds(0.05f);
		}
	}

	Vector3 pNet, sNet;
	string nameNet;

	void PlaceNetworkedArt()
	{
		if(SceneManager.space != "dalleren")
		{
			return;
		}

		if(activeArtwork)
		{
			// A y of 10000 marks the artwork as parked off-wall by Place2D or CreateArtWork, so
			// nothing is sent while it is not hung.
			if(activeArtwork.position.y != 10000)
			{		
				// Sends only when position, scale or name changed since the last send, which keeps
				// the 0.05 s polling loop from sending identical messages.
				if(pNet!=activeArtwork.position || sNet!=activeArtwork.localScale || nameNet!=activeArtwork.name)
				{					
					pNet = activeArtwork.position;
					sNet = activeArtwork.localScale;
					nameNet = activeArtwork.name;

					float yRot = activeArtwork.rotation.eulerAngles.y;

					// Fields joined with 'x' and ':' separators; the message format depends on
					// float ToString and on an id that contains no ':'.
					string p = ""+pNet.x+"x"+pNet.y+"x"+pNet.z;
					string s = ""+sNet.x+"x"+sNet.y+"x"+sNet.z;

					SocketListener.Send("Artwork:"+nameNet+":"+p+":"+s+":"+yRot);
				}
			}
		}
	}


	// USED FOR DEV TO PLACE DEBUG
	void Update () {

		if(Input.GetKeyDown("l")&&Application.isEditor)
		{
			dropboxTexture = DEVTex;
			Vector3 size = new Vector3(UnityEngine.Random.Range(0.5f,2f)*200,UnityEngine.Random.Range(0.5f,2f)*200,1);
			ResizeArtBG(size);
			AddDropboxAsset("DEV_Asset",size);
		}

		if(activeArtwork == null)
		{
			return;
		}				

		// Releasing the mouse button ends the drag; the drop happens even while the cursor is over
		// the dropbox or off any wall.
		if(!Input.GetMouseButton(0))
		{
			DropArtwork(activeArtwork);

			return;
		}

		// LOCAL SPACE
		if(CameraManager.instance.activeCamera == null)
		{

			return;

		}

		// PLACE
		if(!Place())
		{

			return;			

		}

		// DISABLE DragArt
		dragArt.gameObject.SetActiveRecursively(false);	

		// With no obstacle touching the helper, the artwork follows the snapped hang point
		// directly; otherwise it moves to the nearest free helper position.
		if(obstacleCount == 0)
		{

			// !! EVENT !! HIT NO OBSTACLE

			activeArtwork.position = hangHelper.position;
			activeArtwork.rotation = hangHelper.rotation;

		}
		else
		{

			// PLACE COLLISION HELPER MESH OBJECTS
			PlaceHelpers();

			// DETECT AN EMPTY SPACE AVAILABLE
			activeArtwork.position = FindAlternativePosition();
			activeArtwork.rotation = hangHelper.rotation;

		} 

		UpdateArtOnMap();						

	}

	// SIMD PLACE
	bool Place()
	{
		// LOCAL SPACE 2 : if cursor is over dropboxart : in local space
		if(assetLoadGUI[2].guiTexture.GetScreenRect().Contains(Input.mousePosition))
		{

			Place2D();

			return false;

		}

		// d. setup ray obj
		Ray ray = CameraManager.instance.activeCamera.ScreenPointToRay(Input.mousePosition);		

		RaycastHit hit;

		// IF HIT WALL : ALWAYS IN 3D SPACE
		if(Physics.Raycast(ray, out hit, 100, layerMask))
		{

			// Guides are rebuilt only when the wall changes, because GenerateGuides rebuilds every
			// guide for the wall.
			if(currentWall != hit.transform)
			{

				currentWall = hit.transform;

				// Inpact found on a different surface as previously, generate guides representing edges and positions of all other art.
				GenerateGuides();

			}

			// event if wall is pt hit : Set current wall
			currentWall = hit.transform;

			// Get the point on the wall:
			Vector3 pos = hit.point;

			// Locate helpers
			hangHelper.position = Snap(pos + wallOffset*hit.transform.TransformDirection(Vector3.forward));

			hangHelper.rotation = hit.transform.rotation;

			return true;

		} 
		else
		{

			Place2D();

			return false;

		}

	}

	void Place2D()
	{

		Vector3 p = CameraManager.instance.activeCamera.ScreenToViewportPoint(Input.mousePosition);
		p.z = 3f;

		dragArt.position = p;

		dragArt.gameObject.SetActiveRecursively(true);	

		OffsetArtOnMap();

		// Parks the helper and artwork far away so no collisions or map position apply while
		// dragging in 2D.
		hangHelper.position = 10000 * Vector3.one;
		
		activeArtwork.position = hangHelper.position;

		currentWall = null;

	}

	void DrawGuideLine(Vector3 _p0, Vector3 _p1)
	{

		if(CameraManager.instance.activeCamera)
		{
			CameraManager.instance.activeCamera.SendMessage("AddGuide", new Support.Edge(_p0, _p1), SendMessageOptions.DontRequireReceiver);

		}

	}

	// ! ************************
	// ! SNAP TO GUIDES
	// ! ************************
	Vector3 Snap(Vector3 _pos)
	{

		// DONT SNAP, USE OLD VERSION
		if(!useGuides)
		{

			// HEIGHT
			return _pos;

		}

		// SNAP STRENGTH
		float deltaHeightMinimum = snapRange;

		Vector3 wallRight = currentWall.TransformDirection(Vector3.right);

		// Component-wise absolute value of the wall's right axis. Its x says whether the wall runs
		// along world x or z, which picks the axis that vertical guides compare below.
		wallRight = Vector3.Max(wallRight, -wallRight);

		// Test if position is hovering ontop of a guide, then snap.
		foreach(Vector3 p in guidesH)
		{

			float absDelta = Mathf.Abs( p.y - _pos.y );

			// The first guide within snapRange wins because of the break, not the nearest one;
			// lowering deltaHeightMinimum has no effect after that.
			if(absDelta < deltaHeightMinimum)
			{

				deltaHeightMinimum = absDelta;

				_pos.y = p.y;

				DrawGuideLine(_pos , p);

				break;

			} 
			else
			{

				if(edgeSnapping)
				{

					// EDGE SNAPPING : FLUSH FIT
					float size = activeArtwork.localScale.y*0.5f; 

					// TOP
					absDelta = Mathf.Abs( p.y - _pos.y + size );

					if(absDelta < deltaHeightMinimum)
					{

						deltaHeightMinimum = absDelta; 

						_pos.y = p.y + size;

						DrawGuideLine(_pos - size*Vector3.up, p);

						break;

					}

					// BOTTOM
					absDelta = Mathf.Abs( p.y - _pos.y - size );

					if(absDelta < deltaHeightMinimum)
					{

						deltaHeightMinimum = absDelta; 

						_pos.y = p.y-size; 

						DrawGuideLine(_pos + size*Vector3.up, p);

						break;

					}

				}

			} 

		}

		// V_GUIDES

		deltaHeightMinimum = snapRange;

		foreach(Vector3 p in guidesV)
		{

			// On walls whose right axis lies mostly along z (|x| < 0.5) the horizontal offset
			// along the wall is measured in z, otherwise in x.
			float absDelta = wallRight.x < 0.5f ? Mathf.Abs( p.z - _pos.z ) : Mathf.Abs( p.x - _pos.x );

			if(absDelta < deltaHeightMinimum)
			{

				deltaHeightMinimum = absDelta;

				// Both x and z are copied from the guide, so the position matches it along the
				// wall and in depth.
				_pos.z = p.z;
				_pos.x = p.x;

				DrawGuideLine(_pos , p);

				break;	

			}

		}

		return _pos;

	}
	
	void GenerateGuides()
	{

		// IF WALL CONTAINS NO ART ARRAY
		if(!guidelineObjects.ContainsKey(currentWall.GetInstanceID()))
		{

			guidesH = new Vector3[0];

			guidesV = new Vector3[0];

			return;

		}

		ArrayList G = (ArrayList)guidelineObjects[currentWall.GetInstanceID()];

		int count = G.Count;

		if(!edgeSnapping)
		{

			guidesH = new Vector3[count];

			guidesV = new Vector3[count];

			for(int i = 0; i<count; i++)
			{

				Transform t = (Transform)G[i];

				guidesH[i] = t.position;
				guidesV[i] = t.position;

			}
		
		} 
		else
		{

			// SNAP BETWEEN ART
			guidesH = new Vector3[ count * 3 ];
			guidesV = new Vector3[ count * 3 ];

			for(int i = 0; i<count; i++)
			{

				Transform t = (Transform)G[i];

				guidesH[i*3] = t.position;

				guidesH[i*3+1] = t.position + Vector3.Scale(Vector3.up, t.localScale) * 0.5f;

				guidesH[i*3+2] = t.position - Vector3.Scale(Vector3.up, t.localScale) * 0.5f;

				guidesV[i*3] = t.position;

				guidesV[i*3+1] = t.position + Vector3.Scale(t.TransformDirection(Vector3.right), t.localScale) * 0.5f;;

				guidesV[i*3+2] = t.position - Vector3.Scale(t.TransformDirection(Vector3.right), t.localScale) * 0.5f;;

			}

		}

	}

	void RemoveGuideline(Transform _t, Transform _wall)
	{
		// Empty array
		if(guidelineObjects.Count <= 0) return;

		// No wall
		if(_wall == null) return;

		// Wall doesnt exist
		if(!guidelineObjects.ContainsKey(_wall.GetInstanceID())) return;

		// Get array
		ArrayList G = (ArrayList)guidelineObjects[_wall.GetInstanceID()];

		// New array
		ArrayList NewG = new ArrayList();

		// Copy array into new array
		foreach(Transform t in G)
		{

			// Rebuilds the list without _t; removes every entry equal to _t, not only the first.
			if(t!=_t)  NewG.Add(t);

		}

		// Replace array
		if(NewG.Count != 0)
		{

			guidelineObjects[_wall.GetInstanceID()] = NewG;

		}
		else
		{

			// Remove array
			guidelineObjects.Remove(_wall.GetInstanceID());

		}

		// Regenerate guides
		GenerateGuides();

	}

	public void AddGuideline(Transform _t, Transform _wall)
	{
		if(_wall == null) return;

		// Create a new Arraylist for guidlines
		ArrayList G = new ArrayList();

		// Wall already included, Then get the Arrayist instead
		if(guidelineObjects.ContainsKey(_wall.GetInstanceID()))
		{

			G = (ArrayList)guidelineObjects[_wall.GetInstanceID()];

		}

		// Add art position
		G.Add(_t);

		guidelineObjects[_wall.GetInstanceID()] = G;

	}

	void OffsetArtOnMap()
	{

		Particle[] p = ArtOnMapParticles.particles;

		// The last map particle stands for the artwork being dragged; ReorderArtOnMap keeps the
		// active artwork in the last slot.
		p[ArtOnMapParticles.particleCount-1].position = 10000 * Vector3.one;

		ArtOnMapParticles.particles = p;

	}

	void UpdateArtOnMap()
	{

		Particle[] p = ArtOnMapParticles.particles;

		p[ArtOnMapParticles.particleCount-1].position = activeArtwork.position;

		ArtOnMapParticles.particles = p;

	}

	void RemoveArtFromMap(Transform _art)
	{

		// GRAB PARTICLES ARRAY
		Particle[] p = ArtOnMapParticles.particles;

		// THE LAST PARTICLE TAKES THE SLOT OF THE ARTWORK'S OWN, IF IT HAS ONE
		for(int i=0;i<p.Length;i++)
			if(p[i].position == _art.position) { p[i] = p[p.Length-1]; break; }

		// CREATE NEW ARRAY
		Particle[] newP = new Particle[ArtOnMapParticles.particleCount - 1];

		// COPY EXISTING PARTICLES
		for(int i=0;i<newP.Length;i++)
		{

			newP[i] = p[i];

		}

		// APPLY NEW POINTS
		ArtOnMapParticles.particles = newP;

	}

	public void AddArtToMap(Transform _art)
	{

		ArtOnMapParticles.Emit(_art.position, Vector3.zero, ArtOnMapParticles.minSize, Mathf.Infinity, Color.white);

	}

	public void ReorderArtOnMap()
	{

		Particle[] p = ArtOnMapParticles.particles;

		int k = 0;

		// Every placed artwork except the active one fills slots 0..k-1 in child order, so the
		// active one ends up last. This assumes the particle count equals the artwork count.
		foreach(Transform A in artParent)
		{

			if(A != activeArtwork)
			{

				p[k].position = A.position;

				k++;

			}

		}

		if(activeArtwork) p[k].position = activeArtwork.position;

		ArtOnMapParticles.particles = p;

	}

	// PLACE ACTIVE ART
	public void GrabArtwork(Transform _t)
	{

		BrowserCom.Log("Grab artwork " + _t.name);

		// I. CREATE ARTWORK
		activeArtwork = _t;
		
		// II. GET TEXTURE MAPS
		Texture tex = activeArtwork.FindChild("ArtMesh").renderer.material.GetTexture("_Tex");

		// III. GET WALL
		Artwork A = (Artwork)_t.GetComponent(typeof(Artwork));
		Transform wall = A.wall;

		// IV. RIGGING
		SetDragArtTexture(tex);
		SetupCollisions(_t, true);

		// V. FIND WALL
		Ray ray = CameraManager.instance.activeCamera.ScreenPointToRay(Input.mousePosition);		

		RaycastHit hit;

		if(Physics.Raycast(ray, out hit, 100, layerMask))
		{
			currentWall = hit.transform;
		}

		// VI. FLIP
		ReorderArtOnMap();

		RemoveGuideline(_t, wall);

	}


	public void RestoreArtOnDynamicWall(Transform _t)
	{
		// GET DATA
		Artwork A = (Artwork)_t.GetComponent(typeof(Artwork));

		// PICKUP FROM WALL
		dropboxTexture = (Texture2D)_t.FindChild("ArtMesh").renderer.material.GetTexture("_Tex");
		AddDropboxAsset(A.id, A.size);

		RemoveArtFromMap (_t);

		// IV Destroy
		Destroy(_t.gameObject);
	}


	public void DropArtwork(Transform _t)
	{
		// IF THE DRAG_ART IS ACTIVE, THEN WE DROPPED THE ART OUTSIDE,
		// WHICH IS TRIGGERES BY DROPBOX + BROWSER.CS

		if(dragArt.gameObject.active)
		{

			// I GET DATA
			Artwork A = (Artwork)activeArtwork.GetComponent(typeof(Artwork));

			// II PICKUP FROM WALL
			dropboxTexture = (Texture2D)activeArtwork.FindChild("ArtMesh").renderer.material.GetTexture("_Tex");
			AddDropboxAsset(A.id, A.size);
			ResizeArtBG(A.size);

			RemoveArtFromMap (activeArtwork);

			if(SceneManager.space == "dalleren")
			{

				SocketListener.Send("DESTROY:"+A.id);

			}

			// IV Destroy
			Destroy(activeArtwork.gameObject);

			dragArt.gameObject.SetActiveRecursively(false);

		}
		else
		{

			// Dropet art on eligible wall
			if(currentWall)
			{

				AddGuideline(_t, currentWall);

				currentWall.parent.SendMessage("AddArt", _t, SendMessageOptions.DontRequireReceiver);

				// Flag this wall in the artwork
				Artwork A = (Artwork)_t.GetComponent(typeof(Artwork));

				A.wall = currentWall;

				BrowserCom.Log("Dropped artwork: " + A.id + ", on wall: " + currentWall.name);

				PlaceNetworkedArt();

			}

		}

		// Deactivate helper
		activeArtwork = null;

		// Position helpers into outerspace
		hangHelper.position = Vector3.up * 10000;

		// Runs after activeArtwork is cleared; collision with the hang helper is turned back on
		// and the helper scale is reset from _t.
		SetupCollisions(_t, false);

	}

	// SIMD LOAD ARTWORK
	void SetDragArtTexture(Texture _tex)
	{

		dragArt.guiTexture.texture = _tex;
		int   y = 90;
		// Thumbnail is 90 px high and its width follows the aspect ratio. Example: 400x200 texture
		// gives 180x90, and the border adds 8 px on each side.
		int   x = (int)(((float)_tex.width/_tex.height) * y);

		Rect px = new Rect(-x*0.5f, -y*0.5f, x, y);

		dragArt.guiTexture.pixelInset = px;

		// SET SIZE OF BORDER
		Transform border = dragArt.FindChild("Border");
		int offset = 8;

		GUITexture g = border.guiTexture;

		Rect b = new Rect(-x*0.5f-offset, -y*0.5f-offset, x+2*offset, y+2*offset);

		g.pixelInset = b;

	}

	// SIMD ADD ARTWORK
	public void AddArtworkAndGrab(string _id, Vector3 _size, Texture _tex)
	{

		BrowserCom.Log("AddArtworkAndGrab: " + _id);

		// I) Create Artwork
		SetDragArtTexture(_tex);

		activeArtwork = CreateArtWork(_id, _size, _tex);

		SetupCollisions(activeArtwork, true);

	}


	void SetupCollisions(Transform _t, bool _collide)
	{

		// FIND COLLIDER SIZE
		BoxCollider B = (BoxCollider)_t.GetComponent(typeof(BoxCollider));

		// DISABLE PLACE COLLISIONS
		Physics.IgnoreCollision(_t.collider, hangHelper.collider, _collide);

		// The hang helper takes the artwork's world-sized collider box so obstacle checks use the
		// artwork's real size.
		hangHelper.localScale = Vector3.Scale(_t.localScale, B.size);

	}


	// EVENT (ON OBJECT OTHER THEN NEW ARTWORK)
	public void AddObstacle(Transform _t, Vector3[] _dir)
	{

		if(activeArtwork == null) return;

		// IF NOT CONTAINS : ADD OBSTACLE ON DIRECTION
		if(obst.ContainsKey(_t.GetInstanceID())) return;

		// COMNINATORIAL CONSTRAINTS
		if(obstacleCount <= 3)
		{

			foreach(int h in obst.Keys)	AddObstacleCombos(_t.GetInstanceID (), h);

		}

		obst.Add(_t.GetInstanceID(), CreateCollisionHelpers (_t, _dir));

		obstacleCount = obst.Count;

	}


	public void RemoveObstacle(Transform _t)
	{

		// IF EXISTS
		if(obst.ContainsKey(_t.GetInstanceID()))
		{

			// EASY	
			RemoveCollisionHelpers(_t);

			obst.Remove(_t.GetInstanceID());

			obstacleCount = obst.Count;

		}

	}

	private struct obstacleGroup
	{

		public Transform obstacle;

		public Transform[] t;

	}


	// SIMD ARGS
	void PlaceHelpers()
	{

		// EXTRA SPACE
		float m = 0.02f;

		foreach(int id in obst.Keys)
		{
			obstacleGroup obs = (obstacleGroup)obst[id];

			Transform[] t = obs.t;

			// !! FIND EXTENT OF ADDED OBJECT !!
			Transform o = obs.obstacle;

			// BOUNDS PARENT : ALREADY LOCAL TO THE WALL : (NO CHANGE IN ROTATION ON WALLS)
			Bounds b = o.collider.bounds;

			// =1 INVERSE DIRECTION ON Z: THEY ARE HANGING ON A WALL.
			Vector3 mn = currentWall.InverseTransformPoint(b.min);

			Vector3 mx = currentWall.InverseTransformPoint(b.max);

			// Min/max are taken after moving into wall space because the wall's rotation can swap
			// which world corner is smaller; z is dropped so all helpers lie in the wall plane.
			Vector3 v1 = new Vector3(Mathf.Min(mn.x, mx.x), Mathf.Min(mn.y, mx.y), 0);

			Vector3 v2 = new Vector3(Mathf.Max(mn.x, mx.x), Mathf.Max(mn.y, mx.y), 0);

			// W IN WORLD HANGPOINT
			Vector3 willPos = currentWall.InverseTransformPoint(hangHelper.position);

			// MOVE TO CONTROLLER POSITION
			obstacleExtents[0] = v1; obstacleExtents[0].y = willPos.y;

			// Helper 0 sits left of the obstacle at the hang height, pushed out by half the
			// artwork width plus margin m so the artwork's edge clears the obstacle. Example:
			// width 1.0, m 0.02 gives 0.51 from the obstacle's left edge.
			obstacleExtents[0] = currentWall.TransformPoint(obstacleExtents[0]) - (hangHelper.localScale.x + m) * currentWall.TransformDirection(Vector3.right) * 0.5f;		
			// 1 MOVE TO CONTROLLER POSITION
			obstacleExtents[1] = v2; obstacleExtents[1].y = willPos.y;

			obstacleExtents[1] = currentWall.TransformPoint(obstacleExtents[1]) + (hangHelper.localScale.x + m) * currentWall.TransformDirection(Vector3.right) * 0.5f;		
			// 2
			obstacleExtents[2] = v1; obstacleExtents[2].x = willPos.x;

			// Helpers 2 and 3 keep the hang x and move below and above the obstacle by half the
			// artwork height plus m.
			obstacleExtents[2] = currentWall.TransformPoint(obstacleExtents[2]) - (hangHelper.localScale.y + m) * currentWall.TransformDirection(Vector3.up) * 0.5f;		
			// 3
			obstacleExtents[3] = v2; obstacleExtents[3].x = willPos.x;

			obstacleExtents[3] = currentWall.TransformPoint(obstacleExtents[3]) + (hangHelper.localScale.y + m) * currentWall.TransformDirection(Vector3.up) * 0.5f;
			
			// 1. MOVE INTO WALL
			Vector3 wallOff = currentWall.TransformDirection(Vector3.forward) * wallOffset;
			
			for(int i = 0; i<4; i++)
			{
				// for each obstacle mesh: resize to artworks:
				t[i].rotation = hangHelper.rotation;
				t[i].position = obstacleExtents[i] + wallOff;

			}
		}
	}
	

	// PUBLIC QUERIES
	public Transform GetHelper(int _id, int _i)
	{

		if(!obst.ContainsKey(_id)) return null;

		return ((obstacleGroup)obst[_id]).t[_i];

	}

	public Vector3 GetComboPosition(int _id0, int _id1, Vector3 _a0, Vector3 _a1)
	{

		if(!obst.ContainsKey(_id0)) return Vector3.zero;
		if(!obst.ContainsKey(_id1)) return Vector3.zero;

		// GET OBSTACLES :
		obstacleGroup o0 = (obstacleGroup)obst[_id0];

		obstacleGroup o1 = (obstacleGroup)obst[_id1];

		// USE HANGPOINT
		Vector3 hangPos = hangHelper.position;

		// GLOBALISE
		Vector3 v = hangHelper.TransformDirection(_a0);

		hangPos = Vector3.Scale(hangPos, Vector3.one - v) + Vector3.Scale(o0.t[0].position, v);

		v = hangHelper.TransformDirection(_a1);

		hangPos = Vector3.Scale(hangPos, Vector3.one - v) + Vector3.Scale(o1.t[2].position, v);

		return hangPos;

	}

	// SIMD AddObstacle(Transform _t, Vector3[] _dir)
	void AddObstacleCombos(int _id0, int _id1)
	{

		for(int i = 0; i<8; i++)
		{

			// INSTANTIATE COMBO OBJECT
			Transform C = (Transform)Instantiate(comboCheckPrefab, hangHelper.position, hangHelper.rotation);

			C.localScale = hangHelper.localScale ;

			// PARENT
			C.parent = comboParent;

			Combo c = (Combo)C.GetComponent(typeof(Combo));

			c.id0 = _id0;

			c.id1 = _id1;

			// Integer halving of i gives 0,0,1,1,2,2,3,3, so each of the four helpers of _id0 is
			// used twice.
			c.i0 = (int)(i * 0.5f);

			c.i1 = secondaryIndex[i];

		}

	}

	// SIMD ADD OBSTACLE
	Vector3 FindAlternativePosition()
	{

		// A sentinel far outside any wall; the check below compares against it exactly to detect
		// that no free helper was found.
		Vector3 bestPosition	= Vector3.one * 100000;

		float closestDist 		= 10000;

		Bounds meshBounds 		= currentWall.collider.bounds;

		foreach(Transform C in helperParent)
		{

			HangHelper h = (HangHelper)C.GetComponent(typeof(HangHelper));
			
			if(h.obstacleCount == 0)
			{

				Vector3 newPos = hangHelper.position - C.position;

				float newDist = newPos.sqrMagnitude;

				// Shorter dist & Hangable on wall
				if(newDist < closestDist && meshBounds.SqrDistance(C.position) < distToWallLimit)
				{

					closestDist = newDist;			

					bestPosition = C.position;

				}

			}

		}

		// Combo helpers are checked with the same rule after the single-obstacle helpers, so a
		// spot between two obstacles wins only when it is strictly closer.
		foreach(Transform C in comboParent)
		{

			HangHelper h = (HangHelper)C.GetComponent(typeof(HangHelper));
			
			if(h.obstacleCount == 0)
			{

				float newDist = (hangHelper.position - C.position).sqrMagnitude;

				if(newDist < closestDist && meshBounds.SqrDistance(C.position) < distToWallLimit)
				{

					closestDist = newDist;			

					bestPosition = C.position;

				}

			} 

		}

		// When no free spot exists, the drag thumbnail is shown under the cursor and the map
		// marker is hidden, while the artwork is sent to the sentinel position.
		if(bestPosition == Vector3.one * 100000)
		{

			Vector3 p = CameraManager.instance.activeCamera.ScreenToViewportPoint(Input.mousePosition);

			p.z = 1.5f;

			dragArt.position = p;

			dragArt.gameObject.SetActiveRecursively(true);

			OffsetArtOnMap();		

		} 

		return bestPosition;

	}

	private obstacleGroup CreateCollisionHelpers (Transform _t, Vector3[] _dir)
	{

		// CREATE OBSTACLE STRUCT
		obstacleGroup b = new obstacleGroup();

		// ADD TRANSFORM
		b.obstacle = _t;

		// INSTANTIATE HELPERS
		b.t = new Transform[4];

		for(int i = 0; i<b.t.Length; i++)
		{

			// INSTANTIATE MESH
			b.t[i] = (Transform)Instantiate(hangCheckPrefab, hangHelper.position, hangHelper.rotation);

			// NAME
			b.t[i].name = "helper_" + _t.GetInstanceID() + "_" + i;

			// RESIZE TO MATCH SIZE OF ADDED OBJECT
			b.t[i].localScale = hangHelper.localScale;

			// PARENT
			b.t[i].parent = helperParent;

		}
	
		// PUT INTO REF
		return b;

	}

	// REMOVE FROM SCENE
	void RemoveCollisionHelpers (Transform _t)
	{

		// SELECT INDEX
		obstacleGroup b = (obstacleGroup)obst[_t.GetInstanceID()];

		foreach(Transform t in b.t)
		{			

			Destroy (t.gameObject);

		}
	
	}

	// SIMD OPEN ART (DROP AN ASSET INTO DROP BOX)
	public void LoadAsset(string _data)
	{
		
		// SET LOST KNOWN & CLEAR
		ReleaseDropBoxAsset();

		RemoveDropboxAsset();

		// STREAM IMAGE (ASYNC), CUE APPROVAL
		StartCoroutine("StreamAsset", _data);

	}

	IEnumerator StreamAsset(string _data)
	{
		Debug.Log("Load asset");

		// SPLIT DATA
		string[] s = _data.Split( "&"[0]);

		// GET WIDTH AND HEIGHT
		Vector3 I = GetKeyDouble(s[0]);

		// Zero width or height: nothing is loaded.
		if(I.x == 0 || I.y == 0)
		{

			yield break;

		}

		// STREAM TEXTURE
		WWW loader = new WWW(s[1]);

		yield return loader;

		BrowserCom.Log("Got Texture: " + loader.texture.width + " X " + loader.texture.height);

		BrowserCom.Log("expcected size" + I);

		// RESIZE IMAGE : GET THE MAX WIDTH (QUICK FIX)
		loader.texture.Resize(
			loader.texture.width, loader.texture.height, 
			TextureFormat.RGB24, false);

		BrowserCom.Log("After resize: " + loader.texture.width + " X " + loader.texture.height);

		// UPDATE
		loader.texture.Apply(false, false);

		loader.texture.filterMode = FilterMode.Trilinear;

		dropboxTexture = loader.texture;

		// ADD TO DROPBOX
		Vector3 size = new Vector3(I.x,I.y,2.0f);

		AddDropboxAsset(s[1], size);

		ResizeArtBG(size);

	}

	// "<key>=<width>x<height>" gives (width, height, 0); a value that doesn't parse gives 0.
	Vector3 GetKeyDouble(string _data)
	{

		string[] v = _data.Substring(_data.IndexOf("=") + 1).Split("x"[0]);

		float[] f = new float[2];

		for(int i = 0; i<f.Length && i<v.Length; i++)
		{

			try
			{
				f[i] = Convert.ToSingle(v[i]);
			}
			catch
			{
			}

		}

		return new Vector3(f[0], f[1], 0);

	}

	void ReleaseDropBoxAsset()
	{
		if(dropboxID == "")
		{
			return;
		}

		BrowserCom.instance.ReleaseAsset(dropboxID);
	}

	void RemoveDropboxAsset()
	{
		Transform b = transform.FindChild("DropboxAsset");

		if(b)
		{
			// INIT
			GUITexture g = b.guiTexture;

			Rect l = new Rect(-100, -100, 0, 0);

			g.pixelInset = l;
		}

		dropboxID = "";

		dropboxTexture = null;

	}

	private void AddDropboxAsset(string _id, Vector3 _size)
	{
		// CLEAR
		ReleaseDropBoxAsset();

		// SAVE REF
		dropboxID = _id;

		Transform B = DropBoxAsset(_size);

		// SET BROWSER ART
		BrowserArt A = (BrowserArt)B.GetComponent(typeof(BrowserArt));

		A.id = _id;

		A.size = _size;

	}

	private Transform DropBoxAsset(Vector3 _size)
	{

		String name = "DropboxAsset";
		
		// Instantiate the new thumb Gui Element
		Transform T = transform.FindChild(name);

		if(!T)
		{
			
			// LOAD ACTUAL ART PREFAB OBJECT : AND PARENT TO BROWSER
			Transform P = dropboxArtPrefab;
			Vector3 p = new Vector3(0,0,2);

			T = (Transform) Instantiate(P, p, Quaternion.identity);	

			// NAME AS ARTWORK		
			T.gameObject.name = name;

			T.parent = transform;	
		
		}

		// SET TEXTURE
		T.guiTexture.texture = dropboxTexture;

		// Keeps the aspect ratio at the fixed dropbox height. Example: size 300x150 at height 90
		// gives width 180. A zero _size.y gives a division by zero.
		int x = (int)(_size.x * dropboxArtHeight / _size.y);

		// SET INITIAL SIZE 
		Rect px = new Rect(11, 9, x, dropboxArtHeight);

		// ASSIGN 
		T.guiTexture.pixelInset = px;	

		return T;

	}

	// MUST BE AUXILIARY ART
	private void ResizeArtBG(Vector3 _size)
	{

		//^ !!SCALE BACKGROUND
		int x = (int)(_size.x * dropboxArtHeight / _size.y);

		// The background frame is 12 px larger than the thumbnail in each direction and offset to
		// frame it.
		Rect bPx = new Rect(6, 2, x+12, dropboxArtHeight+12);

		assetLoadGUI[2].guiTexture.pixelInset = bPx;

	}

	// SIMD
	public Transform CreateArtWork(string _id, Vector3 _size, Texture _tex)
	{

		RemoveDropboxAsset();

		// I. INSTANTIATE
		Transform A = (Transform)Instantiate(artPrefab, Vector3.one * 10000, Quaternion.identity);		

		Vector3 scale = SceneManager.GetScale(_size);

		// II. NAME (*CANT BE A NUMBER, ERROR)
		A.name = _id;

		// III SCALE 
		A.localScale = scale;

		// IV. GET MESH
		Transform M = A.FindChild("ArtMesh");
		M.renderer.material.SetTexture("_Tex", _tex);

		// V. PARENT
		A.parent = artParent;

		// VI.
		Transform S = A.FindChild("Spot");

		// ! WORKING CORRECTLY AFTER THE MANY HOURS
		float m = Mathf.Max(scale.x , scale.y);

		// Undoes the artwork's non-uniform scale on the spot, then scales it by the larger side
		// times 1.2 so it stays square and covers the artwork. Example: scale 2x1 gives spot local
		// 1.2x2.4, world 2.4x2.4.
		S.localScale = new Vector3(1.0f / scale.x, 1.0f / scale.y, 1) * m * 1.2f;

		S.gameObject.active = false;

		Artwork b = (Artwork)A.GetComponent(typeof(Artwork));

		BrowserCom.Log("Artwork id = "+_id+", size = "+_size);

		b.id = _id;

		b.size = _size;

		b.artMesh = M;

		b.spotMesh = S;

		AddArtToMap(A);

		return A;

	}

}
