using UnityEngine;

public class Loading : MonoBehaviour
{
	public GUITexture follow;
	public GUITexture[] tex;
	public GUITexture ttl;
	public Color col;
	
	private float pulseSpeed = 12;
	
	void Update()
	{

		// Each alpha ranges 0 to 0.5; the three waves are offset by one second of time scaled by
		// pulseSpeed, giving a pulsing sequence.
		float rb = (Mathf.Sin(Time.time*pulseSpeed) + 1) * (1.0f/4.0f);
		float gb = (Mathf.Sin((Time.time+1)*pulseSpeed) + 1) * (1.0f/4.0f);
		float bb = (Mathf.Sin((Time.time+2)*pulseSpeed) + 1) * (1.0f/4.0f);
		
		Color rcol = col;
		rcol.a = rb;
		Color gcol = col;
		gcol.a = gb;
		Color bcol = col;
		bcol.a = bb;
		
		tex[0].color = rcol;
		tex[1].color = gcol;
		tex[2].color = bcol;
		
		// Without a follow target the textures pulse but are not repositioned.
		if(!follow) return;
		
		Rect sr = follow.GetScreenRect();
		Rect r;
		
		//Hardcoding a bit too much...
		foreach(GUITexture t in tex)
		{
			r	 	= t.pixelInset;
			r.x 	= sr.x + sr.width/2f - r.width/2f;
			r.y 	= sr.y + sr.height/2f - r.height/2f;
			t.pixelInset = r;
		}
		
		if(!ttl) return;
		
		r	 	= ttl.pixelInset;
		// Title is nudged 4 px right and 17 px down from the centre of the followed rect.
		r.x 	= sr.x + sr.width/2f - r.width/2f + 4;
		r.y 	= sr.y + sr.height/2f - r.height/2f - 17;
		ttl.pixelInset = r;
	}
}
