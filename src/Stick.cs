using UnityEngine;

/// <summary>
/// The on-screen joystick.
/// </summary>
public class Stick : MonoBehaviour
{
}
