using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Sweeps a flat outline mesh along a list of sections, each a Matrix4x4 that places the outline
/// in space. The sides join the outline's border edges from each section to the next; the caps are
/// copies of the outline's triangles at the first and at the last section. Side vertices come
/// first, one ring of two vertices per border edge for each section, in section order; the cap
/// vertices follow. The side v coordinate runs from 0 at the first section to 1 at the last.
/// </summary>
public static class MeshExtrusion
{
	/// <summary>
	/// Sides along all sections, both caps when cap is set, u taken from the outline's uv. Returns
	/// the pair of vertex indices that bound, exclusive at both ends, the ring of section split;
	/// {-1, -1} when split is not a section index.
	/// </summary>
	public static int[] ExtrudeMesh(Mesh srcMesh, Mesh extrudedMesh, Matrix4x4[] extrusion, bool invertFaces, bool cap, int split, string name)
	{
		int ring = Extrude(srcMesh, extrudedMesh, extrusion, invertFaces, name, cap, cap, true, false);
		if (split < 0 || split >= extrusion.Length)
			return new int[] { -1, -1 };
		return new int[] { split * ring - 1, (split + 1) * ring };
	}

	/// <summary>
	/// Builds only the parts asked for: the cap at the first section, the cap at the last one and
	/// the sides. With perimeterU the side u is the distance along each border loop divided by the
	/// loop's length; otherwise it is the outline's own uv.x.
	/// </summary>
	public static void ExtrudeMesh2(Mesh srcMesh, Mesh extrudedMesh, Matrix4x4[] extrusion, bool invertFaces, string name, bool firstCap, bool lastCap, bool sides, bool perimeterU)
	{
		Extrude(srcMesh, extrudedMesh, extrusion, invertFaces, name, firstCap, lastCap, sides, perimeterU);
	}

	/// <summary>
	/// Smooth shading across the seams: vertices at the same place whose normals differ by less
	/// than 60 degrees get the average of those normals, so a tube looks round while the rim of a
	/// cap stays sharp.
	/// </summary>
	public static void smooth(Mesh mesh)
	{
		Vector3[] vertices = mesh.vertices;
		Vector3[] normals = mesh.normals;
		if (normals == null || normals.Length != vertices.Length)
		{
			mesh.RecalculateNormals();
			normals = mesh.normals;
		}
		Dictionary<Vector3, List<int>> groups = new Dictionary<Vector3, List<int>>();
		for (int i = 0; i < vertices.Length; i++)
		{
			Vector3 key = new Vector3(Mathf.Round(vertices[i].x * 1000f), Mathf.Round(vertices[i].y * 1000f), Mathf.Round(vertices[i].z * 1000f));
			List<int> list;
			if (!groups.TryGetValue(key, out list))
			{
				list = new List<int>();
				groups[key] = list;
			}
			list.Add(i);
		}
		float limit = Mathf.Cos(60f * Mathf.Deg2Rad);
		Vector3[] smoothed = new Vector3[normals.Length];
		foreach (List<int> list in groups.Values)
		{
			foreach (int i in list)
			{
				Vector3 sum = Vector3.zero;
				foreach (int j in list)
				{
					if (Vector3.Dot(normals[i], normals[j]) >= limit)
						sum += normals[j];
				}
				smoothed[i] = sum.sqrMagnitude > 0 ? sum.normalized : normals[i];
			}
		}
		mesh.normals = smoothed;
	}

