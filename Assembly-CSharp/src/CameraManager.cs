/*
 * Drives a two-mode camera rig: an orbiting bird's-eye camera on a mover, and a first-person
 * walker, with a third camera that blends between them. Awake gathers the scene objects by name
 * and records the starting mover position, zoom and bounds. Each frame Update applies keyboard
 * movement and keeps the first-person target marker on the floor below the mover.
 * InitCameraTransition then runs the CameraTransition coroutine, which swaps the active camera,
 * and the static state field together with the fade coroutines keep the roof objects and backside
 * objects matched to the current mode.
 */
using UnityEngine;
using System.Collections;

public class CameraManager : MonoBehaviour		// Controller for everything that requires observance of housegen, hosted on the _STATE_MANAGER
{
	//singleton
	private static CameraManager s_Instance;
	
	//cameras & handles
    public Transform birdseyeObjects;
    public Transform camBirdseye;
    public Transform camBirdseyeMover;
    public Transform camBirdseyeBounds;
    /// <summary>
    /// Distance of the bird's-eye camera behind its mover, kept positive and written to the camera
    /// as a negative local z.
    /// </summary>
    float zoom;
    /// <summary>
    /// Mover position kept by this class so that clamping and easing always work from the same
    /// value.
    /// </summary>
    Vector3 pos;
    public Bounds bounds;
    public Transform FPC;
    public Camera camFPC;
    public Transform FPCTargetIndicator;
    public Transform camTransition;
    public bool inTransition = false;
    /// <summary>
    /// Static mode flag: 0 while bird's-eye is shown, 1 in first person, and -1 while a transition
    /// runs.
    /// </summary>
    public static int state = 0;
    public Transform fadeObjects;
	public bool useVolume;	
	public Camera activeCamera;
	
	//
	// Controls
	//
	
	//orthographic
	public float orthoSpeed = 5f;
	public float orthoTurnSpeed = 30f;
	private float zoomMax = 30f;
	private float zoomMin = 9f;
	private float zoomSpeed = 8f;
	
	//fade
	public bool fade = true;
    
    ////////////////////////////////
	//
	// MONOBEHAVIOUR INIT
	//
	////////////////////////////////
	public static CameraManager instance{
		// Looks the instance up lazily on first access and caches it for later calls.
		get{                
			if (s_Instance == null) {
				s_Instance = FindObjectOfType(typeof(CameraManager)) as CameraManager;                
			}
			return s_Instance;
		}
	}
    
    void Awake()
    {
        // Must run first, because the lines after it read transforms that PopulateVars assigns.
        PopulateVars();
        pos = camBirdseyeMover.position;
        zoom = -camBirdseye.localPosition.z;
        bounds = camBirdseyeBounds.collider.bounds;
    }
    
    void Update()
    {
        // Keyboard control runs only while no move or transition is playing, but the marker keeps
        // following the floor during a transition.
        if (!inTransition && camBirdseye.camera.enabled)
        {
            UpdateBirdseyeCam();
            // Raised 0.01 units so the marker sits just above the floor surface.
            FPCTargetIndicator.position = GetFloorPosition() + Vector3.up * 0.01f;
        }
        else if (inTransition)
        {
            FPCTargetIndicator.position = GetFloorPosition() + Vector3.up * 0.01f;
        }
    }
    
    Camera GetActiveCamera()
    {
    	if (camBirdseye.camera.enabled)
    		return camBirdseye.camera;
    	if (camFPC.enabled)
    		return camFPC;
    	return null;
    } 
    
