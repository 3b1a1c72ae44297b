/*
 * Stores a single flag, MarkAsOrnemental, which defaults to false.
 */
using UnityEngine;

public class FP_Wguide : MonoBehaviour {
	public bool MarkAsOrnemental = false;
}
