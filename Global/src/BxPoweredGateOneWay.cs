/*
 * Drives a hinged gate through its hinge motor on top of the solenoid behaviour. Start loads the
 * gate sounds and sets the motor turning at -100 degrees per second, and each SetState call
 * switches the motor's direction and force.
 */
using UnityEngine;

public class BxPoweredGateOneWay : BxSolenoid
{
    HingeJoint joint;
    public BxPoweredGateOneWay()
        : base()
    {
    }

    public override void Start()
    {
        base.Start();
        m_soundOn = Global.Sound.GetDefaultSound("PoweredGateOn");
        m_soundOff = Global.Sound.GetDefaultSound("PoweredGateOff");
        m_audioOn.volume = 0.4f;
        m_audioOff.volume = 0.4f;
        // Searches the gate and its children. A gate without a hinge only logs an error, and
        // SetState then leaves the physics alone.
        joint = gameObject.GetComponentInChildren<HingeJoint>();
        if (joint == null)
        {
            Utils.U3DP_Debug(Utils.DebugType.Error, "Unable to find hinge joint in powered gate " + gameObject.name, 1);
        }
        else
        {
            JointMotor motor = joint.motor;
            motor.targetVelocity = -100.0f;

            joint.motor = motor;
            joint.useMotor = true;
        }
    }

    public override void SetState(bool b)
    {
        base.SetState(b);
        if (joint != null)
        {
            JointMotor motor = joint.motor;
            // On turns the motor at +100 with up to 200 force. Off reverses the target to -100,
            // but with force 0 the motor applies no torque.
            motor.targetVelocity = b ? 100.0f : -100.0f;
            motor.force = b ? 200.0f : 0.0f;

            joint.motor = motor;
        }
    }
}
