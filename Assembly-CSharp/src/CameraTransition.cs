/*
 * Blends this helper camera from one camera's pose to another's over duration seconds, then hands
 * the display to the target. StartTransition, called from Start, turns both real cameras off and
 * this one on; DoTransition moves it each frame and finally re-enables only the target.
 */
using UnityEngine;
using System.Collections;

[RequireComponent (typeof (Camera))]
public class CameraTransition : MonoBehaviour
{
	public Transform camera0, camera1;
	Camera c0, c1;
	Transform t0, t1;
	Camera transitionCam;
	
	bool inTransition;
	float duration = 1.0f;

	void Start()
	{
		camera.enabled = false;
		StartTransition(camera0, camera1);

	}

	void Update()
	{
		
	}

	void StartTransition(Transform cam0, Transform cam1)
	{
		// Ignored while a blend is already running.
		if(!cam0.camera || ! cam1.camera || inTransition) return;
		
		inTransition = true;
		t0 = cam0;
		t1 = cam1;
		c0 = cam0.camera;
		c1 = cam1.camera;
		
		UpdateCamera(0.0f);
		camera.enabled = true;
		c0.enabled = false;
		c1.enabled = false;

		StartCoroutine("DoTransition");
	}

    IEnumerator DoTransition()
    {
        float rate = 1.0f / duration;

        for (float i = 0.0f; i < 1.0f; i += Time.deltaTime * rate)
        {
            UpdateCamera(i);
			yield return 0;
        }

        // The loop stops short of 1, so this snaps exactly to the target pose.
        UpdateCamera(1.0f);
        
		inTransition = false;
		camera.enabled = false;
		c1.enabled = true;
    }
	
	void UpdateCamera(float _t)
	{
		transform.position = Vector3.Lerp (t0.position, t1.position, _t);
		transform.rotation = Quaternion.Lerp (t0.rotation, t1.rotation, _t);
	}
}
