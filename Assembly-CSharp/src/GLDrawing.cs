/*
 * Draws selection and guide outlines straight through GL after the attached camera renders.
 * OnPostRender draws a red ray for every object tagged Gizmo, a blue box around the static
 * selectedWall and a blue square around selectedArt2D, then any guide edges queued through
 * AddGuide. The guide list is emptied after each draw, so callers must queue guides again for
 * every frame in which they should appear.
 */
using UnityEngine;
using System.Collections;

public class GLDrawing : MonoBehaviour
{
	/// <summary>
	/// Static so that other classes, such as FrameTool, can read the current selection.
	/// </summary>
	public static Transform selectedWall;
	public static Transform selectedArt2D;

	static Material lineMaterial;
	static Material gizmoMaterial;
	static Material highlightMaterial;

	void OnPostRender ()
	{
		DrawGizmos ();
		DrawWall ();
		DrawArt ();
		
		// Skips guide drawing and clearing when nothing was queued.
		if (guides.Count == 0)
			return;

		CreateLineMaterial ();
		DrawGuides ();
		ClearGuides ();
	}

	void DrawGizmos ()
	{
		CreateGizmoMaterial ();
		GameObject[] gizmos = GameObject.FindGameObjectsWithTag ("Gizmo");
		
		foreach (GameObject sgo in gizmos) {
			Transform t = sgo.transform; 
			// The ray ends 2 units along local forward, so the gizmo's scale stretches it.
			Vector3 tp = t.TransformPoint (Vector3.forward * 2.0f);

			gizmoMaterial.SetPass (0);

			GL.Begin (GL.LINES);
			Color c = new Color (1.0f, 0.0f, 0.0f, 1.0f);
			GL.Color (c);
			GL.Vertex3 (t.position.x, t.position.y, t.position.z);
			GL.Vertex3 (tp.x, tp.y, tp.z);
			GL.End ();
		}
	}
	
	void DrawArt ()
	{
		if (selectedArt2D == null)
			return;
		
		CreateLineMaterial ();
		lineMaterial.SetPass (0);
		GL.Begin (GL.LINES);

		Color c = new Color (0.1f, 0.3f, 1.0f, 1.0f);
		GL.Color (c);

		// Corners of a unit quad centred on the artwork's origin and offset -0.05 on local z; the
		// artwork's scale sets the size of the square.
		Vector3 p0 = selectedArt2D.TransformPoint (new Vector3 ( 0.5f,  0.5f, -0.05f));
		Vector3 p1 = selectedArt2D.TransformPoint (new Vector3 (-0.5f,  0.5f, -0.05f));
		Vector3 p2 = selectedArt2D.TransformPoint (new Vector3 (-0.5f, -0.5f, -0.05f));
		Vector3 p3 = selectedArt2D.TransformPoint (new Vector3 ( 0.5f, -0.5f, -0.05f));
		
		GL.Vertex3 (p0.x, p0.y, p0.z); GL.Vertex3 (p1.x, p1.y, p1.z);
		GL.Vertex3 (p1.x, p1.y, p1.z); GL.Vertex3 (p2.x, p2.y, p2.z);
		GL.Vertex3 (p2.x, p2.y, p2.z); GL.Vertex3 (p3.x, p3.y, p3.z);
		GL.Vertex3 (p3.x, p3.y, p3.z); GL.Vertex3 (p0.x, p0.y, p0.z);

		GL.End ();
	}

	void DrawWall ()
	{
		if (selectedWall == null) return;

		CreateLineMaterial();
		lineMaterial.SetPass( 0 );
		
		GL.Begin( GL.LINES );
		
		Color c = new Color (0.1f, 0.3f, 1.0f, 1.0f);
		GL.Color (c);
		
		// The outline is built by mixing the world coordinates of these two opposite corners, so
		// it is an axis-aligned world box spanning them: four edges at p0.y, four at p1.y, then
		// four verticals.
		Vector3 p0 = selectedWall.TransformPoint( 0.5f,  0.5f,  0.5f);
		Vector3 p1 = selectedWall.TransformPoint(-0.5f, -0.5f, -0.5f);
		GL.Vertex3( p0.x, p0.y, p0.z ); GL.Vertex3( p1.x, p0.y, p0.z );
		GL.Vertex3( p1.x, p0.y, p0.z ); GL.Vertex3( p1.x, p0.y, p1.z );
		GL.Vertex3( p1.x, p0.y, p1.z ); GL.Vertex3( p0.x, p0.y, p1.z );
		GL.Vertex3( p0.x, p0.y, p1.z ); GL.Vertex3( p0.x, p0.y, p0.z );
		GL.Vertex3( p0.x, p1.y, p0.z ); GL.Vertex3( p1.x, p1.y, p0.z );
		GL.Vertex3( p1.x, p1.y, p0.z ); GL.Vertex3( p1.x, p1.y, p1.z );
		GL.Vertex3( p1.x, p1.y, p1.z ); GL.Vertex3( p0.x, p1.y, p1.z );
		GL.Vertex3( p0.x, p1.y, p1.z ); GL.Vertex3( p0.x, p1.y, p0.z );
		GL.Vertex3( p0.x, p0.y, p0.z ); GL.Vertex3( p0.x, p1.y, p0.z );
		GL.Vertex3( p1.x, p0.y, p0.z ); GL.Vertex3( p1.x, p1.y, p0.z );
		GL.Vertex3( p1.x, p0.y, p1.z ); GL.Vertex3( p1.x, p1.y, p1.z );
		GL.Vertex3( p0.x, p0.y, p1.z ); GL.Vertex3( p0.x, p1.y, p1.z );
		
		GL.End();
	}

