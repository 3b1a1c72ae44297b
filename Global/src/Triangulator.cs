using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Triangulates a simple polygon by ear clipping. The indices refer to the points as given, and
/// every triangle winds clockwise in the XY plane, as the front faces of the engine do seen from
/// -Z. Points that repeat their neighbour and points on a straight line are skipped, so an outline
/// whose last point repeats the first still triangulates. A polygon of n distinct corners gives
/// n - 2 triangles.
/// </summary>
public class Triangulator
{
	private List<Vector2> m_points;

	public Triangulator(Vector2[] points)
	{
		m_points = new List<Vector2>(points);
	}

	public int[] Triangulate()
	{
		List<int> indices = new List<int>();
		// Remaining corners, with repeated neighbours dropped.
		List<int> ring = new List<int>();
		for (int i = 0; i < m_points.Count; i++)
		{
			if (ring.Count > 0 && m_points[ring[ring.Count - 1]] == m_points[i])
				continue;
			ring.Add(i);
		}
		while (ring.Count > 1 && m_points[ring[0]] == m_points[ring[ring.Count - 1]])
			ring.RemoveAt(ring.Count - 1);
		if (ring.Count < 3)
			return indices.ToArray();

		// Work counter-clockwise; the triangles are flipped to clockwise when written.
		if (Area(ring) < 0)
			ring.Reverse();

		int guard = 2 * ring.Count * ring.Count;
		int v = 0;
		while (ring.Count > 3 && guard-- > 0)
		{
			int n = ring.Count;
			int a = ring[(v + n - 1) % n];
			int b = ring[v % n];
			int c = ring[(v + 1) % n];
			float cross = Cross(m_points[a], m_points[b], m_points[c]);
			if (Mathf.Abs(cross) <= 1e-9f)
			{
				// A corner on a straight line adds nothing: drop it.
				ring.RemoveAt(v % n);
				continue;
			}
			if (cross > 0 && IsEar(ring, a, b, c))
			{
				indices.Add(a);
				indices.Add(c);
				indices.Add(b);
				ring.RemoveAt(v % n);
				v = (v + n - 2) % (n - 1);
				continue;
			}
			v = (v + 1) % n;
		}
		// A self-crossing outline can leave corners no ear clips: they are closed as a fan.
		while (ring.Count > 3)
		{
			indices.Add(ring[0]);
			indices.Add(ring[2]);
			indices.Add(ring[1]);
			ring.RemoveAt(1);
		}
		if (ring.Count == 3 && Mathf.Abs(Cross(m_points[ring[0]], m_points[ring[1]], m_points[ring[2]])) > 1e-9f)
		{
			indices.Add(ring[0]);
			indices.Add(ring[2]);
			indices.Add(ring[1]);
		}
		return indices.ToArray();
	}

	private float Area(List<int> ring)
	{
		float area = 0;
		for (int i = 0; i < ring.Count; i++)
		{
			Vector2 p = m_points[ring[i]];
			Vector2 q = m_points[ring[(i + 1) % ring.Count]];
			area += p.x * q.y - q.x * p.y;
		}
		return area * 0.5f;
	}

	private static float Cross(Vector2 a, Vector2 b, Vector2 c)
	{
		return (b.x - a.x) * (c.y - a.y) - (b.y - a.y) * (c.x - a.x);
	}

	private bool IsEar(List<int> ring, int a, int b, int c)
	{
		Vector2 pa = m_points[a];
		Vector2 pb = m_points[b];
		Vector2 pc = m_points[c];
		for (int i = 0; i < ring.Count; i++)
		{
			int p = ring[i];
			if (p == a || p == b || p == c)
				continue;
			Vector2 pp = m_points[p];
			if (pp == pa || pp == pb || pp == pc)
				continue;
			if (Cross(pa, pb, pp) >= 0 && Cross(pb, pc, pp) >= 0 && Cross(pc, pa, pp) >= 0)
				return false;
		}
		return true;
	}
}
