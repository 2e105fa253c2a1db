/*
 * Records and replays a guided tour as an ordered list of TourData stops holding a position,
 * rotation and comment taken from the first-person walker. New adds a stop at the walker's pose
 * and pauses input for a comment. Prev and Next step from currentPos, or fall back to the nearest
 * stop when the walker has wandered off, and GotoPos runs the LerpToTarget coroutine to move
 * there. Every change to the list also refreshes one particle marker per stop and a strip mesh
 * joining them on the map.
 */
using UnityEngine;
using System.Collections;

public class GuidedTour : MonoBehaviour
{
	#region Singleton
	private static GuidedTour s_Instance;
	public static GuidedTour instance
	{
		get
		{
			if (s_Instance == null)
			{
				// objects search
				s_Instance = FindObjectOfType(typeof(GuidedTour)) as GuidedTour;
			}
			return s_Instance;
		}
	}
	
	void OnApplicationQuit()
	{
		s_Instance = null;
	}
	#endregion
	
	/// <summary>
	/// Entries are DataManager.TourData, cast on each read.
	/// </summary>
	public System.Collections.ArrayList guidePositions = new System.Collections.ArrayList();
	/// <summary>
	/// Index of the stop last added or arrived at, or -1 when none is selected; removal, ResetTour
	/// and CheckClosest set it back to -1.
	/// </summary>
	private int currentPos = -1;
	private int targetPos = -1;
	/// <summary>
	/// Distance in world units within which the walker counts as at a stop; the checks compare it
	/// squared, so 0.5 becomes 0.25.
	/// </summary>
	private float rangeLimit = 0.5f;
	
	public Material guideLinesMaterial;
	
	private Mesh lineMesh;
	private GameObject lineObject;
	private float lineSize = 0.1f;
	private MeshFilter mf;
	
	public ParticleEmitter GuidedTourParticles;
	
	void Start()
	{
		// Map markers are particles of the scene object GuidePointsOnMap, matched to stops by list
		// order.
		GuidedTourParticles = GameObject.Find("GuidePointsOnMap").particleEmitter;
		
		//create lines object
		lineObject = new GameObject("Lines");
		lineObject.layer = 11;
		lineObject.transform.parent = transform;
		mf = (MeshFilter)lineObject.AddComponent(typeof(MeshFilter));
		lineObject.AddComponent(typeof(MeshRenderer));
		lineObject.renderer.material = guideLinesMaterial;
		
		lineMesh = new Mesh();
		mf.mesh = lineMesh;
	}
	
	public void New()
	{
		// Without an active camera no stop is recorded and no comment window is requested.
		if(!CameraManager.instance.activeCamera) return;
		
		//request comment window right away
		BrowserCom.instance.ExternalComment_request();
		
		//add pos to map
		AddGuidePosition(CameraManager.instance.FPC.position, CameraManager.instance.FPC.rotation, "");
		
		// Input stays locked until something clears Support.lockInputs, as Pause does on release.
		PauseScreen();
	}
	
	private void PauseScreen()
	{
		Support.lockInputs = true;
		
		//open pause screen
		SceneManager.instance.pauseScreen.SetActiveRecursively(true);
	}
	
	public void Delete()
	{
		//find ze closest pos
		int i = FindClosest(rangeLimit);
		
		// Only a stop within rangeLimit is deleted; -1 means none was close enough.
		if(i != -1)
			RemoveGuidePosition(i);
	}
	
	public void Prev()
	{
		// With nothing selected, both Prev and Next go to the nearest stop instead of stepping.
		if(currentPos == -1)
			targetPos = FindClosest();
		else if(currentPos == 0)
			return;				//still first pos
		else
		{
			DataManager.TourData sp = (DataManager.TourData)guidePositions[currentPos];
			
			//check if FPC is close to the current pos. if it is, target previous pos, otherwise target closest pos
			if((FPCPosition() - sp.position).sqrMagnitude < rangeLimit*rangeLimit)
				targetPos = currentPos - 1;
			else
				targetPos = FindClosest();
		}
		
		BrowserCom.Log("Prev "+targetPos);
		
		//lerp to target
		GotoPos();
	}
	
	public void Next()
	{
		BrowserCom.Log("NEXT (currentPos = "+currentPos+")");
		
		if(currentPos == -1)
			targetPos = FindClosest();
		else if(currentPos == guidePositions.Count-1)
			return;			//already last pos
		else
		{
			DataManager.TourData sp = (DataManager.TourData)guidePositions[currentPos];
			
			//check if FPC is close to the current pos. if it is, target next pos, otherwise target closest pos
			if((FPCPosition() - sp.position).sqrMagnitude < rangeLimit*rangeLimit)
				targetPos = currentPos + 1;
			else
				targetPos = FindClosest();
		}
	
		BrowserCom.Log("Next "+targetPos);
		
		//lerp to target
		GotoPos();
	}
	
