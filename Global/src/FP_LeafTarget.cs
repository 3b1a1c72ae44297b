/*
 * Holds one AudioSource played on hit. No methods.
 */
using UnityEngine;

public class FP_LeafTarget : MonoBehaviour
{
    public AudioSource WhenHit;

}
