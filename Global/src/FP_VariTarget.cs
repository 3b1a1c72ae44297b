/*
 * Stores a variable target's tension, defaulting to zero, and its switch count.
 */
using UnityEngine;

public class FP_VariTarget : MonoBehaviour {
	public int Tension=0;
	public int SwitchCount;
}
