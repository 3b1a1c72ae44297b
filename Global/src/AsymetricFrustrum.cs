using UnityEngine;

/// <summary>
/// Head-coupled projection for a cabinet screen: the camera sits at the head point and looks
/// through the virtual window (the flat box VirtualWindowToScreenMapping builds over the calibration
/// points) with an off-axis frustum whose edges pass through the window's corners, so the screen
/// acts as a window onto the table.
/// </summary>
[RequireComponent(typeof(Camera))]
public class AsymetricFrustrum : MonoBehaviour
{
	/// <summary>
	/// Box whose local x and z span the window, centred on it; its local y is the window normal.
	/// </summary>
	public GameObject m_virtualWindow;
	/// <summary>
	/// The eye. Without it the camera's own position is used.
	/// </summary>
	public GameObject m_headPos;
	/// <summary>
	/// Scale of the window's width (x) and height (y) seen through the frustum, from the stretch
	/// mode of the mapping.
	/// </summary>
	public Vector2 m_stretchRatio = Vector2.one;
	/// <summary>
	/// Quarter turns of the image, for a screen mounted on its side or upside down (0 to 3).
	/// </summary>
	public int viewRotation = 0;

	void LateUpdate()
	{
		if (m_virtualWindow == null)
		{
			return;
		}
		Camera cam = camera;
		Transform w = m_virtualWindow.transform;
		Vector3 eye = (m_headPos != null) ? m_headPos.transform.position : transform.position;

		// Window centre and half extents, stretched along the window's own axes.
		Vector3 center = w.position;
		Vector3 hx = (w.TransformPoint(new Vector3(0.5f, 0f, 0f)) - center) * m_stretchRatio.x;
		Vector3 hz = (w.TransformPoint(new Vector3(0f, 0f, 0.5f)) - center) * m_stretchRatio.y;

		// Half extents along the image's right and up, turned by quarter turns.
		Vector3 right, up;
		switch (((viewRotation % 4) + 4) % 4)
		{
			case 1: right = -hz; up = hx; break;
			case 2: right = -hx; up = -hz; break;
			case 3: right = hz; up = -hx; break;
			default: right = hx; up = hz; break;
		}
		// Seen from the other side of the window, left and right swap.
		if (Vector3.Dot(Vector3.Cross(right, up), center - eye) < 0f)
		{
			right = -right;
		}

		Vector3 vr = right.normalized;
		Vector3 vu = up.normalized;
		Vector3 vf = Vector3.Cross(vr, vu).normalized;		// into the window

		Vector3 pa = center - right - up;					// lower left
		Vector3 pb = center + right - up;					// lower right
		Vector3 pc = center - right + up;					// upper left
		Vector3 va = pa - eye;
		Vector3 vb = pb - eye;
		Vector3 vc = pc - eye;

		// Distance from the eye to the window's plane; an eye on the plane has no frustum.
		float d = Vector3.Dot(va, vf);
		if (d < 0.0001f)
		{
			return;
		}
		float n = cam.nearClipPlane;
		float f = cam.farClipPlane;
		float l = Vector3.Dot(vr, va) * n / d;
		float r = Vector3.Dot(vr, vb) * n / d;
		float b = Vector3.Dot(vu, va) * n / d;
		float t = Vector3.Dot(vu, vc) * n / d;

		transform.position = eye;
		transform.rotation = Quaternion.LookRotation(vf, vu);
		cam.projectionMatrix = PerspectiveOffCenter(l, r, b, t, n, f);
	}

	/// <summary>
	/// The engine's (OpenGL style) projection of the frustum whose near plane spans left..right and
	/// bottom..top at distance near.
	/// </summary>
	static Matrix4x4 PerspectiveOffCenter(float left, float right, float bottom, float top, float near, float far)
	{
		Matrix4x4 m = new Matrix4x4();
		m[0, 0] = 2f * near / (right - left);
		m[0, 1] = 0f;
		m[0, 2] = (right + left) / (right - left);
		m[0, 3] = 0f;
		m[1, 0] = 0f;
		m[1, 1] = 2f * near / (top - bottom);
		m[1, 2] = (top + bottom) / (top - bottom);
		m[1, 3] = 0f;
		m[2, 0] = 0f;
		m[2, 1] = 0f;
		m[2, 2] = -(far + near) / (far - near);
		m[2, 3] = -(2f * far * near) / (far - near);
		m[3, 0] = 0f;
		m[3, 1] = 0f;
		m[3, 2] = -1f;
		m[3, 3] = 0f;
		return m;
	}

	void OnDisable()
	{
		if (camera != null)
		{
			camera.ResetProjectionMatrix();
		}
	}
}
