using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// EDITOR panel over the function library of FunctionManager: it lists the functions, draws the
/// chosen one with its own editor (curve, bounds, parameters, name), creates new curves and saves
/// or reloads the library file.
/// </summary>
public class CurveEditor : MonoBehaviour
{
	public BxWindow m_window;

	private string m_selected = string.Empty;
	private Vector2 sv = Vector2.zero;

	void Start()
	{
		m_window = BxWindowsManager.CreateWindow("Curves Editor", DrawContentsCB, 15);
		BxWindowsManager.DockRight(m_window, 420);
		m_window.Hide();
	}

	void DrawContentsCB(Rect area)
	{
		FunctionManager man = FunctionManager.g_instance;
		GUILayout.BeginArea(area);
		GUILayout.BeginVertical();
		if (man == null)
		{
			GUILayout.Label("No function library loaded.");
			GUILayout.EndVertical();
			GUILayout.EndArea();
			return;
		}

		GUILayout.BeginHorizontal();
		if (GUILayout.Button("New"))
		{
			m_selected = man.CreateNew().m_name;
		}
		if (GUILayout.Button("Save"))
		{
			man.Save();
		}
		if (GUILayout.Button("Reload"))
		{
			man.Load();
		}
		GUILayout.EndHorizontal();

		sv = GUILayout.BeginScrollView(sv, GUILayout.Height(area.height * 0.4f));
		// Listed by name; a copy of the keys, since the list may change while it is drawn.
		List<string> names = new List<string>(man.m_functions.Keys);
		names.Sort();
		foreach (string n in names)
		{
			bool sel = (n == m_selected);
			if (GUILayout.Toggle(sel, n) != sel)
			{
				m_selected = sel ? string.Empty : n;
			}
		}
		GUILayout.EndScrollView();

		Function f;
		if (man.m_functions.TryGetValue(m_selected, out f))
		{
			f.DrawGui(f.m_name);
			Rename(man, f);
		}

		GUILayout.EndVertical();
		GUILayout.EndArea();
	}

	/// <summary>
	/// The library is keyed by name: a name edited in the function's editor moves its entry, and
	/// a name already taken (or empty) is given back.
	/// </summary>
	private void Rename(FunctionManager man, Function f)
	{
		if (f.m_name == m_selected)
		{
			return;
		}
		if (string.IsNullOrEmpty(f.m_name) || man.m_functions.ContainsKey(f.m_name))
		{
			f.m_name = m_selected;
			return;
		}
		man.m_functions.Remove(m_selected);
		man.m_functions.Add(f.m_name, f);
		m_selected = f.m_name;
	}
}
