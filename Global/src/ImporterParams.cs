/*
 * Keeps a string dictionary of key/value parameters. Awake seeds it from the parallel m_keys and
 * m_values arrays, and Parse extends it by stripping a "?key=value&..." suffix from a string. The
 * typed getters return the default when a key is absent or its text does not parse.
 */
using UnityEngine;
using System.Collections.Generic;

public class ImporterParams : MonoBehaviour
{
    public string[] m_keys;
    public string[] m_values;

    protected Dictionary<string, string> m_params = new Dictionary<string, string>();

    private void Awake()
    {
        if (m_keys != null && m_values != null)
        {
            for (int currentParamIndex = 0; currentParamIndex < m_keys.Length; ++currentParamIndex)
            {
                // The arrays are paired by index. A repeated key makes Dictionary.Add throw, and
                // m_values must be at least as long as m_keys.
                m_params.Add(m_keys[currentParamIndex], m_values[currentParamIndex]);
            }
        }
    }

    public string Parse(string input)
    {
        // Only the text between the first and second '?' is read. For "Lamp?a=1&b" the result is
        // "Lamp", with a set to "1" and b set to "True".
        string[] inputSplitted = input.Split('?');

        if (inputSplitted.Length < 2)
        {
            return input;
        }

        string[] parameters = inputSplitted[1].Split('&');

        foreach (string parameter in parameters)
        {
            string[] parameterSplitted = parameter.Split('=');

            string key = parameterSplitted[0];
            string value = parameterSplitted.Length > 1 ? parameterSplitted[1] : "True";

            // A later value for the same key overwrites the earlier one, within a call and across
            // calls.
            if (!m_params.ContainsKey(key))
            {
                m_params.Add(key, value);
            }
            else
            {
                m_params[key] = value;
            }
        }

        // Remove duplicates
        m_keys = new string[m_params.Keys.Count];
        // The arrays are rebuilt from the dictionary. Keys and Values enumerate in matching order,
        // so the pairs stay aligned.
        m_values = new string[m_params.Values.Count];

        int currentKeyIndex = 0;

        foreach (string key in m_params.Keys)
        {
            m_keys[currentKeyIndex++] = key;
        }

        int currentValueIndex = 0;

        foreach (string value in m_params.Values)
        {
            m_values[currentValueIndex++] = value;
        }

        return inputSplitted[0];
    }

    public bool Contains(string key)
    {
        return m_params.ContainsKey(key);
    }

    public string Get(string key, string defaultValue = "")
    {
        return GetString(key, defaultValue);
    }

    public string GetString(string key, string defaultValue = "")
    {
        if (!m_params.ContainsKey(key))
        {
            return defaultValue;
        }

        return m_params[key];
    }

    public int GetInt(string key, int defaultValue = 0)
    {
        if (!m_params.ContainsKey(key))
        {
            return defaultValue;
        }

        int value = defaultValue;

        return int.TryParse(m_params[key], out value) ? value : defaultValue;
    }

    public float GetFloat(string key, float defaultValue = 0f)
    {
        if (!m_params.ContainsKey(key))
        {
            return defaultValue;
        }

        float value = defaultValue;

        return float.TryParse(m_params[key], out value) ? value : defaultValue;
    }

    public bool GetBool(string key, bool defaultValue = false)
    {
        if (!m_params.ContainsKey(key))
        {
            return defaultValue;
        }

        bool value = defaultValue;

        // A bare flag stored as "True" reads back as true here.
        return bool.TryParse(m_params[key], out value) ? value : defaultValue;
    }
}
