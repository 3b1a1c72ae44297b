/*
 * Moves groups of scene objects along the line between two reference objects as a global
 * difficulty value changes. AddAdjuster finds both references and every named object, optionally
 * deactivates the references, and registers a new adjuster in the static list only if all of them
 * are found. SetGlobalDifficulty passes one value to every registered adjuster. Each adjuster
 * stores the last value it applied and moves its objects by the change only, so repeating the same
 * value moves nothing.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class BxDifficultyAdjuster {
    protected GameObject m_ref0;
    protected GameObject m_ref1;

    protected GameObject[] m_objects;
    /// <summary>
    /// Starts at 0, so the first SetValue(v) moves the objects by v times the offset from ref0 to
    /// ref1.
    /// </summary>
    protected float m_lastValue;

    public static List<BxDifficultyAdjuster> s_adjusters = new List<BxDifficultyAdjuster>();

    public static void SetGlobalDifficulty(float normalizedValue) {
        foreach (BxDifficultyAdjuster adjuster in s_adjusters)
        {
            adjuster.SetValue(normalizedValue);
        }
    }

    public static bool AddAdjuster(string ref0Name, string ref1Name, string[] objectsNames, bool hideReferences = true)
    {
        if (objectsNames.Length <= 0)
        {
            return false;
        }

        // GameObject.Find only returns active objects.
        GameObject ref0  = GameObject.Find(ref0Name);
        GameObject ref1  = GameObject.Find(ref1Name);

        if (ref0 == null || ref1 == null)
        {
            return false;
        }

        if (hideReferences)
        {
            ref0.SetActive(false);
            ref1.SetActive(false);
        }

        List< GameObject> objects = new List<GameObject>();

        foreach (string objectName in objectsNames)
        {
            GameObject g = GameObject.Find(objectName);
            if (g == null)
            {
                // A single missing object aborts registration, and by then the references may
                // already be deactivated.
                return false;
            }
            objects.Add(g);
        }

        if (objects.Count <= 0)
        {
            return false;
        }

        BxDifficultyAdjuster adjuster = new BxDifficultyAdjuster();

        adjuster.m_ref0 = ref0;
        adjuster.m_ref1 = ref1;
        adjuster.m_objects = objects.ToArray();

        s_adjusters.Add(adjuster);

        return true;

    }

    public void SetValue(float normalizedValue = .5f)
    {
        if (m_ref0 == null || m_ref1 == null || m_objects == null || m_objects.Length <= 0) return;

        Vector3 pos0 = m_ref0.transform.position;
        Vector3 pos1 = m_ref1.transform.position;

        // E.g. ref0 at (0,0,0), ref1 at (0,0,10), last value 0.2 and new value 0.5: each object
        // moves by (0,0,3).
        Vector3 diff = (pos1 - pos0) * (normalizedValue - m_lastValue);

        m_lastValue = normalizedValue;
        
        foreach (GameObject obj in m_objects)
        {
            obj.transform.position += diff;
        }
    }
}