    /// <summary>
    /// GameObject.Find only returns active objects, so each object is looked up before it is
    /// deactivated; a missing name leaves null and the .transform access then throws.
    /// </summary>
    void PopulateVars()
    {
    	// birdseye cam objects
        birdseyeObjects       = GameObject.Find("Backsides").transform;
        camBirdseye           = GameObject.Find("Camera_Birdseye").transform;
        camBirdseyeMover      = GameObject.Find("Camera_Birdseye_mover").transform;
        camBirdseyeBounds     = GameObject.Find("CameraBounds").transform;		
        // True when a volume object exists, which switches GetFloorPosition to the volume-based
        // search.
        useVolume  			  = GameObject.Find("floor_hittestVolume")? true : false;
        
        // FPC cam objects
        FPC                   = GameObject.Find("SimpleFPC").transform;
        FPC.gameObject.SetActiveRecursively(false);
        // Looked up as a child of FPC, which can still be done after FPC has been deactivated
        // above.
        camFPC                = FPC.FindChild("FPC Camera").camera;
        FPCTargetIndicator    = GameObject.Find("FPCTarget").transform;
        
        // trarnsition cam object
        camTransition         = GameObject.Find("Camera_Transition").transform;
        
        // fade objects object
        fadeObjects           = GameObject.Find("Hiddentop").transform;
        fadeObjects.gameObject.SetActiveRecursively(false);
        
        // activate/deactivate cameras
        camTransition.camera.enabled 	= false;
        camBirdseye.camera.enabled		= true;
        camFPC.enabled					= false;
        
        //activate/deactivate objects
        camBirdseyeMover.gameObject.SetActiveRecursively(true);
        FPC.gameObject.SetActiveRecursively(false);
        
        // Bird's-eye is enabled just above, so this returns the bird's-eye camera.
        activeCamera					= GetActiveCamera();
    }
    
    void UpdateBirdseyeCam()
    {
    	if (BrowserCom.lockInput)
    		return;
    	
        // Move turns axis input into a step relative to the mover's yaw, so forward follows the
        // view direction.
        Move(Input.GetAxis("Horizontal"), Input.GetAxis("Vertical"));
        float ry = Input.GetAxis("Rotate") * Time.deltaTime * orthoTurnSpeed;
        camBirdseyeMover.Rotate(0, ry, 0);
    }
    
    public void MoveTo(Vector3 _pos)
    {
        inTransition = true;
        // Target height is fixed at 4 and then clamped, so the bounds can still move it on y.
        _pos.y = 4;
        _pos = Vector3.Max(_pos, bounds.min);
        _pos = Vector3.Min(_pos, bounds.max);
        // Stopping first means a new MoveTo replaces any move still running instead of running
        // alongside it.
        StopCoroutine("MoveToPosition");
        StartCoroutine("MoveToPosition", _pos);
    }
    
    // interpolates camera to target position
    IEnumerator MoveToPosition(Vector3 _targetPos)
    {	
    	float dist = Vector3.Distance(pos, _targetPos);
        // Duration is 0.15 seconds per unit, capped at 1.5 seconds: 4 units gives 0.6 s (rate
        // about 1.67), 20 units gives 1.5 s; zero distance gives an infinite rate, so the loop
        // ends after one frame.
        float rate = 1.0f / Mathf.Min(1.5f, dist * 0.15f);
        float t = 0.0f;
    	Vector3 _startPos = pos;
    	
        while (t < 1f)
        {
        	// Cosine ease: t = 0 gives 0, t = 0.5 gives 0.5, t = 1 gives 1, so the move starts and
        	// ends slowly.
        	float m = 0.5f - Mathf.Cos(t * Mathf.PI) * 0.5f;
        	pos = Vector3.Lerp(_startPos, _targetPos, m);
            camBirdseyeMover.position = pos;
            t += Time.deltaTime * rate;
            yield return null;
        }
        // Snaps to the exact target, since t usually passes 1 between frames.
        pos = _targetPos;        
        camBirdseyeMover.position = pos;
        inTransition = false;
    }
    
    public void Move(float xSpeed, float ySpeed)
    {
        float x = xSpeed * Time.deltaTime * orthoSpeed;
        float y = ySpeed * Time.deltaTime * orthoSpeed;
        // Example: full input, deltaTime 0.02 and orthoSpeed 5 give a 0.1-unit step in the mover's
        // rotated frame.
        pos += camBirdseyeMover.rotation * new Vector3(x, 0, y);
        
        // clamp pos
        pos = Vector3.Max(pos, bounds.min);
        // Clamping on all three axes keeps the mover inside the CameraBounds collider box.
        pos = Vector3.Min(pos, bounds.max);
        
        // apply pos
        camBirdseyeMover.position = pos;
    }
    
