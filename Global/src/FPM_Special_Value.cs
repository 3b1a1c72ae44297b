/*
 * Holds one float, Special_Value, as a public field, with no methods.
 */
using UnityEngine;

public class FPM_Special_Value : MonoBehaviour
{

    public float Special_Value;
}
