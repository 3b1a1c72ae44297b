/*
 * Shows a scrollable tuner window for the "Global.Physics" settings, docked on the left. The
 * settings are loaded first from the config folder and then from the table folder, which overrides
 * them, and Save and Reload use only the table folder file. Field drawing hides one field,
 * disables another and adds the highest recorded ball speed.
 */
using System;
using System.Reflection;
using UnityEngine;

class PhysicsTuner : BxGenericTuner
{
    Vector2 m_scroll = Vector2.zero;

    public override void Start()
    {
        // Set before base.Start runs.
        m_tuneProperties = true;
        base.Start();
        this.Init("Global.Physics", "Physics Tuner");
        BxWindowsManager.DockLeft(m_window, 300);

        //  Load the default physics file found in the application path
        this.Load(Global.Paths.ConfigPath() + @"/GlobalPhysics.xml");

        //  And then load the same file in the table folder to override the default settings
        this.Load(Global.Paths.TablePath() + @"/GlobalPhysics.xml");
    }

    void LateUpdate()
    {
        
    }

    protected override void GUIAddField(System.Reflection.MemberInfo info, int i)
    {
        // This field is shown but cannot be edited.
        bool disabled = info.Name.Equals("g_DiverterForceMultiplier");
        GUI.enabled = !disabled;

        // This field is not drawn at all.
        if (!info.Name.Equals("g_BallAccelLimit"))
        {
            base.GUIAddField(info, i);
        }

        // Shows BxBall.s_maxSpeed under the speed limit field for comparison.
        if (info.Name.Equals("g_BallSpeedLimit"))
        {
            GUILayout.BeginHorizontal();
            GUILayout.Label("Max recorded:", GUILayout.Width(160f));
            GUILayout.Label(string.Empty + BxBall.s_maxSpeed, GUILayout.Width(80f));
            GUILayout.EndHorizontal();
        }

        // Resets the enabled state so that the disabled field does not affect the fields drawn
        // after it.
        GUI.enabled = true;
    }

    public override void GUIDisplayFields()
    {
        GUILayout.BeginVertical();
        if (GUILayout.Button("Save"))
        {
            this.Save(Global.Paths.TablePath() + @"/GlobalPhysics.xml");
        }

        if (GUILayout.Button("Reload"))
        {
            this.Load(Global.Paths.TablePath() + @"/GlobalPhysics.xml");
        }
        GUILayout.EndVertical();

        m_scroll = GUILayout.BeginScrollView(m_scroll);
        base.GUIDisplayFields();
        GUILayout.EndScrollView();
    }
}
