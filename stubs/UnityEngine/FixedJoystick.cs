// Stand-in for the Joystick Pack's FixedJoystick, written for these scripts: the stand-in
// joystick, held by a caller as the keyboard's axes are.
using UnityEngine;

public class FixedJoystick : MonoBehaviour
{
    public float Horizontal { get; set; }
    public float Vertical { get; set; }
}
