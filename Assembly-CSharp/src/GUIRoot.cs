/*
 * Gives lazy access to the scene's GUIRoot, found by search on first use and cleared on
 * application quit.
 */
using UnityEngine;

public class GUIRoot : MonoBehaviour
{
	private static GUIRoot s_Instance;
	public static GUIRoot instance
	{
       	get
		{
    		if (s_Instance == null)
			{
                // objects search
                s_Instance = FindObjectOfType(typeof(GUIRoot)) as GUIRoot;
    		}
            return s_Instance;
         }
    }
	
	void OnApplicationQuit()
	{
		s_Instance = null;
    }
}
