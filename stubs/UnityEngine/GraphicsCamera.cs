// Stand-in for the engine (UnityEngine.dll): cameras and lights; they hold their settings, nothing renders.
using System;

namespace UnityEngine
{
	/// <summary>
	/// Camera and Light only hold what is set on them: pixelRect scales the normalized rect by the
	/// Screen size, aspect falls back to the pixel rect's ratio, and projectionMatrix is built from
	/// the settings unless one was set.
	/// </summary>
	public enum CameraClearFlags { Skybox = 1, SolidColor = 2, Depth = 3, Nothing = 4 }
	public enum LightType { Spot = 0, Directional = 1, Point = 2, Area = 3 }
	public enum LightShadows { None = 0, Hard = 1, Soft = 2 }
	public enum LightRenderMode { Auto = 0, ForcePixel = 1, ForceVertex = 2 }

	public partial class Camera
	{
		float m_aspect = -1f;

		public float fieldOfView { get; set; } = 60f;
		public float nearClipPlane { get; set; } = 0.3f;
		public float farClipPlane { get; set; } = 1000f;
		public bool orthographic { get; set; }
		public float orthographicSize { get; set; } = 5f;
		public float depth { get; set; }
		public int cullingMask { get; set; } = -1;
		public Color backgroundColor { get; set; } = new Color(0.192f, 0.302f, 0.475f, 0.0196f);
		public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
		public RenderingPath renderingPath { get; set; } = RenderingPath.UsePlayerSettings;
		public TransparencySortMode transparencySortMode { get; set; }
		// Normalized viewport rectangle on the screen.
		public Rect rect { get; set; } = new Rect(0, 0, 1, 1);
		public Rect pixelRect
		{
			get { Rect r = rect; return new Rect(r.x * Screen.width, r.y * Screen.height, r.width * Screen.width, r.height * Screen.height); }
			set { rect = new Rect(value.x / Screen.width, value.y / Screen.height, value.width / Screen.width, value.height / Screen.height); }
		}
		// The viewport's width over height unless set.
		public float aspect
		{
			get
			{
				if (m_aspect > 0) return m_aspect;
				Rect p = pixelRect;
				return p.height > 0 ? p.width / p.height : 1f;
			}
			set { m_aspect = value; }
		}

		public RenderTexture targetTexture { get; set; }

		// Perspective (or orthographic) projection from the camera's settings, in the engine's OpenGL form, unless one was set.
		Matrix4x4? m_projection;
		public Matrix4x4 projectionMatrix
		{
			get
			{
				if (m_projection.HasValue) return m_projection.Value;
				Matrix4x4 m = new Matrix4x4();
				float n = nearClipPlane, f = farClipPlane;
				if (orthographic)
				{
					float h = orthographicSize, w = h * aspect;
					m.m00 = 1f / w; m.m11 = 1f / h; m.m22 = -2f / (f - n); m.m23 = -(f + n) / (f - n); m.m33 = 1f;
				}
				else
				{
					float c = 1f / (float)Math.Tan(fieldOfView * 0.5f * Math.PI / 180.0);
					m.m00 = c / aspect; m.m11 = c; m.m22 = -(f + n) / (f - n); m.m23 = -2f * f * n / (f - n); m.m32 = -1f;
				}
				return m;
			}
			set { m_projection = value; }
		}
		public void ResetProjectionMatrix() { m_projection = null; }

		// The camera that is rendering: none, since nothing renders.
		public static Camera current { get { return null; } }

		// Settings, transform and layer of the other camera.
		public void CopyFrom(Camera other)
		{
			if (other == null) return;
			fieldOfView = other.fieldOfView; nearClipPlane = other.nearClipPlane; farClipPlane = other.farClipPlane;
			orthographic = other.orthographic; orthographicSize = other.orthographicSize; depth = other.depth;
			cullingMask = other.cullingMask; backgroundColor = other.backgroundColor; clearFlags = other.clearFlags;
			renderingPath = other.renderingPath; transparencySortMode = other.transparencySortMode; rect = other.rect;
			m_aspect = other.m_aspect;
			transform.position = other.transform.position;
			transform.rotation = other.transform.rotation;
			transform.localScale = other.transform.localScale;
			gameObject.layer = other.gameObject.layer;
		}

		// From the near plane through the screen point (pixels, origin bottom left).
		public Ray ScreenPointToRay(Vector3 position)
		{
			// The ray comes from fieldOfView or orthographicSize, so a projectionMatrix set by
			// hand does not change it, unlike Unity, which uses the camera's projection.
			Rect p = pixelRect;
			float nx = p.width > 0 ? (position.x - p.x) / p.width * 2f - 1f : 0f;
			float ny = p.height > 0 ? (position.y - p.y) / p.height * 2f - 1f : 0f;
			Quaternion q = transform.rotation;
			Vector3 pos = transform.position;
			if (orthographic)
			{
				Vector3 local = new Vector3(nx * orthographicSize * aspect, ny * orthographicSize, nearClipPlane);
				return new Ray(pos + q * local, q * new Vector3(0, 0, 1));
			}
			float t = (float)Math.Tan(fieldOfView * 0.5f * Math.PI / 180.0);
			Vector3 dir = new Vector3(nx * t * aspect, ny * t, 1f);
			return new Ray(pos + q * (dir * nearClipPlane), q * dir);
		}
	}

	public partial class Light
	{
		public LightType type { get; set; } = LightType.Point;
		public Color color { get; set; } = new Color(1, 1, 1, 1);
		public float intensity { get; set; } = 1f;
		public float range { get; set; } = 10f;
		public float spotAngle { get; set; } = 30f;
		public LightShadows shadows { get; set; }
		public LightRenderMode renderMode { get; set; }
	}
}
