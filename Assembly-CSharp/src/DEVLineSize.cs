/*
 * Each frame, draws a line between two random points as a camera-facing quad whose width grows
 * with distance, so it keeps a roughly constant on-screen thickness; a left click picks new
 * points.
 */
using UnityEngine;

public class DEVLineSize : MonoBehaviour
{
	LineRenderer lr;
	Vector3 p0, p1;
	Mesh m;
	public Material guildeLineMaterial;
	
	void Start()
	{
        lr = (LineRenderer) GetComponent (typeof (LineRenderer));
        lr.SetVertexCount (2);
		NewLine();
	}

	void Update ()
	{
		if(Input.GetMouseButtonDown(0)) NewLine();
		DrawGuideLine(p0, p1);
	}

	void NewLine()
	{
		p0 = Random.insideUnitSphere * 10.0f;
		p1 = Random.insideUnitSphere * 10.0f;
	}

	void DrawGuideLine(Vector3 _p0, Vector3 _p1)
	{
		//line size
		float size = 0.002f;

		//create plane mesh quad
		if(!m) m = new Mesh ();
		Vector3[] v = new Vector3[4];
		int[] t = new int[6] {0,1,2,2,3,0};

		//create quad points
		Vector3 dir = _p0-_p1;
		Vector3 cam = Camera.main.transform.position;
		Vector3 camDir = cam- p0;
        
		// Perpendicular to both the line and the view direction, so the quad faces the camera.
		Vector3 sideDir = Vector3.Cross (dir, camDir).normalized;
		
        float distP0 = Vector3.Distance (_p0, cam);
        float distP1 = Vector3.Distance (_p1, cam);

		// Half-width is 0.002 times the distance: a point 10 units away spreads 0.02 to each side.
		v[0] = _p0 + sideDir * size * distP0;
		v[1] = _p0 - sideDir * size * distP0;
		v[2] = _p1 - sideDir * size * distP1;
		v[3] = _p1 + sideDir * size * distP1;

		//build mesh
		m.vertices = v;
		m.triangles = t;

		//draw quad
		Graphics.DrawMesh(m, Vector3.zero, Quaternion.identity, guildeLineMaterial, 0, Camera.main);

	}


}
