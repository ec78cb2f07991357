using UnityEngine;

// The renderers of a car's body; the scene holds it and nothing in the code reads it.
public class VehicleRenderers : MonoBehaviour
{
}