	// Returns the number of side vertices per section.
	private static int Extrude(Mesh srcMesh, Mesh extrudedMesh, Matrix4x4[] extrusion, bool invertFaces, string name, bool firstCap, bool lastCap, bool sides, bool perimeterU)
	{
		Vector3[] srcVertices = srcMesh.vertices;
		int[] srcTriangles = srcMesh.triangles;
		Vector2[] srcUV = srcMesh.uv;
		if (srcUV == null || srcUV.Length != srcVertices.Length)
			srcUV = new Vector2[srcVertices.Length];

		// Border edges, loop by loop, as mesh vertex pairs; u along each loop.
		List<int> edgeFrom = new List<int>();
		List<int> edgeTo = new List<int>();
		List<float> uFrom = new List<float>();
		List<float> uTo = new List<float>();
		if (sides)
		{
			HE_Mesh he = new HE_Mesh();
			he.ConstructFromMesh(srcMesh, 0f);
			foreach (List<HE_Edge> loop in he.ExtractBorders())
			{
				float total = 0;
				foreach (HE_Edge e in loop)
					total += (he._vertices[e.v1].pos - he._vertices[e.v0].pos).magnitude;
				float run = 0;
				foreach (HE_Edge e in loop)
				{
					int a = he._vertices[e.v0].index;
					int b = he._vertices[e.v1].index;
					float len = (he._vertices[e.v1].pos - he._vertices[e.v0].pos).magnitude;
					edgeFrom.Add(a);
					edgeTo.Add(b);
					if (perimeterU && total > 0)
					{
						uFrom.Add(run / total);
						uTo.Add((run + len) / total);
					}
					else
					{
						uFrom.Add(srcUV[a].x);
						uTo.Add(srcUV[b].x);
					}
					run += len;
				}
			}
		}

		int sections = extrusion.Length;
		int ring = edgeFrom.Count * 2;
		int sideVertices = sides ? ring * sections : 0;
		int capCount = (firstCap ? 1 : 0) + (lastCap ? 1 : 0);
		List<Vector3> vertices = new List<Vector3>(sideVertices + capCount * srcVertices.Length);
		List<Vector2> uvs = new List<Vector2>(vertices.Capacity);
		List<int> triangles = new List<int>();

		if (sides && sections > 1)
		{
			for (int i = 0; i < sections; i++)
			{
				Matrix4x4 m = extrusion[i];
				float v = (float)i / (sections - 1);
				for (int e = 0; e < edgeFrom.Count; e++)
				{
					vertices.Add(m.MultiplyPoint(srcVertices[edgeFrom[e]]));
					vertices.Add(m.MultiplyPoint(srcVertices[edgeTo[e]]));
					uvs.Add(new Vector2(uFrom[e], v));
					uvs.Add(new Vector2(uTo[e], v));
				}
			}
			for (int i = 0; i < sections - 1; i++)
			{
				int baseIndex = ring * i;
				int nextIndex = ring * (i + 1);
				for (int e = 0; e < edgeFrom.Count; e++)
				{
					triangles.Add(baseIndex + e * 2);
					triangles.Add(nextIndex + e * 2);
					triangles.Add(baseIndex + e * 2 + 1);
					triangles.Add(nextIndex + e * 2);
					triangles.Add(nextIndex + e * 2 + 1);
					triangles.Add(baseIndex + e * 2 + 1);
				}
			}
		}
		else
		{
			ring = 0;
		}

		for (int c = 0; c < 2; c++)
		{
			if ((c == 0 && !firstCap) || (c == 1 && !lastCap) || sections == 0)
				continue;
			Matrix4x4 m = extrusion[c == 0 ? 0 : sections - 1];
			int first = vertices.Count;
			for (int i = 0; i < srcVertices.Length; i++)
			{
				vertices.Add(m.MultiplyPoint(srcVertices[i]));
				uvs.Add(srcUV[i]);
			}
			// The first cap keeps the outline's winding and the last one is reversed, so the two
			// face away from each other.
			for (int t = 0; t + 2 < srcTriangles.Length; t += 3)
			{
				if (c == 0)
				{
					triangles.Add(srcTriangles[t + 1] + first);
					triangles.Add(srcTriangles[t + 2] + first);
					triangles.Add(srcTriangles[t] + first);
				}
				else
				{
					triangles.Add(srcTriangles[t] + first);
					triangles.Add(srcTriangles[t + 2] + first);
					triangles.Add(srcTriangles[t + 1] + first);
				}
			}
		}

		int[] tris = triangles.ToArray();
		if (invertFaces)
		{
			for (int t = 0; t + 2 < tris.Length; t += 3)
			{
				int tmp = tris[t];
				tris[t] = tris[t + 1];
				tris[t + 1] = tmp;
			}
		}

		extrudedMesh.Clear();
		extrudedMesh.name = name;
		extrudedMesh.vertices = vertices.ToArray();
		extrudedMesh.uv = uvs.ToArray();
		extrudedMesh.triangles = tris;
		extrudedMesh.RecalculateNormals();
		extrudedMesh.RecalculateBounds();
		return ring;
	}
}
