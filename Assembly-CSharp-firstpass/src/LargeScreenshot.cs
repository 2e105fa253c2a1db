/*
 * Captures a large screenshot as tiles. Pressing Return starts a coroutine that stops time, splits
 * the camera's near-plane extents into a scale by scale grid, renders each tile with an off-center
 * perspective matrix, and writes the screen to a PNG. SetMatrixExtents fills the extent fields
 * that the tile loop reads, so it must run first. A second coroutine renders every camera into rt
 * and saves one PNG, freezing rigidbodies while it works. takeScreenshot blocks a new capture
 * until a coroutine clears it.
 */
using UnityEngine;
using System.Collections;

public class LargeScreenshot : MonoBehaviour {

private float xMin = 0; private float xMax = 0; private float yMin = 0 ; private float yMax = 0;
/// <summary>
/// Widens each tile by this fraction of a tile on every side; at 0 the tiles meet exactly.
/// </summary>
private float marg = 0;
public RenderTexture[] rt;
/// <summary>
/// Tiles per axis, so one capture writes scale*scale files.
/// </summary>
private int scale = 8;
private bool takeScreenshot = false;
/// <summary>
/// Time scale and fixed delta time saved before a capture and restored after it.
/// </summary>
private float[] timeScaleReset = {1, 1};
private string[] jStr = {"depth", "blur", "std"};
private bool pause = false;

public void Start () {
	
}

public void Update () {
    if (Input.GetKeyDown ("return")&& !takeScreenshot) {
		takeScreenshot = true;
       	StartCoroutine(TakeLargeScreenshot()); 
    }
}

public IEnumerator TakeRenderTextureScreenshot() {
	Texture2D shot = new Texture2D( rt[0].width, rt[0].height, TextureFormat.RGB24, false);
	timeScaleReset[0] = Time.timeScale;
	timeScaleReset[1] = Time.fixedDeltaTime;
	Time.timeScale = 0;
	ArrayList frozen = new ArrayList();
	// Only bodies that were not already kinematic are recorded, so the restore leaves originally
	// kinematic ones unchanged.
	foreach(Rigidbody rigid in FindObjectsOfType(typeof(Rigidbody))){
		if(!rigid.isKinematic) frozen.Add(rigid);
		rigid.isKinematic = true;
	}
	yield return null;
	Object[] cameras = FindObjectsOfType(typeof(Camera));
	// Camera i renders into rt[i], so rt needs at least one entry per camera, and at least three
	// because of the read below.
	for (int i = 0 ;i<cameras.Length;i++){
		yield return new WaitForEndOfFrame();
		((Camera)cameras[i]).targetTexture = rt[i];
		RenderTexture.active = rt[i];
		
		((Camera)cameras[i]).Render();
		((Camera)cameras[i]).targetTexture = null;
	}
		yield return new WaitForEndOfFrame();
	RenderTexture.active = rt[2];
	shot.ReadPixels( new Rect( 0, 0, rt[0].width, rt[0].height), 0, 0);
	shot.Apply();
	
	byte[] bytes = shot.EncodeToPNG();
System.IO.File.WriteAllBytes( Application.dataPath + "/../yup.png", bytes);
	Destroy(shot);	
	Time.timeScale = timeScaleReset[0];
	Time.fixedDeltaTime = timeScaleReset[1];
	foreach(Rigidbody rigid in frozen) rigid.isKinematic = false;
	takeScreenshot = false;
	
}
public IEnumerator TakeLargeScreenshot() {
	print("PLEASE WAIT. SCREENSHOT IN PROGRESS");
	if (!pause){
		timeScaleReset[0] = Time.timeScale;
	}
	Time.timeScale = 0;
	SetMatrixExtents();
	Matrix4x4 originalProjection = GetComponent<Camera>().projectionMatrix;
	Matrix4x4 perspOffCenter;
	int width = Screen.width;
	int height = Screen.height;
	Texture2D scrShot = new Texture2D(width, height, TextureFormat.RGB24, false);
	// Extents of -0.5 to 0.5 with scale 8 make each tile 0.125 wide at the near plane.
	float tileWidth = (xMax-xMin)/scale;
	float tileHeight = (yMax-yMin)/scale;
    	for(int y = 0; y < scale; y++){
        	for(int x = 0; x < scale; x++){
           
        	    // For x=0 with marg 0, the tile spans xMin to xMin+tileWidth. The margin pushes
        	    // the left edge out and the right edge out by the same amount.
        	    float left = xMin + x*tileWidth - tileWidth*marg;
                float right = left + tileWidth + tileWidth*marg *2;
        	    float bottom = yMin + y*tileHeight - tileHeight*marg;
            	float top = bottom + tileHeight + tileHeight*marg *2;
            	perspOffCenter = PerspectiveOffCenter(left, right, bottom, top,GetComponent<Camera>().nearClipPlane,GetComponent<Camera>().farClipPlane);
                yield return null;
                GetComponent<Camera>().projectionMatrix = perspOffCenter;
                GetComponent<Camera>().Render();
                // Waiting for the end of the frame puts the rendered tile in the screen buffer
                // before ReadPixels copies it.
                yield return new WaitForEndOfFrame();
                scrShot.ReadPixels(new Rect(0, 0, width, height), 0, 0);
                scrShot.Apply();
                byte[] sshot = scrShot.EncodeToPNG();
                // Names the file by column then row. The shots folder beside Assets must already
                // exist, or WriteAllBytes throws.
                System.IO.File.WriteAllBytes(Application.dataPath + "/../shots/part"+x+"_"+y+".png", sshot);
            
           

        	}
    	}
    	
    	Destroy(scrShot);
    	GetComponent<Camera>().projectionMatrix = originalProjection;
    	Time.timeScale = timeScaleReset[0];
    	takeScreenshot = false;  
    	print("DONE.");
}

/// <summary>
/// Builds an OpenGL-style off-center frustum. Equal left and right, equal top and bottom, or equal
/// near and far divide by zero.
/// </summary>
public static Matrix4x4 PerspectiveOffCenter(float left, float right, float bottom, float top, float near, float far)
{ 
    float x = (2.0f * near) / (right - left);
    float y = (2.0f * near) / (top - bottom);
    float a = (right + left) / (right - left);
    float b = (top + bottom) / (top - bottom);
    float c = -(far + near) / (far - near);
    float d = -(2.0f * far * near) / (far - near);
    float e = -1.0f;
    Matrix4x4 m = new Matrix4x4();
        m[0,0] = x; m[0,1] = 0; m[0,2] = a; m[0,3] = 0;
        m[1,0] = 0; m[1,1] = y; m[1,2] = b; m[1,3] = 0;
        m[2,0] = 0; m[2,1] = 0; m[2,2] = c; m[2,3] = d;
        m[3,0] = 0; m[3,1] = 0; m[3,2] = e; m[3,3] = 0;
    return m;   
} 
public void SetMatrixExtents()
{
    float nearClipPlane = GetComponent<Camera>().nearClipPlane;
    // For a symmetric frustum, [0,0] is near divided by the half-width, so dividing near by it
    // gives the half-width back. With near 1 and [0,0] 2, the extents are -0.5 to 0.5.
    float xInvMag = nearClipPlane/GetComponent<Camera>().projectionMatrix[0,0];
    float yInvMag = nearClipPlane/GetComponent<Camera>().projectionMatrix[1,1];
    xMin = -xInvMag;
    xMax =  xInvMag; 
    yMin = -yInvMag; 
    yMax =  yInvMag;
}
}
