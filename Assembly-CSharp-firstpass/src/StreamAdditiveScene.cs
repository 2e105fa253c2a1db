/*
This script requires Unity 3.0 or higher and a server with downloadable assetbundles!

A standalone webplayer app should be build from this scene, as well as all unity3d files located in the web folder.

Put this script on any GameObject and create a prefab to instantiate in your scene.
*/
using UnityEngine;
using System.Collections;

public class StreamAdditiveScene : MonoBehaviour {
    public WWW download;
    public string url = "packed_resource.unity3d";
    public string resourcePath = "LoadScene";
    public int guiOffset = 20;
    public AssetBundle assetBundle;

    /// <summary>
    /// Same url rules as InstantiateResource: web players read a relative url from the page, other
    /// platforms from the project folder.
    /// </summary>
    public IEnumerator StartDownload () {   
    	if ( url.IndexOf("file://")==0  ||url.IndexOf("http://")==0 ){
	    	download = new WWW (url);
    	}    
    	else if(Application.platform == RuntimePlatform.WindowsWebPlayer || Application.platform == RuntimePlatform.OSXWebPlayer)
		{
    		download = new WWW ( url );
		}
		else{
    		download = new WWW ("file://" + Application.dataPath + "/../"  + url );    	
    	}
		yield return download;
		assetBundle = download.assetBundle;
		// Runs even if the download failed; the scene is always loaded by the name AdditiveScene.
		Application.LoadLevelAdditive("AdditiveScene");
	}

	public void OnGUI () {
		GUILayout.Space(guiOffset);
    	GUILayout.BeginHorizontal(); 
    	if (download == null) {
        	// StartDownload sets download before its first yield, hiding this button from the next
        	// GUI pass.
        	if (GUILayout.Button ("Download " + url))
            	StartCoroutine (StartDownload());
    	} else if (download.error == null) {
        	GUILayout.Label ((int)( download.progress*100) + "%");
    
        	if (download.isDone == true && GUILayout.Button("Unload Resource")) {
				download.Dispose();
				download = null;
				// Unload(true) also removes bundle assets that the additively loaded scene still
				// uses.
				assetBundle.Unload(true);
				assetBundle = null;
            }
    	} else {
       		// Errors stay on screen; nothing resets download to allow a retry.
       		GUILayout.Label(download.error);
		}
    	GUILayout.EndHorizontal();
	}
}
