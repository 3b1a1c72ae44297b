using UnityEngine;

/// <summary>
/// A lamp type that adds nothing to FP_Lamp and inherits all its fields.
/// </summary>
public class FP_Flasher : FP_Lamp {
}
