using UnityEngine;

namespace TransformCar
{
	// A camera target that follows its car.
	public class DummyTarget : MonoBehaviour
	{
		public GameObject car;

		void LateUpdate ()
		{
			if (car != null)
				transform.position = car.transform.position;
		}
	}
}
