/*
 * Holds two object pairs (before/after and their bases), a slingshot AudioSource and a float
 * strength.
 */
using UnityEngine;

public class FP_SRubber : MonoBehaviour
{
    public GameObject before;
    public GameObject after;
    public GameObject beforebase;
    public GameObject afterbase;
    public AudioSource SlingshotSound;
    public float Strength;
}
