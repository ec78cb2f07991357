using UnityEngine;

public class CarSelector : MonoBehaviour {

	public GameObject[] cars;
	public string selectedCar = "01";

	// Use this for initialization
	void Awake(){
		
		for (int i = 0; i < cars.Length; i++)
		{
			cars[i].gameObject.SetActive( false);
		}

		// Looks among direct children by name; for example, "01" gives "Car01".
		GameObject car = transform.FindChild("Car"+selectedCar).gameObject;

		car.SetActive (true);
	}

	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
