using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// EDITOR panel (the memory monitor): counts the live objects of the scene (game objects and their
/// components), by type, with the change since the previous count, so objects that pile up show.
/// </summary>
public class DetectLeaks : MonoBehaviour
{
	public BxWindow m_window;

	private List<KeyValuePair<string, int>> m_counts = new List<KeyValuePair<string, int>>();
	private Dictionary<string, int> m_previous = new Dictionary<string, int>();
	private int m_total = 0;
	private long m_managedBytes = 0;
	private Vector2 sv = Vector2.zero;

	void Start()
	{
		m_window = BxWindowsManager.CreateWindow("Memory Monitor", DrawContentsCB, 15);
		BxWindowsManager.DockLeft(m_window, 350);
		m_window.Hide();
	}

	/// <summary>
	/// Counts the objects on active game objects, largest counts first.
	/// </summary>
	public void Count()
	{
		m_previous.Clear();
		foreach (KeyValuePair<string, int> c in m_counts)
		{
			m_previous[c.Key] = c.Value;
		}

		Dictionary<string, int> counts = new Dictionary<string, int>();
		UnityEngine.Object[] all = FindObjectsOfType(typeof(UnityEngine.Object));
		foreach (UnityEngine.Object o in all)
		{
			string n = o.GetType().Name;
			int c;
			counts.TryGetValue(n, out c);
			counts[n] = c + 1;
		}
		m_total = all.Length;
		m_managedBytes = GC.GetTotalMemory(false);

		m_counts = new List<KeyValuePair<string, int>>(counts);
		m_counts.Sort((a, b) => (a.Value != b.Value) ? b.Value.CompareTo(a.Value) : string.CompareOrdinal(a.Key, b.Key));
	}

	void DrawContentsCB(Rect area)
	{
		GUILayout.BeginArea(area);
		GUILayout.BeginVertical();

		if (GUILayout.Button("Count objects"))
		{
			Count();
		}
		GUILayout.Label("Objects: " + m_total + "   Managed heap: " + (m_managedBytes / (1024 * 1024)) + " MB");

		sv = GUILayout.BeginScrollView(sv);
		foreach (KeyValuePair<string, int> c in m_counts)
		{
			int before;
			string delta = string.Empty;
			if (m_previous.TryGetValue(c.Key, out before))
			{
				if (c.Value != before)
				{
					delta = " (" + (c.Value > before ? "+" : string.Empty) + (c.Value - before) + ")";
				}
			}
			else if (m_previous.Count > 0)
			{
				delta = " (new)";
			}
			GUILayout.BeginHorizontal();
			GUILayout.Label(c.Key, GUILayout.Width(200));
			GUILayout.Label(c.Value + delta);
			GUILayout.EndHorizontal();
		}
		GUILayout.EndScrollView();

		GUILayout.EndVertical();
		GUILayout.EndArea();
	}
}
