/*
 * Reel settings: spin sound, blink pattern, state and interval, reel count, spin speed, and lit
 * and unlit colors. No methods.
 */
using UnityEngine;

public class FP_EMreel : MonoBehaviour
{

    public AudioSource spin_sound;
    public string blink_pattern;
    public int blink_state;
    public int blink_interval;
    public int nb_reels;
    public int spin_speed;
    public Color lit;
    public Color unlit;
}
