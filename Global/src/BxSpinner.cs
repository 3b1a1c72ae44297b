/*
 * Turns spinner rotation into a short switch pulse. When the hinge's rigidbody spins forward about
 * x, a coroutine sets the slot's switch on for a few milliseconds, then off.
 */
using UnityEngine;
using System.Collections;

public class BxSpinner : BxBasicSwitch {

    HingeJoint m_joint;
    bool m_hitted = false;

	// Use this for initialization
	public override void Start () {

        base.Start();

        m_joint = (HingeJoint)gameObject.GetComponent("HingeJoint");
        if (m_joint == null) {
            Utils.U3DP_Debug(Utils.DebugType.Error, "Unable to locate HingeJoint for " + gameObject.name, 1);
        }
	}
	
	void FixedUpdate () {

        // m_hitted blocks new pulses until the running one clears it, so steady spinning yields
        // repeated pulses, one after another, rather than one per physics step.
        if ( m_joint.rigidbody.angularVelocity.x > 0.1f && !m_hitted ) {
            StartCoroutine(PulseSwitchCor(m_slot,5));
            m_hitted = true;
		}

    }

    IEnumerator PulseSwitchCor(int switchSlot, int ms = 5, int delay = 0) {

        if (delay > 0) {
            // Delays are given in milliseconds and converted to seconds.
            yield return new WaitForSeconds(delay * 0.001f);
		}
        
        BxTableManager.s_TableManager.SetSwitch(switchSlot, true);
        if (ms > 0) {
            yield return new WaitForSeconds(ms * 0.001f);
		}
		BxTableManager.s_TableManager.SetSwitch(switchSlot, false);

        m_hitted = false;
    }
}
