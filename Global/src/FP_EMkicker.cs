/*
 * Kicker settings: a solenoid AudioSource and an integer strength. No methods.
 */
using UnityEngine;

public class FP_EMkicker : MonoBehaviour {
    public AudioSource Solenoid_Sound;
    public int strength;
}
