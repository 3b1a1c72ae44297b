/*
 * Spins a disk by switching the motor of a hinge joint on its first child. Start sets up the motor
 * and spring from FP_SpinDisk. SetState sets the motor force to the scaled motor power when on and
 * to zero when off.
 */
using UnityEngine;

public class BxSpinDiskSolenoid : BxSolenoid {

    public FP_SpinDisk fpImport;

    public float m_spring = 5;
    public float m_damping = 200;
    public float m_motorpower = 5;
    public float m_targetvelocity = 500;

    HingeJoint joint; 
    JointMotor mot;
    JointSpring spring;

    /// <summary>
    /// Without FP_SpinDisk the joint is never fetched, and SetState then leaves the motor
    /// untouched.
    /// </summary>
    public override void Start () {

		fpImport = (FP_SpinDisk)gameObject.GetComponent("FP_SpinDisk");
		if( fpImport == null) {
			Utils.U3DP_Debug(Utils.DebugType.Warning,"Unable to locate FP_SpinDisk script for " + gameObject.name, 5);
		}
		else {
	        m_damping = fpImport.Damping;
	        m_motorpower = fpImport.MotorPower;

	        joint = (HingeJoint)gameObject.transform.GetChild(0).GetComponent("HingeJoint");

	        // JointMotor and JointSpring are structs, so each is copied, edited and assigned back
	        // to take effect.
	        mot = joint.motor;
	        mot.force = 0;
	        mot.targetVelocity = m_targetvelocity;
	        joint.motor = mot;

	        spring = joint.spring;
	        spring.spring = m_spring;
	        spring.damper = m_damping;
	        joint.spring = spring;
		}
        // Makes the disk start with its motor off.
        SetState(false);
    }

    public override void SetState(bool b) {
        base.SetState(b);

        if ( b ) {
            mot.force = Global.Physics.g_SpinDiskForceMultiplier*m_motorpower;
            if (joint != null) joint.motor = mot;
        }
        else {
            mot.force = 0;
            if (joint != null) joint.motor = mot;
        }
    }
}
