using UnityEngine;

public class BxLeafTargetSwitch : BxBasicSwitch
{
    protected Animation m_anim;

    public override void Start()
    {
        base.Start();
        // Assumes at least one child; GetChild(0) throws if the target has none.
        m_anim = transform.GetChild(0).animation;
        if (m_anim == null)
        {
            Utils.U3DP_Debug(Utils.DebugType.Warning, "No anim found for Leaf target " + gameObject.name, 5);
        }
    }

    /// <summary>
    /// Reset in original position, animation are manual when more than one call is performed,
    /// and then first anim is cancelled
    /// </summary>
    /// <param name="other"></param> Other collider that triggered the action
    public override void OnCollisionEnter(Collision other)
    {
        base.OnCollisionEnter(other);
        Utils.U3DP_Debug(Utils.DebugType.Log, "Collision " + gameObject.name, 10);
        if (m_anim)
        {
            // Play restarts the clip on each hit, and the rewind on exit puts the leaf back,
            // cancelling an earlier animation still running.
            m_anim.Play("anim");
        }
    }

    public override void OnCollisionExit(Collision other)
    {
        base.OnCollisionExit(other);
        if (m_anim)
        {
            m_anim.Rewind("anim");
        }
    }
}
