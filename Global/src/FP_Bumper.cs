/*
 * Bumper settings: solenoid sound, blink state and interval, a flash-on-hit flag, lit and unlit
 * colors, and strength. No methods.
 */
using UnityEngine;

public class FP_Bumper : MonoBehaviour {

    public AudioSource Solenoid_Sound;
    public int blink_state;
    public int blink_interval;
    public bool flash_when_hit;
    public Color lit;
    public Color unlit;
    public int strength;
}
