/*
 * Holds an integer strength as a public field, with no methods.
 */
using UnityEngine;

public class FP_Plunger : MonoBehaviour {
    public int strength;
}
