// Reports the meshes the import built, for tests/ShapeTests.cs.
using UnityEngine;

/// <summary>
/// Init looks up the imported meshes under TABLE by path and logs their triangle, vertex and
/// tangent counts. It also logs the Pad top's rounded bounds and the bumper ring's bones, mesh and
/// clip as "Shapes:" lines.
/// </summary>
public class Script
{
	static Mesh MeshOf(string path)
	{
		return GameObject.Find("TABLE/" + path).GetComponent<MeshFilter>().mesh;
	}

	static void Report(string what, Mesh m)
	{
		// The index array holds three entries per triangle, so 36 indices report 12 triangles.
		Debug.Log("Shapes: " + what + " triangles " + m.triangles.Length / 3 + " vertices " + m.vertexCount + " tangents " + m.tangents.Length);
	}

	public void Init()
	{
		Report("surface Top top", MeshOf("Surfaces/Top/Top_TOP"));
		Bounds pad = MeshOf("Surfaces/Pad/Pad_TOP").bounds;
		Debug.Log("Shapes: surface Pad top x " + Mathf.RoundToInt(pad.min.x) + " to " + Mathf.RoundToInt(pad.max.x)
			+ ", y " + Mathf.RoundToInt(pad.min.y) + " to " + Mathf.RoundToInt(pad.max.y));
		Report("surface Block", MeshOf("Surfaces/Block"));
		Report("wall Sharp", MeshOf("Walls/Sharp"));
		Report("wall Round", MeshOf("Walls/Round"));
		Report("peg Peg1", MeshOf("Playfield/Pegs/Peg1"));
		GameObject ring = GameObject.Find("TABLE/Playfield/Bumpers/Bumper1/ring/ring_animated");
		SkinnedMeshRenderer skin = ring.GetComponent<SkinnedMeshRenderer>();
		// A missing state named "anim" gives null, which is logged as "clip none".
		AnimationState anim = ring.animation["anim"];
		Debug.Log("Shapes: ring_animated bones " + skin.bones.Length + " mesh triangles " + skin.sharedMesh.triangles.Length / 3
			+ " clip " + (anim == null ? "none" : anim.clip.name + " length " + anim.length));
	}
}
