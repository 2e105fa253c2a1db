/*
 * At start, lines up the child GUITextures in alphabetical order of their names from (xOff, yOff),
 * stepping each by its own size plus marg along dir.
 */
using UnityEngine;

public class GUILayout : MonoBehaviour
{
	public int xOff;
	public int yOff;
	public Vector2 dir;
	public int marg = 0;
	
	void Start()
	{
		Layout();
	}
	
	private void Layout()
	{
		Rect tmpRect 	= new Rect(xOff, yOff, 0.0f, 0.0f);
		
		//convert to array list, for using sort()
		System.Collections.ArrayList tmpArr = new System.Collections.ArrayList();
		foreach(Transform t in transform)
			tmpArr.Add(t.name);
		
		tmpArr.Sort();
		
		//get buttons
		foreach (string _str in tmpArr)
		{
			Transform child 	= transform.FindChild(_str);
			tmpRect.width 		= child.guiTexture.pixelInset.width;
			tmpRect.height 		= child.guiTexture.pixelInset.height;
			
			child.guiTexture.pixelInset = tmpRect;
			// With dir (1,0), xOff 0, 40-wide buttons and marg 5, the x values run 0, 45, 90.
			tmpRect.x += dir.x*(tmpRect.width+marg);
			tmpRect.y += dir.y*(tmpRect.height+marg);
		}
	}
}
