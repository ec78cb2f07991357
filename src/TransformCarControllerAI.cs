using UnityEngine;

/// <summary>
/// A traffic car driving ahead in its lane, 1 to 4 from the left.
/// </summary>
public class TransformCarControllerAI : MonoBehaviour
{
	// Lane centres, inside the lane bands of InGameNotifier.
	public static readonly float[] LaneX = { -3.02f, -1.107f, 1.107f, 3.02f };
	public int lane = 1;
	public float speed = 0.25f;

	void Update ()
	{
		Vector3 position = transform.position;
		position.x = LaneX [lane - 1];
		position.z += speed * Time.deltaTime * 60;
		transform.position = position;
	}

	// Moves over to the next lane on the right, or back to lane 3 from lane 4; Update places it there.
	public void DecideLaneChanging ()
	{
		lane = lane == 4 ? 3 : lane + 1;
	}
}
