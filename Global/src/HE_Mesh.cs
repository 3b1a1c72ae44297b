using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A welded vertex of an HE_Mesh: its position and the first mesh vertex merged into it.
/// </summary>
public class HE_Vertex
{
	public Vector3 pos;
	public int index;
}

/// <summary>
/// A directed edge between two welded vertices, in the winding of the triangle it belongs to.
/// </summary>
public class HE_Edge
{
	public int v0;
	public int v1;
}

/// <summary>
/// Half-edge view of a triangle mesh: vertices closer than a tolerance are merged, then each
/// triangle gives three directed edges. An edge whose reverse no triangle holds lies on a border;
/// the border edges chain into closed loops.
/// </summary>
public class HE_Mesh
{
	public List<HE_Vertex> _vertices = new List<HE_Vertex>();
	public List<HE_Edge> _edges = new List<HE_Edge>();

	public void ConstructFromMesh(Mesh mesh, float tolerance)
	{
		_vertices.Clear();
		_edges.Clear();
		Vector3[] vertices = mesh.vertices;
		int[] triangles = mesh.triangles;
		int[] welded = new int[vertices.Length];
		// Grid cells for the neighbour search, never finer than 0.001 so that indices stay small.
		float cell = Mathf.Max(tolerance, 0.001f);
		Dictionary<long, List<int>> grid = new Dictionary<long, List<int>>();
		for (int i = 0; i < vertices.Length; i++)
		{
			Vector3 p = vertices[i];
			int cx = Mathf.FloorToInt(p.x / cell);
			int cy = Mathf.FloorToInt(p.y / cell);
			int cz = Mathf.FloorToInt(p.z / cell);
			int found = -1;
			for (int dx = -1; dx <= 1 && found < 0; dx++)
				for (int dy = -1; dy <= 1 && found < 0; dy++)
					for (int dz = -1; dz <= 1 && found < 0; dz++)
					{
						List<int> list;
						if (!grid.TryGetValue(Key(cx + dx, cy + dy, cz + dz), out list))
							continue;
						foreach (int w in list)
						{
							if ((_vertices[w].pos - p).magnitude <= tolerance)
							{
								found = w;
								break;
							}
						}
					}
			if (found < 0)
			{
				found = _vertices.Count;
				HE_Vertex hv = new HE_Vertex();
				hv.pos = p;
				hv.index = i;
				_vertices.Add(hv);
				long key = Key(cx, cy, cz);
				List<int> cellList;
				if (!grid.TryGetValue(key, out cellList))
				{
					cellList = new List<int>();
					grid[key] = cellList;
				}
				cellList.Add(found);
			}
			welded[i] = found;
		}
		for (int t = 0; t + 2 < triangles.Length; t += 3)
		{
			int a = welded[triangles[t]];
			int b = welded[triangles[t + 1]];
			int c = welded[triangles[t + 2]];
			if (a == b || b == c || c == a)
				continue;
			AddEdge(a, b);
			AddEdge(b, c);
			AddEdge(c, a);
		}
	}

	/// <summary>
	/// The border loops, each as its edges in order: an edge's v1 is the next edge's v0, and the
	/// last edge ends where the first starts. A chain that does not close is returned as it is.
	/// </summary>
	public List<List<HE_Edge>> ExtractBorders()
	{
		HashSet<long> directed = new HashSet<long>();
		foreach (HE_Edge e in _edges)
			directed.Add(Pair(e.v0, e.v1));
		Dictionary<int, List<HE_Edge>> byStart = new Dictionary<int, List<HE_Edge>>();
		List<HE_Edge> border = new List<HE_Edge>();
		foreach (HE_Edge e in _edges)
		{
			if (directed.Contains(Pair(e.v1, e.v0)))
				continue;
			border.Add(e);
			List<HE_Edge> list;
			if (!byStart.TryGetValue(e.v0, out list))
			{
				list = new List<HE_Edge>();
				byStart[e.v0] = list;
			}
			list.Add(e);
		}
		HashSet<HE_Edge> used = new HashSet<HE_Edge>();
		List<List<HE_Edge>> loops = new List<List<HE_Edge>>();
		foreach (HE_Edge first in border)
		{
			if (used.Contains(first))
				continue;
			List<HE_Edge> loop = new List<HE_Edge>();
			HE_Edge e = first;
			while (e != null && !used.Contains(e))
			{
				used.Add(e);
				loop.Add(e);
				HE_Edge next = null;
				List<HE_Edge> candidates;
				if (e.v1 != first.v0 && byStart.TryGetValue(e.v1, out candidates))
				{
					foreach (HE_Edge c in candidates)
					{
						if (!used.Contains(c))
						{
							next = c;
							break;
						}
					}
				}
				e = next;
			}
			loops.Add(loop);
		}
		return loops;
	}

	private void AddEdge(int a, int b)
	{
		HE_Edge e = new HE_Edge();
		e.v0 = a;
		e.v1 = b;
		_edges.Add(e);
	}

	private static long Key(int x, int y, int z)
	{
		return ((long)(x & 0x1FFFFF) << 42) | ((long)(y & 0x1FFFFF) << 21) | (long)(z & 0x1FFFFF);
	}

	private static long Pair(int a, int b)
	{
		return ((long)a << 32) | (uint)b;
	}
}
