/*
 * Kicker settings: a solenoid AudioSource, an integer strength and a kicker type. No methods.
 */
using UnityEngine;

public class FP_Kicker : MonoBehaviour {

    public AudioSource SolenoidSound;
    public int Strength;
    public int KickerType;
}
