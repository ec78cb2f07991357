/*
 * Shows one of seven car objects and points the GUI and both camera targets at it, choosing by a
 * code kept in PlayerPrefs under "SelectedCar". Awake reads the saved code and applies it.
 * Pressing "ChangeCar" moves to the next code, saves it and reloads the current scene. The new car
 * therefore appears only after the reload, when Awake runs again.
 */
using UnityEngine;
using TransformCar;
public class ChangeCar : MonoBehaviour {

	public string selectedCar;
	public GameObject[] Cars;
	public CarGUI gui;
	public DummyTarget DummyCameraTarget;
	public DummyTarget DummyCameraTarget2;

	// Use this for initialization
	void Awake () {
		// Defaults to "01" when no choice has been saved yet.
		selectedCar = PlayerPrefs.GetString("SelectedCar", "01");
		SetSelectedCar();
	}

	void Update(){
		if(CrossPlatformInput.GetButtonDown("ChangeCar")){
			// Cycles 01→02→03→04→01, so "05" to "07" are reached only if the preference already
			// holds them. Any other code is saved unchanged and the scene still reloads.
			switch(selectedCar){
				case "01":
					selectedCar = "02";
					break;
				case "02":
					selectedCar = "03";
					break;
				case "03":
					selectedCar = "04";
					break;
				case "04":
					selectedCar = "01";
					break;
			}
			PlayerPrefs.SetString("SelectedCar", selectedCar);
			// Reloading is what applies the change: Awake in the new scene reads the value saved
			// just above.
			Application.LoadLevelAsync(Application.loadedLevelName);
		}
	}

	/// <summary>
	/// Each case indexes Cars[0] to Cars[6], so the array needs at least seven entries. Code "0N"
	/// activates Cars[N-1], for example "03" shows Cars[2]. An unmatched code changes nothing, and
	/// gui and both targets keep their scene values.
	/// </summary>
	void SetSelectedCar(){
		switch(selectedCar){
			case "01":
				Cars[0].SetActive(true);
				Cars[1].SetActive(false);
				Cars[2].SetActive(false);
				Cars[3].SetActive(false);
				Cars[4].SetActive(false);
				Cars[5].SetActive(false);
				Cars[6].SetActive(false);
				// The chosen object needs a TransformCarController, or gui.car is set to null.
				gui.car = Cars[0].GetComponent<TransformCarController>();
				DummyCameraTarget.car = Cars[0];
				DummyCameraTarget2.car = Cars[0];
				break;
			case "02":
				Cars[0].SetActive(false);
				Cars[1].SetActive(true);
				Cars[2].SetActive(false);
				Cars[3].SetActive(false);
				Cars[4].SetActive(false);
				Cars[5].SetActive(false);
				Cars[6].SetActive(false);
				gui.car = Cars[1].GetComponent<TransformCarController>();
				DummyCameraTarget.car = Cars[1];
				DummyCameraTarget2.car = Cars[1];
				break;
			case "03":
				Cars[0].SetActive(false);
				Cars[1].SetActive(false);
				Cars[2].SetActive(true);
				Cars[3].SetActive(false);
				Cars[4].SetActive(false);
				Cars[5].SetActive(false);
				Cars[6].SetActive(false);
				gui.car = Cars[2].GetComponent<TransformCarController>();
				DummyCameraTarget.car = Cars[2];
				DummyCameraTarget2.car = Cars[2];
				break;
			case "04":
				Cars[0].SetActive(false);
				Cars[1].SetActive(false);
				Cars[2].SetActive(false);
				Cars[3].SetActive(true);
				Cars[4].SetActive(false);
				Cars[5].SetActive(false);
				Cars[6].SetActive(false);
				gui.car = Cars[3].GetComponent<TransformCarController>();
				DummyCameraTarget.car = Cars[3];
				DummyCameraTarget2.car = Cars[3];
				break;
			case "05":
				Cars[0].SetActive(false);
				Cars[1].SetActive(false);
				Cars[2].SetActive(false);
				Cars[3].SetActive(false);
				Cars[4].SetActive(true);
				Cars[5].SetActive(false);
				Cars[6].SetActive(false);
				gui.car = Cars[4].GetComponent<TransformCarController>();
				DummyCameraTarget.car = Cars[4];
				DummyCameraTarget2.car = Cars[4];
				break;
			case "06":
				Cars[0].SetActive(false);
				Cars[1].SetActive(false);
				Cars[2].SetActive(false);
				Cars[3].SetActive(false);
				Cars[4].SetActive(false);
				Cars[5].SetActive(true);
				Cars[6].SetActive(false);
				gui.car = Cars[5].GetComponent<TransformCarController>();
				DummyCameraTarget.car = Cars[5];
				DummyCameraTarget2.car = Cars[5];
				break;
			case "07":
				Cars[0].SetActive(false);
				Cars[1].SetActive(false);
				Cars[2].SetActive(false);
				Cars[3].SetActive(false);
				Cars[4].SetActive(false);
				Cars[5].SetActive(false);
				Cars[6].SetActive(true);
				gui.car = Cars[6].GetComponent<TransformCarController>();
				DummyCameraTarget.car = Cars[6];
				DummyCameraTarget2.car = Cars[6];
				break;
		}
	}
}