    public void Zoom(float _z)
    {
        Vector3 v = camBirdseye.localPosition;
        float diff = _z * Time.deltaTime * zoomSpeed;
        zoom += diff;
        // Example: _z = 1, deltaTime 0.02 and zoomSpeed 8 add 0.16; the result always stays
        // between 9 and 30.
        zoom = Mathf.Clamp(zoom, zoomMin, zoomMax);
        v.z = -zoom;
        camBirdseye.localPosition = v;
    }
    
    Vector3 GetFloorPosition()
    {
        if (useVolume)
            return GetFloorPositionFromVolume();
        return GetFloorPositionFromPlane(camBirdseyeMover.position);
    }
    
    // Shoot a ray down from checkPos to detect floor position.
    // if the ray does not hit we either
    // sample neighbouring positions to compensate rounding errors
    // or return vector3.zero
    Vector3 GetFloorPositionFromPlane(Vector3 checkPos)
    {
    	// mask floor - removed obj_collider and obj_foliage (8192)
    	int layerMask = 8192; 
    	
    	RaycastHit hit;
    	
    	Ray ray = new Ray(checkPos, -Vector3.up);
		// Casts 10 units straight down against the floor layer mask.
		if (Physics.Raycast(ray, out hit, 10, layerMask))
		{
			return ClampFloorPosition(hit.point, hit.transform);
		}
		else
		{
			// sample neighbouring positions to compensate for rounding errors
			Vector3[] checkDir =
			{
				new Vector3(0, 0, -1),
				new Vector3(0, 0, 1),
				new Vector3(-1, 0, 0),
				new Vector3(1, 0, 0),
				
				new Vector3(-1, 0, -1),
				new Vector3(1, 0, -1),
				new Vector3(-1, 0, 1),
				new Vector3(1, 0, 1),
			};
			
			// Side offsets land 0.5 units away and diagonal ones about 0.71; the first sample that
			// hits wins, in array order.
			float dist = 0.5f;
			
			foreach (var dir in checkDir)
			{
				ray = new Ray(checkPos + dir * dist, -Vector3.up);
				if (Physics.Raycast(ray, out hit, 10, layerMask))
				{
					return ClampFloorPosition(hit.point, hit.transform);
				}
			}
		}
		
		// everything else has failed! return 0,0,0 and hope for the best
		return Vector3.zero;
    }
    
    Vector3 GetFloorPositionFromVolume()
    {	
    	int 		layerMask = 1<<17;		// floor_hittestVolume
    	
    	RaycastHit 	hit;
    	
    	// a) cast ray down from above :: quick hack to avoid some rounding problems..
    	Ray iRay = new Ray(camBirdseyeMover.position + Vector3.up * 10, -Vector3.up);
    	// Casts from 10 units above the mover, 20 units down through the volume layer; a hit means
    	// the mover stands over the volume, so the plain downward check is used.
    	if (Physics.Raycast(iRay, out hit, 20, layerMask))
		{
			return GetFloorPositionFromPlane(camBirdseyeMover.position);
		}
		
    	// b) cast ray horizontally
		Vector3[] horiDir = { new Vector3(0, 0, -1), new Vector3(0, 0, 1), new Vector3(-1, 0, 0), new Vector3(1, 0, 0) };
		// Set to 10 squared to match the 10-unit ray length; Vector3.zero in hitposH means nothing
		// was hit.
		float minSqrDist = 100;
		Vector3 hitposH = Vector3.zero;
		foreach (var d in horiDir)
		{
			Ray hRay = new Ray(camBirdseyeMover.position, d);
			if (Physics.Raycast(hRay, out hit, 10, layerMask))
			{
				Vector3 v = hit.point - camBirdseyeMover.position;
				float sqrDist = v.sqrMagnitude;
				if (sqrDist < minSqrDist)
				{
					minSqrDist = sqrDist;
					hitposH = hit.point;
				}
			}
		}        
		if (hitposH != Vector3.zero)
			return GetFloorPositionFromPlane(hitposH);
		
    	// c) shoot diagonal rays out like an X..
		Vector3[] xDirL = { new Vector3(-1, 0, -1), new Vector3(-1, 0, 1), new Vector3(1, 0, 1), new Vector3(1, 0, -1) };
		// Diagonal rays reach 100 units, but only hits closer than about 31.6 units (square root
		// of 1000) count.
		minSqrDist = 1000;
		hitposH = Vector3.zero;
		foreach (var d in xDirL)
		{
			Ray hRay = new Ray(camBirdseyeMover.position, d);
			if (Physics.Raycast(hRay, out hit, 100, layerMask))
			{
				float sqrDist = (hit.point - camBirdseyeMover.position).sqrMagnitude;
				if (sqrDist < minSqrDist)
				{
					minSqrDist = sqrDist;
					hitposH = hit.point;
				}
			}
		}        
		if (hitposH != Vector3.zero)
			return GetFloorPositionFromPlane(hitposH);
		
    	// d) return vector3.zero
    	return Vector3.zero;
    }
    
