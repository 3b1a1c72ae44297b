// Stand-in for the Poly2Tri library (polygon triangulation): only the members the player calls.
// Triangulates a polygon with holes by joining each hole to the outer ring with a bridge and ear
// clipping the result; the triangles are not Delaunay-optimised.
using System;
using System.Collections.Generic;

namespace Poly2Tri
{
	public class TriangulationPoint
	{
		public double X;
		public double Y;

		public TriangulationPoint(double x, double y)
		{
			X = x;
			Y = y;
		}
	}

	public class PolygonPoint : TriangulationPoint
	{
		public PolygonPoint(double x, double y) : base(x, y)
		{
		}
	}

	public class DelaunayTriangle
	{
		public TriangulationPoint[] Points;

		public DelaunayTriangle(TriangulationPoint a, TriangulationPoint b, TriangulationPoint c)
		{
			Points = new TriangulationPoint[] { a, b, c };
		}
	}

	public class Polygon
	{
		private List<TriangulationPoint> m_points = new List<TriangulationPoint>();
		private List<Polygon> m_holes = new List<Polygon>();
		private List<DelaunayTriangle> m_triangles = new List<DelaunayTriangle>();

		public Polygon(IList<PolygonPoint> points)
		{
			foreach (PolygonPoint p in points)
			{
				m_points.Add(p);
			}
		}

		/// <summary>
		/// The outer ring's points followed by each hole's, in the order they were added.
		/// </summary>
		public IList<TriangulationPoint> Points
		{
			get
			{
				List<TriangulationPoint> all = new List<TriangulationPoint>(m_points);
				foreach (Polygon h in m_holes)
				{
					all.AddRange(h.m_points);
				}
				return all;
			}
		}

		public IList<DelaunayTriangle> Triangles
		{
			get { return m_triangles; }
		}

		public void AddHole(Polygon hole)
		{
			m_holes.Add(hole);
		}

		internal List<TriangulationPoint> Outer
		{
			get { return m_points; }
		}

		internal List<Polygon> Holes
		{
			get { return m_holes; }
		}
	}

	public static class P2T
	{
		/// <summary>
		/// Fills polygon.Triangles, each triangle counter-clockwise. Holes must lie inside the
		/// outer ring and not touch each other.
		/// </summary>
		public static void Triangulate(Polygon polygon)
		{
			polygon.Triangles.Clear();
			List<TriangulationPoint> ring = Clean(polygon.Outer);
			if (ring.Count < 3)
			{
				return;
			}
			if (Area(ring) < 0)
			{
				ring.Reverse();
			}
			// Holes are bridged in order of their rightmost point, from right to left, so each
			// bridge can see the outer ring without crossing another hole.
			List<List<TriangulationPoint>> holes = new List<List<TriangulationPoint>>();
			foreach (Polygon h in polygon.Holes)
			{
				List<TriangulationPoint> hr = Clean(h.Outer);
				if (hr.Count < 3)
				{
					continue;
				}
				if (Area(hr) > 0)
				{
					hr.Reverse();
				}
				holes.Add(hr);
			}
			holes.Sort((a, b) => MaxX(b).CompareTo(MaxX(a)));
			foreach (List<TriangulationPoint> hole in holes)
			{
				Bridge(ring, hole);
			}
			EarClip(ring, polygon.Triangles);
		}

		private static List<TriangulationPoint> Clean(List<TriangulationPoint> points)
		{
			List<TriangulationPoint> r = new List<TriangulationPoint>();
			foreach (TriangulationPoint p in points)
			{
				if (r.Count > 0 && Same(r[r.Count - 1], p))
				{
					continue;
				}
				r.Add(p);
			}
			while (r.Count > 1 && Same(r[0], r[r.Count - 1]))
			{
				r.RemoveAt(r.Count - 1);
			}
			return r;
		}

		private static bool Same(TriangulationPoint a, TriangulationPoint b)
		{
			return a.X == b.X && a.Y == b.Y;
		}

		private static double Area(List<TriangulationPoint> ring)
		{
			double a = 0;
			for (int i = 0; i < ring.Count; i++)
			{
				TriangulationPoint p = ring[i];
				TriangulationPoint q = ring[(i + 1) % ring.Count];
				a += p.X * q.Y - q.X * p.Y;
			}
			return a * 0.5;
		}

		private static double MaxX(List<TriangulationPoint> ring)
		{
			double m = double.MinValue;
			foreach (TriangulationPoint p in ring)
			{
				m = Math.Max(m, p.X);
			}
			return m;
		}

		private static double Cross(TriangulationPoint a, TriangulationPoint b, TriangulationPoint c)
		{
			return (b.X - a.X) * (c.Y - a.Y) - (b.Y - a.Y) * (c.X - a.X);
		}

