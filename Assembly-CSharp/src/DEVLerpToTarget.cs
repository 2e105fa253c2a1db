/*
 * SetTarget restarts ToTarget, which waits about one second of frames and then snaps this object's
 * position to the target's x and y.
 */
using UnityEngine;
using System.Collections;

public class DEVLerpToTarget : MonoBehaviour
{
	Vector3 target;
    void SetTarget(Vector3 _target)
    {
        target = _target;
        StopCoroutine("ToTarget");
        StartCoroutine("ToTarget");
    }

    IEnumerator ToTarget()
    {
        yield return 0;

        for (float i = 0; i < 1.0f; i += Time.deltaTime * 1.0f )
        {
            yield return 0;
        }

        guiTexture.transform.position = new Vector3(target.x, target.y, 0);

    }

}
