/*
 * Holds the scene layout in the static sceneData and converts it between live GameObjects and XML.
 * SaveData runs BuildData to gather wall colours, dynamic walls, artwork and tour points, then in
 * the web player serialises them to whitespace-stripped XML for the DataLoader. Elsewhere it only
 * takes a screenshot. LoadData has the DataLoader fetch from the server, whose callback
 * deserialises into sceneData, or reads a local file and calls BuildScene directly. BuildScene
 * recreates colours, walls, tour and art from a SpaceData, and init finds the DataLoader that both
 * paths use.
 */
using UnityEngine;
using System.Collections;
using System.Xml;
using System.Xml.Serialization;
using System.IO;
using System.Text.RegularExpressions;

public class DataManager : MonoBehaviour {
    // type 2d or 3d
    [System.Serializable]
    public enum Type{_2D, _3D, _PROJ};

    [System.Serializable]
    public struct ArtData {
        /// <summary>
        /// Serialised with the scene XML and handed to SceneManager.LoadAndPlaceArtwork on load.
        /// </summary>
        public string id;
        public Vector3 position;
        public Vector3 scale;
        public Quaternion rotation;
        public int frame;
        public Vector3 size;
        public bool spot;
        public Type type;
        public ArtData(GameObject _go, string _id, int _frame, bool _spot, Type _type, Vector3 _size) {
            // Stores world position and rotation but local scale.
            position = _go.transform.position;
            scale = _go.transform.localScale;
            rotation = _go.transform.rotation;
            id = _id;
            frame = _frame;
            spot = _spot;
            type = _type;
            size = _size; // used for the wall._cubeCreator !! (notice no frame !)
        }
    }

    [System.Serializable]
    public struct WallData {
        public Vector3 position;
        public Vector3 scale;
        public Quaternion rotation;
        public Color color;
        public WallData(GameObject _go) {
            position = _go.transform.position;
            scale = _go.transform.localScale;
            rotation = _go.transform.rotation;
            // Reads the material colour, so each saved wall needs a renderer.
            color = _go.renderer.material.color;
        }
    }
    [System.Serializable]
    public struct SpaceData {
        public string id;
        public string space;
        public int lightMode;
        /// <summary>
        /// A default SpaceData leaves every array null, and BuildScene checks each one before use.
        /// </summary>
        public TourData[] tour;
        public WallData[] walls;
        public ArtData[] art;
        public ColorData[] colors;

    }

	[System.Serializable]
	public struct ColorData {
		/// <summary>
		/// Names the GameObject whose colour this is; BuildScene finds it again with
		/// GameObject.Find, so a missing name is skipped and a shared name colours only the object
		/// Find returns.
		/// </summary>
		public string name;
		public Color color;
		
		public ColorData(string _name, Color _c)
		{
			name = _name;
			color = _c;
		}
	}
		
    [System.Serializable]
    public struct TourData {
        public Vector3 position;
        public Quaternion rotation;
        public int audio;
        public string comment;
    }



    public static SpaceData sceneData;
    public static bool inited = false;
    public static DataLoader dl;

    public static void SaveData() {
        /*
    Serializeable data in XML format
    <SpaceData>
        <ArtData>
            every type of art in array
        </ArtData>
        <WallData>
            position / rotation / scale
        </WallData>
        <TourData>
            position and rotation in array
        </TourData>
        </SpaceData>
            */
		BrowserCom.Log("DataManager.SaveData()");
        // The xmlUrl is used as the id suffix of the server URL and as the PNG file name.
        string _filename = SceneManager.xmlUrl;
        BuildData();
        if(!inited) {
            init();
        }
        // Outside the web player no XML is written; only the screenshot coroutine runs, and it
        // saves SavedScreen.png.
        if(_inBrowser()) {
            BrowserCom.Log(" with filename -> " + _filename);
            string xmlStr = SerializeToXmlString(sceneData);
            dl.SaveSpaceDataToServer(xmlStr, _filename);
        }
        else {
            dl.StartCoroutine("TakeScreenshot");
        }
    }

    public static void LoadData(string _filename) {
		BrowserCom.Log("DataManager.LoadData() -> " + _filename);
		
        if(!inited) {
            init();
        }
        if(_inBrowser()) {
			BrowserCom.Log("Loading data from Server...");
            dl.LoadSpaceDataFromServer(_filename);
        }
        else {
			BrowserCom.Log("Loading data from File...");
            // A missing file yields an empty SpaceData, and BuildScene then skips every null
            // array.
            SpaceData inData = DeSerializeFromXmlFile(Application.dataPath + "/../Data/" + _filename);
            BuildScene(inData);
        }
    }

