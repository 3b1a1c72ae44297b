/*
 * Animates an object in two independent ways: by stepping its material's main texture through the
 * textures of an ImageList, and by turning its transform about the local Z axis to a target angle
 * over a given time. Frame and the step methods set the frame UpdateFrame shows next, and
 * UpdateFrame reschedules itself with Invoke while an end frame is set. MotorRotateTo works out
 * the signed sweep and either jumps there or leaves Update to advance it each frame through
 * m_currentAngle. Find locates the component under the STAs object, or creates it there on
 * request.
 */
using System;
using UnityEngine;

public class BxSTA : BxBehaviour
{
    protected int m_currentFrame;
    protected float m_currentAngle;
    protected ImageList m_imageList;
    /// <summary>
    /// These indices are 0-based, while Frame takes 1-based ones. An end of -1 means show one frame
    /// and stop, and a repeat of -1 means stop at the end.
    /// </summary>
    protected int m_nextFrame;
    protected int m_endFrame;
    protected int m_repeatFrame;
    protected int update_interval = 250;
    protected int m_timeToTake = 100;
    protected bool m_animating;
    /// <summary>
    /// Signed sweep in degrees, positive unless antiClockwise was passed; Update adds to m_travel
    /// until it passes this.
    /// </summary>
    protected float m_travelAngle;
    protected float m_travel;
    protected float m_targetAngle;
    protected float m_startingAngle;
    protected bool m_ac;
    public int UpdateInterval
    {
        get { return update_interval; }
        set { update_interval = value; }
    }
    public int CurrentFrame
    {
        get { return m_currentFrame; }
        protected set { m_currentFrame = value; }
    }
    public float CurrentAngle
    {
        get { return m_currentAngle; }
        protected set { m_currentAngle = value; }
    }

    void Awake()
    {
        m_imageList = GetComponent<ImageList>();
        // A forced zero-time turn to 0 writes the transform even though m_currentAngle already
        // starts at 0.
        MotorRotateTo(0, 0, false, true);

        if (m_imageList == null)
        {
            Utils.U3DP_Debug(Utils.DebugType.Warning, "No imagelist was found for STA " + gameObject.name, 5);
            return;
        }
        Frame(1);
    }

    public void Frame(int start, int end = -1, int repeatFrame = -1)
    {
        // Drops a pending step so the old animation does not run alongside the new one.
        if (IsInvoking("UpdateFrame"))
            CancelInvoke("UpdateFrame");

        m_nextFrame = start-1;

        if (end != -1)
            m_endFrame = end-1;
        else
            m_endFrame = -1;

        if (repeatFrame != -1)
            m_repeatFrame = repeatFrame - 1;
        else
            m_repeatFrame = -1;

        UpdateFrame();
    }

    public void StepForward()
    {
        if ((m_imageList == null) || (m_imageList.images == null) || (m_imageList.images.Count < 2))
            return;

        m_endFrame = -1;
        m_nextFrame = m_currentFrame + 1;
        if (m_nextFrame >= m_imageList.images.Count)
            m_nextFrame = 0;
        UpdateFrame();
    }

    public void StepBackward()
    {
        if ((m_imageList == null) || (m_imageList.images == null) || (m_imageList.images.Count < 2))
            return;

        m_endFrame = -1;
        m_nextFrame = m_currentFrame - 1;
        if (m_nextFrame < 0)
            m_nextFrame = m_imageList.images.Count - 1;

        UpdateFrame();
    }

    /// <summary>
    /// Shows m_nextFrame and, while an end frame is set, calls itself again after update_interval
    /// milliseconds times Time.timeScale (250 gives 0.25 s at scale 1). A start past the end, e.g.
    /// Frame(5, 2) on 8 images, shows indices 4 to 7 and then stops when index 8 fails the bounds
    /// check.
    /// </summary>
    void UpdateFrame()
    {
        if ((m_imageList == null) || (renderer == null) || (renderer.material == null))
            return;

        if ((m_imageList.images == null) || (m_nextFrame >= m_imageList.images.Count))
            return;

        m_currentFrame = m_nextFrame;
        renderer.material.SetTexture("_MainTex", m_imageList.images[m_currentFrame]);


        if (m_endFrame == -1)
            return;

        // At the end it jumps back to the repeat frame and loops from there, or stops when no
        // repeat frame was given.
        if (m_currentFrame == m_endFrame)
        {
            if (m_repeatFrame >= 0)
            {
                m_nextFrame = m_repeatFrame;
                Invoke("UpdateFrame", 0.001f * update_interval * Time.timeScale);
            }
        }
        else
        {
            m_nextFrame++;
            Invoke("UpdateFrame", 0.001f * update_interval * Time.timeScale);
        }
    }

