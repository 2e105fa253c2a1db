/*
 * Lazily found singleton holding the frame prefabs that FrameTool instantiates by index.
 */
using UnityEngine;

public class FramePicker : MonoBehaviour
{
	//singleton pattern
	private static FramePicker s_Instance;
	public static FramePicker instance {     
		get {
			if (s_Instance == null) { 
				s_Instance = FindObjectOfType(typeof (FramePicker)) as FramePicker;
			}
			return s_Instance;
		}
	} 

	void OnApplicationQuit() { 
		// Drops the cached instance when the application quits.
		s_Instance = null;
	}   
	
	public Transform[] frames;
	
}
