using UnityEngine;

namespace TransformCar
{
	// Holds the car that the race GUI shows; ChangeCar points it at the chosen car.
	public class CarGUI : MonoBehaviour
	{
		public TransformCarController car;
	}
}