		// Joins a clockwise hole into the counter-clockwise ring: from the hole's rightmost point
		// to the nearest ring point that the segment reaches without crossing any ring or hole
		// edge, then around the hole and back along the same bridge.
		private static void Bridge(List<TriangulationPoint> ring, List<TriangulationPoint> hole)
		{
			int hi = 0;
			for (int i = 1; i < hole.Count; i++)
			{
				if (hole[i].X > hole[hi].X)
				{
					hi = i;
				}
			}
			TriangulationPoint h = hole[hi];
			int best = -1;
			double bestDist = double.MaxValue;
			for (int i = 0; i < ring.Count; i++)
			{
				TriangulationPoint r = ring[i];
				double d = (r.X - h.X) * (r.X - h.X) + (r.Y - h.Y) * (r.Y - h.Y);
				if (d >= bestDist)
				{
					continue;
				}
				if (Crosses(h, r, ring) || Crosses(h, r, hole))
				{
					continue;
				}
				best = i;
				bestDist = d;
			}
			if (best < 0)
			{
				return;
			}
			List<TriangulationPoint> joined = new List<TriangulationPoint>();
			for (int i = 0; i <= best; i++)
			{
				joined.Add(ring[i]);
			}
			for (int k = 0; k <= hole.Count; k++)
			{
				joined.Add(hole[(hi + k) % hole.Count]);
			}
			for (int i = best; i < ring.Count; i++)
			{
				joined.Add(ring[i]);
			}
			ring.Clear();
			ring.AddRange(joined);
		}

		// Whether segment a-b crosses an edge of the ring properly (touching at a shared end point
		// does not count).
		private static bool Crosses(TriangulationPoint a, TriangulationPoint b, List<TriangulationPoint> ring)
		{
			for (int i = 0; i < ring.Count; i++)
			{
				TriangulationPoint c = ring[i];
				TriangulationPoint d = ring[(i + 1) % ring.Count];
				if (Same(c, a) || Same(c, b) || Same(d, a) || Same(d, b))
				{
					continue;
				}
				double d1 = Cross(a, b, c);
				double d2 = Cross(a, b, d);
				double d3 = Cross(c, d, a);
				double d4 = Cross(c, d, b);
				if (((d1 > 0 && d2 < 0) || (d1 < 0 && d2 > 0)) && ((d3 > 0 && d4 < 0) || (d3 < 0 && d4 > 0)))
				{
					return true;
				}
			}
			return false;
		}

		private static void EarClip(List<TriangulationPoint> ring, IList<DelaunayTriangle> triangles)
		{
			List<TriangulationPoint> r = new List<TriangulationPoint>(ring);
			int v = 0;
			int guard = 2 * r.Count * r.Count + 10;
			while (r.Count > 3 && guard-- > 0)
			{
				int n = r.Count;
				TriangulationPoint a = r[(v + n - 1) % n];
				TriangulationPoint b = r[v % n];
				TriangulationPoint c = r[(v + 1) % n];
				double cross = Cross(a, b, c);
				if (cross == 0 && !SameAny(a, b, c))
				{
					r.RemoveAt(v % n);
					continue;
				}
				if (cross > 0 && IsEar(r, a, b, c))
				{
					triangles.Add(new DelaunayTriangle(a, b, c));
					r.RemoveAt(v % n);
					v = (v + n - 2) % (n - 1);
					continue;
				}
				v = (v + 1) % n;
			}
			// Whatever no ear clips (a self-crossing outline) is closed as a fan.
			while (r.Count > 3)
			{
				triangles.Add(new DelaunayTriangle(r[0], r[1], r[2]));
				r.RemoveAt(1);
			}
			if (r.Count == 3 && Cross(r[0], r[1], r[2]) != 0)
			{
				triangles.Add(new DelaunayTriangle(r[0], r[1], r[2]));
			}
		}

		private static bool SameAny(TriangulationPoint a, TriangulationPoint b, TriangulationPoint c)
		{
			return Same(a, b) || Same(b, c) || Same(a, c);
		}

		private static bool IsEar(List<TriangulationPoint> r, TriangulationPoint a, TriangulationPoint b, TriangulationPoint c)
		{
			foreach (TriangulationPoint p in r)
			{
				if (p == a || p == b || p == c || Same(p, a) || Same(p, b) || Same(p, c))
				{
					continue;
				}
				if (Cross(a, b, p) >= 0 && Cross(b, c, p) >= 0 && Cross(c, a, p) >= 0)
				{
					return false;
				}
			}
			return true;
		}
	}
}
