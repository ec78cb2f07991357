/*
 * Spins this wheel about its local X axis each frame, by fifty degrees per unit of car.velo.
 */
using TransformCar;
using UnityEngine;

public class CarWheel : MonoBehaviour {

	public TransformCarController car;
	private Vector3 angles = Vector3.zero;

	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {

		angles.x = (angles.x + (car.velo * 50)) % 360;
		this.transform.localRotation = Quaternion.Euler(angles);
	}
}
