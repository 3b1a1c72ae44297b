using UnityEngine;

public class Fourier
{
    float[] m_a;
    float[] m_b;
    float m_w;

    public bool m_precompute;
    float[] m_precomputed;

    public Fourier(float[] a, float[] b, float w, bool precompute = true)
    {
        m_a = a;
        m_b = b;
        m_w = w;

        m_precompute = precompute;
        if (m_precompute)
        {
            // 500 samples spread evenly over 0..1, a step of 1/499.
            m_precomputed = new float[500];

            int k = 0;
            // Each sample's argument is derived from its index, so the last slot lands exactly on 1.
            for (; k < m_precomputed.Length; k++)
            {
                m_precomputed[k] = ComputeValue((float)k / (float)(m_precomputed.Length - 1));
            }
        }
    }

    /// <summary>
    /// Calculates the value based on the resulting fourier transform.
    /// </summary>
    /// <param name="x">The argument to pass the function at.</param>
    /// <returns>Resulting value of the function.</returns>
    public float ComputeValue(float x)
    {
        // m_a[0] is the constant term; m_b must be at least as long as m_a, with m_b[0] unused.
        float f = m_a[0];
        for (int i = 1; i < m_a.Length; i++)
        {
            float b = (float)i * x * m_w;
            f += m_a[i] * Mathf.Cos(b) + m_b[i] * Mathf.Sin(b);
        }
        return f;
    }

    public float GetValue(float x)
    {
        if (m_precompute)
        {
            // The table lookup floors rather than interpolates, and clamps x outside 0..1 to the
            // end samples.
            int k = Mathf.FloorToInt((float)(m_precomputed.Length-1) * x);
            if (k < 0) k = 0;
            if (k >= m_precomputed.Length) k = m_precomputed.Length - 1;
            return m_precomputed[k];
        }
        else
        {
            return ComputeValue(x);
        }
    }

    public float FunGetValue(float x, float[] p)
    {
        return GetValue(x);
    }
}
