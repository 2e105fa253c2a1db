using UnityEngine;

public class DEV_FPS : MonoBehaviour {

	public float updateInterval = 0.5f;
	
	private float accum = 0; // FPS accumulated over the interval
	private int frames = 0; // Frames drawn over the interval
	private float timeleft; // Left time for current interval
	
	
	// Use this for initialization
	public void Start()
	{
		if( !GetComponent<GUIText>() )
		{
			print ("FramesPerSecond needs a GUIText component!");
			// Disabling stops Update, which needs the GUIText every interval.
			enabled = false;
			return;
		}
		timeleft = updateInterval;  
	}
	
	// Update is called once per frame
	public void Update()
	{
		timeleft -= Time.deltaTime;
		// Sums per-frame rates, so the shown value is their mean rather than frames divided by
		// elapsed time.
		accum += Time.timeScale / Time.deltaTime;
		++frames;
		
		if( timeleft <= 0.0f )
		{
			GetComponent<GUIText>().text = "" + (accum/frames).ToString("f2"); 
			timeleft = updateInterval;
			accum = 0.0f;
			frames = 0;
		}
	}
}
