/*
 * Each frame tilts the object toward the main camera about its local z axis only, zeroing its x
 * and y Euler angles.
 */
using UnityEngine;

public class LookAtSingleAxis : MonoBehaviour
{
	void Update()
	{
	    transform.rotation = Quaternion.FromToRotation(Vector3.up, Camera.main.transform.position - transform.position);

		Vector3 ea = transform.localEulerAngles;
		ea.y = ea.x = 0;
		
		transform.localEulerAngles = ea;
	}
}
