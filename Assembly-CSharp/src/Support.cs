using UnityEngine;
using System.Collections;
/// <summary>
/// Static geometry and scene helpers shared by the wall tools, plus the shared flags pressed and
/// lockInputs.
/// </summary>
public class Support : MonoBehaviour {
	public static float epsilon = 0.05f;
	public static bool pressed;
	public static bool lockInputs;

	// find closest point on edge //
	public static Vector3 ProjectPointOnEdge(Vector3 _pt, Vector3 _p0, Vector3 _p1, bool infiniteEdge = false) {
		// t is the position of the projection along the edge, 0 at _p0 and 1 at _p1; e.g.
		// _p0=(0,0,0), _p1=(2,0,0), _pt=(1,5,0) gives t=0.5. V is the squared edge length, so a
		// zero-length edge divides by zero.
		Vector3 D = _p1 - _p0; // distance between p0 and p1
		float V = Vector3.Dot (D, D); // geometry distance

		Vector3 d = _pt - _p0;
		float t = Vector3.Dot (D, d); // vertex point distance
		t /= V;
		
		Debug.DrawLine (_p0, _p1, Color.blue);
		Debug.DrawLine (_pt, _p0, Color.green);
		Debug.DrawLine (_pt, _p1, Color.green);
		
		// An infinite edge ignores t and can return a point beyond either end; a finite edge
		// clamps to the nearer endpoint.
		if (infiniteEdge) {
			return _p0 - Vector3.Project(_p0 - _pt, _p0 - _p1);
		}
		else {
			if (t > 0 && t < 1) {
				return _p0 - Vector3.Project(_p0 - _pt, _p0 - _p1);
			}
			else if (t >= 1) {
				return _p1;
			}
			else {
				return _p0;
			}
		}	
	} // ProjectPointOnEdge
	
	
	public struct Edge {
		public Vector3 p0;
		public Vector3 p1;
		public Edge (Vector3 _p0, Vector3 _p1) {
			p0 = _p0;
			p1 = _p1;
		} // constructor
	} // Edge
	
	// get vertices of connected triangles //
	// we use this function to paint adjacent triangle //
	public static Vector3[] GetConnectedVertices(ref Mesh _mesh, int _i) {
		ArrayList pts = new ArrayList();
		int[] tris = _mesh.triangles;
		Vector3[] verts = _mesh.vertices;
		// loop through triangles to find ones containing searched vertice //
		int tLen = tris.Length / 3;
		for (int i = 0; i < tLen; i++) {
			bool foundVertice = false;
			// let's see if we got the vertice in this triangle, in which case we add the other ones //
			for (int j = 0; j < 3; j++) {
				// found vertice
				if (tris[i * 3 + j] == _i) {
					foundVertice = true;
					break;	
				}
			}
			if (foundVertice) {
				// add to list 
				for (int j = 0; j < 3; j++) {
					if (tris[i * 3 + j] != _i) {
						pts.Add(verts[tris[i * 3 + j]]);
					}
				}
			}
		}
		Vector3[] r = new Vector3[pts.Count];
		for (int i = 0; i < r.Length; i++) {
			r[i] = (Vector3)pts[i];	
		}
		return r;
	} // GetConnectedVertices
	
	
	
	// get closest vertice //
	public static int GetClosestVertex(Transform t, Vector3 _p) {
		// get component vertices //
		Mesh mesh = ((MeshFilter)t.GetComponent(typeof(MeshFilter))).mesh;
		if (mesh == null) { return -1; }
		// init baseline and geometry info really //
		float minD = 10000000f;
		Vector3[] verts = mesh.vertices;
		int vLen = verts.Length;
		// remember which vertex was closest //
		int n = -1;
		// Mesh vertices are local, so _p is brought into local space before comparing.
		Vector3 tp = t.InverseTransformPoint(_p);
		
		// go over component's vertices... //
		for (int i = 0; i < vLen; i++) {
			float distance = (verts[i] - tp).sqrMagnitude;
			// if closer than minimum, add as new closest vertex //
			if (distance < minD) {
				minD = distance;
				n = i;
			}
		}
		return n;
	} // GetClosestVertex
	
	
	/// <summary>
	/// Same search as GetClosestVertex, but returns the world position and puts the index in _nOut.
	/// When nothing is found it returns Vector3.zero with _nOut = -1.
	/// </summary>
	public static Vector3 GetClosestVertexPosition(Transform t, Vector3 _p, out int _nOut) {
		// get component vertices //
		Mesh mesh = ((MeshFilter)t.GetComponent(typeof(MeshFilter))).mesh;
		if (mesh == null) { _nOut = -1; return Vector3.zero; }
		// this is our result //
		Vector3 r = Vector3.zero;
		// init baseline and geometry info really //
		float minD = 10000000f;
		Vector3[] verts = mesh.vertices;
		int vLen = verts.Length;
		// remember which vertex was closest //
		_nOut = -1;
		
		Vector3 tp = t.InverseTransformPoint(_p);
		
		// go over component's vertices... //
		for (int i = 0; i < vLen; i++) {
			float distance = (verts[i] - tp).sqrMagnitude;
			// if closer than minimum, add as new closest vertex //
			if (distance < minD) {
				minD = distance;
				_nOut = i;
				r = t.TransformPoint(verts[i]);
			}
		}
		return r;
	} // GetClosestVertexPosition
	
