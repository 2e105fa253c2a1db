using UnityEngine;

/// Assigns the given material to every renderer in this object and its sub-hierarchy.

public class SwapAllMaterials : MonoBehaviour
{
	public Material mat;

	/// Called on start
	void Start()
	{
		// Includes inactive-free renderers on this object itself as well as all descendants.
		Component[] rends = gameObject.GetComponentsInChildren(typeof(Renderer));

		foreach (Component comp in rends)
		{
			Renderer rend = comp as Renderer;
			// Setting .material gives each renderer its own material instance rather than editing
			// the shared one.
			rend.material = mat;
		}
	}

}
