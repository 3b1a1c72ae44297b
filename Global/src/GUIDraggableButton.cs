using UnityEngine;

/// <summary>
/// A small box drawn centred on Position that the left mouse button drags around, used for the
/// points and tangent handles of the curve editor.
/// </summary>
public class GUIDraggableButton
{
	private string m_text;
	private Vector2 m_size;
	private Vector2 m_position;
	private Color m_color;
	private bool m_dragging = false;
	/// <summary>
	/// Where the mouse took the button, from its centre.
	/// </summary>
	private Vector2 m_grab = Vector2.zero;

	public GUIDraggableButton(string text, Vector2 size, Vector2 position, Color color)
	{
		m_text = text;
		m_size = size;
		m_position = position;
		m_color = color;
	}

	/// <summary>
	/// Centre of the button, in GUI coordinates.
	/// </summary>
	public Vector2 Position
	{
		get { return m_position; }
		set { m_position = value; }
	}

	/// <summary>
	/// Draws the button and handles the mouse; returns true when a drag moved it during this event.
	/// The events it handles are used, so the controls drawn after it do not see them.
	/// </summary>
	public bool Drag()
	{
		Rect r = new Rect(m_position.x - m_size.x * 0.5f, m_position.y - m_size.y * 0.5f, m_size.x, m_size.y);
		Event e = Event.current;
		bool moved = false;
		if (e.type == EventType.MouseDown && Input.GetMouseButtonDown(0) && r.Contains(e.mousePosition))
		{
			m_dragging = true;
			m_grab = e.mousePosition - m_position;
			e.Use();
		}
		else if (e.type == EventType.MouseDrag && m_dragging)
		{
			m_position = e.mousePosition - m_grab;
			moved = true;
			e.Use();
		}
		else if (e.type == EventType.MouseUp && m_dragging)
		{
			m_dragging = false;
			e.Use();
		}

		Color saved = GUI.color;
		GUI.color = saved * m_color;
		GUI.Box(r, m_text);
		GUI.color = saved;
		return moved;
	}
}
