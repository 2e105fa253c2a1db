using UnityEngine;
using System.Collections;

public class AssetBrowser : MonoBehaviour
{
	public static Texture2D[] DEVAssets; // Temp population
	/// <summary>
	/// Lazily looks up the scene's AssetBrowser once; OnApplicationQuit clears it so a stale
	/// reference is not reused.
	/// </summary>
	public static AssetBrowser instance
	{
		get
		{
			if (s_Instance == null)
			{
				s_Instance = FindObjectOfType(typeof(AssetBrowser)) as AssetBrowser;
			}
			return s_Instance;
		}
	}
	public Texture2D bg; // Background texture
	public Texture2D scrollHandle; // Texture for the handle thats drag around to scroll
	public Texture2D scrollBg; // Texture for the background below the scrollbar
	
	// Privates
	private float scrollPos = 0f; // Position of horizontal scroll 0-1
	private int h; // Height of the bg
	private int hArt = 0; // Height of aech art
	
	public Vector2 marg; // Margin around the contents in the list
	
	/** Prefab for the individual artworks in the list */
	public Transform ArtAssetPrefab;

	private ArrayList ArtList = new ArrayList ();
	private static AssetBrowser s_Instance = null;

	private float contentWidth; // Width of actual content

	private Transform scrlBg;
	private Transform scrlHandle;
	private Transform bgBox; // Box containing all u see

	void Start()
	{
		h = bg.height;
		hArt = (int)(h - marg.y * 2);

		CreateGUI();

		DEVPopulate(); // temp 
		Pack();
	}

	void OnApplicationQuit()
	{
		s_Instance = null;
	}
	/**
	* Create all the GUI for the navigation box
	*/
	private void CreateGUI()
	{
		// Main box
		bgBox = new GameObject("bg").transform;
		bgBox.parent = transform.parent;
		// A GUITexture draws from pixelInset only when the scale is zero, so scale is cleared on
		// every GUI object.
		bgBox.transform.localScale = Vector3.zero;
		bgBox.transform.position = new Vector3(0, 0, 0);

		var bgGui = (GUITexture)bgBox.gameObject.AddComponent(typeof(GUITexture));
		bgGui.texture = bg;
		bgGui.color = new Color(1, 1, 1, 0.35f);
		bgGui.pixelInset = new Rect(0, 0, Screen.width, bg.height);


		// Background of scrollBar
		scrlBg = new GameObject("ScollBG").transform;
		scrlBg.parent = transform.parent;
		scrlBg.transform.localScale = Vector3.zero;
		// The z values 0, 2 and 3 give the draw order: background, then scroll bar background,
		// then handle on top.
		scrlBg.transform.position = new Vector3(0, 0, 2);

		var scrollBgGui = (GUITexture)scrlBg.gameObject.AddComponent(typeof(GUITexture));
		scrollBgGui.texture = scrollBg;
		scrollBgGui.pixelInset = new Rect(0, 0, Screen.width, scrollHandle.height);
	
		// Add the scroll handle
		scrlHandle = new GameObject("ScollHandle").transform;
		scrlHandle.parent = transform.parent;
		scrlHandle.transform.localScale = Vector3.zero;
		scrlHandle.transform.position = new Vector3(0, 0, 3);

		var handleGui = (GUITexture)scrlHandle.gameObject.AddComponent(typeof(GUITexture));
		handleGui.texture = scrollHandle;
		handleGui.pixelInset = new Rect(0, 0, scrollHandle.width, scrollHandle.height);
	
		// Add the behaviour the scrollHandle
		scrlHandle.gameObject.AddComponent(typeof(AssetScrollbar));
	}

	private void Pack()
	{
		
		// Update content with to get the scroll amount righht
		contentWidth = GetContentWidth();
		// Content width must be known first, since the scroll bar height returned here shifts the
		// box and every art up.
		int sh = UpdateScrollBar();
	
		// Main box
		bgBox.guiTexture.pixelInset = new Rect(0, h - bg.height + sh, Screen.width, bg.height);

		// Scroll offsets
		var pos = marg + new Vector2(-scrollPos * contentWidth, sh);
		Rect r;

		foreach (Transform t in ArtList)
		{
			r = t.guiTexture.pixelInset;
			r.x = pos.x;
			r.y = pos.y;
			t.guiTexture.pixelInset = r;

			pos.x += (r.width + marg.x);
		}

	}

	/** Scroll content
	* @param {Number} _n Positional value 0 = 100% left, 1 = 100% right
	*/
	public void Scroll(float _n)
	{
		scrollPos = _n;
		Pack();
	}

