/*
This script requires Unity 3.0 or higher and a server with downloadable assetbundles!

A standalone webplayer app should be build from this scene, as well as all unity3d files located in the web folder.

Put this script on any GameObject and create a prefab to instantiate in your scene.
*/
using UnityEngine;
using System.Collections;

public class InstantiateResource : MonoBehaviour {
    public WWW download;
    public string url = "SampleBase.unity3d";
    public int guiOffset = 20;
    public AssetBundle assetBundle;
    public object instanced;

    public IEnumerator StartDownload () {   
    	if ( url.IndexOf("file://")==0  ||url.IndexOf("http://")==0 ){
	    	download = new WWW (url);
    	}    
    	else if(Application.platform == RuntimePlatform.WindowsWebPlayer || Application.platform == RuntimePlatform.OSXWebPlayer)
		{
    		download = new WWW ( url );
		}
		else{
    		// Elsewhere, as in the editor, the bundle is read from the project folder, one level
    		// above Assets.
    		download = new WWW ("file://" + Application.dataPath + "/../"  + url );    	
    	}
		yield return download;
		assetBundle = download.assetBundle;
		if(assetBundle!=null){
 			Object req1 = assetBundle.mainAsset;
 			if(req1!=null) {
 				// Only the main asset is instantiated; the clone is kept so Unload Resource can
 				// destroy it.
 				instanced = Instantiate(req1);
		
			}else{
     			Debug.Log("Couldnt load resource");
	 		}
		}else{
     		Debug.Log("Couldnt load resource");
	 	}
	}

	public void OnGUI () {
		GUILayout.Space(guiOffset);
    	GUILayout.BeginHorizontal(); 
    	if (download == null) {
        	// The coroutine assigns download before its first yield, so the button disappears on
        	// the next GUI pass.
        	if (GUILayout.Button ("Download " + url))
            	StartCoroutine (StartDownload());
    	} else if (download.error == null) {
        	GUILayout.Label ((int)( download.progress*100) + "%");
    
        	// Destroy the clone before Unload(true), which also unloads assets loaded from the
        	// bundle.
        	if (download.isDone == true && GUILayout.Button("Unload Resource")) {
				Destroy((Object)instanced);
				download.Dispose();
				download = null;
				assetBundle.Unload(true);
				assetBundle = null;
            }
    	} else {
       		// An error stays shown; download is never cleared here, so the button does not return.
       		GUILayout.Label(download.error);
		}
    	GUILayout.EndHorizontal();
	}
}
