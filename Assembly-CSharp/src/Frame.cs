/*
 * Data a frame prefab exposes: root, renderer, corner scale and corners.
 */
using UnityEngine;

public class Frame : MonoBehaviour
{
	public Transform root;
	public Renderer frameRenderer;
	public float scaleFactor = 1.0f;
	
	public Transform[] corners;
}