    public static void BuildData() {
		BrowserCom.Log("DataManager.BuildData()");
		
        sceneData.id = SceneManager.id;
        // Lowercased, so a space named Dalleren is saved as dalleren.
        sceneData.space = SceneManager.space.ToString().ToLower();

		// store all wall's color!!
		ArrayList children = new ArrayList();
		// Collects Transforms on layer 16 under the Base object; the cast below requires each
		// entry to be a Transform.
		Support.FindWithLayer(GameObject.Find("Base").transform,16, ref children);
		GameObject[] walls = new GameObject[children.Count];
		for (int i = 0; i < children.Count; i++) {
		walls[i] = ((Transform)children[i]).gameObject;
		}
		
		StoreWallColor(walls);


        // store walls
        StoreWalls(GameObject.FindGameObjectsWithTag("DynamicWall"));

        // store art: actualy no needed. use art found on the wall (needs id, transform & spot field)
        StoreArt(GameObject.FindGameObjectsWithTag("Artwork"));

        // store guidePositions (tour)
        StoreGuide(GuidedTour.instance.guidePositions);
		BrowserCom.Log("DataManager.BuildData() done!");
    }

    public static void StoreWallColor(GameObject[] _walls) {
        sceneData.colors = new ColorData[_walls.Length];
        for (int i = 0; i < _walls.Length; i++) {
            sceneData.colors[i] = new ColorData(_walls[i].name, _walls[i].renderer.material.color);
        }
    }

    public static void StoreWalls(GameObject[] _walls) {
        sceneData.walls = new WallData[_walls.Length];
        for (int i = 0; i < _walls.Length; i++) {
            sceneData.walls[i] = new WallData(_walls[i]);
        }
    }

    public static void StoreArt(GameObject[] _art) {
        sceneData.art = new ArtData[_art.Length];
        for (int i = 0; i < _art.Length; i++) {
            // Every object tagged Artwork needs an Artwork component; otherwise a is null and
            // reading a.id throws.
            Artwork a = (Artwork)_art[i].GetComponent(typeof(Artwork));
            sceneData.art[i] = new ArtData(_art[i], a.id, a.frame, a.spot, a.type, a.size);
        }
    }

    public static void StoreGuide(ArrayList _arr) {
        sceneData.tour = new TourData[_arr.Count];
        int count = 0;
        // The foreach casts each element, so anything other than a TourData in the list throws
        // InvalidCastException.
        foreach (TourData tour in _arr) {
            sceneData.tour[count] = tour;
            count++;
        }
    }

    public static void BuildScene() {
        // Both an empty and a null id or space count as no data, and the stored scene is reset
        // instead of built.
        if(sceneData.id == "" || sceneData.space == "" || sceneData.id == null || sceneData.space == null) {
            // no data! clear!
            sceneData = new SpaceData(); // space data is a struct, so a ' new object' is actually a clear
            return;
        }
        BuildScene(sceneData);
    }

    public static void BuildScene(SpaceData _data) {
        // Replaces the stored data first, so a later BuildData or save starts from this layout.
        sceneData = _data;

		BrowserCom.Log("DataManager.BuildScene() : SpaceData.id:" + _data.id);
		
        SocketListener.Send("RESET:NOW");


	// - color all objects as they are placed...
	if(sceneData.colors != null) {
		foreach(ColorData c in sceneData.colors) {
			GameObject g = GameObject.Find(c.name);
			if(g) {
				g.renderer.material.color = c.color;
				if(SceneManager.space == "dalleren") {
					// Sends the colour as three floats joined by x, e.g. Color:WallA:1x0.5x0 for r
					// 1, g 0.5, b 0.
					SocketListener.Send("Color:"+g.name+":"+c.color.r+"x"+c.color.g+"x"+c.color.b);
					}
				}
			}
		}
		

        if(sceneData.walls != null) {
            // create wall prefab in those positions & rot
            foreach (WallData w in sceneData.walls) {
                // Visit mode uses the static prefab and leaves it untagged, so those walls are not
                // collected by the next BuildData.
                if(SceneManager.mode == SceneManager.Mode.visit) {
                    Transform t = (Transform)Instantiate(SceneManager.instance.staticWallPrefab, w.position, w.rotation);
                    t.localScale = w.scale;
                    // set color
                    t.renderer.material.color = w.color;
                }
                else {
                    // in normal mode, use item-walls
                    Transform t = (Transform)Instantiate(SceneManager.instance.wallPrefab, w.position, w.rotation);
                    t.tag = "DynamicWall";
                    t.localScale = w.scale;
                    // set color
                    t.renderer.material.color = w.color;
                }
            }

            // create tour
            if(sceneData.tour != null) {
                foreach (TourData t in sceneData.tour) {
                    GuidedTour.instance.AddGuidePosition(t.position, t.rotation, t.comment);
                }
                // Resets the tour only after all positions are added.
                GuidedTour.instance.ResetTour();
            }
        }

        // - get the art!!!
        
		if(sceneData.art != null) {
		    BrowserCom.Log("Create Artwork on walls...");
		    SceneManager.instance.LoadAndPlaceArtwork(sceneData.art);
		}
    }

