// Stand-in for the engine (UnityEngine.dll): meshes, mesh filters and renderers, materials and shaders; nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum MeshTopology { Triangles = 0, Quads = 2, Lines = 3, LineStrip = 4, Points = 5 }

	// Vector and matrix helpers of this area, on the plain fields of the math types.
	internal static class GfxMath
	{
		internal static Vector3 MulPoint(Matrix4x4 m, Vector3 p)
		{
			return new Vector3(m.m00 * p.x + m.m01 * p.y + m.m02 * p.z + m.m03,
				m.m10 * p.x + m.m11 * p.y + m.m12 * p.z + m.m13,
				m.m20 * p.x + m.m21 * p.y + m.m22 * p.z + m.m23);
		}
		internal static Vector3 MulVector(Matrix4x4 m, Vector3 v)
		{
			return new Vector3(m.m00 * v.x + m.m01 * v.y + m.m02 * v.z,
				m.m10 * v.x + m.m11 * v.y + m.m12 * v.z,
				m.m20 * v.x + m.m21 * v.y + m.m22 * v.z);
		}
		// Normals go through the inverse transpose of the upper 3x3 (the cofactor matrix, scale dropped by normalizing).
		internal static Vector3 MulNormal(Matrix4x4 m, Vector3 n)
		{
			float c00 = m.m11 * m.m22 - m.m12 * m.m21, c01 = m.m12 * m.m20 - m.m10 * m.m22, c02 = m.m10 * m.m21 - m.m11 * m.m20;
			float c10 = m.m02 * m.m21 - m.m01 * m.m22, c11 = m.m00 * m.m22 - m.m02 * m.m20, c12 = m.m01 * m.m20 - m.m00 * m.m21;
			float c20 = m.m01 * m.m12 - m.m02 * m.m11, c21 = m.m02 * m.m10 - m.m00 * m.m12, c22 = m.m00 * m.m11 - m.m01 * m.m10;
			float det = m.m00 * c00 + m.m01 * c01 + m.m02 * c02;
			Vector3 r = new Vector3(c00 * n.x + c01 * n.y + c02 * n.z, c10 * n.x + c11 * n.y + c12 * n.z, c20 * n.x + c21 * n.y + c22 * n.z);
			if (det < 0) r = new Vector3(-r.x, -r.y, -r.z);
			return Normalize(r);
		}
		internal static Vector3 Cross(Vector3 a, Vector3 b)
		{
			return new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
		}
		internal static Vector3 Normalize(Vector3 v)
		{
			float l = (float)Math.Sqrt(v.x * v.x + v.y * v.y + v.z * v.z);
			return l > Vector3.kEpsilon ? new Vector3(v.x / l, v.y / l, v.z / l) : new Vector3(0, 0, 0);
		}
		internal static Bounds FromMinMax(Vector3 min, Vector3 max)
		{
			return new Bounds(new Vector3((min.x + max.x) * 0.5f, (min.y + max.y) * 0.5f, (min.z + max.z) * 0.5f),
				new Vector3(max.x - min.x, max.y - min.y, max.z - min.z));
		}
		// The axis-aligned box around the eight corners of b moved by m.
		internal static Bounds Transform(Matrix4x4 m, Bounds b)
		{
			Vector3 c = b.center, e = b.extents;
			Vector3 min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue), max = new Vector3(float.MinValue, float.MinValue, float.MinValue);
			for (int i = 0; i < 8; i++)
			{
				Vector3 p = MulPoint(m, new Vector3(c.x + ((i & 1) != 0 ? e.x : -e.x), c.y + ((i & 2) != 0 ? e.y : -e.y), c.z + ((i & 4) != 0 ? e.z : -e.z)));
				min = new Vector3(Math.Min(min.x, p.x), Math.Min(min.y, p.y), Math.Min(min.z, p.z));
				max = new Vector3(Math.Max(max.x, p.x), Math.Max(max.y, p.y), Math.Max(max.z, p.z));
			}
			return FromMinMax(min, max);
		}
	}

	public partial class Mesh
	{
		Vector3[] m_vertices = new Vector3[0];
		Vector3[] m_normals = new Vector3[0];
		Vector4[] m_tangents = new Vector4[0];
		Vector2[] m_uv = new Vector2[0];
		BoneWeight[] m_boneWeights = new BoneWeight[0];
		Matrix4x4[] m_bindposes = new Matrix4x4[0];
		// Index arrays a submesh; arrays are replaced, never changed in place, so copies (Instantiate) stay apart.
		int[][] m_indices = new int[0][];
		MeshTopology[] m_topologies = new MeshTopology[0];
		Bounds m_bounds;

		public Mesh() { }

		// A copy with its own data (arrays are never changed in place, so sharing them is safe).
		internal Mesh Copy()
		{
			Mesh m = new Mesh();
			m.m_vertices = m_vertices; m.m_normals = m_normals; m.m_tangents = m_tangents;
			m.m_uv = m_uv;
			m.m_boneWeights = m_boneWeights; m.m_bindposes = m_bindposes;
			m.m_indices = m_indices; m.m_topologies = m_topologies;
			m.m_bounds = m_bounds;
			m.name = name;
			return m;
		}

		static T[] Dup<T>(T[] a) { return a == null ? new T[0] : (T[])a.Clone(); }

		// Per-vertex channels must match the vertex count (or be empty), as the engine checks.
		T[] Channel<T>(T[] value, string what)
		{
			if (value == null || value.Length == 0) return new T[0];
			if (value.Length != m_vertices.Length)
			{
				Debug.LogError("Mesh." + what + " is out of bounds. The supplied array needs to be the same size as the Mesh.vertices array.");
				return null;
			}
			return (T[])value.Clone();
		}

		static T[] Resize<T>(T[] a, int n)
		{
			if (a.Length == 0 || a.Length == n) return a;
			T[] r = new T[n];
			Array.Copy(a, r, Math.Min(n, a.Length));
			return r;
		}

		public Vector3[] vertices
		{
			get { return Dup(m_vertices); }
			set
			{
				value = value ?? new Vector3[0];
				int max = -1;
				foreach (int[] ind in m_indices) foreach (int i in ind) if (i > max) max = i;
				if (max >= value.Length)
				{
					Debug.LogError("Mesh.vertices is too small. An index buffer references a vertex larger than the vertex count.");
					return;
				}
				int n = value.Length;
				m_normals = Resize(m_normals, n); m_tangents = Resize(m_tangents, n);
				m_uv = Resize(m_uv, n);
				m_boneWeights = Resize(m_boneWeights, n);
				m_vertices = (Vector3[])value.Clone();
			}
		}
		public int vertexCount { get { return m_vertices.Length; } }
		public Vector3[] normals { get { return Dup(m_normals); } set { Vector3[] a = Channel(value, "normals"); if (a != null) m_normals = a; } }
		public Vector4[] tangents { get { return Dup(m_tangents); } set { Vector4[] a = Channel(value, "tangents"); if (a != null) m_tangents = a; } }
		public Vector2[] uv { get { return Dup(m_uv); } set { Vector2[] a = Channel(value, "uv"); if (a != null) m_uv = a; } }
		public BoneWeight[] boneWeights { get { return Dup(m_boneWeights); } set { BoneWeight[] a = Channel(value, "boneWeights"); if (a != null) m_boneWeights = a; } }
		public Matrix4x4[] bindposes { get { return Dup(m_bindposes); } set { m_bindposes = Dup(value); } }

		public int subMeshCount
		{
			get { return m_indices.Length; }
			set
			{
				if (value < 0) return;
				int n = m_indices.Length;
				Array.Resize(ref m_indices, value);
				Array.Resize(ref m_topologies, value);
				for (int i = n; i < value; i++) m_indices[i] = new int[0];
			}
		}

		// All triangle submeshes one after the other.
		public int[] triangles
		{
			get
			{
				List<int> all = new List<int>();
				for (int s = 0; s < m_indices.Length; s++) if (m_topologies[s] == MeshTopology.Triangles) all.AddRange(m_indices[s]);
				return all.ToArray();
			}
			set
			{
				if (!CheckIndices(value, "triangles")) return;
				m_indices = new int[][] { (int[])value.Clone() };
				m_topologies = new MeshTopology[] { MeshTopology.Triangles };
				RecalculateBounds();
			}
		}

		bool CheckIndices(int[] ind, string what)
		{
			if (ind == null) { Debug.LogError("Mesh." + what + ": the array is null."); return false; }
			foreach (int i in ind)
				if (i < 0 || i >= m_vertices.Length)
				{
					Debug.LogError("Mesh." + what + " is out of bounds. Some indices are referencing out of bounds vertices.");
					return false;
				}
			return true;
		}

		public void SetIndices(int[] indices, MeshTopology topology, int submesh)
		{
			if (submesh < 0) { Debug.LogError("Failed setting triangles. Submesh index is out of bounds."); return; }
			if (!CheckIndices(indices, "SetIndices")) return;
			int[][] ind = (int[][])m_indices.Clone();
			MeshTopology[] top = (MeshTopology[])m_topologies.Clone();
			if (submesh >= ind.Length) { Array.Resize(ref ind, submesh + 1); Array.Resize(ref top, submesh + 1); for (int i = m_indices.Length; i < ind.Length; i++) ind[i] = new int[0]; }
			ind[submesh] = (int[])indices.Clone();
			top[submesh] = topology;
			m_indices = ind; m_topologies = top;
			RecalculateBounds();
		}

		public Bounds bounds { get { return m_bounds; } set { m_bounds = value; } }

		public void RecalculateBounds()
		{
			if (m_vertices.Length == 0) { m_bounds = new Bounds(new Vector3(0, 0, 0), new Vector3(0, 0, 0)); return; }
			Vector3 min = m_vertices[0], max = m_vertices[0];
			foreach (Vector3 v in m_vertices)
			{
				min = new Vector3(Math.Min(min.x, v.x), Math.Min(min.y, v.y), Math.Min(min.z, v.z));
				max = new Vector3(Math.Max(max.x, v.x), Math.Max(max.y, v.y), Math.Max(max.z, v.z));
			}
			m_bounds = GfxMath.FromMinMax(min, max);
		}

		// Area-weighted face normals summed on each vertex (vertices at the same place but with their own index stay apart, as in the engine).
		public void RecalculateNormals()
		{
			Vector3[] n = new Vector3[m_vertices.Length];
			for (int s = 0; s < m_indices.Length; s++)
			{
				if (m_topologies[s] != MeshTopology.Triangles) continue;
				int[] t = m_indices[s];
				for (int i = 0; i + 2 < t.Length; i += 3)
				{
					Vector3 a = m_vertices[t[i]], b = m_vertices[t[i + 1]], c = m_vertices[t[i + 2]];
					Vector3 f = GfxMath.Cross(b - a, c - a);
					n[t[i]] += f; n[t[i + 1]] += f; n[t[i + 2]] += f;
				}
			}
			for (int i = 0; i < n.Length; i++) n[i] = GfxMath.Normalize(n[i]);
			m_normals = n;
		}

		public void Clear()
		{
			m_vertices = new Vector3[0]; m_normals = new Vector3[0]; m_tangents = new Vector4[0];
			m_uv = new Vector2[0];
			m_boneWeights = new BoneWeight[0];
			m_indices = new int[0][]; m_topologies = new MeshTopology[0];
			m_bounds = new Bounds(new Vector3(0, 0, 0), new Vector3(0, 0, 0));
		}

		/// <summary>
		/// An empty body here: Unity's Optimize reorders the mesh's vertex and index buffers for
		/// the graphics cache, while in this stub vertex and index order stay exactly as they were
		/// set.
		/// </summary>
		public void Optimize() { }

		// Appends the instances' meshes (moved by their matrices if useMatrices), into one submesh or one submesh each.
		public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes = true, bool useMatrices = true)
		{
			List<CombineInstance> parts = new List<CombineInstance>();
			foreach (CombineInstance ci in combine)
			{
				if (ci.mesh == null) { Debug.LogError("Combine mesh instance " + parts.Count + " is null."); continue; }
				if (ci.subMeshIndex < 0 || ci.subMeshIndex >= ci.mesh.subMeshCount) { Debug.LogError("Submesh index " + ci.subMeshIndex + " is invalid for mesh " + ci.mesh.name); continue; }
				parts.Add(ci);
			}
			bool hasN = false, hasT = false, hasUv = false;
			int total = 0;
			foreach (CombineInstance ci in parts)
			{
				Mesh m = ci.mesh;
				hasN |= m.m_normals.Length > 0; hasT |= m.m_tangents.Length > 0; hasUv |= m.m_uv.Length > 0;
				total += m.m_vertices.Length;
			}
			Vector3[] v = new Vector3[total];
			Vector3[] n = new Vector3[hasN ? total : 0];
			Vector4[] t = new Vector4[hasT ? total : 0];
			Vector2[] uv = new Vector2[hasUv ? total : 0];
			List<int[]> ind = new List<int[]>();
			List<MeshTopology> top = new List<MeshTopology>();
			List<int> merged = new List<int>();
			int off = 0;
			foreach (CombineInstance ci in parts)
			{
				Mesh m = ci.mesh;
				Matrix4x4 x = ci.transform;
				int cnt = m.m_vertices.Length;
				for (int i = 0; i < cnt; i++)
				{
					v[off + i] = useMatrices ? GfxMath.MulPoint(x, m.m_vertices[i]) : m.m_vertices[i];
					if (hasN && m.m_normals.Length > 0) n[off + i] = useMatrices ? GfxMath.MulNormal(x, m.m_normals[i]) : m.m_normals[i];
					if (hasT && m.m_tangents.Length > 0)
					{
						Vector4 tg = m.m_tangents[i];
						Vector3 d = useMatrices ? GfxMath.Normalize(GfxMath.MulVector(x, new Vector3(tg.x, tg.y, tg.z))) : new Vector3(tg.x, tg.y, tg.z);
						t[off + i] = new Vector4(d.x, d.y, d.z, tg.w);
					}
					if (hasUv && m.m_uv.Length > 0) uv[off + i] = m.m_uv[i];
				}
				int[] src = m.m_indices[ci.subMeshIndex];
				int[] dst = new int[src.Length];
				for (int i = 0; i < src.Length; i++) dst[i] = src[i] + off;
				if (mergeSubMeshes) merged.AddRange(dst);
				else { ind.Add(dst); top.Add(m.m_topologies[ci.subMeshIndex]); }
				off += cnt;
			}
			if (mergeSubMeshes) { ind.Add(merged.ToArray()); top.Add(MeshTopology.Triangles); }
			m_vertices = v; m_normals = n; m_tangents = t; m_uv = uv;
			m_boneWeights = new BoneWeight[0];
			m_indices = ind.ToArray(); m_topologies = top.ToArray();
			RecalculateBounds();
		}

		// Geometry of GameObject.CreatePrimitive, sized as the engine's primitives.
		internal static Mesh Primitive(PrimitiveType type)
		{
			Mesh m = new Mesh();
			List<Vector3> v = new List<Vector3>(), n = new List<Vector3>();
			List<Vector2> uv = new List<Vector2>();
			List<int> t = new List<int>();
			switch (type)
			{
				case PrimitiveType.Cube:
					{
						Vector3[] dirs = { new Vector3(1, 0, 0), new Vector3(-1, 0, 0), new Vector3(0, 1, 0), new Vector3(0, -1, 0), new Vector3(0, 0, 1), new Vector3(0, 0, -1) };
						foreach (Vector3 d in dirs)
						{
							Vector3 a = Math.Abs(d.y) > 0.5f ? new Vector3(1, 0, 0) : new Vector3(0, 1, 0);
							Vector3 b = GfxMath.Cross(d, a);
							int s = v.Count;
							for (int i = 0; i < 4; i++)
							{
								float u = (i == 1 || i == 2) ? 0.5f : -0.5f, w = (i >= 2) ? 0.5f : -0.5f;
								v.Add(d * 0.5f + b * u + a * w); n.Add(d); uv.Add(new Vector2(u + 0.5f, w + 0.5f));
							}
							t.AddRange(new int[] { s, s + 2, s + 1, s, s + 3, s + 2 });
						}
						break;
					}
				case PrimitiveType.Plane:
					for (int j = 0; j <= 10; j++)
						for (int i = 0; i <= 10; i++)
						{
							v.Add(new Vector3(5f - i, 0, 5f - j)); n.Add(new Vector3(0, 1, 0)); uv.Add(new Vector2(i / 10f, j / 10f));
							if (i < 10 && j < 10)
							{
								int s = j * 11 + i;
								t.AddRange(new int[] { s, s + 11, s + 1, s + 1, s + 11, s + 12 });
							}
						}
					break;
				// Unity's built-in sphere has its own vertex layout of 515 vertices, whereas this
				// one is 17 rings of 25 vertices, 425 in all, so vertex counts and indices differ
				// from the engine's.
				case PrimitiveType.Sphere:
					{
						const int lon = 24, lat = 16;
						for (int j = 0; j <= lat; j++)
						{
							double th = Math.PI * j / lat;
							for (int i = 0; i <= lon; i++)
							{
								double ph = 2 * Math.PI * i / lon;
								Vector3 d = new Vector3((float)(Math.Sin(th) * Math.Cos(ph)), (float)Math.Cos(th), (float)(Math.Sin(th) * Math.Sin(ph)));
								v.Add(d * 0.5f); n.Add(d); uv.Add(new Vector2(1f - (float)i / lon, 1f - (float)j / lat));
								if (i < lon && j < lat)
								{
									int s = j * (lon + 1) + i;
									t.AddRange(new int[] { s, s + 1, s + lon + 1, s + 1, s + lon + 2, s + lon + 1 });
								}
							}
						}
						break;
					}
				case PrimitiveType.Cylinder:
					{
						const int seg = 20;
						for (int i = 0; i <= seg; i++)
						{
							double a = 2 * Math.PI * i / seg;
							Vector3 d = new Vector3((float)Math.Cos(a), 0, (float)Math.Sin(a));
							v.Add(d * 0.5f + new Vector3(0, -1, 0)); n.Add(d); uv.Add(new Vector2((float)i / seg, 0));
							v.Add(d * 0.5f + new Vector3(0, 1, 0)); n.Add(d); uv.Add(new Vector2((float)i / seg, 1));
							if (i < seg)
							{
								int s = 2 * i;
								t.AddRange(new int[] { s, s + 1, s + 2, s + 1, s + 3, s + 2 });
							}
						}
						for (int cap = 0; cap < 2; cap++)
						{
							float y = cap == 0 ? 1 : -1;
							int c = v.Count;
							v.Add(new Vector3(0, y, 0)); n.Add(new Vector3(0, y, 0)); uv.Add(new Vector2(0.5f, 0.5f));
							for (int i = 0; i <= seg; i++)
							{
								double a = 2 * Math.PI * i / seg;
								v.Add(new Vector3((float)Math.Cos(a) * 0.5f, y, (float)Math.Sin(a) * 0.5f)); n.Add(new Vector3(0, y, 0));
								uv.Add(new Vector2((float)Math.Cos(a) * 0.5f + 0.5f, (float)Math.Sin(a) * 0.5f + 0.5f));
								if (i < seg)
								{
									if (cap == 0) t.AddRange(new int[] { c, c + i + 2, c + i + 1 });
									else t.AddRange(new int[] { c, c + i + 1, c + i + 2 });
								}
							}
						}
						break;
					}
			}
			m.vertices = v.ToArray();
			m.normals = n.ToArray();
			m.uv = uv.ToArray();
			m.triangles = t.ToArray();
			m.name = type.ToString();
			return m;
		}
	}

	public struct CombineInstance
	{
		public Mesh mesh { get; set; }
		public int subMeshIndex { get; set; }
		public Matrix4x4 transform { get; set; }
	}

	public partial class MeshFilter
	{
		Mesh m_mesh;
		bool m_ownMesh;

		public Mesh sharedMesh { get { return m_mesh; } set { m_mesh = value; m_ownMesh = false; } }
		// The first read gives this filter its own copy of the shared mesh (or a new mesh if there is none).
		public Mesh mesh
		{
			get
			{
				if (m_mesh == null) { m_mesh = new Mesh(); m_ownMesh = true; }
				else if (!m_ownMesh) { Mesh c = m_mesh.Copy(); c.name = m_mesh.name + " Instance"; m_mesh = c; m_ownMesh = true; }
				return m_mesh;
			}
			set { m_mesh = value; m_ownMesh = true; }
		}

		// A copied filter shares the mesh until its own first read of mesh.
		internal override void ResetCloneState(GameObject owner)
		{
			base.ResetCloneState(owner);
			m_ownMesh = false;
		}
	}

	public partial class Renderer
	{
		bool m_enabled = true;
		// A new renderer has one empty material slot, as in the engine.
		Material[] m_materials = new Material[1];
		bool[] m_instanced = new bool[1];

		public bool enabled { get { return m_enabled; } set { m_enabled = value; } }
		public int lightmapIndex { get; set; } = -1;

		public Material sharedMaterial
		{
			get { return m_materials.Length > 0 ? m_materials[0] : null; }
			set { SetSlot0(value, false); }
		}
		public Material[] sharedMaterials
		{
			get { return (Material[])m_materials.Clone(); }
			set { m_materials = value == null ? new Material[0] : (Material[])value.Clone(); m_instanced = new bool[m_materials.Length]; }
		}
		// Reading gives this renderer its own copy of the shared material, once.
		public Material material
		{
			get { return m_materials.Length > 0 ? Instance(0) : null; }
			set { SetSlot0(value, true); }
		}
		public Material[] materials
		{
			get
			{
				for (int i = 0; i < m_materials.Length; i++) Instance(i);
				return (Material[])m_materials.Clone();
			}
			set
			{
				m_materials = value == null ? new Material[0] : (Material[])value.Clone();
				m_instanced = new bool[m_materials.Length];
				for (int i = 0; i < m_instanced.Length; i++) m_instanced[i] = true;
			}
		}

		void SetSlot0(Material m, bool own)
		{
			if (m_materials.Length == 0) { m_materials = new Material[1]; m_instanced = new bool[1]; }
			m_materials[0] = m;
			m_instanced[0] = own;
		}

		Material Instance(int i)
		{
			if (m_materials[i] != null && !m_instanced[i])
			{
				Material c = new Material(m_materials[i]);
				c.name = m_materials[i].name + " (Instance)";
				m_materials[i] = c;
				m_instanced[i] = true;
			}
			return m_materials[i];
		}

		// A copied renderer shares the materials until its own first read of material(s).
		internal override void ResetCloneState(GameObject owner)
		{
			base.ResetCloneState(owner);
			m_instanced = new bool[m_materials.Length];
		}

		internal virtual Mesh BoundsMesh() { MeshFilter f = GetComponent<MeshFilter>(); return f == null ? null : f.sharedMesh; }

		// World box of the mesh's local bounds.
		public Bounds bounds
		{
			get
			{
				Mesh m = BoundsMesh();
				if (m == null) return new Bounds(transform.position, new Vector3(0, 0, 0));
				return GfxMath.Transform(transform.localToWorldMatrix, m.bounds);
			}
		}
	}

	public partial class SkinnedMeshRenderer
	{
		Transform[] m_bones = new Transform[0];

		public Mesh sharedMesh { get; set; }
		public Transform[] bones { get { return (Transform[])m_bones.Clone(); } set { m_bones = value == null ? new Transform[0] : (Transform[])value.Clone(); } }
		internal override Mesh BoundsMesh() { return sharedMesh; }
	}

	public partial class TrailRenderer
	{
		public float time { get; set; } = 5f;
	}

	public partial class Shader
	{
		static readonly Dictionary<string, Shader> s_shaders = new Dictionary<string, Shader>();
		internal readonly HashSet<string> m_properties = new HashSet<string>();

		Shader(string name)
		{
			this.name = name;
			// What the shader declares, read from its name as the engine's shader families go; the
			// project's own shaders ("Managed") take the whole set the materials manager writes.
			string n = name.ToLowerInvariant();
			if (n.Contains("particles")) m_properties.Add("_TintColor");
			else m_properties.Add("_Color");
			m_properties.Add("_MainTex");
			bool managed = n.Contains("managed");
			if (managed || n.Contains("specular") || n.Contains("gloss")) { m_properties.Add("_SpecColor"); m_properties.Add("_Shininess"); }
			if (managed || n.Contains("refl")) { m_properties.Add("_ReflectColor"); m_properties.Add("_Cube"); }
			if (n.Contains("illum")) { m_properties.Add("_Illum"); m_properties.Add("_EmissionLM"); }
			if (managed) { m_properties.Add("_BackLightingStrength"); m_properties.Add("_Emission"); }
		}

		// One shader object a name, so shaders compare equal by name.
		public static Shader Find(string name)
		{
			// Any non-null name yields a shader here, made on first request, whereas Unity's
			// Shader.Find returns null for a name that no available shader carries, so a null
			// check after Find only catches a null name in this stub.
			if (name == null) return null;
			Shader s;
			if (!s_shaders.TryGetValue(name, out s)) { s = new Shader(name); s_shaders[name] = s; }
			return s;
		}

		/// <summary>
		/// Always true here, whereas Unity reports whether the shader can run on the current
		/// graphics hardware.
		/// </summary>
		public bool isSupported { get { return true; } }
	}

	public partial class Material
	{
		Shader m_shader;
		// The property table, as parallel arrays (replaced when they grow, so copies stay apart).
		// Texture offsets and scales are kept under "<name>@offset" and "<name>@scale".
		string[] m_propNames = new string[0];
		object[] m_propValues = new object[0];
		/// <summary>
		/// Left at -1, renderQueue reads 2000 for every shader here, whereas Unity then gives the
		/// queue the shader itself declares, such as 3000 for a transparent one.
		/// </summary>
		int m_renderQueue = -1;

		public Material(Shader shader)
		{
			if (shader == null) Debug.LogError("Creating a material with a null shader.");
			m_shader = shader;
			name = "";
		}
		public Material(Material source)
		{
			m_shader = source.m_shader;
			CopyPropertiesFromMaterial(source);
			m_renderQueue = source.m_renderQueue;
			name = source.name;
		}

		public Shader shader { get { return m_shader; } set { m_shader = value; } }
		// -1 means the shader's queue (2000, geometry) as in the engine.
		public int renderQueue { get { return m_renderQueue < 0 ? 2000 : m_renderQueue; } set { m_renderQueue = value; } }

		int Find(string propertyName) { return Array.IndexOf(m_propNames, propertyName); }
		T Get<T>(string propertyName, T def)
		{
			int i = Find(propertyName);
			return i >= 0 && m_propValues[i] is T ? (T)m_propValues[i] : def;
		}
		void Set(string propertyName, object value)
		{
			int i = Find(propertyName);
			if (i < 0)
			{
				i = m_propNames.Length;
				Array.Resize(ref m_propNames, i + 1);
				Array.Resize(ref m_propValues, i + 1);
				m_propNames[i] = propertyName;
			}
			m_propValues[i] = value;
		}

		public bool HasProperty(string propertyName)
		{
			return Find(propertyName) >= 0 || (m_shader != null && m_shader.m_properties.Contains(propertyName));
		}

		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
		public Vector2 mainTextureOffset { get { return Get("_MainTex@offset", new Vector2(0, 0)); } set { Set("_MainTex@offset", value); } }
		public Vector2 mainTextureScale { get { return Get("_MainTex@scale", new Vector2(1, 1)); } set { Set("_MainTex@scale", value); } }

		// A color the shader declares starts white; one it does not have reads as clear black.
		public Color GetColor(string propertyName) { return Get(propertyName, HasProperty(propertyName) ? new Color(1, 1, 1, 1) : new Color(0, 0, 0, 0)); }
		public void SetColor(string propertyName, Color color) { Set(propertyName, color); }
		public float GetFloat(string propertyName) { return Get(propertyName, 0f); }
		public void SetFloat(string propertyName, float value) { Set(propertyName, value); }
		public Texture GetTexture(string propertyName) { return Get<Texture>(propertyName, null); }
		public void SetTexture(string propertyName, Texture texture) { Set(propertyName, texture); }

		public void CopyPropertiesFromMaterial(Material mat)
		{
			if (mat == null) return;
			m_propNames = (string[])mat.m_propNames.Clone();
			m_propValues = (object[])mat.m_propValues.Clone();
		}
	}

	public enum RenderingPath { UsePlayerSettings = -1, VertexLit = 0, Forward = 1, DeferredLighting = 2 }
	public enum TransparencySortMode { Default = 0, Perspective = 1, Orthographic = 2 }

	public sealed class RenderSettings
	{
		/// <summary>
		/// A fixed start value here; in Unity the ambient light comes from the open scene's
		/// lighting settings.
		/// </summary>
		public static Color ambientLight { get; set; } = new Color(0.2f, 0.2f, 0.2f, 1f);
	}

	public sealed class QualitySettings
	{
		/// <summary>
		/// Fixed start values here; in Unity these come from the active quality level in the
		/// project's settings.
		/// </summary>
		public static int vSyncCount { get; set; } = 1;
		public static int antiAliasing { get; set; }
		public static int pixelLightCount { get; set; } = 4;
	}

	// Immediate drawing: nothing is drawn.
	public sealed class Graphics
	{
		public static void DrawTexture(Rect screenRect, Texture texture, Rect sourceRect, int leftBorder, int rightBorder, int topBorder, int bottomBorder, Material mat = null) { }
		public static void Blit(Texture source, RenderTexture dest) { }
		public static void Blit(Texture source, RenderTexture dest, Material mat, int pass = -1) { }
	}

	public sealed class GL
	{
		public static bool wireframe { get; set; }
	}
}
