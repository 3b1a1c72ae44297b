using System;
using UnityEngine;

/// <summary>
/// These lamps only displace a glowing material halo above the playfield
/// </summary>
public class BxFakeLamp : BxBasicLamp
{
    private GameObject m_fakeObj;

    public override void Start()
    {
        base.Start();


        // try to retrieve a FakeLight child
        Transform t = gameObject.transform.FindChild("FakeLight");
        if (t != null)
            m_fakeObj = t.gameObject;

        // Create a FakeLight object from the template in Shop/
        if (m_fakeObj == null)
        {
            try{
                // Any failure here, including a missing Shop/FakeLight template, is caught and
                // leaves the lamp with no halo object.
                m_fakeObj = Instantiate(GameObject.Find("Shop/FakeLight")) as GameObject;
                m_fakeObj.name = "FakeLight";
                m_fakeObj.transform.parent = gameObject.transform;
                m_fakeObj.transform.position = gameObject.transform.position;
                // The halo range is read before the spotlight is destroyed below, so this line
                // must run first.
                if (m_halo != null)
                    m_fakeObj.transform.localScale = Vector3.one * m_halo.range;
            }
            catch
            {
                Utils.U3DP_Debug(Utils.DebugType.Warning, "Unable to create FakeLight Object for " + gameObject.name, 5);
                m_fakeObj = null;
            }
        }

        // Destroy the spotlight component of the initial lamp as it won't be used
        if (m_halo) Destroy(m_halo.gameObject);
        // Cleared so base lamp code no longer touches the destroyed light.
        m_halo = null;
    }

    protected override void UpdateState()
    {
        // clamp value between 0.0 and 1.0
        float value = Mathf.Clamp01(m_r);
        // Lerp between the lamp minimum and maximum color depending on the given value
        Color c = Color.Lerp(m_unlit, m_lit, value);
        // apply tint
        c = c * m_tint;

        // Apply the resulting color to the fakelight
        if (m_fakeObj != null && m_fakeObj.renderer != null)
        {
            // Hiding the renderer at zero avoids drawing a fully transparent halo; alpha follows
            // the same brightness value.
            m_fakeObj.renderer.enabled = value > 0.0f;
            c.a = value;
            m_fakeObj.renderer.material.SetColor("_TintColor", c);
        }
    }
}
