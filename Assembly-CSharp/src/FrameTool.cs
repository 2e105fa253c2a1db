/*
 * Drops a chosen frame prefab onto the selected artwork. GrabFrame records the frame index and
 * starts a drag; each Update, once mouse button 0 is released, the drag ends and, if
 * GLDrawing.selectedArt2D is set, any existing child frame is replaced by a new FramePicker.frames
 * entry fitted to the artwork mesh.
 */
using UnityEngine;
using System.Collections;

public class FrameTool : MonoBehaviour
{
	//singleton pattern
	private static FrameTool s_Instance;
	public static FrameTool instance {     
		get {
			if (s_Instance == null) { 
				s_Instance = FindObjectOfType(typeof (FrameTool)) as FrameTool;
			}
			return s_Instance;
		}
	} 
	void OnApplicationQuit() { 
		s_Instance = null;
	}   


	public static bool dragging;
	/// <summary>
	/// Stays -1 until GrabFrame runs, so a drop needs an earlier GrabFrame.
	/// </summary>
	int currentFrameIndex = -1;


	void Update()
	{
		UpdateFrame();
	}

	// Letting go of a dragged frame over a hung artwork frames it.
	void UpdateFrame()
	{
		if(!dragging || Input.GetMouseButton(0)) return;
		
		dragging = false;
		if(GLDrawing.selectedArt2D) AddFrameToArtwork(GLDrawing.selectedArt2D, currentFrameIndex);
	}

	void AddFrameToArtwork(Transform _artwork, int _index)
	{		
		RemoveFrameFromArtwork(_artwork);
		
		Transform framePiece = (Transform)Instantiate (FramePicker.instance.frames[_index], 
		                                                               _artwork.position, _artwork.rotation);
		framePiece.name = "Frame";
		framePiece.parent = _artwork;
		
		Frame script = (Frame) framePiece.GetComponent (typeof (Frame));
		
		Transform artMesh = _artwork.Find ("ArtMesh");

		Mesh m = ((MeshFilter)artMesh.GetComponent (typeof (MeshFilter))).mesh;
		Bounds b = m.bounds;
		
		// Corners of the mesh bounds, in the order top-right, top-left, bottom-left, bottom-right,
		// moved into world space.
		Vector3 p0 = artMesh.TransformPoint (b.max);
		Vector3 p1 = artMesh.TransformPoint (new Vector3 (b.min.x, b.max.y, 0.0f));
		Vector3 p2 = artMesh.TransformPoint (b.min);
		Vector3 p3 = artMesh.TransformPoint (new Vector3 (b.max.x, b.min.y, 0.0f));
		
		script.corners[0].position = p0;
		script.corners[1].position = p1;
		script.corners[2].position = p2;
		script.corners[3].position = p3;

		// Every corner piece is scaled uniformly by the prefab's scaleFactor.
		foreach(Transform t in script.corners) t.localScale = Vector3.one * script.scaleFactor; 
	}
	
	void RemoveFrameFromArtwork(Transform _artwork)
	{
		foreach (Transform t in _artwork) {
			// Removal is matched by the name given to the frame at creation.
			if(t.name == "Frame") Destroy(t.gameObject);
		}
	}
	
	public void GrabFrame(int _index)
	{
		dragging = true;
		currentFrameIndex = _index;
	}
	
	IEnumerator ValidateFrame(Transform _art)
	{

		yield return 0;
	}

	int GetFrameIndex()
	{
		return 0;
	}

	void RescaleArtworkCollider()
	{

	}
}