    Vector3 ClampFloorPosition(Vector3 _p, Transform _t)
    {
        // Zero on y, so the point is pulled 1.5 units inside the hit collider's bounds on x and z
        // only; if the bounds are narrower than 3 units, the Min step runs last and gives max
        // minus 1.5.
        Vector3 g = new Vector3(1, 0, 1) * 1.5f;
        Bounds b = _t.collider.bounds;
        _p = Vector3.Max(_p, b.min + g);
        _p = Vector3.Min(_p, b.max - g);
        return _p;
    }
    
    public void InitCameraTransition()
    {
        // Also blocked while a MoveTo is easing, since that sets the same flag.
        if (inTransition)
            return;
        state = -1;
        activeCamera = null;
        
        inTransition = true;
        TransitionData data = new TransitionData();
        if (camFPC.enabled)
        {
        	if( GUIRoot.instance )
        		GUIRoot.instance.BroadcastMessage("Message", new Btn.msgData(Btn.Function.GuidedTour, "BuildOverview"),SendMessageOptions.DontRequireReceiver);
            FadeOut();
            data.fromCam = camFPC;
            data.toCam = camBirdseye.camera;
            // Places the bird's-eye mover over the walker before blending, so the blend ends at
            // the right camera transform.
            ResetBirdseye();
        }
        else
        {
            data.fromCam = camBirdseye.camera;
            data.toCam = camFPC;
            // Puts the walker on the floor below the mover before blending, so the first-person
            // camera is the blend target.
            ResetFPC();
        }
        StartCoroutine("CameraTransition", data);
        
    }
    
    private IEnumerator CameraTransition(TransitionData _data)
    {
        camTransition.camera.enabled = true;
        _data.fromCam.enabled = false;
        _data.toCam.enabled = false;

        FPC.gameObject.SetActiveRecursively(false);
        // Both rigs are disabled during the blend, so neither reacts to input while it runs.
        camBirdseyeMover.gameObject.SetActiveRecursively(false);

        float t = 0f;
        float duration = 1.5f;
        float rate = 1f / duration;
        while (t < 1)
        {
            UpdateTransitionCamera(t, _data);
            t += rate * Time.deltaTime;
            yield return null;
        }
        // Renders one final frame at t = 1 before switching, so the transition camera ends exactly
        // on the target view.
        t = 1;
        UpdateTransitionCamera(t, _data);
        yield return null;
        camTransition.camera.enabled = false;
        _data.toCam.enabled = true;
        activeCamera = _data.toCam;
        
        if (_data.toCam == camFPC)
        {
        	if( GUIRoot.instance )
        		GUIRoot.instance.BroadcastMessage("Message", new Btn.msgData(Btn.Function.GuidedTour, "BuildFPC"),SendMessageOptions.DontRequireReceiver);
            state = 1;
            FPC.gameObject.SetActiveRecursively(true);
            // Moves the floor marker far away on x so it is out of view in first person.
            FPCTargetIndicator.position = Vector3.right * 10000;
            FadeIn();
        }
        else
        {
            state = 0;
            camBirdseyeMover.gameObject.SetActiveRecursively(true);
        }

        inTransition = false;
    }
    
