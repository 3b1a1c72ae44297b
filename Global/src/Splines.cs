using System.Collections.Generic;
using UnityEngine;

namespace Table_Outliner_3D {
	/// <summary>
	/// Turns an outline of drag points into the polyline the shapes are built from. A segment with a
	/// smooth point at either end is replaced by a cubic Hermite curve through its two ends
	/// (Catmull-Rom tangents at smooth points, the straight segment's direction at sharp ones), cut
	/// into steps of about s_StepLength; segments between two sharp points stay straight. Every
	/// original point is kept with all its flags; the points added on a segment carry the guide
	/// flags of the point that starts it and none of the single-point flags (end point, slingshot,
	/// leaf, ring).
	/// </summary>
	public static class Splines {
		private static float s_StepLength = 5f;
		private static int s_MinSteps = 4;
		private static int s_MaxSteps = 24;

		/// <summary>
		/// Closed outline: the last point joins back to the first. The first point is not repeated
		/// at the end.
		/// </summary>
		public static List<Dragpoint> CompileSurf(List<Dragpoint> points) {
			return Compile(points, true);
		}

		/// <summary>
		/// Open outline from the first point to the last.
		/// </summary>
		public static List<Dragpoint> CompileWalls(List<Dragpoint> points) {
			return Compile(points, false);
		}

		/// <summary>
		/// Open outline, as for walls; heights are set afterwards by Utils.smooth_points_ramp.
		/// </summary>
		public static List<Dragpoint> CompileRamp(List<Dragpoint> points) {
			return Compile(points, false);
		}

		private static List<Dragpoint> Compile(List<Dragpoint> points, bool closed) {
			List<Dragpoint> result = new List<Dragpoint>();
			int n = points.Count;
			if(n < 2) {
				result.AddRange(points);
				return result;
			}
			int segments = closed ? n : n - 1;
			for(int i = 0; i < n; i++) {
				result.Add(points[i]);
				if(i >= segments)
					continue;
				Dragpoint a = points[i];
				Dragpoint b = points[(i + 1) % n];
				if(!a.smooth && !b.smooth)
					continue;
				Vector3 pa = a.ToVector3();
				Vector3 pb = b.ToVector3();
				Vector3 chord = pb - pa;
				float length = chord.magnitude;
				if(length <= 0f)
					continue;
				Vector3 ta = chord;
				if(a.smooth) {
					Dragpoint prev = (i > 0) ? points[i - 1] : (closed ? points[n - 1] : a);
					ta = (pb - prev.ToVector3()) * 0.5f;
				}
				Vector3 tb = chord;
				if(b.smooth) {
					int j = i + 1;
					Dragpoint next = (j + 1 < n) ? points[j + 1] : (closed ? points[(j + 1) % n] : b);
					tb = (next.ToVector3() - pa) * 0.5f;
				}
				int steps = Mathf.Clamp(Mathf.CeilToInt(length / s_StepLength), s_MinSteps, s_MaxSteps);
				for(int s = 1; s < steps; s++) {
					float t = (float)s / steps;
					result.Add(SegmentPoint(a, Hermite(pa, ta, pb, tb, t)));
				}
			}
			return result;
		}

		private static Vector3 Hermite(Vector3 p0, Vector3 m0, Vector3 p1, Vector3 m1, float t) {
			float t2 = t * t;
			float t3 = t2 * t;
			float h00 = 2 * t3 - 3 * t2 + 1;
			float h10 = t3 - 2 * t2 + t;
			float h01 = -2 * t3 + 3 * t2;
			float h11 = t3 - t2;
			return p0 * h00 + m0 * h10 + p1 * h01 + m1 * h11;
		}

		private static Dragpoint SegmentPoint(Dragpoint start, Vector3 p) {
			Dragpoint d = new Dragpoint(p.x, p.y, p.z);
			d.left_guide = start.left_guide;
			d.left_upper_guide = start.left_upper_guide;
			d.right_guide = start.right_guide;
			d.right_upper_guide = start.right_upper_guide;
			d.top_guide = start.top_guide;
			d.magnet = start.magnet;
			return d;
		}
	}
}
