/*
 * Lamp settings: a blink pattern (default "10"), blink state and interval, and lit and unlit
 * colors.
 */
using UnityEngine;

public class FP_Lamp : MonoBehaviour
{
    public string blink_pattern = "10";
    public int blink_state;
    public int blink_interval;
    public Color lit;
    public Color unlit;
}
