/*
 * Holds one solenoid AudioSource as a public field, with no methods.
 */
using UnityEngine;

public class FP_Popup : MonoBehaviour
{
    public AudioSource SolenoidSound;
}
