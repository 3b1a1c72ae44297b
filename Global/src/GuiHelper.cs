using UnityEngine;

/// <summary>
/// Immediate-mode drawing helpers for OnGUI code.
/// </summary>
public static class GuiHelper
{
	private static Texture2D s_lineTex = null;

	/// <summary>
	/// Draws a segment from a to b, width pixels thick, in GUI coordinates: a white texel stretched
	/// along the segment under a rotation about a.
	/// </summary>
	public static void DrawLine(Vector2 a, Vector2 b, Color color, float width = 1f)
	{
		if (Event.current == null || Event.current.type != EventType.Repaint)
		{
			return;
		}
		Vector2 d = b - a;
		float length = d.magnitude;
		if (length < 0.0001f)
		{
			return;
		}
		if (s_lineTex == null)
		{
			s_lineTex = new Texture2D(1, 1);
			s_lineTex.SetPixel(0, 0, Color.white);
			s_lineTex.Apply();
		}

		Matrix4x4 savedMatrix = GUI.matrix;
		Color savedColor = GUI.color;
		GUI.color = color;
		GUIUtility.RotateAroundPivot(Mathf.Atan2(d.y, d.x) * Mathf.Rad2Deg, a);
		GUI.DrawTexture(new Rect(a.x, a.y - width * 0.5f, length, width), s_lineTex);
		GUI.matrix = savedMatrix;
		GUI.color = savedColor;
	}
}
