using UnityEngine;

/// <summary>
/// Flipper settings: up and down AudioSources, an integer strength and a type. No methods.
/// </summary>
public class FP_Flipper : MonoBehaviour {

    public AudioSource Up;
    public AudioSource Down;
    public int Strength;
    public int type;
}
