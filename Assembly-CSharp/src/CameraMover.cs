/*
 * Drives the scene camera from the keyboard and toggles a building's visibility with H. Camera
 * position, yaw and that visibility are kept in PlayerPrefs between sessions: LoadSettings runs at
 * Start and StoreSettings on quit.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class CameraMover : MonoBehaviour {
	public GameObject building;
	private bool showBuildings = true;

	// Use this for initialization
	void Start () {
		LoadSettings();
	}
	// Update is called once per frame
	void Update () {
		if(Input.GetKeyDown("h")) ToggleBuilding();
		MoveCam();
	}
	private void OnApplicationQuit () {
		StoreSettings();
	}

	private void MoveCam () {
		// With Shift held, each press of left or right turns the camera 90 degrees about the
		// vertical axis, and camV moves it up or down. Otherwise camH and camV move it along its
		// local x and z at 5 units per second at full axis.
		if(Input.GetKey("left shift") || Input.GetKey("right shift")) {
			if(Input.GetKeyDown("left")) {
				Vector3 qa = transform.rotation.eulerAngles;
				qa -= Vector3.up*90.0f;
				transform.rotation = Quaternion.Euler(qa);
			}
			if(Input.GetKeyDown("right")) {
				Vector3 qa = transform.rotation.eulerAngles;
				qa += Vector3.up*90.0f;
				transform.rotation = Quaternion.Euler(qa);
			}

			transform.Translate(0.0f, Input.GetAxis("camV")*5*Time.deltaTime, 0.0f);
		}
		else transform.Translate(Input.GetAxis("camH")*5*Time.deltaTime, 0, Input.GetAxis("camV")*5*Time.deltaTime);
	}
	private void StoreSettings () {
		Vector3 cp = transform.position;
		Vector3 cq = transform.rotation.eulerAngles;

		PlayerPrefs.SetFloat("x", cp.x);
		PlayerPrefs.SetFloat("y", cp.y);
		PlayerPrefs.SetFloat("z", cp.z);
		PlayerPrefs.SetInt("on", showBuildings ? 1 : 0);
		PlayerPrefs.SetFloat("yAngl", cq.y);
	}
	private void LoadSettings () {
		Vector3 cp = transform.position;
		// Only the yaw is stored, so pitch and roll keep the camera's scene values; a missing key
		// likewise leaves that component unchanged.
		Vector3 cq = transform.rotation.eulerAngles;

		if(PlayerPrefs.HasKey("x")) cp.x = PlayerPrefs.GetFloat("x");
		if(PlayerPrefs.HasKey("y")) cp.y = PlayerPrefs.GetFloat("y");
		if(PlayerPrefs.HasKey("z")) cp.z = PlayerPrefs.GetFloat("z");
		if(PlayerPrefs.HasKey("yAngl")) cq.y = PlayerPrefs.GetFloat("yAngl");

		transform.position = cp;
		transform.rotation = Quaternion.Euler(cq);

		// With no stored "on" key the building stays visible, because showBuildings starts true.
		if(PlayerPrefs.HasKey("on")) showBuildings = PlayerPrefs.GetInt("on") == 1;
		SetBuildingVisibility(showBuildings);
	}
	private void ToggleBuilding () {
		SetBuildingVisibility(!showBuildings);
	}
	private void SetBuildingVisibility (bool _state) {
		building.SetActiveRecursively(_state);
		showBuildings = _state;
	}
}
