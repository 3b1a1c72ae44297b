using System;
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// This class controls an E/M reel.
/// Doesn't pretend to replicate all the subtelties like partial rotation of the reel or small artifacts at the end of the pulse train.
/// </summary>
public class BxEMReel : BxBehaviour
{
    // -1 nb of reels from unity configuration
    public Int32 m_nbReels = -1;

    /// <summary>
    /// get the current value of the reel
    /// </summary>
    public Int32 Value
    {
        get { return m_value; }
        protected set { m_value = value; }
    }
    // All reels (unit, tens, hundreds)
    protected List<GameObject> m_reels = new List<GameObject>();
    // the current value of the reel
    protected Int32 m_value;
    // the target values for reach reel
    protected Int32[] m_targetNumbers;
    // the current rotation angle for each reel
    protected float[] m_angles;
    // Indicates if the reel is currently animating
    private Boolean m_animate;
    // a sound manager for the spinning sound
    public AudioSource m_source;
    // the base speed of the spinning reel
    public float m_spinSpeed = 0.1f;

    // access to the imported fuzzy logic script
    public FP_EMreel fpImport;

    
    void Awake()
    {
        // Look for a Emreel sound effect in the file, otherwise use the default spin sound
        m_source = Global.Sound.AddAudioSourceToObject(gameObject);

        fpImport = (FP_EMreel)gameObject.GetComponent("FP_EMreel");
        if (fpImport == null)
        {
            Utils.U3DP_Debug(Utils.DebugType.Warning, "Unable to locate FP_EMreel script for " + gameObject.name, 5);
        }
        else
        {
            m_nbReels = fpImport.nb_reels;
            if(fpImport.spin_sound != null)
                m_source.clip = fpImport.spin_sound.clip;

            if (m_source.clip == null)
                m_source.clip = Global.Sound.GetDefaultSound("EMReelSpin");

            // Maps spin_speed so that lower settings spin faster, e.g. spin_speed 3
            // gives (5-3)/5 = 0.4; settings of 5 or more keep the default speed.
            m_spinSpeed = fpImport.spin_speed < 5 ? (5f - fpImport.spin_speed) / 5f : m_spinSpeed;
        }

        // All the 3D reel items are parented below the faceplate
        Int32 counter = 0;
        Transform reelItem = null;
        // Reel children must be named 0, 1, 2... under faceplate; the scan stops at the first
        // missing index, so a gap hides every later reel.
        do
        {
            reelItem = transform.FindChild("faceplate/" + counter);
            if(reelItem != null)
            {
                m_reels.Add(reelItem.gameObject);
                ++counter;
            }
        } while (reelItem != null);

        // init the state variable of the reel
        m_targetNumbers = new Int32[m_reels.Count];
        // Index 0 is the units reel, matching the child named "0", because ComputeTarget fills the
        // arrays from the right end of the digit string.
        m_angles = new float[m_reels.Count];

        // Init the reel items rotation to 0
        for (Int32 i = 0; i < m_reels.Count; ++i)
        {
            m_angles[i] = 0;
            //Hack : Messing with the values of the material shader normally 
            // affects all objects using this material. Damned shaders !
            m_reels[i].transform.renderer.material.SetFloat("_BackLightingStrength", 2.0f);
            m_reels[i].transform.renderer.material.SetFloat("_Shininess", 1.0f);
            // The texture shows one fifth of its height, and offset 0.9 is where digit 0 is
            // displayed.
            m_reels[i].transform.renderer.material.mainTextureScale = new Vector2(1, 0.2f);
            m_reels[i].transform.renderer.material.mainTextureOffset = new Vector2(0, 0.9f);
        }
    }

