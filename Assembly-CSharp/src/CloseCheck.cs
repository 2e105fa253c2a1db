/*
 * Draws debug crosses and lines each frame for this object's position, its nearest mesh vertex,
 * projections onto edges at that vertex, and its projection onto the segment between two markers.
 */
using UnityEngine;

public class CloseCheck : MonoBehaviour
{
	public Transform meshTransform;
	public Transform lineEnd01;
	public Transform lineEnd02;

	// Privates
	private Mesh mesh;
	private Vector3 closestVert = Vector3.zero;
	private Vector3 closestPoint = Vector3.zero;

    // Use this for initialization
	void Start()
	{
		mesh = (meshTransform.GetComponent(typeof(MeshFilter)) as MeshFilter).mesh;
	}

    // Update is called once per frame
	void Update()
	{
		Support.DrawCross(transform.position, 20f, Color.red);

		FindClosest();

		Support.DrawCross(closestVert, 20, Color.yellow);
		Support.DrawCross(closestPoint, 50, Color.white);

		Support.DrawCross(lineEnd01.position, 20, Color.blue);
		Support.DrawCross(lineEnd02.position, 20, Color.blue);
		Debug.DrawLine(lineEnd01.position, lineEnd02.position, Color.blue);

		Vector3 closest = Support.ProjectPointOnEdge(transform.position, lineEnd01.position, lineEnd02.position);
		Support.DrawCross(closest, 20, Color.yellow);
		Debug.DrawLine(closest, transform.position, Color.yellow);

	}

	/// <summary>
	/// Finds the closest point on the surface of the mesh
	/// </summary>
	void FindClosest()
	{
		int closestIndex = -1;
		int i = 0;
		closestVert = Vector3.zero;
		// Distances are squared, so vertices farther than about 3162 units (the square root of
		// this value) are never picked.
		float closestDist = 10000000f;
		Vector3[] vertices = mesh.vertices;
		// Moves the target into mesh local space to compare with raw vertices; the winner is
		// converted back to world space.
		Vector3 target = meshTransform.InverseTransformPoint(transform.position);

		foreach (Vector3 v in vertices)
		{
			float d = (v-target).sqrMagnitude;
			if (d < closestDist)
			{
				closestDist = d;
				closestVert = meshTransform.TransformPoint(v);
				closestIndex = i;
			}
			i++;
		}

		// Stays -1 for an empty mesh or when every vertex is too far, so no edges are drawn.
		if (closestIndex == -1)
			return;

		//Get closest triangle and project this point to it
		Vector3[] verts = Support.GetConnectedVertices(ref mesh, closestIndex);
		foreach (Vector3 v in verts)
		{
			Support.DrawCross(meshTransform.TransformPoint(v), 20f, Color.green);

			// Projects onto the world-space edge from the nearest vertex to each connected vertex.
			Vector3 closest = Support.ProjectPointOnEdge(transform.position, closestVert, meshTransform.TransformPoint(v));
			Support.DrawCross(closest, 10, Color.blue);

		}
	}

}
