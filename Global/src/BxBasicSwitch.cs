/*
 * Turns collider contact into switch state. Trigger and collision entry switch on at once and
 * record the touching object. Trigger exit switches off at once, while collision exit switches off
 * m_waitSec later. Each change is sent to the table manager under m_slot, which stays -1 until
 * SetSlotNumber is called.
 */
using UnityEngine;


public class BxBasicSwitch : BxActivable
{
	public float m_waitSec = 0.4f;
	protected int m_slot = -1;

	public GameObject m_Collided;

	public BxBasicSwitch() : base()
	{
	}

	public override void	Start()
	{
		base.Start();
	}

	public virtual void	SetSlotNumber(int slot)
	{
		m_slot = slot;
	}

	public virtual void OnTriggerEnter (Collider other)
	{
		m_Collided = other.gameObject;
		DoSetState(true);
	}

	public virtual void OnTriggerExit (Collider other)
	{
		m_Collided = null;
		DoSetState(false);
	}

	public virtual void OnCollisionEnter (Collision other)
	{
		m_Collided = other.gameObject;
		DoSetState(true);
	}

	public virtual void OnCollisionExit (Collision other)
	{
		m_Collided = null;
		// The delay is in game seconds, since Invoke follows Time.timeScale.
		Invoke("DelayedOff", m_waitSec);
	}

	protected void	DoSetState(bool b)
	{
		// Calls the base SetState directly, so subclasses that override SetState are bypassed
		// here.
		base.SetState(b);

		if(BxTableManager.s_TableManager != null)
		{
			BxTableManager.s_TableManager.SetSwitch(m_slot, m_state);
		}
	}

	void	DelayedOff()
	{
		DoSetState(false);
	}
}
