using UnityEngine;

/// <summary>
/// Moves a mesh's pivot: the vertices are shifted so that the chosen point becomes the origin.
/// The point is given per axis in half-sizes of the mesh's bounds, -1 for the low side, 0 for the
/// middle and 1 for the high side: (0, -1, 0) puts the pivot at the centre of the bottom. It is
/// measured from the bounds' centre, or from the current origin when fromOrigin is set.
/// </summary>
public class SetPivot
{
	public SetPivot(Mesh mesh, float x, float y, float z, bool fromOrigin)
	{
		mesh.RecalculateBounds();
		Bounds b = mesh.bounds;
		Vector3 pivot = Vector3.Scale(b.extents, new Vector3(x, y, z));
		if (!fromOrigin)
		{
			pivot += b.center;
		}
		Vector3[] vertices = mesh.vertices;
		for (int i = 0; i < vertices.Length; i++)
		{
			vertices[i] -= pivot;
		}
		mesh.vertices = vertices;
		mesh.RecalculateBounds();
	}
}