	public void ResetTour()
	{
		currentPos = -1;
		targetPos = -1;
	}
	
	public void AddComment(string _txt)
	{
		// An unselected or out-of-range index drops the comment.
		if(currentPos < 0 || currentPos >= guidePositions.Count) return;
		
		//get struct
		DataManager.TourData sp	= (DataManager.TourData)guidePositions[currentPos];
		
		//replace text
		sp.comment	= _txt;
		
		//place struct back in arr
		guidePositions[currentPos] = sp;
	}
	
	public void AddGuidePosition(Vector3 _p, Quaternion _r, string _txt)
	{
		DataManager.TourData sp = new DataManager.TourData();
		sp.position			= _p;
		sp.rotation			= _r;
		sp.comment			= _txt;
		
		// The new stop becomes current, and its index is the old count: with 3 stops it gets index
		// 3.
		currentPos = guidePositions.Count;
		
		guidePositions.Add(sp);
		AddPointOnMap(_p);
	}
	
	public void RemoveGuidePosition(int _i)
	{
		if(_i < 0 || _i >= guidePositions.Count) return;
		
		// Selection is cleared because stops after _i shift down by one.
		currentPos = -1;
		guidePositions.RemoveAt(_i);
		// Drops the last particle, not the one at _i; UpdateParticlesOnMap then repositions the
		// rest from the list, so markers still match stops.
		RemovePointOnMap();
	}
	
	//use when spacekey is pressed, determine if user is far enough from pos to close window
	public void CheckClosest()
	{
		//nothing selected
		if(currentPos == -1) return;
		
		float closest					= 10000;
		
		foreach (DataManager.TourData sp in guidePositions)
		{
			Transform fpc = Support.GetFPC();
			
			// Without a walker the loop ends at once, closest stays 10000 and the selection is
			// cleared.
			if(!fpc) break;
			
			float dist					= (fpc.position - sp.position).sqrMagnitude;
			if(dist < closest)
				closest = dist;
		}
		
		//outside of range
		if(closest > rangeLimit*rangeLimit)	
		{
			currentPos					= -1;
			BrowserCom.Log("Out of range of guided tour. Closing comments");
			BrowserCom.instance.ExternalComment_hide();
		}
	}
	
	private void GotoPos()
	{
		//check range
		if(targetPos < 0 || targetPos >= guidePositions.Count) return;
		
		// Hides the comment window before moving, and a running move is stopped so only one
		// coroutine drives the walker.
		BrowserCom.instance.ExternalComment_hide();
		
		//start coroutine
		if(inTransition)
			StopCoroutine("LerpToTarget");
		
		StartCoroutine("LerpToTarget");
	}
	
	/// <summary>
	/// Static, and true only while a LerpToTarget move is running.
	/// </summary>
	public static bool inTransition;
	private IEnumerator LerpToTarget()
	{
		inTransition			= true;
		
		DataManager.TourData currentTarget	= (DataManager.TourData)guidePositions[targetPos];
		
		Transform FPC			= GameObject.Find("SimpleFPC").transform;
		FPCSimpleWalker f		= (FPCSimpleWalker)FPC.GetComponent(typeof(FPCSimpleWalker));
		
		float i					= 0;
		
		Vector3 o				= FPC.position;
		Quaternion orig			= FPC.rotation;
		
		// 0.2 seconds per unit of distance, so 10 units take 2 seconds; a zero distance gives an
		// infinite rate and the loop ends after one frame.
		float duration			= Vector3.Distance(currentTarget.position, o) * 0.2f;
		float rate				= 1/duration;
		// The walker is disabled so its own input cannot fight the move.
		f.enabled				= false;
		
		//lerp over time
		while (i < 1)
		{
			// Ease-in-out: (cos(πi−π)+1)/2 is 0 at i=0, 0.5 at i=0.5 and 1 at i=1.
			float smoothSin		= ((Mathf.Cos(Mathf.PI*i - Mathf.PI) + 1) * 0.5f);
			
			FPC.position		= Vector3.Lerp(o, currentTarget.position, smoothSin);
			FPC.rotation		= Quaternion.Lerp(orig, currentTarget.rotation, smoothSin);
			i					+= Time.deltaTime*rate;
			yield return 0;
		}
		
		// Snaps to the exact target, since the last loop step can stop short of 1.
		FPC.position			= currentTarget.position;
		FPC.rotation			= currentTarget.rotation;
		// Hands the walker the new orientation as its base rotation, with no pending turn.
		f.turnRotation			= 0;
		f.originalRotation		= FPC.localRotation;
		yield return 0;
		
		//re-enable wasd
		f.enabled 				= true;
		
		//update index
		currentPos 				= targetPos;
		
		inTransition 			= false;
		
		//tell browser to show comment window
		if(SceneManager.mode == SceneManager.Mode.visit)
			BrowserCom.instance.ExternalComment_show(currentTarget.comment);
		else //if edit, pause screen
		{
			// In edit mode, arrival pauses input and reopens the comment request prefilled with
			// the stop's text.
			PauseScreen();
			BrowserCom.instance.ExternalCommentWithText_request(""+currentTarget.comment+"");
		}
	}
	
