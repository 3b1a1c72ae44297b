/*
 * Holds an optional audio source reference, which is null by default.
 */
using UnityEngine;

public class FP_Trigger : MonoBehaviour {

    public AudioSource WhenHit = null;

}
