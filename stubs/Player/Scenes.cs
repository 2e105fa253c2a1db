// Stand-in for the Unity project's scenes, prefabs and asset bundles, built in code. Each holds only what
// the scripts look up (shared/scene-lookups.md): one plain 20 x 20 room with walls and floor as box
// colliders, GUI textures at fixed places on a 1024 x 768 screen, blank art.
using UnityEngine;

static class Scenes {
	static Texture2D Tex(string name, int w = 32, int h = 32) {
		Texture2D t = new Texture2D(w, h);
		t.name = name;
		return t;
	}
	static GameObject Obj(string name, Transform parent = null, Vector3 pos = default(Vector3), int layer = 0) {
		GameObject g = new GameObject(name);
		g.layer = layer;
		g.transform.parent = parent;
		g.transform.localPosition = pos;
		g.transform.localRotation = Quaternion.identity;
		g.transform.localScale = Vector3.one;
		return g;
	}
	static T Add<T>(GameObject g) where T : Component { return (T)g.AddComponent(typeof(T)); }
	static GameObject Prefab(GameObject g) { Engine.MarkPrefab(g); return g; }
	static Transform Prefab(Component c) { return Prefab(c.gameObject).transform; }
	static void Bundle(string file, GameObject g) { Engine.assets[file] = Prefab(g); }

	// A box collider scaled by its transform, with a renderer if it is seen.
	static GameObject Box(string name, Transform parent, Vector3 pos, Vector3 scale, int layer, bool seen) {
		GameObject g = Obj(name, parent, pos, layer);
		g.transform.localScale = scale;
		Add<BoxCollider>(g);
		if (seen) Add<MeshRenderer>(g).sharedMaterial = new Material("");
		return g;
	}
	// A GUI texture at a viewport corner (vx, vy), placed by its pixel inset.
	static GUITexture Gui(string name, Transform parent, float x, float y, float w, float h, float z = 1, float vx = 0, float vy = 0) {
		GameObject g = Obj(name, parent);
		g.transform.position = new Vector3(vx, vy, z);
		g.transform.localScale = Vector3.zero;
		GUITexture t = Add<GUITexture>(g);
		t.texture = Tex(name, (int)w, (int)h);
		t.pixelInset = new Rect(x, y, w, h);
		return t;
	}
	static Btn Button(string name, Transform parent, float x, float y, Btn.Function f, int index, bool active) {
		Btn b = Add<Btn>(Gui(name, parent, x, y, 32, 32, 1, 0, 1).gameObject);
		b.function = f; b.btnIndex = index; b.isActive = active;
		b.over = Tex(name + "_over"); b.down = Tex(name + "_down"); b.inactive = Tex(name + "_inactive");
		return b;
	}
	static Mesh Quad(float y) {
		Mesh m = new Mesh();
		m.vertices = y == 0
			? new[] { new Vector3(-0.5f, -0.5f, 0), new Vector3(-0.5f, 0.5f, 0), new Vector3(0.5f, 0.5f, 0), new Vector3(0.5f, -0.5f, 0) }
			: new[] { new Vector3(-0.5f, y, -0.5f), new Vector3(-0.5f, y, 0.5f), new Vector3(0.5f, y, 0.5f), new Vector3(0.5f, y, -0.5f) };
		m.triangles = new[] { 0, 1, 2, 2, 3, 0 };
		return m;
	}

