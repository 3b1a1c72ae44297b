/*
 * Makes a group of vertices on another object's mesh follow this object. LinkToMesh gives the
 * target private copies of its render and collider meshes and records the vertices within a radius
 * of this object. Update then shifts those vertices by this object's movement since the last
 * change, converted into the target's local space.
 */
using System.Collections.Generic;
using UnityEngine;

public class BxVertexAttractor : MonoBehaviour
{
	protected GameObject m_linkedObject = null;
	protected Mesh m_mesh = null;
	protected Mesh m_colliderMesh = null;
	protected MeshCollider m_mc = null;
	protected List<int> m_verticesToDisplace = new List<int>();
	protected Vector3 m_lastPos = Vector3.zero;
	
	public void LinkToMesh(GameObject o, float radius)
	{
		m_lastPos = transform.position;
		m_linkedObject = o;
		if(o == null)
			return;
		MeshFilter mf = m_linkedObject.GetComponent<MeshFilter> ();
		if(mf == null)
			return;
		m_mc = m_linkedObject.GetComponent<MeshCollider>();
		if(m_mc == null)
			return;
		
		// creating a new instance of the mesh
		m_mesh = Instantiate(mf.mesh) as Mesh;
		// applying that mesh
		mf.mesh = m_mesh;
		
		m_colliderMesh = Instantiate(m_mc.mesh) as Mesh;
		m_mc.mesh = m_colliderMesh;
		
		m_verticesToDisplace.Clear();
		// Vertices are chosen by world-space distance at link time only and are not reselected
		// later.
		for(int i = 0; i < m_mesh.vertices.Length; i++)
		{
			Vector3 pv = m_linkedObject.transform.TransformPoint(m_mesh.vertices[i]);
			if((transform.position - pv).magnitude < radius)
			{
				m_verticesToDisplace.Add(i);
			}
		}
	}
	
	void Update()
	{
		if(m_linkedObject == null || m_mesh == null || m_mc == null || transform.position == m_lastPos)
			return;
		// Converting the world displacement into the target's local direction lets it be added
		// directly to vertex coordinates.
		Vector3 delta = m_linkedObject.transform.InverseTransformDirection(transform.position - m_lastPos);
		m_lastPos = transform.position;
		Vector3[] vertices = m_mesh.vertices;
		foreach(int i in m_verticesToDisplace)
		{
			vertices[i] += delta;
		}
		m_mesh.vertices = vertices;
		m_mesh.RecalculateBounds();
		
		// The collider copy receives the same vertex array as the render mesh.
		m_colliderMesh.vertices = vertices;
		m_colliderMesh.RecalculateBounds();
		// Turning the collider off and on makes it pick up the changed mesh.
		m_mc.enabled = false;
		m_mc.enabled = true;
	}
}
