/*
 * Diverter driven by two solenoids. Switching the first one on sets m_divState true. Switching the
 * second one on sets it false; that solenoid is reported through a table manager callback
 * registered by SetSecondSolenoid. Off transitions of either solenoid change nothing, so the
 * diverter stays where the last on left it.
 */
using UnityEngine;



public class BxDiverterDualSolenoid : BxDiverter
{
	protected int m_secondSolenoidSlot;

	public BxDiverterDualSolenoid() : base()
	{

	}

	public override	void	Start()
	{
		base.Start();

		// The off sound is the same clip as the on sound.
		m_soundOff = m_soundOn;
	}

	public void	SetSecondSolenoid(int slot)
	{
		Utils.U3DP_Debug(Utils.DebugType.Log, gameObject.name + " SetSecondSolenoid slot " + slot, 10);
		m_secondSolenoidSlot = slot;

        // The table manager must already exist when this is called.
        BxTableManager.s_TableManager.AddSolenoidCallBack(m_secondSolenoidSlot, new BxTableManager.SlotStateCallBack(SecondSolenoidCallback));
	}

	public override	void	SetState(bool b)
	{
        // Do not forward the call; just update instantaneous state
        if (b)
        {
		    m_divState = true;
		    UpdateDivState(m_divState);
        }
	}

    void	SecondSolenoidCallback(int slot, bool state)
	{
        if (state)
        {
            m_divState = false;
            UpdateDivState(m_divState);
        }
	}
}