	// ---- the editor's first scene ----
	internal static void Editor() {
		GameObject smo = Obj("SceneManager");
		SceneManager sm = Add<SceneManager>(smo);
		sm.status = Add<GUIText>(Obj("Status", smo.transform, new Vector3(0.35f, 0.45f, 5)));
		sm.statusbg = Gui("StatusBg", smo.transform, 312, 360, 400, 12, 4);
		sm.statusbar = Gui("StatusBar", smo.transform, 312, 360, 0, 12, 5);
		Loading loading = Add<Loading>(Obj("Loading", smo.transform));
		loading.follow = sm.statusbg;
		loading.tex = new[] { Gui("Mark0", smo.transform, 0, 0, 8, 8, 6), Gui("Mark1", smo.transform, 0, 0, 8, 8, 6), Gui("Mark2", smo.transform, 0, 0, 8, 8, 6) };
		loading.ttl = Gui("LoadingTitle", smo.transform, 0, 0, 120, 16, 6);
		loading.col = Color.white;

		Transform art = Prefab(Artwork()).transform;
		Transform wall = Prefab(DynamicWall()).transform;
		sm.wallPrefab = wall;
		sm.staticWallPrefab = Prefab(Box("StaticWall", null, Vector3.zero, new Vector3(2, 3, 0.2f), 16, true)).transform;
		sm.art2DPrefab = art;
		sm.mapIndicators = Prefab(MapIndicators()).transform;
		sm.tourLinesMaterial = new Material("");
		sm.GUIVisitPrefab = Prefab(GUIVisit()).transform;
		sm.FPCPrefab = Prefab(FPC()).transform;
		sm.BuildCameraPrefab = Prefab(BuildCameras()).transform;
		sm.ManagerPrefab = Prefab(Managers(art)).transform;

		Bundle("DallerenBase.unity3d", Base());
		Bundle("DallerenMap.unity3d", Map());
		Bundle("DallerenSupport.unity3d", Support());
		Bundle("GUI.unity3d", GUI(wall));

		GameObject dl = Obj("DataLoader");
		Add<DataLoader>(dl).tout = Add<GUIText>(dl);
		Add<SocketListener>(Obj("SocketListener")).useSettingsSystem = true;
		GameObject bc = Obj("BrowserCom");
		bc.transform.position = new Vector3(0.01f, 0.99f, 5);
		Add<GUIText>(bc).enabled = false;
		Add<BrowserCom>(bc);
	}

	static GameObject Base() {
		GameObject b = Obj("DallerenBase");
		Add<MeshFilter>(Box("Floor", b.transform, new Vector3(0, -0.1f, 0), new Vector3(20, 0.2f, 20), 13, true)).mesh = Quad(0.5f);
		RoomWalls(Obj("Walls", b.transform).transform, 16, true);
		Obj("FPCOrigin", b.transform, new Vector3(0, 0.5f, -5));
		Obj("BuildCamOrigin", b.transform, new Vector3(0, 4, -2));
		Box("CameraBounds", b.transform, new Vector3(0, 4, 0), new Vector3(18, 1, 18), 2, false).collider.isTrigger = true;
		Add<MeshRenderer>(Obj("Backside", Obj("Backsides", b.transform).transform));
		Add<MeshRenderer>(Obj("Top", Obj("Hiddentop", b.transform).transform, new Vector3(0, 3, 0)));
		return b;
	}
	// The room's walls, 3 high round the floor.
	static void RoomWalls(Transform parent, int layer, bool seen) {
		Box("wall_n", parent, new Vector3(0, 1.5f, 10.1f), new Vector3(20.4f, 3, 0.2f), layer, seen);
		Box("wall_s", parent, new Vector3(0, 1.5f, -10.1f), new Vector3(20.4f, 3, 0.2f), layer, seen);
		Box("wall_e", parent, new Vector3(10.1f, 1.5f, 0), new Vector3(0.2f, 3, 20.4f), layer, seen);
		Box("wall_w", parent, new Vector3(-10.1f, 1.5f, 0), new Vector3(0.2f, 3, 20.4f), layer, seen);
	}
	static GameObject Map() {
		GameObject m = Obj("DallerenMap");
		Camera c = Add<Camera>(Obj("Camera_Map", m.transform, new Vector3(0, 30, 0)));
		c.transform.localRotation = Quaternion.Euler(90, 0, 0);
		c.orthographic = true;
		c.orthographicSize = 11;
		c.aspect = 1;
		c.enabled = false;
		return m;
	}
	static GameObject Support() {
		GameObject s = Obj("DallerenSupport");
		Transform hang = Obj("HangColliders", s.transform).transform;
		Face("hang_n", hang, new Vector3(0, 1.5f, 9.99f), new Vector3(20, 3, 0.02f), 180);
		Face("hang_s", hang, new Vector3(0, 1.5f, -9.99f), new Vector3(20, 3, 0.02f), 0);
		Face("hang_e", hang, new Vector3(9.99f, 1.5f, 0), new Vector3(20, 3, 0.02f), -90);
		Face("hang_w", hang, new Vector3(-9.99f, 1.5f, 0), new Vector3(20, 3, 0.02f), 90);
		RoomWalls(Obj("WallColliders", s.transform).transform, 22, false);
		Box("FloorHelpCollider", s.transform, new Vector3(0, -0.15f, 0), new Vector3(200, 0.2f, 200), 21, false);
		return s;
	}
	// A face art hangs on (layer 9), its forward pointing away from the wall.
	static void Face(string name, Transform parent, Vector3 pos, Vector3 scale, float yaw) {
		Box(name, parent, pos, scale, 9, false).transform.localRotation = Quaternion.Euler(0, yaw, 0);
	}

