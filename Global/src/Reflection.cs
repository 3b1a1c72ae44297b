using UnityEngine;

/// <summary>
/// Planar mirror component (playfield and front glass). It holds the settings of the mirror
/// image the engine would render for the object: texture size, clip plane offset and the layers
/// that appear in it. Rendering belongs to the engine, so nothing is drawn.
/// </summary>
public class Reflection : MonoBehaviour
{
	/// <summary>
	/// Mirror texture sizes. The options menu lists them from VeryLow to VeryHigh and picks the
	/// name two places further on, hence this order.
	/// </summary>
	public enum Quality
	{
		High = 1024,
		VeryHigh = 2048,
		VeryLow = 128,
		Low = 256,
		Medium = 512
	}

	public static bool s_ReflectionLightingHighQuality = false;

	public int m_TextureSize = 512;
	public float m_ClipPlaneOffset = 0.07f;
	public int m_ReflectLayers = -1;
}

/// <summary>
/// Cube-map reflection on a ball. It holds the settings of the environment map the engine would
/// render around the ball; all balls share one pool resolution.
/// </summary>
public class ReflectionCM : MonoBehaviour
{
	/// <summary>
	/// Cube-map face sizes, in the order the options menu lists them.
	/// </summary>
	public enum Quality
	{
		VeryLow = 16,
		Low = 32,
		Medium = 64,
		High = 128,
		VeryHigh = 256
	}

	/// <summary>
	/// When set, one face of the cube map would be refreshed per frame instead of all six.
	/// </summary>
	public static bool s_oneFacePerFrame = false;
	public static Quality s_CMPoolResolution = Quality.Medium;

	public static void SetCMPoolResolution(Quality quality)
	{
		s_CMPoolResolution = quality;
	}
}