	/** Update scroll handle and scroll menus
	*	@return {number} Returns height of a possible scroll arrea if a scroll is needed 
	*/
	private int UpdateScrollBar()
	{
		if (contentWidth > 0)
		{
			// Handle width is the visible fraction of the whole strip; with overflow 500 on an
			// 1000 wide screen the handle is 1000 * 1000/1500, about 667 pixels.
			float dif = Screen.width / (contentWidth + Screen.width);
			var r = scrlHandle.guiTexture.pixelInset;
			r.width = dif * Screen.width;
			r.x = (Screen.width - r.width) * scrollPos;
			scrlHandle.guiTexture.pixelInset = r;
			scrlHandle.guiTexture.enabled = true;
			scrlBg.guiTexture.enabled = true;
			// A fixed 16 pixel strip is reserved for the scroll bar whenever content overflows.
			return 16;
		}
		else
		{
			scrlHandle.guiTexture.enabled = false;
			scrlBg.guiTexture.enabled = false;
			// With no overflow the scroll resets so content is not left offset when it shrinks.
			scrollPos = 0;
			return 0;
		}
	}

	/** Add art to content, append to content end and update 
	* @param {string} _id The Id for the art
	* @param {Texture} _tex The art texture
	* @param {Bool} _pack Rearrange all content in content section immideatley
	*/
	public void AddArt(string _id, Texture2D _tex, bool _pack)
	{
		Transform art = CreateArt(_id, _tex);
		ArtList.Add(art);
		if (_pack)
			Pack();
	}

	/** Add art to content, update content arrangement
	* @param {string} _id The Id for the art
	* @param {Number} _i The index for the art in the content
	* @param {Texture} _tex The art texture
	* @param {Bool} _pack Rearrange all content in content section immideatley
	*/
	public void AddArt(string _id, int _i, Texture2D _tex, bool _pack)
	{
		Transform art = CreateArt(_id, _tex);

		// Any index outside the list appends, so -1 can be passed to mean the end.
		if (_i < 0 || _i >= ArtList.Count)
		{
			ArtList.Add(art);
		}
		else
		{
			ArtList.Insert(_i, art);
		}

		if (_pack)
			Pack();
	}

	/** Create new art instance
	* @param {string} _id The Id for the art
	* @param {Texture} _tex The art texture
	* @returns {Transform} Reference to the new art instance
	*/
	private Transform CreateArt(string _id, Texture _tex)
	{
		var art = (Transform)Instantiate(ArtAssetPrefab, Vector3.forward, Quaternion.identity);

		var artm = (BrowserArt)art.GetComponent(typeof(BrowserArt));
		artm.id = _id;

		art.parent = transform;
		art.guiTexture.texture = _tex;

		// Keeps the texture's aspect ratio at height hArt; a 200 by 100 texture at hArt 80 becomes
		// 160 wide, using integer division.
		int w = _tex.width * hArt / _tex.height;

		art.guiTexture.pixelInset = new Rect(0, 0, w, hArt);
		return art;
	}

	/** Grab an art instance from the menu
	* @param {Transform} _t Reference to the art instance
	*/
	public void GrabArt(Transform _t)
	{
		RemoveArt(_t);
	}

	/** Remove album instance from the content section
	* @param {Transform} _t Reference to the album instance
	*/
	public void RemoveArt(Transform _t)
	{
		if (ArtList.IndexOf(_t) == -1)
			return;

		ArtList.RemoveAt(ArtList.IndexOf(_t));
		Pack();
	}

	public void RemoveArtByTextureName(Transform _t)
	{

		for (int i = 0; i < ArtList.Count; i++)
		{

			Transform t = (Transform)ArtList[i];

			// Matches by texture name rather than by reference; only the first match is removed.
			if (_t.name == t.guiTexture.texture.name)
			{
				// The instance is moved far off screen instead of destroyed.
				t.position = Vector3.up * 100000;
				ArtList.RemoveAt(i);
				break;
			}
		}

		Pack();
	}

	/** Get hte width of the content area (not the width of the scroll zone)
	* @returns {Number} Width of the content area
	*/
	private float GetContentWidth()
	{
		float w = marg.x;
		foreach (Transform t in ArtList)
		{
			Rect r = t.guiTexture.pixelInset;
			w += r.width + marg.x;
		}
		// Returns the width that overflows the screen, so zero or less means no scrolling is
		// needed.
		return w - Screen.width;
	}

	/** Temp: Populate content with art from asset dir
	*
	*/
	private void DEVPopulate()
	{
		var objects = Resources.LoadAll("art", typeof(Texture2D));
		DEVAssets = new Texture2D[objects.Length];

		int i = 0;
		foreach (Texture2D tex in objects)
		{
			DEVAssets[i] = tex;
			// Ids are the load order as strings; Pack runs once after the loop instead of per art.
			AddArt("" + i, tex, false);
			i++;
		}

		Pack();
	}
}
