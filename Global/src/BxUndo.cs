using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Undo and redo stacks of named groups of tokens. A token has already done its change when it is
/// registered; it can undo and redo it, and may merge into the token registered before it in the
/// same group (or, outside any group, into the last undo step), so a drag undoes in one step.
/// </summary>
public static class BxUndo
{
	public abstract class Token
	{
		protected string m_type;

		public Token(string type)
		{
			m_type = type;
		}

		public abstract void Do();
		public abstract void Undo();

		/// <summary>
		/// Merges this token into the earlier token t and returns true; this token is then
		/// destroyed. The default refuses.
		/// </summary>
		public virtual bool TryCompressInto(Token t)
		{
			return false;
		}

		/// <summary>
		/// Releases what the token holds once it can no longer be undone or redone.
		/// </summary>
		public virtual void Destroy()
		{
		}
	}

	private class Group
	{
		public string m_name;
		public List<Token> m_tokens = new List<Token>();

		public Group(string name)
		{
			m_name = name;
		}

		public void Destroy()
		{
			foreach (Token t in m_tokens)
			{
				t.Destroy();
			}
			m_tokens.Clear();
		}
	}

	private static List<Group> s_undo = new List<Group>();
	private static List<Group> s_redo = new List<Group>();
	private static Group s_openGroup = null;
	private static int s_groupDepth = 0;

	/// <summary>
	/// Opens a group: every token registered until the matching DeclareGroupEnd undoes as one step.
	/// Groups nest; only the outermost one counts.
	/// </summary>
	public static void DeclareGroupStart()
	{
		if (s_groupDepth == 0)
		{
			s_openGroup = new Group(string.Empty);
		}
		s_groupDepth++;
	}

	/// <summary>
	/// Closes a group; the outermost one becomes an undo step named name, unless it stayed empty.
	/// </summary>
	public static void DeclareGroupEnd(string name)
	{
		if (s_groupDepth == 0)
		{
			Utils.U3DP_Debug(Utils.DebugType.Warning, "Undo group end without a start: " + name, 5);
			return;
		}
		s_groupDepth--;
		if (s_groupDepth > 0)
		{
			return;
		}
		Group g = s_openGroup;
		s_openGroup = null;
		if (g.m_tokens.Count > 0)
		{
			g.m_name = name;
			PushUndo(g);
		}
	}

	public static void Register(Token t, string name)
	{
		if (t == null)
		{
			return;
		}
		if (s_openGroup != null)
		{
			if (!TryCompress(t, s_openGroup))
			{
				s_openGroup.m_tokens.Add(t);
			}
			return;
		}
		if (s_undo.Count > 0 && TryCompress(t, s_undo[s_undo.Count - 1]))
		{
			ClearRedo();
			return;
		}
		Group g = new Group(name);
		g.m_tokens.Add(t);
		PushUndo(g);
	}

	private static bool TryCompress(Token t, Group g)
	{
		if (g.m_tokens.Count == 0)
		{
			return false;
		}
		if (!t.TryCompressInto(g.m_tokens[g.m_tokens.Count - 1]))
		{
			return false;
		}
		t.Destroy();
		return true;
	}

	private static void PushUndo(Group g)
	{
		s_undo.Add(g);
		ClearRedo();
	}

	private static void ClearRedo()
	{
		foreach (Group g in s_redo)
		{
			g.Destroy();
		}
		s_redo.Clear();
	}

	public static bool CanUndo()
	{
		return s_undo.Count > 0 && s_openGroup == null;
	}

	public static bool CanRedo()
	{
		return s_redo.Count > 0 && s_openGroup == null;
	}

	/// <summary>
	/// Undoes the last step, its tokens in reverse order.
	/// </summary>
	public static void PerformUndo()
	{
		if (!CanUndo())
		{
			return;
		}
		Group g = s_undo[s_undo.Count - 1];
		s_undo.RemoveAt(s_undo.Count - 1);
		for (int i = g.m_tokens.Count - 1; i >= 0; i--)
		{
			g.m_tokens[i].Undo();
		}
		s_redo.Add(g);
		Utils.U3DP_Debug(Utils.DebugType.Log, "Undo " + g.m_name, 10);
	}

	/// <summary>
	/// Does again the last undone step, its tokens in order.
	/// </summary>
	public static void PerformRedo()
	{
		if (!CanRedo())
		{
			return;
		}
		Group g = s_redo[s_redo.Count - 1];
		s_redo.RemoveAt(s_redo.Count - 1);
		foreach (Token t in g.m_tokens)
		{
			t.Do();
		}
		s_undo.Add(g);
		Utils.U3DP_Debug(Utils.DebugType.Log, "Redo " + g.m_name, 10);
	}

	/// <summary>
	/// Copies the physic material settings of src into dst.
	/// </summary>
	public static void CopyTo(PhysicMaterial src, PhysicMaterial dst)
	{
		dst.bounciness = src.bounciness;
		dst.bounceCombine = src.bounceCombine;
		dst.dynamicFriction = src.dynamicFriction;
		dst.staticFriction = src.staticFriction;
		dst.frictionCombine = src.frictionCombine;
	}
}