	static GameObject GUI(Transform wallPrefab) {
		GameObject gui = Obj("GUI");
		Add<GUIRoot>(gui);
		Transform root = gui.transform;
		Add<BtnPreventClickThrough>(Gui("Panel", root, 0, -130, 480, 130, 0.2f, 0, 1).gameObject);

		GameObject nav = Obj("Nav", root);
		GUILayout layout = Add<GUILayout>(nav);
		layout.xOff = 10; layout.yOff = -42; layout.dir = new Vector2(1, 0); layout.marg = 4;
		for (int i = 5; i >= 0; i--) Button("Nav" + i, nav.transform, 0, 0, Btn.Function.Navigation, i, true);
		Button("Pov", root, 240, -42, Btn.Function.Pov, 0, true);
		Button("Save", root, 280, -42, Btn.Function.Save, 0, true);
		Transform tour = Obj("Tour", root).transform;
		for (int i = 0; i < 4; i++) Button("Tour" + i, tour, 10 + 36 * i, -82, Btn.Function.GuidedTour, i, false);
		Transform buttons = Obj("Buttons", root).transform;
		for (int i = 0; i < 10; i++) {
			GUIButtons b = Add<GUIButtons>(Gui("Button" + i, buttons, 10 + 36 * i, -122, 32, 32, 1, 0, 1).gameObject);
			b.i = i;
			b.tex = new[] { Tex("guides_off"), Tex("guides_on") };
		}
		Add<AddWall>(Gui("AddWall", root, 320, -42, 32, 32, 1, 0, 1).gameObject).WallPrefab = wallPrefab;
		BtnStates help = Add<BtnStates>(Gui("Help", root, 360, -42, 32, 32, 1, 0, 1).gameObject);
		help.over = Tex("help_over"); help.down = Tex("help_down");
		BtnStates grid = Add<BtnStates>(Gui("Grid", root, 400, -42, 32, 32, 1, 0, 1).gameObject);
		grid.toggleBtn = true; grid.over = Tex("grid_over"); grid.toggle = Tex("grid_toggle"); grid.overToggled = Tex("grid_over_toggled");
		Add<Minimap>(Gui("Minimap", root, -210, -210, 200, 200, 1, 1, 1).gameObject);

		GUITexture palette = Gui("ColorPicker", root, -308, 8, 48, 48, 1.5f, 1, 0);
		palette.texture = (Texture)UnityEngine.Resources.Load("palette", typeof(Texture2D));
		ColorPicker cp = Add<ColorPicker>(palette.gameObject);
		cp.colorDrop = Tex("drop", 16, 16);
		cp.highlight = Gui("Highlight", palette.transform, 10, 10, 13, 13, 1.6f);

		AssetBrowser ab = Add<AssetBrowser>(Obj("AssetBrowser", root));
		ab.bg = Tex("strip_bg", 1024, 100); ab.scrollHandle = Tex("scroll_handle", 64, 16); ab.scrollBg = Tex("scroll_bg", 1024, 16);
		ab.marg = new Vector2(8, 8);
		GUITexture thumb = Gui("ArtAsset", null, 0, 0, 10, 10);
		Add<BrowserArt>(thumb.gameObject).size = new Vector3(100, 100, 0.1f);
		ab.ArtAssetPrefab = Prefab(thumb);

		GUITexture dropBg = Gui("FIND_art_bg", root, 6, 2, 100, 100, 0.5f);
		Gui("FIND_ttl_art", root, 6, 0, 100, 16, 0.5f);
		Add<FollowPixelRect>(Gui("FIND_art_invalid", root, 0, 0, 32, 32, 0.6f).gameObject).follow = dropBg;
		GameObject marks = Obj("FIND_art_loading", root);
		Loading l = Add<Loading>(marks);
		l.follow = dropBg;
		l.tex = new[] { Gui("Mark0", marks.transform, 0, 0, 8, 8, 0.7f), Gui("Mark1", marks.transform, 0, 0, 8, 8, 0.7f), Gui("Mark2", marks.transform, 0, 0, 8, 8, 0.7f) };
		l.col = Color.white;

		GameObject pause = Obj("FIND_Pause", root);
		Add<Pause>(Gui("PauseScreen", pause.transform, 0, 0, 1024, 768, 10).gameObject);
		Add<TextForGUI>(Add<GUIText>(Obj("PauseText", pause.transform, new Vector3(0.3f, 0.6f, 11))).gameObject);

		Add<FramePicker>(Obj("FramePicker", root)).frames = new[] { Prefab(Frame("Frame0")), Prefab(Frame("Frame1")) };
		return gui;
	}
	static Frame Frame(string name) {
		Frame f = Add<Frame>(Obj(name));
		f.root = f.transform;
		f.frameRenderer = Add<MeshRenderer>(Obj("FrameMesh", f.transform));
		f.corners = new Transform[4];
		for (int i = 0; i < 4; i++) f.corners[i] = Obj("Corner" + i, f.transform).transform;
		return f;
	}

