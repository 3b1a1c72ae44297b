using UnityEngine;

/// <summary>
/// Basic Flasher supposes the On / Off states are quite quick
/// </summary>
public class BxFlasher :  BxBasicLamp
{
    public override void Start()
    {
        // Set before base.Start so the base lamp uses these short on and off times.
        m_onTime = 0.1f;
        m_offTime = 0.1f;
        base.Start();
    }
}
