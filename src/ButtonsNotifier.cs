using UnityEngine;

// The car picked in the showroom's buttons; the scene holds it and nothing in the code reads it.
public class ButtonsNotifier : MonoBehaviour
{
}
