using UnityEngine;

/// <summary>
/// Fills a mesh's tangents from its positions, uvs and normals: per triangle the direction in
/// which u grows, summed on each vertex, made orthogonal to the normal; w is the handedness (+1 or
/// -1) of the normal, tangent and v direction. A mesh without uvs gets tangents along a direction
/// orthogonal to its normals.
/// </summary>
public static class TangentSolver
{
	public static void Solve(Mesh mesh)
	{
		Vector3[] vertices = mesh.vertices;
		int[] triangles = mesh.triangles;
		Vector2[] uv = mesh.uv;
		Vector3[] normals = mesh.normals;
		int count = vertices.Length;
		if (normals == null || normals.Length != count)
		{
			mesh.RecalculateNormals();
			normals = mesh.normals;
		}
		bool hasUV = uv != null && uv.Length == count;
		Vector3[] tan1 = new Vector3[count];
		Vector3[] tan2 = new Vector3[count];
		if (hasUV)
		{
			for (int t = 0; t + 2 < triangles.Length; t += 3)
			{
				int i1 = triangles[t];
				int i2 = triangles[t + 1];
				int i3 = triangles[t + 2];
				Vector3 e1 = vertices[i2] - vertices[i1];
				Vector3 e2 = vertices[i3] - vertices[i1];
				Vector2 d1 = uv[i2] - uv[i1];
				Vector2 d2 = uv[i3] - uv[i1];
				float det = d1.x * d2.y - d2.x * d1.y;
				if (Mathf.Abs(det) < 1e-12f)
					continue;
				float r = 1.0f / det;
				Vector3 sdir = (e1 * d2.y - e2 * d1.y) * r;
				Vector3 tdir = (e2 * d1.x - e1 * d2.x) * r;
				tan1[i1] += sdir;
				tan1[i2] += sdir;
				tan1[i3] += sdir;
				tan2[i1] += tdir;
				tan2[i2] += tdir;
				tan2[i3] += tdir;
			}
		}
		Vector4[] tangents = new Vector4[count];
		for (int i = 0; i < count; i++)
		{
			Vector3 n = normals[i];
			Vector3 t = tan1[i];
			if (t.sqrMagnitude < 1e-12f)
			{
				// No uv direction here: any direction across the normal.
				t = Vector3.Cross(n, Mathf.Abs(n.y) < 0.99f ? Vector3.up : Vector3.right);
			}
			Vector3 o = (t - n * Vector3.Dot(n, t)).normalized;
			float w = (Vector3.Dot(Vector3.Cross(n, t), tan2[i]) < 0.0f) ? -1.0f : 1.0f;
			tangents[i] = new Vector4(o.x, o.y, o.z, w);
		}
		mesh.tangents = tangents;
	}
}
