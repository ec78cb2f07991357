using UnityEngine;

namespace TransformCar
{
	/// <summary>
	/// The on-screen and tilt controls feed the same buttons and axes as the engine's Input.
	/// </summary>
	public static class CrossPlatformInput
	{
		public static bool GetButtonDown (string name)
		{
			return Input.GetButtonDown (name);
		}

		public static bool GetButton (string name)
		{
			return Input.GetButton (name);
		}

		public static float GetAxis (string name)
		{
			return Input.GetAxis (name);
		}
	}
}
