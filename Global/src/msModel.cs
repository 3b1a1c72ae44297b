/*
 * Reads a MilkShape binary model and turns it into a Unity mesh, with an optional skinned and
 * animated copy. creation drives the steps in a fixed order: Read fills the private record arrays,
 * then BuildMesh turns them into the mesh field, then BuildAnimated builds the skeleton child.
 * Read calls ReadExtras last to add per-vertex bone data. BuildAnimated must run after BuildMesh,
 * because it writes bindposes onto that same mesh and hands it to the renderer. The record arrays
 * are the only state the steps share, and each call to creation overwrites them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// Reads a MilkShape 3D (.ms3d) model into a mesh. MilkShape is right-handed, so z is mirrored
/// and the triangles are turned round; each triangle corner becomes its own vertex with the
/// corner's normal and uv. A model with joints also gets a "&lt;name&gt;_animated" child of the
/// target: the joints as a transform tree under it, a SkinnedMeshRenderer bound to them and an
/// Animation holding the model's key frames as the clip "anim".
/// </summary>
public class msModel : MonoBehaviour
{
	/// <summary>
	/// creation makes a new Mesh here on every call, even when the file then fails to load.
	/// </summary>
	public Mesh mesh;

	/// <summary>
	/// Read fills these in file order. BuildMesh looks up every triangle's vertex indices in
	/// m_vertices, so those indices must fall inside it.
	/// </summary>
	private Constantes.ms3d_vertex_t[] m_vertices;
	private Constantes.ms3d_triangle_t[] m_triangles;
	private Constantes.ms3d_group_t[] m_groups;
	private Constantes.ms3d_material_t[] m_materials;
	/// <summary>
	/// Empty when the file ends after the materials. Its length decides whether bone weights are
	/// written and whether the animated child is built.
	/// </summary>
	private Constantes.ms3d_joint_t[] m_joints;

	/// <summary>
	/// Loads the file into mesh and returns the lowest y of the model, the vertical shift that
	/// brings its base to its origin. A missing or unreadable file gives an empty mesh and 0.
	/// </summary>
	public float creation(string ms3dPath, string name, GameObject target)
	{
		mesh = new Mesh();
		mesh.name = name;
		// With forward slashes, a path written with backslashes still opens where the backslash is
		// not a separator.
		string path = ms3dPath.Replace('\\', '/');
		try
		{
			using (BinaryReader reader = new BinaryReader(File.OpenRead(path)))
			{
				Read(reader);
			}
		}
		catch (Exception e)
		{
			// A bad header or a file cut short in a main section ends up here. The mesh stays
			// empty, and the fields may hold a partial read.
			Utils.U3DP_Debug(Utils.DebugType.Warning, "Could not read model " + ms3dPath + ": " + e.Message, 5);
			return 0f;
		}
		BuildMesh();
		// Runs after BuildMesh, since BuildAnimated sets bindposes on the finished mesh.
		if (m_joints.Length > 0 && target != null)
		{
			BuildAnimated(name, target);
		}
		// Bounds come from the RecalculateBounds call in BuildMesh. A model whose y runs from -2
		// to 5 returns -2.
		return m_vertices.Length > 0 ? mesh.bounds.min.y : 0f;
	}

	private void Read(BinaryReader reader)
	{
		string id = new string(ReadChars(reader, 10));
		int version = reader.ReadInt32();
		// The id is 10 bytes, and only versions 3 and 4 are accepted.
		if (id != "MS3D000000" || version < 3 || version > 4)
		{
			throw new InvalidDataException("not an ms3d file (" + id + ", version " + version + ")");
		}

		// Every section count is an unsigned 16-bit value, so each section holds at most 65535
		// records.
		int count = reader.ReadUInt16();
		m_vertices = new Constantes.ms3d_vertex_t[count];
		for (int i = 0; i < count; i++)
		{
			m_vertices[i].flags = reader.ReadByte();
			m_vertices[i].vertex = ReadVector3(reader);
			// A negative id means no bone; Weight clamps the index to 0.
			m_vertices[i].boneId = reader.ReadSByte();
			m_vertices[i].referenceCount = reader.ReadByte();
		}

		count = reader.ReadUInt16();
		m_triangles = new Constantes.ms3d_triangle_t[count];
		for (int i = 0; i < count; i++)
		{
			m_triangles[i].flags = reader.ReadUInt16();
			m_triangles[i].vertexIndices = new ushort[] { reader.ReadUInt16(), reader.ReadUInt16(), reader.ReadUInt16() };
			m_triangles[i].vertexNormals = new Vector3[] { ReadVector3(reader), ReadVector3(reader), ReadVector3(reader) };
			// s holds the u of the three corners and t holds their v, one vector component per
			// corner.
			m_triangles[i].s = ReadVector3(reader);
			m_triangles[i].t = ReadVector3(reader);
			m_triangles[i].smoothingGroup = reader.ReadByte();
			m_triangles[i].groupIndex = reader.ReadByte();
		}

		count = reader.ReadUInt16();
		m_groups = new Constantes.ms3d_group_t[count];
		for (int i = 0; i < count; i++)
		{
			m_groups[i].flags = reader.ReadByte();
			// Group names stay raw arrays with their zero padding, unlike joint names, which
			// ReadName trims.
			m_groups[i].name = ReadChars(reader, 32);
			int n = reader.ReadUInt16();
			m_groups[i].triangleIndices = new int[n];
			for (int j = 0; j < n; j++)
			{
				m_groups[i].triangleIndices[j] = reader.ReadUInt16();
			}
			m_groups[i].materialIndex = reader.ReadSByte();
		}

		count = reader.ReadUInt16();
		m_materials = new Constantes.ms3d_material_t[count];
		for (int i = 0; i < count; i++)
		{
			// Material records are read in full so that the stream lines up at the joint section.
			m_materials[i].name = ReadChars(reader, 32);
			m_materials[i].ambient = ReadColor(reader);
			m_materials[i].diffuse = ReadColor(reader);
			m_materials[i].specular = ReadColor(reader);
			m_materials[i].emissive = ReadColor(reader);
			m_materials[i].shininess = reader.ReadSingle();
			m_materials[i].transparency = reader.ReadSingle();
			m_materials[i].mode = reader.ReadByte();
			m_materials[i].texture = ReadChars(reader, 128);
			m_materials[i].alphamap = ReadChars(reader, 128);
		}

		// Set before the end check, so the later code sees an empty array rather than null.
		m_joints = new Constantes.ms3d_joint_t[0];
		if (reader.BaseStream.Position >= reader.BaseStream.Length)
		{
			return;
		}
		// Frame rate, current time and frame count: the key times are already in seconds.
		reader.ReadSingle();
		reader.ReadSingle();
		reader.ReadInt32();
		count = reader.ReadUInt16();
		m_joints = new Constantes.ms3d_joint_t[count];
		for (int i = 0; i < count; i++)
		{
			m_joints[i].flags = reader.ReadByte();
			// Trimmed at the first zero so that the parent lookup below can compare plain strings.
			m_joints[i].name = ReadName(reader, 32);
			m_joints[i].parentName = ReadName(reader, 32);
			m_joints[i].rot = ReadVector3(reader);
			m_joints[i].pos = ReadVector3(reader);
			// Both key counts come before any keys, and rotation keys are stored first.
			int nRot = reader.ReadUInt16();
			int nPos = reader.ReadUInt16();
			m_joints[i].rotationKeys = new Constantes.ms3d_keyframe_t[nRot];
			for (int k = 0; k < nRot; k++)
			{
				m_joints[i].rotationKeys[k].time = reader.ReadSingle();
				m_joints[i].rotationKeys[k].key = ReadVector3(reader);
			}
			m_joints[i].positionKeys = new Constantes.ms3d_keyframe_t[nPos];
			for (int k = 0; k < nPos; k++)
			{
				m_joints[i].positionKeys[k].time = reader.ReadSingle();
				m_joints[i].positionKeys[k].key = ReadVector3(reader);
			}
		}
		// Parents are matched by name. A joint cannot be its own parent, a name that matches
		// nothing leaves -1 (a root), and if several joints match, the last one wins.
		for (int i = 0; i < m_joints.Length; i++)
		{
			m_joints[i].parentIndex = -1;
			for (int j = 0; j < m_joints.Length; j++)
			{
				if (j != i && m_joints[i].parentName.Length > 0 && m_joints[j].name == m_joints[i].parentName)
				{
					m_joints[i].parentIndex = j;
				}
			}
		}
		ReadExtras(reader);
	}

	// The optional sections after the joints: comments, then the extra bone ids and weights of
	// the vertices. A file that stops early keeps one bone per vertex.
	private void ReadExtras(BinaryReader reader)
	{
		Stream s = reader.BaseStream;
		try
		{
			// With fewer than 4 bytes left, boneIds stays null and each vertex keeps its single
			// bone.
			if (s.Length - s.Position < 4)
			{
				return;
			}
			int subVersion = reader.ReadInt32();
			// Only comment layout 1 is read. Any other value stops the parsing here.
			if (subVersion != 1)
			{
				return;
			}
			// Group, material and joint comments, then at most one model comment.
			for (int section = 0; section < 4; section++)
			{
				int n = reader.ReadInt32();
				for (int i = 0; i < n; i++)
				{
					// The group, material and joint comments carry an index before their length;
					// the model comment has only a length.
					if (section < 3)
					{
						reader.ReadInt32(); // index
					}
					int length = reader.ReadInt32();
					reader.ReadBytes(length);
				}
			}
			if (s.Length - s.Position < 4)
			{
				return;
			}
			// Version 1 holds three bone ids and three weights. Version 2 adds one 32-bit value,
			// and version 3 adds another, which is skipped.
			int vertexVersion = reader.ReadInt32();
			if (vertexVersion < 1 || vertexVersion > 3)
			{
				return;
			}
			for (int i = 0; i < m_vertices.Length; i++)
			{
				m_vertices[i].boneIds = new sbyte[] { reader.ReadSByte(), reader.ReadSByte(), reader.ReadSByte() };
				m_vertices[i].weights = reader.ReadBytes(3);
				if (vertexVersion >= 2)
				{
					m_vertices[i].extra = reader.ReadUInt32();
				}
				if (vertexVersion >= 3)
				{
					reader.ReadUInt32();
				}
			}
		}
		catch (EndOfStreamException)
		{
			// A cut-off extra section drops the extra data of every vertex, so no vertex keeps
			// half-read weights.
			for (int i = 0; i < m_vertices.Length; i++)
			{
				m_vertices[i].boneIds = null;
				m_vertices[i].weights = null;
			}
		}
	}

	private void BuildMesh()
	{
		// Corners are never shared between triangles: 12 triangles give 36 vertices.
		int corners = m_triangles.Length * 3;
		Vector3[] vertices = new Vector3[corners];
		Vector3[] normals = new Vector3[corners];
		Vector2[] uv = new Vector2[corners];
		int[] triangles = new int[corners];
		BoneWeight[] weights = new BoneWeight[corners];
		for (int t = 0; t < m_triangles.Length; t++)
		{
			Constantes.ms3d_triangle_t tri = m_triangles[t];
			for (int c = 0; c < 3; c++)
			{
				int v = t * 3 + c;
				int src = tri.vertexIndices[c];
				vertices[v] = Mirror(m_vertices[src].vertex);
				normals[v] = Mirror(tri.vertexNormals[c]);
				float s = c == 0 ? tri.s.x : (c == 1 ? tri.s.y : tri.s.z);
				float tt = c == 0 ? tri.t.x : (c == 1 ? tri.t.y : tri.t.z);
				// v is flipped: a t of 0.25 becomes a v of 0.75.
				uv[v] = new Vector2(s, 1f - tt);
				weights[v] = Weight(m_vertices[src]);
			}
			// Mirroring turns the winding round, so two corners are swapped back.
			triangles[t * 3] = t * 3;
			// For triangle 2 the indices are written as 6, 8, 7.
			triangles[t * 3 + 1] = t * 3 + 2;
			triangles[t * 3 + 2] = t * 3 + 1;
		}
		mesh.vertices = vertices;
		mesh.normals = normals;
		mesh.uv = uv;
		mesh.triangles = triangles;
		// Bone weights are written only when there are joints to bind them to.
		if (m_joints.Length > 0)
		{
			mesh.boneWeights = weights;
		}
		mesh.RecalculateBounds();
	}

	private BoneWeight Weight(Constantes.ms3d_vertex_t v)
	{
		BoneWeight w = new BoneWeight();
		// Default result: the vertex's own bone with full weight. This is kept when the extra
		// weights sum to 0 or every id is negative.
		w.boneIndex0 = Math.Max(0, (int)v.boneId);
		w.weight0 = 1f;
		if (v.boneIds != null && v.weights != null && (v.weights[0] + v.weights[1] + v.weights[2]) > 0)
		{
			int[] ids = { v.boneId, v.boneIds[0], v.boneIds[1], v.boneIds[2] };
			// The three stored weights are parts of 100, and the fourth bone gets what remains.
			// Example: boneId 2, boneIds {5,-1,-1}, weights 60,30,0. That gives raw weights
			// 60,30,0,10; the two -1 ids zero the last two, leaving a total of 90, so the result
			// is 0.667 on bone 2 and 0.333 on bone 5.
			float[] ws = { v.weights[0], v.weights[1], v.weights[2], Math.Max(0, 100 - v.weights[0] - v.weights[1] - v.weights[2]) };
			float total = 0;
			for (int i = 0; i < 4; i++)
			{
				if (ids[i] < 0)
				{
					ws[i] = 0;
				}
				total += ws[i];
			}
			if (total > 0)
			{
				w.boneIndex0 = Math.Max(0, ids[0]);
				w.boneIndex1 = Math.Max(0, ids[1]);
				w.boneIndex2 = Math.Max(0, ids[2]);
				w.boneIndex3 = Math.Max(0, ids[3]);
				w.weight0 = ws[0] / total;
				w.weight1 = ws[1] / total;
				w.weight2 = ws[2] / total;
				w.weight3 = ws[3] / total;
			}
		}
		return w;
	}

	private void BuildAnimated(string name, GameObject target)
	{
		// The child has an identity local transform under target, and its space is the mesh space
		// used for the bindposes.
		GameObject animated = new GameObject(name + "_animated");
		animated.transform.parent = target.transform;
		animated.transform.localPosition = Vector3.zero;
		animated.transform.localRotation = Quaternion.identity;
		animated.transform.localScale = Vector3.one;

		Transform[] bones = new Transform[m_joints.Length];
		string[] paths = new string[m_joints.Length];
		for (int i = 0; i < m_joints.Length; i++)
		{
			// All bones are created before any parenting, because a parent may come after its
			// child in the file.
			bones[i] = new GameObject(m_joints[i].name).transform;
		}
		for (int i = 0; i < m_joints.Length; i++)
		{
			int p = m_joints[i].parentIndex;
			bones[i].parent = p >= 0 ? bones[p] : animated.transform;
			bones[i].localPosition = Mirror(m_joints[i].pos);
			bones[i].localRotation = Rotation(m_joints[i].rot);
			bones[i].localScale = Vector3.one;
		}
		for (int i = 0; i < m_joints.Length; i++)
		{
			paths[i] = m_joints[i].name;
			// Paths are relative to the Animation's object: hand under arm under body gives
			// "body/arm/hand". The guard stops after as many steps as there are joints, so a
			// parent loop cannot run forever.
			for (int p = m_joints[i].parentIndex, guard = 0; p >= 0 && guard < m_joints.Length; p = m_joints[p].parentIndex, guard++)
			{
				paths[i] = m_joints[p].name + "/" + paths[i];
			}
		}

		Matrix4x4[] bindposes = new Matrix4x4[bones.Length];
		for (int i = 0; i < bones.Length; i++)
		{
			// Maps mesh space to each bone's rest space. It needs the bones to be placed by the
			// loop above first.
			bindposes[i] = bones[i].worldToLocalMatrix * animated.transform.localToWorldMatrix;
		}
		mesh.bindposes = bindposes;

		SkinnedMeshRenderer skin = animated.AddComponent<SkinnedMeshRenderer>();
		skin.bones = bones;
		// The renderer shares the mesh field's object rather than a copy.
		skin.sharedMesh = mesh;

		AnimationClip clip = new AnimationClip();
		clip.name = "anim";
		for (int i = 0; i < m_joints.Length; i++)
		{
			Constantes.ms3d_joint_t j = m_joints[i];
			if (j.positionKeys.Length > 0)
			{
				Vector3 rest = Mirror(j.pos);
				Keyframe[] kx = new Keyframe[j.positionKeys.Length];
				Keyframe[] ky = new Keyframe[j.positionKeys.Length];
				Keyframe[] kz = new Keyframe[j.positionKeys.Length];
				for (int k = 0; k < j.positionKeys.Length; k++)
				{
					// A position key is an offset from the rest position. Rest (0,1,2) with key
					// (0,0,1) gives (0,1,-3).
					Vector3 p = rest + Mirror(j.positionKeys[k].key);
					float time = j.positionKeys[k].time;
					kx[k] = new Keyframe(time, p.x);
					ky[k] = new Keyframe(time, p.y);
					kz[k] = new Keyframe(time, p.z);
				}
				clip.SetCurve(paths[i], typeof(Transform), "localPosition.x", new AnimationCurve(kx));
				clip.SetCurve(paths[i], typeof(Transform), "localPosition.y", new AnimationCurve(ky));
				clip.SetCurve(paths[i], typeof(Transform), "localPosition.z", new AnimationCurve(kz));
			}
			if (j.rotationKeys.Length > 0)
			{
				Quaternion rest = Rotation(j.rot);
				Keyframe[][] kq = { new Keyframe[j.rotationKeys.Length], new Keyframe[j.rotationKeys.Length], new Keyframe[j.rotationKeys.Length], new Keyframe[j.rotationKeys.Length] };
				for (int k = 0; k < j.rotationKeys.Length; k++)
				{
					// A rotation key turns the joint further from its rest rotation.
					Quaternion q = rest * Rotation(j.rotationKeys[k].key);
					float time = j.rotationKeys[k].time;
					kq[0][k] = new Keyframe(time, q.x);
					kq[1][k] = new Keyframe(time, q.y);
					kq[2][k] = new Keyframe(time, q.z);
					kq[3][k] = new Keyframe(time, q.w);
				}
				clip.SetCurve(paths[i], typeof(Transform), "localRotation.x", new AnimationCurve(kq[0]));
				clip.SetCurve(paths[i], typeof(Transform), "localRotation.y", new AnimationCurve(kq[1]));
				clip.SetCurve(paths[i], typeof(Transform), "localRotation.z", new AnimationCurve(kq[2]));
				clip.SetCurve(paths[i], typeof(Transform), "localRotation.w", new AnimationCurve(kq[3]));
			}
		}
		Animation animation = animated.AddComponent<Animation>();
		// Nothing plays until a caller plays "anim".
		animation.playAutomatically = false;
		animation.AddClip(clip, "anim");
		animation.clip = clip;
	}

	// MilkShape turns a joint about X, then Y, then Z, angles in radians; with z mirrored the
	// turns about X and Y change direction.
	private static Quaternion Rotation(Vector3 r)
	{
		Quaternion qx = Quaternion.AngleAxis(-r.x * Mathf.Rad2Deg, Vector3.right);
		Quaternion qy = Quaternion.AngleAxis(-r.y * Mathf.Rad2Deg, Vector3.up);
		Quaternion qz = Quaternion.AngleAxis(r.z * Mathf.Rad2Deg, Vector3.forward);
		// The right-most factor acts first, so qx is applied before qy and qz.
		return qz * qy * qx;
	}

	private static Vector3 Mirror(Vector3 v)
	{
		// The same z flip is used for vertices, normals, joint offsets and position keys.
		return new Vector3(v.x, v.y, -v.z);
	}

	private static Vector3 ReadVector3(BinaryReader reader)
	{
		float x = reader.ReadSingle();
		float y = reader.ReadSingle();
		float z = reader.ReadSingle();
		return new Vector3(x, y, z);
	}

	private static Color ReadColor(BinaryReader reader)
	{
		float r = reader.ReadSingle();
		float g = reader.ReadSingle();
		float b = reader.ReadSingle();
		float a = reader.ReadSingle();
		return new Color(r, g, b, a);
	}

	// Fixed-size text fields are bytes, one character each, padded with zeros.
	private static char[] ReadChars(BinaryReader reader, int size)
	{
		byte[] bytes = reader.ReadBytes(size);
		// ReadBytes returns a short array at the end of the stream rather than throwing, so the
		// throw here makes a truncated field fail like the other reads.
		if (bytes.Length < size)
		{
			throw new EndOfStreamException();
		}
		char[] chars = new char[size];
		for (int i = 0; i < size; i++)
		{
			chars[i] = (char)bytes[i];
		}
		return chars;
	}

	private static string ReadName(BinaryReader reader, int size)
	{
		byte[] bytes = reader.ReadBytes(size);
		if (bytes.Length < size)
		{
			throw new EndOfStreamException();
		}
		// With no zero byte, the whole field is the name.
		int end = Array.IndexOf(bytes, (byte)0);
		return System.Text.Encoding.ASCII.GetString(bytes, 0, end < 0 ? size : end);
	}
}
