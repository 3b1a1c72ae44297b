using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public enum FileBrowserType
{
	File,
	Directory
}

/// <summary>
/// Folder browser drawn with GUILayout inside Area: it lists the folders of CurrentDirectory and,
/// in File mode, the files matching SelectionPattern. The chosen path goes to CallBack; an empty
/// path means the browser was cancelled.
/// </summary>
public class FileBrowser
{
	public delegate void FinishedCallback(string path);

	public static Texture2D s_defaultFolderIcon = null;

	protected string m_currentDirectory = string.Empty;
	protected Rect m_area;
	protected string m_title;
	protected FileBrowserType m_browserType = FileBrowserType.File;
	protected FinishedCallback m_callback;
	protected string[] m_selectionPattern = null;
	protected bool m_showSelectionButtons = true;

	protected string[] m_directories = new string[0];
	protected string[] m_files = new string[0];
	protected string m_selectedFile = string.Empty;
	protected Vector2 m_scroll = Vector2.zero;

	/*---------------- properties ----------------*/
	/// <summary>
	/// Setting it reads the folder's content again; a folder that does not exist is ignored.
	/// </summary>
	public string CurrentDirectory
	{
		get { return m_currentDirectory; }
		set
		{
			if (!String.IsNullOrEmpty(value) && Directory.Exists(value))
			{
				m_currentDirectory = Path.GetFullPath(value);
				m_selectedFile = string.Empty;
				m_scroll = Vector2.zero;
				ReadDirectory();
			}
		}
	}
	public Rect Area
	{
		get { return m_area; }
		set { m_area = value; }
	}
	public FileBrowserType BrowserType
	{
		get { return m_browserType; }
		set { m_browserType = value; m_selectedFile = string.Empty; }
	}
	public FinishedCallback CallBack
	{
		get { return m_callback; }
		set { m_callback = value; }
	}
	/// <summary>
	/// File name patterns such as "*.fpt"; null shows every file.
	/// </summary>
	public string[] SelectionPattern
	{
		get { return m_selectionPattern; }
		set { m_selectionPattern = value; ReadDirectory(); }
	}
	/// <summary>
	/// With the Select and Cancel buttons a click on a file only selects it; without them the click
	/// chooses it at once.
	/// </summary>
	public bool ShowSelectionButtons
	{
		get { return m_showSelectionButtons; }
		set { m_showSelectionButtons = value; }
	}
	public string Title
	{
		get { return m_title; }
		set { m_title = value; }
	}

	//------------------------------------------------------------
	public FileBrowser(Rect area, string title, FinishedCallback cb)
	{
		m_area = area;
		m_title = title;
		m_callback = cb;
		if (s_defaultFolderIcon == null)
		{
			s_defaultFolderIcon = Resources.Load("BITMAP/folder_icon") as Texture2D;
		}
		CurrentDirectory = Directory.GetCurrentDirectory();
	}

	//------------------------------------------------------------
	protected void ReadDirectory()
	{
		m_directories = new string[0];
		m_files = new string[0];
		if (String.IsNullOrEmpty(m_currentDirectory))
		{
			return;
		}
		try
		{
			m_directories = Directory.GetDirectories(m_currentDirectory);
			Array.Sort(m_directories, StringComparer.OrdinalIgnoreCase);

			List<string> files = new List<string>();
			string[] patterns = (m_selectionPattern == null) ? new string[] { "*" } : m_selectionPattern;
			foreach (string pat in patterns)
			{
				foreach (string f in Directory.GetFiles(m_currentDirectory, pat))
				{
					if (!files.Contains(f))
					{
						files.Add(f);
					}
				}
			}
			files.Sort(StringComparer.OrdinalIgnoreCase);
			m_files = files.ToArray();
		}
		catch (Exception e)
		{
			Utils.U3DP_Debug(Utils.DebugType.Warning, "Cannot read directory " + m_currentDirectory + " : " + e.Message, 5);
		}
	}

	protected void Finish(string path)
	{
		if (m_callback != null)
		{
			m_callback(path);
		}
	}

	//------------------------------------------------------------
	public void DrawGUI()
	{
		GUILayout.BeginArea(m_area);
		GUILayout.Label(m_title);

		GUILayout.BeginHorizontal();
		string parent = String.IsNullOrEmpty(m_currentDirectory) ? null : Path.GetDirectoryName(m_currentDirectory);
		GUI.enabled = !String.IsNullOrEmpty(parent);
		if (GUILayout.Button("..", GUILayout.Width(40f)))
		{
			CurrentDirectory = parent;
		}
		GUI.enabled = true;
		GUILayout.Label(m_currentDirectory);
		GUILayout.EndHorizontal();

		m_scroll = GUILayout.BeginScrollView(m_scroll);
		string open = null;
		foreach (string d in m_directories)
		{
			if (GUILayout.Button(new GUIContent(Path.GetFileName(d), s_defaultFolderIcon)))
			{
				open = d;
			}
		}
		string chosen = null;
		if (m_browserType == FileBrowserType.File)
		{
			foreach (string f in m_files)
			{
				bool sel = (f == m_selectedFile);
				if (GUILayout.Toggle(sel, Path.GetFileName(f)) != sel)
				{
					m_selectedFile = f;
					if (!m_showSelectionButtons)
					{
						chosen = f;
					}
				}
			}
		}
		GUILayout.EndScrollView();

		string cancelled = null;
		if (m_showSelectionButtons)
		{
			GUILayout.BeginHorizontal();
			GUILayout.FlexibleSpace();
			if (GUILayout.Button("Cancel"))
			{
				cancelled = string.Empty;
			}
			string target = (m_browserType == FileBrowserType.Directory) ? m_currentDirectory : m_selectedFile;
			GUI.enabled = !String.IsNullOrEmpty(target);
			if (GUILayout.Button("Select"))
			{
				chosen = target;
			}
			GUI.enabled = true;
			GUILayout.EndHorizontal();
		}
		GUILayout.EndArea();

		// Acted on after the layout is closed, since the callback may hide or replace the browser.
		if (open != null)
		{
			CurrentDirectory = open;
		}
		if (cancelled != null)
		{
			Finish(cancelled);
		}
		else if (chosen != null)
		{
			Finish(chosen);
		}
	}
}
