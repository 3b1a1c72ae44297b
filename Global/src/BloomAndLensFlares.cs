// Stand-in for the engine's standard-assets image effect BloomAndLensFlares: nothing is drawn here, so it keeps only the enabled switch PlayerOptions sets.
using UnityEngine;

/// <summary>
/// Bloom and lens flares of a user camera, switched on and off by PlayerOptions.SetBloom, which
/// finds it by name.
/// </summary>
[RequireComponent(typeof(Camera))]
public class BloomAndLensFlares : MonoBehaviour
{
}
