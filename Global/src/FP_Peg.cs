/*
 * Whenever Unity reports a collision, plays WhenHit's clip once if a source is assigned.
 */
using UnityEngine;

public class FP_Peg : MonoBehaviour {

    public bool MarkAsOrnemental;
    public AudioSource WhenHit;

    public void OnCollisionEnter()
    {
        if (WhenHit != null)
        {
            WhenHit.PlayOneShot(WhenHit.clip);
        }
    }
}
