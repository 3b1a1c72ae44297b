/*
 * Holds two AudioSources, one for hits and one for resets. No methods.
 */
using UnityEngine;

public class FP_DropTarget : MonoBehaviour {
    public AudioSource When_Hit_Sound;
    public AudioSource When_Reset_Sound;

}