    /// <summary>
    /// Jumps at once when timeTotake is 0 or 1, else animates over timeTotake milliseconds. With
    /// force and a target equal to the current angle, either branch sweeps a full 360 degrees.
    /// </summary>
    public void MotorRotateTo(float angle, int timeTotake = 0, bool antiClockwise = false, bool force = false)
    {
        m_animating = false;
        if (angle == m_currentAngle && !force) return;
        m_startingAngle = m_currentAngle;
        m_ac = antiClockwise;
        // This branch wraps forward through 360: from 350 to 10 gives 360 - 340 = 20. The
        // anticlockwise branch mirrors it, so 10 to 350 gives -20.
        if (!antiClockwise)
        {
            if (angle > m_currentAngle)
            {
                m_travelAngle = angle - m_currentAngle;
            }
            else
            {
                m_travelAngle = (360.0f - Mathf.Abs(angle - m_currentAngle));
            }
        }
        else
        {
            if (angle < m_currentAngle)
            {
                m_travelAngle = angle - m_currentAngle;
            }
            else
            {
                m_travelAngle = -(360.0f - Mathf.Abs(angle - m_currentAngle));
            }
        }
        m_timeToTake = timeTotake;
        m_targetAngle = angle;
        m_travel = 0.0f;
        if(timeTotake>1)
            m_animating = true;
        else
        {
            m_currentAngle = angle;
            transform.localRotation = Quaternion.Euler(0.0f, 0.0f, m_currentAngle);
        }
    }

    void Update()
    {
        if (!m_animating) return;
        // The step is the sweep times unscaled seconds (deltaTime / timeScale) over the duration
        // in seconds, so timeScale 0 freezes it. A 90 degree sweep over 1000 ms at 0.02 s per
        // frame moves 1.8 degrees a frame.
        float newTravel = (Time.timeScale > 0f) ? ((m_travelAngle * Time.deltaTime) /Time.timeScale) / ((float)m_timeToTake * 0.001f) : 0f;
        m_travel += newTravel;

        // Once the accumulated travel passes the whole sweep, the toy stands at its target and animation stops.
        if (Mathf.Abs(m_travel) > Mathf.Abs(m_travelAngle))
        {
            m_currentAngle = m_targetAngle;
            transform.localRotation = Quaternion.Euler(0.0f, 0.0f, m_targetAngle);
            m_animating = false;
            return;
        }
        m_currentAngle = m_startingAngle + m_travel;

        if (m_currentAngle < 0)
            m_currentAngle += 360;
        if (m_currentAngle > 360)
            m_currentAngle -= 360;
        transform.localRotation = Quaternion.Euler(0.0f, 0.0f, m_currentAngle);
    }

    /// <summary>
    /// Looks only under the top-level STAs object. With create, a missing object is made there and
    /// a missing BxSTA is added; without it, either lack returns null.
    /// </summary>
    public static BxSTA Find(string name,bool create = false)
    {
        GameObject obj = GameObject.Find("STAs/" + name);

        if (obj == null)
        {
            if (create == true)
            {
                obj = new GameObject(name);
                obj.transform.parent = GameObject.Find("STAs").transform;
                Utils.U3DP_Debug(Utils.DebugType.Log, "STA object " + name + " not found. Created.", 10);
            }
            else return null;
        }
        BxSTA sta = obj.GetComponent<BxSTA>();
        if (sta == null && create == true)
        {
            sta = obj.AddComponent<BxSTA>();
            Utils.U3DP_Debug(Utils.DebugType.Log, "BxSTA behaviour " + name + " not found. Created.", 10);
        }
        return sta;
    }
}
