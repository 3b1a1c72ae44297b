/*
 * Stores a timer's started flag and interval, defaulting to stopped and 250.
 */
using UnityEngine;

public class FP_Timer : MonoBehaviour {
	public bool started = false;
	public int timer_interval = 250;

}
