using UnityEngine;

/// <summary>
/// Holds one flag, MarkAsOrnemental, as a public field, with no methods.
/// </summary>
public class FP_Ornament : MonoBehaviour
{ 
    public bool MarkAsOrnemental;
}