	private void AddPointOnMap(Vector3 _p)
	{	
		// Infinite energy keeps the marker alive; UpdateParticlesOnMap sets its final position and
		// size.
		GuidedTourParticles.Emit(_p, Vector3.zero, GuidedTourParticles.minSize, Mathf.Infinity, Color.white);
		
		UpdateParticlesOnMap();
		UpdateMapLines();
	}
	
	private void RemovePointOnMap()
	{
		Particle[] p 						= GuidedTourParticles.particles;
		// Copies every particle but the last into an array one shorter.
		Particle[] tmp 						= new Particle[GuidedTourParticles.particleCount-1];
		
		for (int i = 0; i < tmp.Length; i++)
			tmp[i] = p[i];
	
		GuidedTourParticles.particles 		= tmp;
		
		UpdateParticlesOnMap();
		UpdateMapLines();
	}
	
	private void UpdateParticlesOnMap()
	{
		DataManager.TourData tmp;
		
		Particle[] tmpArr 					= GuidedTourParticles.particles;
		for(int i=0; i<guidePositions.Count; i++)
		{
			tmp	= (DataManager.TourData)guidePositions[i];
			
			// Markers sit 5 units above their stop, and only the first stop gets maxSize, marking
			// the tour's start.
			tmpArr[i].position 				= tmp.position + Vector3.up*5.0f;			//offset in up/down to visualize height of point
			
			if(i==0)
				tmpArr[i].size 				= GuidedTourParticles.maxSize;
			else
				tmpArr[i].size 				= GuidedTourParticles.minSize;
		}
	
		GuidedTourParticles.particles 		= tmpArr;
	}
	
	/// <summary>
	/// Joins the points in tour order with flat strips lineSize wide, raised as the points are.
	/// </summary>
	private void UpdateMapLines()
	{
		// Cleared first, so fewer than two stops leave no lines.
		lineMesh.Clear();
		
		int n = guidePositions.Count - 1;
		if(n < 1) return;
		
		// Four corners and six indices per segment: 3 stops give n=2, so 8 vertices and 12
		// indices.
		Vector3[] v = new Vector3[n*4];
		int[] t = new int[n*6];
		for(int i=0; i<n; i++)
		{
			Vector3 p0 = ((DataManager.TourData)guidePositions[i]).position + Vector3.up*5.0f;
			Vector3 p1 = ((DataManager.TourData)guidePositions[i+1]).position + Vector3.up*5.0f;
			// Horizontal offset at right angles to the segment, half the width to each side; a
			// vertical segment collapses it to zero width.
			Vector3 side = Vector3.Cross(p1 - p0, Vector3.up).normalized * lineSize * 0.5f;
			
			v[i*4] = p0 + side;		v[i*4+1] = p0 - side;
			v[i*4+2] = p1 - side;	v[i*4+3] = p1 + side;
			
			// Two triangles over the corners 0-1-2 and 2-3-0 of each segment.
			int[] quad = {0, 1, 2, 2, 3, 0};
			for(int j=0; j<6; j++)
				t[i*6+j] = i*4 + quad[j];
		}
		
		lineMesh.vertices = v;
		lineMesh.triangles = t;
	}
	
	private Vector3 FPCPosition()
	{
		Transform FPC = Support.GetFPC();
		
		// The fallback point lies so far out that no stop falls within range when the walker is
		// missing.
		if(FPC != null)
			return FPC.position;
		else
			return Vector3.one * 1000000;
	}
	
	private int FindClosest()
	{
		// A range of 100000 units, which no stop distance limits.
		return FindClosest(100000);
	}
	
	//finds the closest guidePos
	public int FindClosest(float _maxDist)
	{
		// Squared distance, so a stop farther than about 316 units is never chosen, whatever
		// _maxDist allows.
		float closest 					= 100000;
		int i							= 0;
		int ind							= -1;
		
		foreach (DataManager.TourData sp in guidePositions)
		{
			float dist					= (FPCPosition() - sp.position).sqrMagnitude;
			// The strict test keeps the earlier stop on ties.
			if(dist < closest)
				if(dist <= _maxDist*_maxDist)
				{
					closest = dist;
					ind = i;
				}
			
			i++;
		}
		
		return ind;
	}
}
