/*
 * Holds an integer strength as a public field, with no methods.
 */
using UnityEngine;

public class FP_AutoPlunger : MonoBehaviour {

    public int strength;
}
