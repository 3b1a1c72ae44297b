/*
 * Turns a ball that reaches a subway entrance kicker into a virtual ball queued on the linked
 * node. Unity collision and trigger messages funnel into OnObjectEntering or OnObjectStay, which
 * call TryInsertBall. On success the physical ball is destroyed or, when m_DestroyBall is false,
 * frozen at the node position and tied to the virtual ball through m_linked. LinkToNode must run
 * before any ball arrives, because every insert reads m_nodeIn.
 */
using System;
using UnityEngine;

public class BxSwInput : MonoBehaviour
{
    public BxSwNode m_nodeIn;
    public BxSwManager m_swManager;
    public bool m_DestroyBall = true;

    protected AudioClip m_kickerInSound;
    protected AudioSource m_audio;

    public void Start()
    {
        m_audio = Global.Sound.AddAudioSourceToObject(this.gameObject);
    }

    public void SetSound(string name = "")
    {
        if (name.Equals(String.Empty))
        {
            m_kickerInSound = Global.Sound.GetDefaultSound("KickerIn");
        }
        else
        {
            m_kickerInSound = Global.Sound.TryFindAudioClip(name);
        } 
    }

    public void LinkToNode(BxSwNode n)
    {
        m_nodeIn = n;
        m_nodeIn.m_position = this.gameObject.transform.position;
    }

    public bool TryInsertBall(GameObject ball = null)
    {
        // The ball is refused when the node is at capacity. It is also refused when the given
        // object is already linked to a ball on the node, so a kept ball resting in the trigger is
        // not counted twice.
        if (m_nodeIn.IsFull())
        {
            return false;
        }
        if (ball != null)
        {
            foreach (BxSwVirtualBall b in m_nodeIn.m_balls)
            {
                if (b.m_linked == ball)
                {
                    return false;
                }
            }
            
        }
        BxSwVirtualBall vb = new BxSwVirtualBall();
        if (m_swManager != null)
        {
            // The ball is registered with the manager before it enters the node, so that DoStep
            // advances it from the next step on.
            m_swManager.ReportNewBall(vb);
        }
        m_nodeIn.InsertBall(vb);
        if (ball != null)
        {
            vb.m_linked = ball;
        }
        if (m_kickerInSound != null)
        {
            m_audio.clip = m_kickerInSound;
            m_audio.Play();
        }
        
        return true;
    }


    public void OnTriggerEnter(Collider other)
    {
        OnObjectEntering(other.gameObject);
    }

    public void OnCollisionEnter(Collision collision)
    {
        OnObjectEntering(collision.gameObject);
    }

    public void OnObjectEntering(GameObject obj)
    {
        Utils.U3DP_Debug(Utils.DebugType.Log, "Kicker Collision", 10);
        if (m_DestroyBall)
        {
            if (TryInsertBall())
            {
                GameObject.DestroyObject(obj);
            }
        }
        else
        {
            if (TryInsertBall(obj))
            {
                obj.rigidbody.velocity = new Vector3(0f, 0f, 0f);
                obj.rigidbody.isKinematic = true;
                obj.transform.position = m_nodeIn.m_position;
            }
            
        }
    }

    public void OnTriggerStay(Collider other)
    {
        OnObjectStay(other.gameObject);
    }

    public void OnCollisionStay(Collision collision)
    {
        OnObjectStay(collision.gameObject);
    }

    public void OnObjectStay(GameObject obj)
    {
        // In destroying mode, a ball that stays in the trigger while the node is full gets
        // inserted and destroyed once room frees up.
        if (!m_DestroyBall)
        {
            return;
        }
        if (TryInsertBall())
        {
            GameObject.DestroyObject(obj);
        }
    }
}
