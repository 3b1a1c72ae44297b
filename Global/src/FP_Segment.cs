/*
 * Segment display settings: lit color, style, digit count, update interval, alignment, slow and
 * fast blink speeds, and boredom delay. No methods.
 */
using UnityEngine;

public class FP_Segment : MonoBehaviour
{

    public Color lit_color;

    public int style;

    public int nbdigits;

    public int update_interval;

    public int alignment;

    public int slow_blink_speed;

    public int fast_blink_speed;

    public int boredom_delay;
}
