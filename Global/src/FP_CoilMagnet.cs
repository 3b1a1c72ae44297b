/*
 * Coil magnet settings: blink state and interval, a float strength and a grabcenter flag. No
 * methods.
 */
using UnityEngine;

public class FP_CoilMagnet : MonoBehaviour
{

    public int blink_state;
    public int blink_interval;
    public float strength;
    public bool grabcenter;
}
