/*
 * Each frame recentres this GUITexture's pixel inset on the followed GUITexture's screen
 * rectangle, keeping its own size.
 */
using UnityEngine;

public class FollowPixelRect : MonoBehaviour
{
	public GUITexture follow;
	
	void Update()
	{
		if(!follow) return;
		
		Rect sr = follow.GetScreenRect();
		Rect r	= guiTexture.pixelInset;
		r.x 	= sr.x + sr.width/2f - r.width/2f;
		r.y 	= sr.y + sr.height/2f - r.height/2f;
		guiTexture.pixelInset = r;
	}
}