    public static void SavedToServer_Callback(WWW _www) {
		BrowserCom.Log("SavedToServer_Callback() : Data Saved");
    }

    public static void LoadFromServer_Callback(WWW _www) {
		BrowserCom.Log("LoadFromServer_Callback() with xml");
		
		

        if(_www.error == null) {
            // A reply containing NOT FOUND anywhere is treated as a missing scene, and the scene
            // is initialised empty.
            if(_www.data.IndexOf("NOT FOUND") != -1){
                BrowserCom.Log("File not found");
                SceneManager.instance.InitScene(false);
            } else {

                BrowserCom.Log("ok. deserialize " + _www.data);
                // Only fills sceneData; the scene itself is started by InitScene with true.
                sceneData = DeSerializeFromXmlString(_www.data);
                BrowserCom.Log("Deserialized data id = " + sceneData.id + ", space = " + sceneData.space);
                SceneManager.instance.InitScene(true);
            }
        }
        else {
            BrowserCom.Log("LoadFromServer_Callback (error:" + _www.error + ")");
            // A load error falls back to the "dalleren" space before an empty scene is initialised.
            SceneManager.space = "dalleren";
            SceneManager.instance.InitScene(false);
        }
    }

    static void init() {
        // Needs a DataLoader in the scene; if none is found dl stays null and the first save or
        // load call through it throws.
        dl = FindObjectOfType(typeof(DataLoader)) as DataLoader;
        inited = true;
    }


    #region serialize / deserialize
    // save as file
    public static void SerializeToXmlFile(SpaceData d, string fileName) {
        // serialize it to an XML file
        print("saving " + fileName);
        var serializer = new XmlSerializer(d.GetType());
        var writer = File.CreateText(fileName);
        serializer.Serialize(writer, d);
        writer.Close();
    }

    /// <summary>
    /// With compress, the normal file is written first and then re-read by _compressFile.
    /// </summary>
    public static void SerializeToXmlFile(SpaceData d, string fileName, bool compress) {
        SerializeToXmlFile(d, fileName);
        // With compress, writes a second, whitespace-stripped copy named fileName plus
        // "-compressed.xml"; the original file is kept.
        if (compress) _compressFile(fileName);
    }

    public static string SerializeToXmlString(SpaceData d) {
        XmlSerializer serializer = new XmlSerializer(d.GetType());
        StringWriter sw = new StringWriter();
        serializer.Serialize(sw, d);
        string xmlStr = sw.ToString();
        // The XML sent to the server has the whitespace between tags removed.
        return _stripWhiteSpace(xmlStr);
    }

    // deserialize from file
    public static SpaceData DeSerializeFromXmlFile(string fileName) {
        if(!File.Exists(fileName)) {
            // does not exist!
            return new SpaceData(); // load defaults on all arrays
        }
        // Documents with a DTD are rejected with an exception rather than parsed.
        var deserializer = new XmlSerializer(typeof(SpaceData));
        using (var file = File.OpenText(fileName)) {
            return (SpaceData)deserializer.Deserialize(XmlReader.Create(file, _safeXmlSettings()));
        }
    }

    public static SpaceData DeSerializeFromXmlString(string s) {
        var deserializer = new XmlSerializer(typeof(SpaceData));
        return (SpaceData)deserializer.Deserialize(XmlReader.Create(new StringReader(s), _safeXmlSettings()));
    }

    static XmlReaderSettings _safeXmlSettings() {
        XmlReaderSettings settings = new XmlReaderSettings();
        // ProhibitDtd makes any DOCTYPE throw, and a null XmlResolver leaves external resources
        // unresolved.
        settings.ProhibitDtd = true;
        settings.XmlResolver = null;
        return settings;
    }

    static string _stripWhiteSpace(string s) {
        // Removes whitespace between a closing bracket and the next tag, e.g. </a> followed by a
        // newline and <b> becomes </a><b>. An element holding only whitespace loses that text too.
        Regex re = new Regex(">\\s*<");
        return re.Replace(s, "><");
    }

    static void _compressFile(string fileName) {
        // strip whitespace from file...
        TextReader tr = new StreamReader(fileName);
        string s = tr.ReadToEnd();
        tr.Close();
        s = _stripWhiteSpace(s);
        // make new compressed file
        TextWriter tw = new StreamWriter(fileName + "-compressed.xml");
        // WriteLine adds a trailing line break after the stripped XML.
        tw.WriteLine(s);
        tw.Close();
    }
    #endregion
    #region web
    /// <summary>
    /// True only for the Windows and OS X web player builds, which pick the server paths in
    /// SaveData and LoadData and skip the local PNG in TakeScreenshot.
    /// </summary>
    static public bool _inBrowser() {
        return (Application.platform == RuntimePlatform.WindowsWebPlayer ||
                Application.platform == RuntimePlatform.OSXWebPlayer);
    }

    #endregion
}