    public void FadeOut()
    {
        if (!fadeObjects)
            return;

        if (fade)
        {
            StopCoroutine("FadeObjects");
            // Fades the alpha to 0; FadeObjects deactivates each renderer's object at the end.
            StartCoroutine("FadeObjects", 0f);
        } else {
            fadeObjects.gameObject.SetActiveRecursively(false);
        }
        if (birdseyeObjects) {
            birdseyeObjects.gameObject.SetActiveRecursively(true);
        }
    }
    
    public void FadeIn()
    {
        if (!fadeObjects)
            return;

        if (fade)
        {
            StopCoroutine("FadeObjects");
            // FadeObjects collects only active renderers, so the children are reactivated before
            // the fade starts.
            foreach (Transform t in fadeObjects)
            {
                t.gameObject.active = true;
            }
            StartCoroutine("FadeObjects", 1f);
        } else {
            fadeObjects.gameObject.SetActiveRecursively(true);
        }
        if (birdseyeObjects) {
            birdseyeObjects.gameObject.SetActiveRecursively(false);
        }
    }
    
    // fade all renderers to target alpha, regardless of what they are supposed to be
    IEnumerator FadeObjects(float _target)
    {
        Component[] cc = fadeObjects.GetComponentsInChildren(typeof(Renderer));
        // Nothing to fade when no Renderer under fadeObjects is active. The first one's colour,
        // with its alpha, is applied to all of them.
        if (cc.Length == 0) yield break;
        Color targetColor = ((Renderer)cc[0]).material.color;
        // Each frame closes about 8 × deltaTime of the remaining gap and stops once within 0.05,
        // then the alpha snaps to the target below.
        while (Mathf.Abs(targetColor.a - _target) > 0.05f)
        {
            targetColor.a = Mathf.Lerp(targetColor.a, _target, Time.deltaTime * 8.0f);
            foreach (Renderer r in cc)
            	r.material.color = targetColor;
            yield return null;
        }
        targetColor.a = _target;
        targetColor.a = Mathf.Lerp(targetColor.a, _target, Time.deltaTime);
        
        foreach (Renderer r in cc)
        {
            r.material.color = targetColor;
            if (_target == 0)
                r.gameObject.active = false;
        }
    }
    
    void UpdateTransitionCamera(float _t, TransitionData _data)
    {
        // Same cosine ease as MoveToPosition, shared by position, rotation and field of view.
        float blend = 0.5f - Mathf.Cos(_t * Mathf.PI) * 0.5f;
        camTransition.position = Vector3.Lerp(_data.fromCam.transform.position, _data.toCam.transform.position, blend);
        camTransition.rotation = Quaternion.Lerp(_data.fromCam.transform.rotation, _data.toCam.transform.rotation, blend);
        camTransition.camera.fieldOfView = Mathf.Lerp(_data.fromCam.fieldOfView, _data.toCam.fieldOfView, blend);
    }
    
    void ResetFPC()
    {
        FPCSimpleWalker comp = (FPCSimpleWalker)FPC.GetComponent(typeof(FPCSimpleWalker));

        // Stands the walker 0.95 units above the floor point found below the mover, facing the
        // mover's direction.
        FPC.position = GetFloorPosition() + Vector3.up * 0.95f;
        FPC.rotation = camBirdseyeMover.rotation;
        // Resets the walker's stored turn and base rotation to match the new pose.
        comp.turnRotation = 0;
        comp.originalRotation = FPC.localRotation;
    }
    
    void ResetBirdseye()
    {
        pos = FPC.position;
        // Same fixed height of 4 that MoveTo uses; this position is not clamped to the bounds.
        pos.y = 4;
        camBirdseyeMover.position = pos;
        camBirdseyeMover.rotation = FPC.rotation;
    }

    public void Sync() {
    	// Applies the fade state for the current mode again; with state -1, during a transition,
    	// it does nothing.
    	if (state == 0)
    		instance.FadeOut();
    	else if (state == 1) {
    		instance.FadeIn();
    		FPCTargetIndicator.position = Vector3.right * 10000;
    	}
    }

    void GetFadeRenderers()
    {}

    /// <summary>
    /// Carries the source and target cameras into the CameraTransition coroutine.
    /// </summary>
    struct TransitionData
    {
        public Camera fromCam;
        public Camera toCam;
    }
}
