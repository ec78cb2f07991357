using UnityEngine;

/// <summary>
/// An oncoming car in its lane, driving toward -z. Each time it is enabled it starts ahead of the
/// player's car, so the pair swap in InGameNotifier brings it back into view.
/// </summary>
public class TransformCarControllerAI2Way : MonoBehaviour
{
	public int lane = 1;
	public float speed = 0.25f;
	public float startAhead = 80;

	void OnEnable ()
	{
		TransformCarController player = FindObjectOfType<TransformCarController> ();
		if (player != null)
			transform.position = new Vector3 (TransformCarControllerAI.LaneX [lane - 1], 0, player.transform.position.z + startAhead);
	}

	void Update ()
	{
		Vector3 position = transform.position;
		position.x = TransformCarControllerAI.LaneX [lane - 1];
		position.z -= speed * Time.deltaTime * 60;
		transform.position = position;
	}
}
