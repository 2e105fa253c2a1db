using UnityEngine;

[RequireComponent (typeof (CharacterController))]
public class FPCSimpleWalker : MonoBehaviour
{
	public float speed = 3.0f;
	public float turnSpeed = 80.0f;
	public float turnRotation;
	float gravity = 20.0f;

	Vector3 moveDirection = Vector3.zero;
	bool grounded;
	CharacterController controller;
	
	public Quaternion originalRotation;
	float dirx, diry;

	void Start () {
		// Turning is applied on top of this starting rotation, so turnRotation is an offset from
		// it, in degrees.
		originalRotation = transform.localRotation;
		controller = (CharacterController) GetComponent (typeof (CharacterController));
	}

	void Update () 
	{
		//stop input while the guided tour has locked it
		if(BrowserCom.lockInput) return;

		//turn with qwer
		if(!Support.lockInputs)
			Turn(Input.GetAxis("Rotate"));
		
		//rotate pivot
		Quaternion q = Quaternion.AngleAxis(turnRotation, Vector3.up);
		// turnRotation is set as a total angle each frame rather than added to the current
		// rotation.
		transform.localRotation = originalRotation * q;
		
		//walk along the heading with the axes and the move buttons, held on the floor and while inputs are locked
		if(grounded)
			moveDirection = Support.lockInputs ? Vector3.zero : transform.TransformDirection(new Vector3(Input.GetAxis("Horizontal") + dirx, 0, Input.GetAxis("Vertical") + diry)) * speed;
		moveDirection.y -= gravity * Time.deltaTime;
		grounded = (controller.Move(moveDirection * Time.deltaTime) & CollisionFlags.Below) != 0;
		
		//check when moving to invalidate intro sequence
		if( Input.GetAxis("Horizontal") != 0 || Input.GetAxis("Vertical") != 0 )
		{
			//and so we can draw the guideline
			UpdateGuidedTour();
		}

	}

	public void Move(float _x, float _y)
	{
		dirx = _x;
		diry = _y;

		UpdateGuidedTour();
	}

	void UpdateGuidedTour()
	{
		//update opacitity of guideline
		if(GuidedTour.instance!=null) GuidedTour.instance.CheckClosest();
	}

	public void Turn(float turn)
	{
		// turnSpeed is degrees per second at full input; 80 with input 1 turns 80 degrees each
		// second.
		turnRotation += turn * turnSpeed  * Time.deltaTime;
	}
}
