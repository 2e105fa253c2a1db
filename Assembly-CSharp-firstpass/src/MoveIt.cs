using UnityEngine;

public class MoveIt : MonoBehaviour {
    private Vector3 originalPos;
    // Use this for initialization
    public void Start () {
        originalPos = transform.position;
    }
    
    // Update is called once per frame
    public void Update () {
        // Sways 3 units either way along world x around the start position, one cycle per 2π
        // seconds.
        transform.position = originalPos + new Vector3( 1 , 0, 0) * Mathf.Sin(Time.time) * 3;
    }
}