	static GameObject Artwork() {
		GameObject a = Obj("Artwork", null, Vector3.zero, 8);
		a.tag = "Artwork";
		Add<BoxCollider>(a).size = new Vector3(1, 1, 0.02f);
		Add<Artwork>(a);
		GameObject mesh = Obj("ArtMesh", a.transform, Vector3.zero, 8);
		Add<MeshFilter>(mesh).mesh = Quad(0);
		Add<MeshRenderer>(mesh);
		Add<MeshRenderer>(Obj("Spot", a.transform, new Vector3(0, 0, -0.5f)));
		return a;
	}
	static GameObject DynamicWall() {
		GameObject w = Box("DynamicWall", null, Vector3.zero, new Vector3(2, 3, 0.2f), 23, true);
		WallTool wt = Add<WallTool>(w);
		GameObject handle = Box("ScaleHandle", null, Vector3.zero, Vector3.one, 0, true);
		handle.collider.isTrigger = true;
		Add<ScaleHandle>(handle);
		wt.scaleHandle = Prefab(handle).transform;
		GUITexture close = Gui("CloseBtn", null, 0, 0, 16, 16, 4);
		Add<DestroyWall>(close.gameObject);
		wt.closeBtnPrefab = Prefab(close);
		GUITexture lockBtn = Gui("LockBtn", null, -20, 0, 16, 16, 4);
		Add<LockBtn>(lockBtn.gameObject);
		wt.lockBtnPrefab = Prefab(lockBtn);
		// Just inside the wall's faces, so a click meets the wall first.
		Face("aw_back", w.transform, new Vector3(0, 0, 0.44f), new Vector3(1, 1, 0.1f), 0);
		Face("aw_front", w.transform, new Vector3(0, 0, -0.44f), new Vector3(1, 1, 0.1f), 180);
		Face("aw_left", w.transform, new Vector3(-0.44f, 0, 0), new Vector3(1, 1, 0.1f), -90);
		Face("aw_right", w.transform, new Vector3(0.44f, 0, 0), new Vector3(1, 1, 0.1f), 90);
		return w;
	}
	static GameObject MapIndicators() {
		GameObject m = Obj("MapIndicators");
		ParticleEmitter art = Add<ParticleEmitter>(Obj("ArtOnMap", m.transform));
		art.minSize = 0.3f; art.maxSize = 0.6f;
		ParticleEmitter guide = Add<ParticleEmitter>(Obj("GuidePointsOnMap", m.transform));
		guide.minSize = 0.3f; guide.maxSize = 0.8f;
		Add<MeshRenderer>(Obj("MouseOnMap", m.transform, new Vector3(0, 200, 0)));
		Obj("FPCTarget", m.transform);
		return m;
	}
	static GameObject GUIVisit() {
		GameObject v = Obj("GUIVisit");
		Transform tour = Obj("FIND_TourButtons", v.transform).transform;
		Button("Prev", tour, 10, -82, Btn.Function.GuidedTour, 0, true);
		Button("Next", tour, 46, -82, Btn.Function.GuidedTour, 1, true);
		Gui("FIND_tll_Tour", v.transform, 10, -100, 100, 16, 1, 0, 1);
		for (int i = 0; i < 6; i++) Button("Nav" + i, v.transform, 10 + 36 * i, -42, Btn.Function.Navigation, i, true);
		return v;
	}
	// What the cameras show: not the hanging checks (12), the wall-drag helpers (18) or drag planes (20).
	const int Seen = ~(1 << 12 | 1 << 18 | 1 << 20);
	static GameObject FPC() {
		GameObject f = Obj("SimpleFPC");
		CharacterController cc = Add<CharacterController>(f);
		cc.height = 1.8f; cc.radius = 0.3f;
		Add<FPCSimpleWalker>(f);
		GameObject cam = Obj("FPC Camera", f.transform, new Vector3(0, 0.7f, 0));
		Add<Camera>(cam).cullingMask = Seen;
		Add<GLDrawing>(cam);
		return f;
	}
	static GameObject BuildCameras() {
		GameObject b = Obj("BuildCameras");
		GameObject bird = Obj("Camera_Birdseye", Obj("Camera_Birdseye_mover", b.transform, new Vector3(0, 4, 0)).transform, new Vector3(0, 18, -30));
		bird.transform.localRotation = Quaternion.Euler(34.5f, 0, 0);
		Camera bc = Add<Camera>(bird);
		bc.fieldOfView = 30; bc.cullingMask = Seen;
		Add<GLDrawing>(bird);
		GameObject t = Obj("Camera_Transition", b.transform);
		Camera tc = Add<Camera>(t);
		tc.enabled = false; tc.depth = 1; tc.cullingMask = Seen;
		Add<GLDrawing>(t);
		return b;
	}
	static GameObject Managers(Transform artPrefab) {
		GameObject m = Obj("Managers");
		Add<CameraManager>(m);
		HangTool h = Add<HangTool>(m);
		Add<FrameTool>(m);
		GUITexture drag = Gui("DragArt", m.transform, 0, 0, 90, 90, 3);
		Gui("Border", drag.transform, 0, 0, 106, 106, 2.9f);
		drag.gameObject.SetActiveRecursively(false);
		h.dragArt = drag.transform;
		h.artPrefab = artPrefab;
		h.artParent = Obj("Art", m.transform).transform;
		GameObject helper = Check("HangHelper", m.transform);
		helper.transform.position = Vector3.up * 10000;
		Add<ObstacleCheck>(helper);
		h.hangHelper = helper.transform;
		h.helperParent = Obj("Helpers", m.transform).transform;
		h.comboParent = Obj("Combos", m.transform).transform;
		h.hangCheckPrefab = Prefab(Add<HangHelper>(Check("HangCheck", null)));
		GameObject combo = Check("ComboCheck", null);
		Add<Combo>(combo);
		h.comboCheckPrefab = Prefab(Add<HangHelper>(combo));
		GUITexture dropArt = Gui("DropboxArt", null, 0, 0, 90, 90, 2);
		Add<BrowserArt>(dropArt.gameObject);
		h.dropboxArtPrefab = Prefab(dropArt);
		h.DEVTex = Tex("DEV_Asset", 200, 100);
		h.guildeLineMaterial = new Material("");
		return m;
	}
	// A trigger box on layer 12 for the hanging tool's checks.
	static GameObject Check(string name, Transform parent) {
		GameObject g = Obj(name, parent, Vector3.zero, 12);
		Add<BoxCollider>(g).isTrigger = true;
		Add<Rigidbody>(g).isKinematic = true;
		Add<MeshRenderer>(g);
		return g;
	}

