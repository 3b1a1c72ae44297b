/*
 * Holds only a solenoid AudioSource, with no behaviour of its own.
 */
using UnityEngine;

public class FP_Diverter : MonoBehaviour {
    public AudioSource Solenoid_sound;
}