	ArrayList guides = new ArrayList();
	Color guideColor = new Color (0.1f, 0.3f, 1.0f, 1.0f);
	Color activeColor;
	/// <summary>
	/// Guides are extended k times their length both ways from p0: an edge 0.5 units long draws a
	/// segment reaching 50 units to each side.
	/// </summary>
	int k = 100;

	public void AddGuide (Support.Edge _e)
	{
		guides.Add (_e);
	}

	void ClearGuides ()
	{
		// Assigning a new list empties the queue for the next render.
		guides = new ArrayList ();
	}

	void DrawGuides ()
	{
		// lineMaterial exists here because OnPostRender calls CreateLineMaterial first.
		lineMaterial.SetPass (0);
		GL.Begin (GL.LINES);
		GL.Color (guideColor);
		
		foreach (Support.Edge e in guides) {
			Vector3 d = e.p0 - e.p1;

			GL.Vertex3 (e.p0.x - (d.x) * k, e.p0.y - (d.y) * k, e.p0.z - (d.z) * k); 
			GL.Vertex3 (e.p0.x + (d.x) * k, e.p0.y + (d.y) * k, e.p0.z + (d.z) * k);

		}

		GL.End ();
	}

	/// <summary>
	/// Built once; ZTest Always draws the lines over all geometry, and the hide flags keep the
	/// material out of the hierarchy and unsaved.
	/// </summary>
	static void CreateLineMaterial ()
	{
		if (!lineMaterial) {
			lineMaterial = new Material ("Shader \"Lines/Colored Blended\" {" +
				"SubShader { Pass { " +
				"	 Tags {\"Queue\" = \"Transparent\"}" +
				"	 Lighting Off Cull Off ZTest Always ZWrite Off Fog { Mode Off }   " +
				" Blend SrcAlpha OneMinusSrcAlpha" +
				" } } }" );
			lineMaterial.hideFlags = HideFlags.HideAndDontSave;
			lineMaterial.shader.hideFlags = HideFlags.HideAndDontSave;
		}
	}

	/// <summary>
	/// Unlike the line material, this one keeps depth testing, and Alphatest drops fully
	/// transparent pixels.
	/// </summary>
	static void CreateGizmoMaterial ()
	{
		if (!gizmoMaterial) {
			gizmoMaterial = new Material ("Shader \"Lines/Colored Blended\" {" +
										  "SubShader { Pass { " +
										  "	 Tags {\"Queue\" = \"Transparent\"} " +
										  "	 Lighting Off Cull Off Alphatest Greater 0 ZWrite Off Fog { Mode Off }   " +
										  " Blend SrcAlpha OneMinusSrcAlpha" +
										  " } } }");
			gizmoMaterial.hideFlags = HideFlags.HideAndDontSave;
			gizmoMaterial.shader.hideFlags = HideFlags.HideAndDontSave;
		}
	}

	/// <summary>
	/// Offset -1, -1 pulls depth toward the camera so that highlights drawn on a surface are not
	/// hidden by it.
	/// </summary>
	static void CreateHighlightMaterial ()
	{
		if (!highlightMaterial) {
			highlightMaterial = new Material ("Shader \"Lines/Colored Blended\" {" +
											  "SubShader { Pass { " +
											  "	 Tags {\"Queue\" = \"Transparent\"} " +
											  "	 Lighting Off Cull Off Alphatest Greater 0 ZWrite Off Fog { Mode Off }   " +
											  " Blend SrcAlpha OneMinusSrcAlpha  " +
											  "	 Offset -1, -1"+
											  "} } }");
			highlightMaterial.hideFlags = HideFlags.HideAndDontSave;
			highlightMaterial.shader.hideFlags = HideFlags.HideAndDontSave;
		}
	}


}
