using UnityEngine;

/// <summary>
/// Camera editor panel, added by CameraManager on the user camera: the tree of cameras with their
/// Default and Custom settings, the tuner of the selected node, and buttons that save them through
/// the manager.
/// </summary>
public class CameraEditor : MonoBehaviour
{
	public BxWindow m_window;
	public CameraManager m_man;
	public CameraTreeView m_tree;
	public CameraTuner m_tuner;

	private Vector2 sv = Vector2.zero;

	/// <summary>
	/// Built in Awake, since CameraManager reads the window and the tree from its next Update on.
	/// </summary>
	void Awake()
	{
		m_man = GetComponent<CameraManager>();

		m_tree = gameObject.AddComponent<CameraTreeView>();
		m_tree.m_selectionChangedCB += SelectionChanged;
		if (m_man != null)
		{
			m_tree.BuildGameObjectTree(m_man.Camlist, true);
		}

		m_tuner = gameObject.AddComponent<CameraTuner>();

		m_window = BxWindowsManager.CreateWindow("Camera Editor", DrawContentsCB, 15);
		BxWindowsManager.DockRight(m_window, 350);
		m_window.Hide();
	}

	/// <summary>
	/// Binds the tuner to the selected camera and, while the panel is shown, views it with the
	/// settings of the selected node (Custom or Default).
	/// </summary>
	void SelectionChanged(BxTreeView tv)
	{
		if (m_tree.m_selection.Count == 0)
		{
			return;
		}
		BxTreeView.Item item = m_tree.m_selection[0];
		StandardCam cam = item.o as StandardCam;
		if (cam == null)
		{
			return;
		}
		if (m_tuner.Init(cam, "Camera"))
		{
			// The tuner's fields are drawn inside this panel, not in the tuner's own window.
			m_tuner.m_window.Hide();
		}
		if (m_window.m_state != BxWindow.State.Hidden && m_man != null)
		{
			bool custom = (item.name == "Custom") || (item.name != "Default" && cam.Custom);
			m_man.ChangeCamera(cam.id, false, custom);
		}
	}

	void DrawContentsCB(Rect area)
	{
		if (m_man == null)
		{
			return;
		}
		GUILayout.BeginArea(area);
		GUILayout.BeginVertical();

		GUILayout.BeginHorizontal();
		if (GUILayout.Button("Save Default"))
		{
			m_man.Save(false);
		}
		if (GUILayout.Button("Save Custom"))
		{
			m_man.Save(true);
		}
		GUILayout.EndHorizontal();

		// Saved with the cameras, and switched at once.
		bool freecam = GUILayout.Toggle(m_man.m_freecam_enabled, "Free camera");
		if (freecam != m_man.m_freecam_enabled)
		{
			m_man.m_freecam_enabled = freecam;
			m_man.SetFreeCamMode(freecam);
		}

		sv = GUILayout.BeginScrollView(sv, GUILayout.Height(area.height * 0.5f));
		m_tree.ShowTree();
		GUILayout.EndScrollView();

		// The tuner's fields read the first selected node; the root has no camera behind it.
		if (m_tree.m_selection.Count > 0 && m_tuner.Object != null)
		{
			m_tuner.GUIDisplayFields();
		}

		GUILayout.EndVertical();
		GUILayout.EndArea();
	}

	void OnDestroy()
	{
		if (m_window != null)
		{
			BxWindowsManager.RemoveWindow(m_window);
		}
	}
}
