/*
 * Exit kicker that takes the front virtual ball off its node and ejects the linked physical ball
 * through BxKicker. KickOut runs from BxSwNode.TryReleaseBall for a node with no outgoing edge and
 * no solenoid, or from SolenoidCallBack once BxSwManager.AddExit has registered it. ExtractBall
 * removes a ball from the graph without ejecting anything.
 */
using System;
using UnityEngine;

public class BxSwOutput : BxKicker
{
    public BxSwNode m_nodeOut;
    public BxSwManager m_swManager;
    protected AudioClip m_kickerOutSound;

    public void LinkToNode(BxSwNode n)
    {
        m_nodeOut = n;
        m_nodeOut.m_position = this.gameObject.transform.position;
    }

    public void SetSound(string name = "")
    {
        if (name.Equals(String.Empty))
        {
            m_kickerOutSound = Global.Sound.GetDefaultSound("KickerOut");
        }
        else
        {
            m_kickerOutSound = Global.Sound.TryFindAudioClip(name);
        }
    }

    public BxSwVirtualBall ExtractBall()
    {
        Utils.U3DP_Debug(Utils.DebugType.Log, "ExtractBall from " + this.gameObject.name , 10);
        BxSwVirtualBall b = m_nodeOut.KickOut();
        if (b != null && m_swManager != null)
        {
            m_swManager.ReportBallExit(b);
        }

        return b;
    }

    public bool KickOut()
    {
        Utils.U3DP_Debug(Utils.DebugType.Log, "Ball kickout " + this.gameObject.name, 10);
        // The kicker is set active before the node is checked for a ball, so it fires even when
        // the node is empty.
        base.SetState(true);
        BxSwVirtualBall b = m_nodeOut.KickOut();
        if (b == null)
        {
            return false;
        }
        if (m_swManager != null)
        {
            m_swManager.ReportBallExit(b);
        }
        // m_linked is null for balls that entered through a destroying entrance or were made by
        // AddBallOnNode.
        base.EjectBall(b.m_linked);
        if (m_kickerOutSound != null && m_audioOn != null)
        {
            m_audioOn.clip = m_kickerOutSound;
            m_audioOn.Play();
        }
        return true;
    }

    /// <summary>
    /// Kicks as the node's release type says: on any change for ON_EDGE, when the solenoid goes off
    /// for ON_FAILING_EDGE, else when it goes on.
    /// </summary>
    public void SolenoidCallBack(int slot, bool state)
    {
        BxSwNode.SolenoidReleaseType t = m_nodeOut.m_releaseType;
        // Example: for ON_RISING_EDGE with state true, the test true != false holds, so the kicker
        // kicks. For ON_FAILING_EDGE only a false state kicks.
        if (t == BxSwNode.SolenoidReleaseType.ON_EDGE || state != (t == BxSwNode.SolenoidReleaseType.ON_FAILING_EDGE))
        {
            KickOut();
        }
    }
}
