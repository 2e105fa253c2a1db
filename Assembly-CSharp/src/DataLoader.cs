/*
 * Posts the scene XML and a PNG snapshot to the server, and fetches saved scene XML back, through
 * WWW coroutines. Saving copies data and url into fields and waits for TakeScreenshot to fill the
 * static screenshot. It then sends both in one form to server_save_url plus url and calls
 * DataManager.SavedToServer_Callback on success. Loading requests server_load_url plus url and
 * hands the reply to DataManager.LoadFromServer_Callback or, on error, initialises the scene with
 * false. SnapCamera builds the throwaway camera that TakeScreenshot renders from.
 */
using UnityEngine;
using System.Collections;

public class DataLoader : MonoBehaviour {
    public GUIText tout;
    string data;
    string url;
	static public byte[] screenshot;
    /// <summary>
    /// The id is appended with no separator, so a url of 42 posts to /exhibition/save/42.
    /// </summary>
    string server_save_url = "/exhibition/save/";
    string server_load_url = "/exhibition/load/";

    void Start () {
        data = "";
        url = "";
    }
    public void SaveSpaceDataToServer(string _data, string _url) {
        data = _data;
        url = _url;
        // The coroutine is started by its name string, so renaming _SaveSpaceDataToServer stops it
        // without a compile error. data and url are read after its yields, so they must not change
        // until the request ends.
        StartCoroutine("_SaveSpaceDataToServer");
    }
    IEnumerator _SaveSpaceDataToServer() {
        BrowserCom.Log("DataLoader.SaveSpaceDataToServer(): server_url=" + server_save_url + "url(id)="+url);
        WWWForm form = new WWWForm();
        form.AddField("action","savexml");
		
		yield return new WaitForEndOfFrame();

		BrowserCom.Log("Saving screenshot");
		// Blocks until TakeScreenshot finishes, so screenshot holds the new PNG before it is
		// attached as url plus .png.
		yield return StartCoroutine("TakeScreenshot");
		BrowserCom.Log(" -> done, data: "+screenshot);
				
		BrowserCom.Log("Add image data to www: "+url+".png");
		form.AddBinaryData("image", screenshot, url+".png", "image/png");

		
        BrowserCom.Log("Add xml data to www: "+data);

        form.AddField("data", data);
        BrowserCom.Log("new WWW(), url = " + server_save_url + url);
		
        WWW _www = new WWW(server_save_url + url, form);
        yield return _www;
        BrowserCom.Log("WWW data = " + _www.data);
        // On failure this only logs, and DataManager is not called back.
        if (_www.error != null) {
            Debug.Log(_www.error);
            BrowserCom.Log("Falied. "+server_save_url + url + ", _www.error= " + _www.error);
        }
        else{
            BrowserCom.Log("Saved xml data...");
            DataManager.SavedToServer_Callback(_www);

        }
    }
    public void LoadSpaceDataFromServer(string _url) {
        data = "";
        url = _url;
        StartCoroutine("_LoadSpaceDataFromServer");
    }
    IEnumerator _LoadSpaceDataFromServer() {
        BrowserCom.Log("SpaceDataFromServer: " + server_load_url + "" + url);
        WWW _www = new WWW(server_load_url + url);
        yield return _www;

        if (_www.error != null) {
            BrowserCom.Log("Error loading XML: " + _www.error);
            SceneManager.instance.InitScene(false);
            Debug.Log(_www.error);
        }
        else {
            BrowserCom.Log("Got data...");
            DataManager.LoadFromServer_Callback(_www);

        }
    }
    public IEnumerator TakeScreenshot()
    {
          // We should only read the screen buffer after rendering is complete
        CameraManager.instance.inTransition = true;
		CameraManager.instance.FadeIn();

		yield return new WaitForEndOfFrame();
		
    	    // get from camera here.

    	Camera snapCam = SnapCamera();
		// Renders the temporary camera once, and ReadPixels then copies the whole Screen.width by
		// Screen.height area into an RGB24 texture without mipmaps.
		snapCam.Render();
    	yield return 0;
		
    	// Create a texture the size of the screen, RGB24 format
    	int width = Screen.width;
    	int height = Screen.height;
    	Texture2D tex = new Texture2D( width, height, TextureFormat.RGB24, false );
    	
    	// Read screen contents into the texture
    	tex.ReadPixels( new Rect(0, 0, Screen.width, Screen.height), 0, 0 );
    	tex.Apply();
    	
    	// Encode texture into PNG
    	
    	screenshot = tex.EncodeToPNG();
    	Destroy(tex);
		
    	yield return 0;
        // Camera state is restored only after encoding, and the temporary camera is destroyed, so
        // each call creates and removes exactly one.
        CameraManager.instance.inTransition=false;
		CameraManager.instance.Sync();
        // Destroy snapcamera!!
		Destroy(snapCam.gameObject);

        // Outside the web player the PNG is also written to SavedScreen.png one folder above the
        // data path.
        if(!DataManager._inBrowser()){
            System.IO.File.WriteAllBytes(Application.dataPath+"/../SavedScreen.png", screenshot);
        }
    }

    public static Camera SnapCamera() {
        GameObject go = new GameObject("snapcam");
        Camera cam = (Camera)go.AddComponent(typeof(Camera));
        cam.CopyFrom(SceneManager.FPCCamera);
    	// Clears bit 19 of the copied mask so that layer is not drawn, and depth 100 renders this
    	// camera after lower-depth ones.
    	cam.cullingMask &= ~(1<<19);	// exclude layer 19.
    	cam.depth = 100;
    	
        if(DataManager.sceneData.tour == null || DataManager.sceneData.tour.Length<1) {
            // move the camera to FPC
            Transform fpcTransform = GameObject.Find("FPCOrigin").transform;
            int layerMask = 1 << 13;
    		
    		Ray ray = new Ray(fpcTransform.position + Vector3.up, -Vector3.up);
    		RaycastHit hit;
    		// Casts down from 1 unit above the start, up to 100 units, against layer 13 only. For
    		// example, an origin at y 0.5 over a floor at y 0 puts the camera at y 1.8. A miss
    		// keeps the start position.
    		if (Physics.Raycast(ray, out hit, 100, layerMask)) {
    			print ("raycast 4 screenshor: HIT!");
                go.transform.position = hit.point + (Vector3.up * 1.8f);
            } else {
                go.transform.position = fpcTransform.position;
            }
            go.transform.rotation = fpcTransform.rotation;
        } else {
            int layerMask = 1 << 13;
    		Ray ray = new Ray(DataManager.sceneData.tour[0].position + Vector3.up, -Vector3.up);
    		RaycastHit hit;
    		if (Physics.Raycast(ray, out hit, 100, layerMask)) {
    			print ("raycast 4 screenshor: HIT!");
                go.transform.position = hit.point + (Vector3.up * 1.8f);
            } else {
                go.transform.position = DataManager.sceneData.tour[0].position;
            }
            go.transform.rotation = DataManager.sceneData.tour[0].rotation;
        }
        return cam;
    }
}
