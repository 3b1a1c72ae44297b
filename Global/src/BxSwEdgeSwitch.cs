/// <summary>
/// Represents a sensor zone on an edge as a start position and length. Entry and exit are detected
/// only when a step moves from at or before a boundary to strictly past it.
/// </summary>
public class BxSwEdgeSwitch
{
	public float m_start;
	public float m_length;
	public int m_switchSlot;
	
	public void SetCrossingTime(float t, float speed)
	{
		m_length = t * speed; 
	}
	public bool HasEntered(float lastPos, float pos)
	{
		return (lastPos <= m_start && pos > m_start);
	}
	
	public bool HasExited(float lastPos, float pos)
	{
		return (lastPos <= (m_start+m_length) && pos > (m_start+m_length));
	}
	
	public bool IsInside(float pos)
	{
		return (pos >= m_start && pos <= (m_start + m_length));
	}	
}
