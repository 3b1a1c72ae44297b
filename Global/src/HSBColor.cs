using UnityEngine;

/// <summary>
/// A colour as hue, saturation and brightness (HSV), each from 0 to 1, plus alpha; converts to and
/// from the engine's RGB Color.
/// </summary>
public struct HSBColor
{
	public float h;
	public float s;
	public float b;
	public float a;

	public HSBColor(float h, float s, float b, float a = 1f)
	{
		this.h = h;
		this.s = s;
		this.b = b;
		this.a = a;
	}

	public static HSBColor FromColor(Color color)
	{
		float r = color.r;
		float g = color.g;
		float bl = color.b;
		float max = Mathf.Max(r, Mathf.Max(g, bl));
		float min = Mathf.Min(r, Mathf.Min(g, bl));
		float delta = max - min;

		HSBColor ret = new HSBColor(0f, 0f, max, color.a);
		if (max > 0f)
		{
			ret.s = delta / max;
		}
		// Grey has no hue: it stays 0.
		if (delta > 0f)
		{
			float hue;
			if (r == max)
			{
				hue = (g - bl) / delta;
			}
			else if (g == max)
			{
				hue = 2f + (bl - r) / delta;
			}
			else
			{
				hue = 4f + (r - g) / delta;
			}
			hue /= 6f;
			if (hue < 0f)
			{
				hue += 1f;
			}
			ret.h = hue;
		}
		return ret;
	}

	public Color ToColor()
	{
		float v = Mathf.Clamp01(b);
		float sat = Mathf.Clamp01(s);
		if (sat <= 0f)
		{
			return new Color(v, v, v, a);
		}
		// The hue circle is cut in six sectors; 1 wraps to 0.
		float hue = (h - Mathf.Floor(h)) * 6f;
		int sector = (int)Mathf.Floor(hue);
		float f = hue - sector;
		float p = v * (1f - sat);
		float q = v * (1f - sat * f);
		float t = v * (1f - sat * (1f - f));
		switch (sector)
		{
			case 0: return new Color(v, t, p, a);
			case 1: return new Color(q, v, p, a);
			case 2: return new Color(p, v, t, a);
			case 3: return new Color(p, q, v, a);
			case 4: return new Color(t, p, v, a);
			default: return new Color(v, p, q, a);
		}
	}
}
