/*
 * Bridges the Unity player and the hosting web page. Calls toward the page go through
 * Application.ExternalCall to functions named "GUI.*". Public methods here take the page's
 * requests and pass them on to HangTool, SceneManager, GuidedTour and DataManager. At start it
 * either asks the page for an argument or, outside the web player, builds the "dalleren" scene
 * directly. Steps are written to an on-screen GUIText log that is shared through static fields.
 */
using UnityEngine;

public class BrowserCom : MonoBehaviour {

	static public bool       lockInput = false;
	private static BrowserCom s_Instance;

	public static GUIText devOut;
	/// <summary>
	/// Finds the scene's BrowserCom the first time it is read and caches it; OnApplicationQuit
	/// clears the cache.
	/// </summary>
	static public BrowserCom instance {
		get {
			if(s_Instance == null)  
			{
				s_Instance = FindObjectOfType(typeof(BrowserCom)) as BrowserCom;
			}

			return s_Instance;
		}
	}
	void OnApplicationQuit() {
		s_Instance = null;
	}

	void Awake () {
		// Log returns early while devOut is null, so messages logged before this assignment are
		// dropped.
		devOut = guiText;
    Log("BrowserCom.Awake()");

		// In a web player, loading waits for the argument that ExternalArg_show passes to
		// SceneManager.LoadContent; elsewhere the scene starts in build mode at once.
		if(Application.platform == RuntimePlatform.OSXWebPlayer
		|| Application.platform == RuntimePlatform.WindowsWebPlayer) ExternalArg_request();
		else SceneManager.instance.InitScene("dalleren", SceneManager.Mode.build);
	}


	void Update () {
		// Ctrl+Shift+0 shows or hides the log; messages are still added while it is hidden.
		if(Input.GetKeyDown("0") && Input.GetKey("left shift") && Input.GetKey("left ctrl")) 
			devOut.enabled = !devOut.enabled;
	}

	public void LoadAsset (string _data) {
    Log("BrowserCom.LoadAsset() : " + _data);
		HangTool.instance.LoadAsset(_data);
	}
	public void ReleaseAsset (string _id) {
    Log("BrowserCom.ReleaseAsset() -> EXT: GUI.ReleaseAsset : " + _id);
		Application.ExternalCall("GUI.ReleaseAsset", _id);
	}
	public void HideAsset (string _id) {
    Log("BrowserCom.HideAsset(): " + _id);
		Application.ExternalCall("GUI.HideAsset", _id);
	}
	public void ExternalSave () {
    Log("BrowserCom.ExternalSave()");
    DataManager.SaveData();
	}



	public void ExternalComment_request () {
    ShowCommentFormWithText("");    
	}
	// a comment already have been made, though the user wants it altered.
  public void ExternalCommentWithText_request (string _txt) {
    ShowCommentFormWithText(_txt);
	}
	public void ExternalComment_add (string txt) {
		Log("BrowserCom.ExternalComment_add() : "+ txt);
		Support.lockInputs = false;
		SceneManager.instance.pauseScreen.SetActiveRecursively(false);
		GuidedTour.instance.AddComment(txt);
	}
	public void ExternalComment_show (string _txt) {
    string txt = Support.ReplaceLineBreaks(_txt, "{NL}");      
    Log("BrowserCom.ExternalComment_show() -> EXT: GUI.ShowComment : " + txt);
		Application.ExternalCall("GUI.ShowComment", txt);
	}
	public void ExternalComment_hide () {
    Log("BrowserCom.ExternalComment_hide() -> EXT: GUI.HideComment");
		Application.ExternalCall("GUI.HideComment");
	}
	public void ExternalArg_request () {
    Log("BrowserCom.ExternalArg_request() -> EXT: GUI.GetArg");
		Application.ExternalCall("GUI.GetArg");
	}
	// triggered from GUI to tell what to load
	public void ExternalArg_show (string txt) {
    Log("BrowserCom.ExternalArg_show(): " + txt);
		SceneManager.instance.LoadContent(txt);
	}
	// called from GUI when an image finishes loading
	private void ExternalAssetBrowser_itemAdded (string txt) {
    Log("BrowserCom.ExternalAssetBrowser_itemAdded(): " + txt);
  }

  private static void ShowCommentFormWithText (string _txt) {
    // Line breaks become the token "{NL}" before the text goes to the page, as
    // ExternalComment_show also does.
    _txt = Support.ReplaceLineBreaks(_txt, "{NL}");
    Log("EXT: GUI.ShowCommentFormWithText: " + _txt);
    Application.ExternalCall("GUI.ShowCommentFormWithText", _txt);
  }

  // --------------------------- logging ----------------------------
	static public int logCount;

  static public void Log (string _txt) {
  	if(devOut == null) return;

    // The newest entry goes on top, prefixed by logCount, which rises only when something is
    // written; the third logged message reads "2: ...".
    devOut.text = logCount + ": " + _txt + "\n" + devOut.text;
    logCount++;
  }
	static public float DEVLoadTime;
}
