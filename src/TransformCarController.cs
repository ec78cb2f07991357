using System;
using UnityEngine;
using TransformCar;

/// <summary>
/// The player's car. Speeds and steps are per frame at 60 frames a second, scaled by game time.
/// </summary>
public class TransformCarController : MonoBehaviour
{
	// Half the road's width: the outer edges of lanes 1 and 4.
	const float RoadEdge = 3.7723f;
	public float velo;
	public float MaxSpeed = 0.5f;
	public float MinSpeed = 0.15f;
	public float MaxSteer = 0.05f;
	public float brakeValue = 0.01f;
	public float acceleration = 0.003f;
	public float distanceCovered;
	public float health = 100;
	public float hitDamage = 25;
	public bool isDestroyed;
	// In timed mode the timer ends the run, not the hits.
	public bool isTimerActive;

	void Update ()
	{
		if (isDestroyed) {
			velo = 0;
			return;
		}
		float frames = Time.deltaTime * 60;
		if (CrossPlatformInput.GetButton ("Brake")) {
			if (velo > MinSpeed)
				velo = Math.Max (MinSpeed, velo - brakeValue * frames);
		} else {
			velo = Math.Min (MaxSpeed, velo + acceleration * frames);
		}
		Vector3 position = transform.position;
		position.x = Math.Max (-RoadEdge, Math.Min (RoadEdge, position.x + CrossPlatformInput.GetAxis ("Horizontal") * MaxSteer * frames));
		position.z += velo * frames;
		transform.position = position;
		distanceCovered += velo * frames;
	}

	void OnCollisionEnter ()
	{
		if (isTimerActive || isDestroyed)
			return;
		health = Math.Max (0, health - hitDamage);
		if (health == 0)
			isDestroyed = true;
	}
}