    void Update()
    {
        // Nothing to do if the reel is at the right target number
        if (!m_animate)
            return;
        // This sound should be looping
        if(m_source.clip != null && !m_source.isPlaying)
        {
            m_source.Play();
        }

        /// Rotation is made downward.
        /// Each number occupies a tenth of a 360 ° rotation
        /// The rotation value are in the range [0.0, 1.0]
        Int32 numberOfReelsAtTarget = 0;
        for (Int32 i = 0; i < m_targetNumbers.Length; ++i)
        {
            // Compute target angle on main texture display [Display start is 0.9, ends at 0.1]
            float anglehTarget = 0.9f - m_targetNumbers[i] / 10.0f;
            float angleStart = m_angles[i];
            // nothing to do if the reel is at the right place
            if (m_angles[i] == anglehTarget)
            {
                ++numberOfReelsAtTarget;
            }
            else
            {
                // Rotate
                float rotation = (Time.timeScale > 0f) ? m_spinSpeed * 0.9f * Time.deltaTime / Time.timeScale : 0f;
                m_angles[i] -= rotation;

                // Clamp to avoid negative angles
                if(m_angles[i] < -0.1f)
                {
                    m_angles[i] += 1;
                    angleStart += 1;
                }

                // Target is reached when this frame's step crossed it from above, which snaps the
                // reel exactly onto the digit instead of overshooting.
                if (angleStart > anglehTarget && m_angles[i] <= anglehTarget)
                {
                    // Target reached
                    m_angles[i] = anglehTarget;
                    m_reels[i].transform.renderer.material.mainTextureOffset = new Vector2(0, anglehTarget);
                    ++numberOfReelsAtTarget;
                }
                else
                {
                    // Displcae the Reel
                    m_reels[i].transform.renderer.material.mainTextureOffset -= new Vector2(0, rotation);
                }
            }



        }

        // End of animation
        m_animate = numberOfReelsAtTarget < m_targetNumbers.Length;
    }

    /// <summary>
    /// Set Automatically a movement towards 0 
    /// </summary>
    public void ResetToZero()
    {
        // Set the global value
        m_value = 0;
        // Retrieve each number of the global value : Every digit is sent to the right reel
        for (Int32 i = 0; i < m_targetNumbers.Length; ++i)
        {
            m_targetNumbers[i] = 0;
        }
        m_animate = true;
    }

    /// <summary>
    /// Increase the value of the reel with an animation
    /// </summary>
    /// <param name="v"></param> the amoutn to add
    public void AddValue(int v)
    {
        // No upper bound; ComputeTarget drops digits beyond the reel count, so a three-reel
        // display shows 1234 as 234.
        m_value += v;
        ComputeTarget(m_value);
        m_animate = true;
    }

    /// <summary>
    ///  Set a new value value of the reel without animation
    /// </summary>
    /// <param name="v"></param> Value to set to the reel.
    public void SetValue(int v)
    {
        // Stopping the animation first keeps Update from moving the reels off the positions set
        // below.
        m_animate = false;
        m_value = v;
        ComputeTarget(m_value);

        // Directly position the reels
        for (int i = 0; i < m_targetNumbers.Length; ++i)
        {
            m_angles[i] = 0.9f - m_targetNumbers[i] / 10.0f;
            m_reels[i].transform.renderer.material.mainTextureOffset = new Vector2(0, m_angles[i]);
        }
    }

    /// <summary>
    /// Retrieve for each digit in the global values a different number target for each reel item
    /// </summary>
    /// <param name="v"></param> the new global value of the reel
    private void ComputeTarget(Int32 v)
    {
        // Explode the numbers in string
        string targetStr = String.Format("{0:D" + m_targetNumbers.Length + "}", v);
        // Keep only the digits the reels can display
        if (targetStr.Length > m_targetNumbers.Length)
            targetStr = targetStr.Substring(targetStr.Length - m_targetNumbers.Length);
        // Copy number to number target for each reel
        for (Int32 i = 0; i < targetStr.Length; ++i)
        {
            // Subtracting 48 turns the character code of a digit into its value; the first
            // character is the highest digit and goes to the last reel.
            m_targetNumbers[m_targetNumbers.Length -1 - i] = targetStr[i] - 48;
        }
    }

    /// <summary>
    /// Get the Script from a GameObject in the Unity world and create it if it's not found
    /// </summary>
    /// <param name="name"></param> the name of the gameObject requested 
    /// <param name="create"></param> Creation of the behavior if not found
    /// <returns></returns> the script if found, null otherwise
    public static BxEMReel Find(string name, bool create = true)
    {
        GameObject obj = GameObject.Find(name);
        if (obj == null)
            return null;

        BxEMReel reel = obj.GetComponent<BxEMReel>();
        // With create set, a found object always gets a reel behaviour attached if it had none.
        if (create && reel == null)
            reel = obj.AddComponent<BxEMReel>();
        return reel;
    }
}
