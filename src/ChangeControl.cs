/*
 * Turns on one of two control objects, chosen by the "Controller" preference (default "isTilt").
 * The "ChangeCtrls" button toggles between them, saves the choice and reloads the scene so that
 * Awake applies it.
 */
using UnityEngine;
using TransformCar;

public class ChangeControl : MonoBehaviour {

	public string selectedCtrl;
	public GameObject[] Ctrls;

	// Use this for initialization
	void Awake () {
		selectedCtrl = PlayerPrefs.GetString("Controller", "isTilt");
		SetSelectedControl();
	}

	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		if(CrossPlatformInput.GetButtonDown("ChangeCtrls")){
			switch(selectedCtrl){
				case "isTilt":
					selectedCtrl = "isAnalog";
					break;
				case "isAnalog":
					selectedCtrl = "isTilt";
					break;
			}
			PlayerPrefs.SetString("Controller", selectedCtrl);
			Application.LoadLevelAsync(Application.loadedLevelName);
		}
	}

	/// <summary>
	/// An unknown value leaves both Ctrls entries as placed in the scene.
	/// </summary>
	void SetSelectedControl(){
		switch(selectedCtrl){
			case "isTilt":
				Ctrls[0].SetActive(true);
				Ctrls[1].SetActive(false);
				break;
			case "isAnalog":
				Ctrls[0].SetActive(false);
				Ctrls[1].SetActive(true);
				break;
		}
	}
}