	/// <summary>
	/// Adds _t and every descendant on _layer to _result, each once: a child with children is added
	/// by the recursive call.
	/// </summary>
	public static void FindWithLayer( Transform _t, int _layer, ref ArrayList _result) {
		if (_t.gameObject.layer == _layer) {
			_result.Add(_t);
		}
		foreach (Transform child in _t) {
			if (child.gameObject.layer == _layer && child.childCount == 0) {
				_result.Add(child);
			}
			if (child.childCount > 0) {
				FindWithLayer(child, _layer, ref _result);
			}
		}
	} // FindWithLayer
	
	
	// Find first person controller //
	public static Transform GetFPC() {
		if (CameraManager.instance) {
			return CameraManager.instance.FPC;
		}
		else {
			GameObject go = GameObject.Find("SimpleFPC");
			if (go) {
				return go.transform;
			}
			return null;
		}
	}
	
	// get FPC origin //
	public static void FPCOrigin(out Vector3 _pos, out Quaternion _rot) {
		_pos = Vector3.zero;
		_rot = Quaternion.identity;
		// look for suitable floor plane under the object //
		int FloorLayerMask = 1<<13;
		if (DataManager.sceneData.tour == null) {
			Transform t = GameObject.Find("FPCOrigin").transform;
			_pos = t.position;
			_rot = t.rotation;
		}
		else {
			if (DataManager.sceneData.tour.Length < 1) {
				Transform t = GameObject.Find("FPCOrigin").transform;
				_pos = t.position;
				_rot = t.rotation;
			}
			else {
				_pos = DataManager.sceneData.tour[0].position;
				_rot = DataManager.sceneData.tour[0].rotation;
			}
		}
		
		
		Ray ray = new Ray(_pos + Vector3.up * 5, -Vector3.up);
		RaycastHit hit;
		if (Physics.Raycast(ray, out hit, 100, FloorLayerMask)) {
			_pos = hit.point;
		}
	} // FPCOrigin
	
	
	// find artwalls //
	public static ArrayList GetAllArtwalls() {
		ArrayList w = new ArrayList();
		GameObject hc = GameObject.Find("Space/Support/HangColliders");
		if (hc) {
			FindWithLayer(hc.transform, 9, ref w);
		}
		GameObject[] walls = GameObject.FindGameObjectsWithTag("DynamicWall");
		foreach (GameObject wall in walls) {
			w.Add(wall.transform.Find("aw_back"));
			w.Add(wall.transform.Find("aw_front"));
			w.Add(wall.transform.Find("aw_left"));
			w.Add(wall.transform.Find("aw_right"));
		}
		BrowserCom.Log("Artwall count = " + w.Count);
		return w;
	} // GetAllArtwalls
	
	
	// capitalize first character of _s //
	public static string Capitalize(string _s) {
		return char.ToUpper(_s[0]) + _s.Substring(1, _s.Length - 1);
	} // Capitalize
	

	// replaces line breaks in different strings to same standard //
	public static string FormatForBrowser(string _str) {
		return _str;
	} // FormatForBrowser
	
	
	// replaces line breaks in string with some replacement //
	public static string ReplaceLineBreaks(string lines, string replacement) {
		// "\r\n", "\r" and "\n" each count as one line break.
		lines = lines.Replace("\r\n", "\n");
		lines = lines.Replace("\r", "\n");
		lines = lines.Replace("\n", replacement);
		return lines;
	} // ReplaceLineBreaks
	
	
	public static void DrawCross(Vector3 _p, float _s, Color _c) {
		float hL = _s * 0.5f;
		Debug.DrawLine(_p + Vector3.up * hL, _p - Vector3.up * hL, _c);
		Debug.DrawLine(_p + Vector3.right * hL, _p - Vector3.right * hL, _c);
		Debug.DrawLine(_p + Vector3.forward * hL, _p - Vector3.forward * hL, _c);
	} // DrawCross
	
} // Support
