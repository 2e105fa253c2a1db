using UnityEngine;

public class DestroyWall : MonoBehaviour {
	public WallTool wt;
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
	
	/// <summary>
	/// The button object is destroyed before wt.Kill() runs, so a kill step that needs it would not
	/// find it.
	/// </summary>
	void OnMouseDown() {
		Destroy(gameObject);
		wt.Kill();
	} // OnMouseDown
} // DestroyWall