	// ---- the display client's scene ----
	internal static void Display() {
		GameObject building = Obj("DallerenBase");
		Transform walls = Obj("walls", Obj("Meshes", building.transform).transform).transform;
		foreach (string n in new[] { "wall_n", "wall_s", "wall_e", "wall_w" }) Add<MeshRenderer>(Obj(n, walls));
		Obj("ArtRoot");
		GameObject artPrefab = Obj("DisplayArt");
		Add<MeshRenderer>(Obj("ArtMesh", artPrefab.transform));
		SocketAction action = Add<SocketAction>(Obj("Display"));
		action.artPrefab = Prefab(artPrefab).transform;
		GameObject cam = Obj("DisplayCamera", null, new Vector3(0, 1.6f, -8));
		cam.tag = "MainCamera";
		Add<CameraMover>(cam).building = building;
		SocketListener sl = Add<SocketListener>(Obj("SocketListener"));
		sl.useSettingsSystem = true;
		sl.target = action.gameObject;
	}

	// ---- the tools, each on an object wired as its fields need ----
	internal static void Tools() {
		Add<DEV_FPS>(Add<GUIText>(Obj("FPS")).gameObject);
		Add<DEV_FPS>(Obj("NoText"));
		GameObject main = Obj("MainCamera", null, new Vector3(0, 1, -10));
		main.tag = "MainCamera";
		Add<Camera>(main);
		Add<LargeScreenshot>(main).rt = new RenderTexture[0];
		Camera c0 = Add<Camera>(Obj("Cam0", null, new Vector3(-5, 1, 0))), c1 = Add<Camera>(Obj("Cam1", null, new Vector3(5, 2, 0)));
		c1.transform.rotation = Quaternion.Euler(0, 90, 0);
		CameraTransition ct = Add<CameraTransition>(Obj("Transition"));
		ct.camera0 = c0.transform; ct.camera1 = c1.transform;
		Add<MoveIt>(Obj("Swinger", null, new Vector3(1, 0, 0)));
		Add<LookAtSingleAxis>(Obj("Looker", null, new Vector3(3, 0, 0)));
		GameObject swap = Obj("Swap");
		Add<MeshRenderer>(swap);
		Add<MeshRenderer>(Obj("SwapChild", swap.transform));
		Material mat = new Material("");
		mat.name = "Swapped";
		Add<SwapAllMaterials>(swap).mat = mat;
		Add<DEVLerpToTarget>(Gui("Lerper", null, 0, 0, 16, 16).gameObject);
		GameObject liner = Obj("Liner");
		Add<LineRenderer>(liner);
		Add<DEVLineSize>(liner).guildeLineMaterial = new Material("");
		GameObject mesh = Obj("CloseMesh", null, new Vector3(0, 0, 5));
		Add<MeshFilter>(mesh).mesh = Quad(0);
		CloseCheck cc = Add<CloseCheck>(Obj("Closer", null, new Vector3(0.4f, 0.3f, 5)));
		cc.meshTransform = mesh.transform;
		cc.lineEnd01 = Obj("LineEnd01", null, new Vector3(-1, -1, 5)).transform;
		cc.lineEnd02 = Obj("LineEnd02", null, new Vector3(1, -1, 5)).transform;
		GameObject clipper = Obj("Clip", null, new Vector3(2, 0, 0));
		clipper.transform.localScale = new Vector3(4, 1, 1);
		Add<ClipObject>(clipper).clipTexture = Tex("clip");
		Camera projector = Add<Camera>(Obj("ClipProjector"));
		projector.orthographic = true; projector.enabled = false;
		Add<ClipObjectProjector>(projector.gameObject).clipTexture = Tex("projected");
		Add<InstantiateResource>(Obj("Downloader"));
		Add<StreamAdditiveScene>(Obj("Streamer")).guiOffset = 60;
		Engine.assets["SampleBase.unity3d"] = Prefab(Box("SampleBase", null, Vector3.zero, Vector3.one, 0, true));
		Engine.assets["packed_resource.unity3d"] = Prefab(Obj("PackedResource"));
		GameObject additive = Obj("AdditiveScene");
		Box("AdditiveCube", additive.transform, Vector3.zero, Vector3.one, 0, true);
		Engine.assets["packed_resource.unity3d/AdditiveScene"] = Prefab(additive);
	}
}
