/*
 * Sets Support.pressed while the mouse is held on this collider.
 */
using UnityEngine;

public class BtnPreventClickThrough : MonoBehaviour
{	
	void OnMouseDown(){ Support.pressed = true; }
	void OnMouseUp(){ Support.pressed = false; }
}
