/*
 * Stores a toy's update interval, which defaults to zero.
 */
using UnityEngine;

public class FP_Toy : MonoBehaviour {
	public int update_interval=0;
}
