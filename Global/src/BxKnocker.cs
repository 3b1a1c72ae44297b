/*
 * Knocker solenoid that clears m_soundActivationOnSwapOnly before base startup, then uses the
 * default knocker on and off sounds.
 */
using UnityEngine;

/// <summary>
/// Knocker simulator
/// </summary>
public class BxKnocker : BxSolenoid
{
    public override void Start()
    {
        m_soundActivationOnSwapOnly = false;

        base.Start();

        // These are set after base.Start, so they are the values held once startup finishes.
        m_soundOn = Global.Sound.GetDefaultSound("KnockerOn");
        m_soundOff = Global.Sound.GetDefaultSound("KnockerOff");
    }

}
