/*
 * Builds a 3D exhibition space at runtime by downloading asset bundles one after another,
 * parenting them under a "Space" root, spawning a first-person controller (plus cameras and
 * managers in build mode), then letting DataManager fill the scene and enabling or hiding GUI
 * parts by mode. One persistent instance drives an on-screen progress bar from whichever WWW
 * download is current, which Update polls each frame. Artwork is fetched separately: each texture
 * is downloaded in turn, turned into a framed plane, announced over a socket in one space and, in
 * build mode, attached to a matching wall. The public statics space, mode, id and xmlUrl are set
 * by InitScene and ParseURLArgs.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic; // List<T>

public class SceneManager : MonoBehaviour {

	public Transform wallPrefab;
	public Transform staticWallPrefab;
	public Transform art2DPrefab;
	public Transform mapIndicators;
	public Material tourLinesMaterial;
	public GUIText status;
	public GUITexture statusbar;
	public GUITexture statusbg;
	public Transform GUIVisitPrefab;
	public Transform FPCPrefab;
	public Transform BuildCameraPrefab;
	public Transform ManagerPrefab;
	private WWW download;
	static public string space;
	static public Mode mode;
	public static string id;
	static public string xmlUrl = "";
	static public Camera FPCCamera;
	private string statusTxt = "";
	private Rect progressRect;
	private int wMax;
	private bool err;
	private Transform root;
	public GameObject wallColliders,
					  wallOutsideCollider,
					  pauseScreen;
	private ParticleEmitter pe;

	// SINGLETON
	private static SceneManager s_Instance = null;
	/// <summary>
	/// Lazily finds the first SceneManager in the scene and caches it; it yields null if none
	/// exists, and OnApplicationQuit clears the cache.
	/// </summary>
	public static SceneManager instance {
		get {
			if (s_Instance == null) {
				s_Instance = FindObjectOfType(typeof(SceneManager)) as SceneManager;
			}

			return s_Instance;
		}
	}

	void OnApplicationQuit() {
		// release reference on exit
		s_Instance = null;
	}

	void Start() {
		Support.pressed = false;
		// Keeps this manager and its coroutines alive across level loads.
		DontDestroyOnLoad(gameObject);
		progressRect = statusbg.pixelInset;
		// progressRect starts as a copy of the background's inset so the bar lines up with it, and
		// wMax is the full bar width in pixels.
		wMax = (int)statusbg.pixelInset.width;
	}

	void Update() {
		if (download != null) {
			// progress runs 0 to 1, so 0.437 shows "43%" after the truncating cast and sets the
			// bar to 0.437 of wMax. This only runs while a download is set.
			int idx = (int)(download.progress*100);
			status.text = statusTxt + idx + "%";
			progressRect.width = (download.progress*wMax);
			statusbar.pixelInset = progressRect;
		}
	}

	public void InitScene(string _space, Mode _mode) {
		space = _space;
		mode = _mode;
		// The coroutine is started by name so it can be passed a single argument.
		StartCoroutine("CreateScene", false);
	}

	public void InitScene(bool _content) {
		if (_content) {
			// Content mode takes the space from the loaded scene data instead of the static field.
			space = DataManager.sceneData.space;
			StartCoroutine("CreateScene", true);
		} else {
			// Falls back to the "dalleren" space when no space has been set.
			if (string.IsNullOrEmpty(space)) space = "dalleren";
			StartCoroutine("CreateScene", false);
		}
	}

	IEnumerator CreateScene(bool _loadcontent) {
		BrowserCom.Log("Create Scene: (" + space + ", " + mode + ")");
		// PreScene must run first because it creates the root that the downloaded bundles are
		// parented to.
		PreScene();
		yield return StartCoroutine("DownloadResources");
		download = null;

		// A failed bundle stops scene creation here, leaving the error text that
		// AssetBundleDownloadError wrote in the status line.
		if (err) yield break;

		status.text = "forbereder scene";

		InstantiateFPC();

		if (mode == Mode.build) {
			// Each yield of 0 waits one frame between instantiation steps.
			yield return 0;
			InstantiateBuildCameras();
			yield return 0;
			InstantiateBuildManagers();
		}
		yield return 0;
		// BuildScene runs before PostScene, which reads DataManager.sceneData.tour.
		DataManager.BuildScene();
		PostScene();
	}

	void PreScene() {
		GameObject tour = new GameObject("GuidedTour");
		GuidedTour gt = (GuidedTour)tour.AddComponent(typeof(GuidedTour));
		gt.guideLinesMaterial = tourLinesMaterial;
		Transform mapIndicatorsT = (Transform)Transform.Instantiate(mapIndicators);
		mapIndicatorsT.name = "MapIndicators";
		root = new GameObject("Space").transform;
	}

	/// <summary>
	/// Visit mode hides the tour buttons and tour label when the tour is null or empty; build and
	/// remix modes hide the pause screen instead. Afterwards every direct child of this manager and
	/// the wall collider objects, when found, are deactivated.
	/// </summary>
	void PostScene() {
		if (mode == Mode.visit) {
			Transform guiVisitI = (Transform)Transform.Instantiate(GUIVisitPrefab);
			guiVisitI.name = "GUIVisit";
			if (DataManager.sceneData.tour == null) {
				Transform ttlg = guiVisitI.Find("FIND_TourButtons");
				ttlg.gameObject.SetActiveRecursively(false);
				ttlg = guiVisitI.Find("FIND_tll_Tour");
				ttlg.gameObject.active = false;
			} else if (DataManager.sceneData.tour.Length == 0) {
				Transform ttlg = guiVisitI.Find("FIND_TourButtons");
				ttlg.gameObject.SetActiveRecursively(false);
				ttlg = guiVisitI.Find("FIND_tll_Tour");
				ttlg.gameObject.active = false;
			}
		} else {
			// GameObject.Find only returns active objects, so "FIND_Pause" must still be active
			// here.
			pauseScreen = GameObject.Find("FIND_Pause");
			pauseScreen.SetActiveRecursively(false);
		}

		foreach (Transform g in transform) g.gameObject.active = false;

		wallColliders = GameObject.Find("WallColliders");
		wallOutsideCollider = GameObject.Find("FloorHelpCollider");
		if (wallColliders) wallColliders.SetActiveRecursively(false);
		if (wallOutsideCollider) wallOutsideCollider.SetActiveRecursively(false);
	}

	IEnumerator DownloadResources() {
		// Bundle names are this capitalized space plus a suffix such as "Base.unity3d"; this local
		// id hides the static id.
		string id = Support.Capitalize(space);
		download = DownloadResource(id+"Base.unity3d");
		yield return download;
		if (download.error != null) { AssetBundleDownloadError(download.error); yield break; }
		InstantiateBundle((GameObject)download.assetBundle.mainAsset, "Base", root);

		download = DownloadResource(id+"Map.unity3d");
		yield return download;
		if (download.error != null) { AssetBundleDownloadError(download.error); yield break; }
		InstantiateBundle((GameObject)download.assetBundle.mainAsset, "Map", root);

		// Visit mode needs only Base and Map; other modes also load Support and the shared GUI
		// bundle, which stays at the scene root.
		if (mode == Mode.visit) { yield break; }

		download = DownloadResource(id + "Support.unity3d");
		yield return download;
		if (download.error != null) { AssetBundleDownloadError(download.error); yield break; }
		InstantiateBundle((GameObject)download.assetBundle.mainAsset, "Support", root);

		download = DownloadResource("GUI.unity3d");
		yield return download;
		if (download.error != null) { AssetBundleDownloadError(download.error); yield break; }
		InstantiateBundle((GameObject)download.assetBundle.mainAsset, "GUI", null);
	}

	/// <summary>
	/// Web players read the bundles from Resources next to the player data, other platforms from
	/// Resources in the project folder.
	/// </summary>
	WWW DownloadResource(string _resource) {
		// Sets the label that Update puts in front of the percentage while this download runs.
		statusTxt = GetDescriptFromResourceName(_resource);
		_resource = "Resources/" + _resource;

		if (Application.platform == RuntimePlatform.OSXWebPlayer ||
			Application.platform == RuntimePlatform.WindowsWebPlayer) {
			return new WWW(Application.dataPath + "/" + _resource);
		} else {
			// The "/../" steps out of the data folder to reach the Resources folder beside it.
			return new WWW("file://" + Application.dataPath + "/../" + _resource);
		}
	}

	void InstantiateBundle(GameObject _mainAsset, string _name, Transform _parent) {
		GameObject tmp = (GameObject)Instantiate(_mainAsset);
		tmp.name = _name;
		tmp.transform.parent = _parent;
	}

	/// <summary>
	/// Needs an object named "BuildCamOrigin" from the loaded bundles; the birdseye mover copies
	/// its position and rotation.
	/// </summary>
	void InstantiateBuildCameras() {
		Transform cameras = (Transform)Transform.Instantiate(BuildCameraPrefab);
		Transform buildOrigin = GameObject.Find("BuildCamOrigin").transform;
		Transform bird = cameras.FindChild("Camera_Birdseye_mover");
		bird.position = buildOrigin.position;
		bird.rotation = buildOrigin.rotation;
		cameras.name = "BuildCameras";
	}

	void InstantiateBuildManagers() {
		Transform managers = (Transform)Transform.Instantiate(ManagerPrefab);
		managers.name = "Managers";
	}

	void InstantiateFPC() {
		Vector3 origin;
		Quaternion rotation;
		Support.FPCOrigin(out origin, out rotation);

		Transform FPC = (Transform)Transform.Instantiate(FPCPrefab, origin, rotation);
		FPC.name = "SimpleFPC";
		CharacterController cc = (CharacterController)FPC.GetComponent(typeof(CharacterController));
		FPCCamera = FPC.FindChild("FPC Camera").camera;
		// Lifts the controller by 0.55 of its height, so a height of 2 raises it 1.1 units above
		// the origin.
		FPC.position += Vector3.up*cc.height*0.55f;
	}

	public void LoadContent(string _txt) {
		BrowserCom.Log(_txt);
		ParseURLArgs(_txt);
		DataManager.LoadData(xmlUrl); 		// Then load XML
	}

	public void LoadAndPlaceArtwork(DataManager.ArtData[] _art) {
		// The map emitter must be found before the coroutine starts because CreateArtwork emits
		// into it.
		pe = GameObject.Find("ArtOnMap").particleEmitter;
		BrowserCom.Log("SceneManager.LoadAndPlaceArtwork()");
		StartCoroutine("LoadAndPlace", _art);
	}

	/// <summary>
	/// Downloads run one at a time; a failed download is logged and skipped, and the remaining
	/// artworks still load.
	/// </summary>
	IEnumerator LoadAndPlace(DataManager.ArtData[] _art) {
		BrowserCom.Log( "Load & Place Artwork COROUTINE");
		ArrayList topWalls = new ArrayList();
		if (mode == Mode.build) topWalls = Support.GetAllArtwalls();
		int artsize = _art.Length;
		for (int i=0; i<artsize; i++) {
			DataManager.ArtData ad = _art[i];
			BrowserCom.Log("Add artwork. ID: " + ad.id + ", SIZE: " + ad.size);
			WWW w = new WWW(GetArtworkURL(ad.id));
			yield return w;
			if (w.error != null) {
				BrowserCom.Log("Asset falied: " + w.error);
				continue;
			}

			BrowserCom.Log("Asset downloaded");
			Transform tmpArt = CreateArtwork(ad, w.texture);
			Artwork tmpArtScr = (Artwork)tmpArt.GetComponent(typeof(Artwork));

			// INFORM OTHER CLIENTS
			if (space=="dalleren") {
				float rot = ad.rotation.eulerAngles.y;
				Vector3 scale = GetScale(ad.size);
				// Scale is sent in metres, so a size of (120, 80, 5) becomes "1.2x0.8x1".
				string s = scale.x + "x" + scale.y + "x" + scale.z;
				string p = ad.position.x + "x" + ad.position.y + "x" + ad.position.z;
				SocketListener.Send("Artwork:" + ad.id + ":" + p + ":" + s + ":" + rot);
			}

			// MATCH TO WALL IF IN EDIT MODE
			if (mode == Mode.build) {
				// An artwork joins the first wall with the identical rotation whose collider
				// bounds lie under 0.25 squared distance, that is within 0.5 units, of the
				// artwork.
				foreach (Transform t in topWalls) {
					if (ad.rotation == t.rotation) {
						if (t.collider.bounds.SqrDistance(tmpArt.position) < 0.25f) {
							tmpArtScr.wall=t;
							t.parent.SendMessage("AddArt", tmpArt, SendMessageOptions.DontRequireReceiver);
							break;
						}
					}
				}
				// Called with whatever wall the loop assigned.
				HangTool.instance.AddGuideline(tmpArt, tmpArtScr.wall);
			}

			BrowserCom.instance.HideAsset(ad.id);
		}

		// Waits a frame after the last artwork before reordering the map markers, and only when a
		// HangTool exists.
		yield return 0;
		if (HangTool.instance)
			HangTool.instance.ReorderArtOnMap();

		BrowserCom.Log("Art placed. COROUTINE finished");
	}

	Transform CreateArtwork(DataManager.ArtData _art, Texture _tex) {
		Transform tmpArt = (Transform)Transform.Instantiate(art2DPrefab, _art.position, _art.rotation);
		tmpArt.localScale = GetScale(_art.size);
		Artwork tmpArtScr = (Artwork)tmpArt.GetComponent(typeof(Artwork));
		tmpArtScr.id = _art.id;
		tmpArtScr.size = _art.size;
		Transform mesh = tmpArt.FindChild("ArtMesh"); 
		// The downloaded texture goes into the "_Tex" property of the ArtMesh material.
		mesh.renderer.material.SetTexture("_Tex", _tex);
		tmpArt.name = _art.id;
		
		Transform tmpSpot = tmpArt.FindChild("Spot");	tmpArtScr.spotMesh = tmpSpot;	tmpArtScr.ToggleSpotlight(_art.spot);
		
		// Emits a motionless map marker at the artwork with infinite energy, so it does not
		// expire.
		pe.Emit(_art.position, Vector3.zero, pe.minSize, Mathf.Infinity, Color.white);
		if (HangTool.instance)
			tmpArt.parent = HangTool.instance.artParent;
		
		return tmpArt;
	}

	/// <summary>
	/// A size of (120, 80, 4) cm returns (1.2, 0.8, 1); depth is always replaced by 1.
	/// </summary>
	static public Vector3 GetScale(Vector3 _s) {
		// 100cm = 1unity unit, 2D plane is 2x2 but we want to be able to see both sides
		_s *= 0.01f;	// from cm to m;
		_s.z = 1;
		return _s;
	}

	static public string GetArtworkURL(string _filename) {
		return GetArtworkURL(_filename, 512, 512);
	}

	/// <summary>
	/// GetArtworkURL("abc") returns "/getasset/ws/abc/512/512", a path relative to the current
	/// host.
	/// </summary>
	static public string GetArtworkURL(string _filename, int _w, int _h) {
		return "/getasset/ws/" + _filename + "/" + _w + "/" + _h;
	}

	/// <summary>
	/// Matches by substring in the order shown; any other name gets the generic label.
	/// </summary>
	string GetDescriptFromResourceName(string _resource) {
		if (_resource.IndexOf("Base.unity3d") != -1) return "henter 3d modeller & teksturer\n";
		if (_resource.IndexOf("Support.unity3d") != -1) return "henter øvrige objekter\n";
		if (_resource.IndexOf("Map.unity3d") != -1) return "henter oversigtskort\n";
		if (_resource.IndexOf("GUI.unity3d") != -1)	return "henter gui\n";
		return "henter data ";
	}

	/// <summary>
	/// "edit" anywhere in the text selects build mode. xmlUrl and id both take the last path
	/// segment, so "/x/edit/42" gives build, "42" and "42". Clearing space lets InitScene(false)
	/// fall back to "dalleren".
	/// </summary>
	private void ParseURLArgs(string _txt) {
		xmlUrl = GetExhibitionIDFromArgs(_txt);
		if (_txt.IndexOf("edit") != -1) {
			mode = Mode.build;
		} else {
			mode = Mode.visit;
		}
		space = "";
		string[] sp = _txt.Split('/');
		id = sp[sp.Length-1];
		BrowserCom.Log("Parsed args: space ->" + space + ", mode ->" + mode);
	}
	
	string GetExhibitionIDFromArgs(string _txt) {
		string[] sp = _txt.Split('/');
		return sp[sp.Length-1];
	}

	void AssetBundleDownloadError(string _err) {
		status.text = "Fejl ved Asset bundle: " + _err;
		BrowserCom.Log("Error downloading Asset bundle: " + _err);
		// CreateScene checks this flag once the downloads end.
		err = true;
	}

	/// <summary>
	/// remix takes the same branches as build wherever the code only tests for visit.
	/// </summary>
	public enum Mode { visit, build, remix}
}
