/*
 * Stores a spin disk's motor power and damping, both defaulting to zero.
 */
using UnityEngine;

public class FP_SpinDisk : MonoBehaviour {
	public int MotorPower = 0;
	public float Damping=0;
}
