using UnityEngine;

public class Btn : MonoBehaviour {

    static FPCSimpleWalker FPCScript;

    public Function function;
    public enum Function { Navigation, GuidedTour, Pov, Save }

	public int btnIndex;
	public bool isActive;

	Color cStd;
	Color cInactive;

	public Texture2D over;
	public Texture2D down, inactive;
	Texture2D std;

	bool dwn;
	bool inside;
	
	float pressedVal;
	
	void Start()
	{
		//set initial state of button
		cStd = guiTexture.color;
		std = (Texture2D) guiTexture.texture;

		UpdateState();
	} 

	void Update()
	{

		// pressedVal ramps from 0 to 1 over half a second while held and back down after release,
		// so navigation eases in and out.
		if(dwn){ 
			if(function == Function.Navigation)	
			{
				if(pressedVal<1) pressedVal = Mathf.Min (1, pressedVal + (Time.deltaTime*2));
				EvaluateNavBtn();
			}
		}else{
			if(function == Function.Navigation)	
			{
				if(pressedVal>0)
				{
					pressedVal = Mathf.Max (0, pressedVal - (Time.deltaTime*2));
					EvaluateNavBtn();
				}
			}
		}
	}

	void OnMouseEnter() //used for roll over state
	{
		inside = true;
		//show rollOver state image
		if(!isActive) return;
		if(!over) return;
		if(Support.pressed) return;
		// No rollover while the mouse is held down from a press that began elsewhere.
		if(Input.GetMouseButton(0) && !dwn) return;

		guiTexture.texture = over; 
	}

	void OnMouseExit()
	{
		inside = false;

		if(!isActive) return;
		if(!over) return;
		if(Support.pressed) return;
		guiTexture.texture = std;
	}

	void OnMouseDown()
	{
		// Set before the isActive check, so even an inactive button blocks rollover on other
		// buttons.
		Support.pressed = true;

		//show pressed state image
		if(down && isActive) guiTexture.texture = down;

		//find fps script (used for movement)
		if(!FPCScript){
			// Found by name once and cached in a static shared by all buttons.
			GameObject o = GameObject.Find("SimpleFPC");
			if(o) FPCScript = (FPCSimpleWalker) o.GetComponent(typeof(FPCSimpleWalker));
		}

		if(!isActive) return;
		dwn = true;

		//ask for guidedTour updates
		if(function == Function.GuidedTour) EvaluateGuidedTourBtn();

		if(function == Function.Pov) EvaluatePovBtn();

		if(function == Function.Save) DataManager.SaveData();
	}

	void OnMouseUp()
	{
		Support.pressed = false;
		dwn = false;
		// On release show rollover if still inside and one exists, otherwise the standard texture.
		if(isActive) guiTexture.texture = ( inside ? (over == null ? std : over) : std);

		// Zeroes the walker's input on every release, whichever button it was.
		if(FPCScript) FPCScript.Move (0.0f, 0.0f);
	}

	//activate/disable the function button itself
	public void SetActiveState(bool _state)
	{
		isActive = _state;
		UpdateState();
	}

	void UpdateState()
	{
		if(isActive){
			guiTexture.texture = std;
			guiTexture.color = cStd;
		}else{
			// Without an inactive texture the button is tinted with cInactive, which is never
			// assigned, so it keeps its default value.
			if(inactive) guiTexture.texture = inactive;
			else guiTexture.color = cInactive;
		}
	}


/*
		@ EvaluatePovBtn
		toggles Camearas between birdeye/fpsCamera

		@ EvaluateNavBtn
		moves the cameras (birdeye or fps) acording to state (pressed)

		@ EvaluateGuidedTourBtn
		forward/back/create/delete interactions on GuidedTour

		@ Message
		receives <msgData> struct and shows/hides navigation or guidedTour
		funcionality accordingly

*/
	void EvaluatePovBtn()
	{
		CameraManager.instance.InitCameraTransition();
	}

	void EvaluateGuidedTourBtn()
	{
		//dont try as we might be on fpc!
		if(GuidedTour.instance == null) return;

		if(btnIndex == 0) GuidedTour.instance.Prev();
		if(btnIndex == 1) GuidedTour.instance.Next();
		if(btnIndex == 2) GuidedTour.instance.New();
		if(btnIndex == 3) GuidedTour.instance.Delete();
	}

	void EvaluateNavBtn()
	{
		// Indexes 0, 1, 2 and 4 move and 3 and 5 turn; both the overview camera and the walker get
		// the input when present.
		if(btnIndex == 0){ 
			if(CameraManager.instance) CameraManager.instance.Move(-1*pressedVal,0.0f);
			if(FPCScript) FPCScript.Move(-1*pressedVal,0.0f);
		}

		if(btnIndex == 1){ 
			if(CameraManager.instance) CameraManager.instance.Move(0.0f,-1*pressedVal);
			if(FPCScript) FPCScript.Move(0.0f,-1*pressedVal);
		}

		if(btnIndex == 2){ 
			if(CameraManager.instance) CameraManager.instance.Move(1*pressedVal,0.0f);
			if(FPCScript) FPCScript.Move(1*pressedVal,0.0f);
		}

		if(btnIndex == 3){ 
			if(CameraManager.instance) CameraManager.instance.camBirdseyeMover.Rotate(0f,(-Time.deltaTime)*CameraManager.instance.orthoTurnSpeed*pressedVal,0f);
			// The walker's turn is scaled by its own turnSpeed and deltaTime inside Turn.
			if(FPCScript) FPCScript.Turn(-0.75f*pressedVal);
		}

		if(btnIndex == 4){ 
			if(CameraManager.instance) CameraManager.instance.Move(0.0f, 1*pressedVal);
			if(FPCScript) FPCScript.Move(0.0f, 1*pressedVal);
		}

		if(btnIndex == 5){ 
			if(CameraManager.instance) CameraManager.instance.camBirdseyeMover.Rotate(0f,Time.deltaTime*CameraManager.instance.orthoTurnSpeed*pressedVal,0f);
			if(FPCScript) FPCScript.Turn(0.75f*pressedVal);
		}
	}

	//handle messages for button
	public struct msgData
	{
		public Function func;
		public string msg;

		public msgData(Function func, string msg)
		{
			this.func = func;
			this.msg = msg;
		}
	}

	public void Message(msgData _data)
	{
		//check targeting
		if(_data.func != function) return;

		//show/hide nav
		EvaluateMessageNav(_data.msg);

		EvaluateMessageGuide(_data.msg);
	}

	void EvaluateMessageNav(string _message)
	{
		if(function != Function.Navigation) return;
	}

	void EvaluateMessageGuide(string _message)
	{
		//guided tour section
		if(function != Function.GuidedTour) return;
		
		//switch accordingly
		switch (_message) {
			//shows/hides the guidedTour Buttons in overview
		case	"BuildFPC": 		SetActiveState(true);	break;
			case	"BuildOverview":	SetActiveState(false);	break;
		}		
	}
}
