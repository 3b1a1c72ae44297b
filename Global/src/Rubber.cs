/*
 * Builds a round rubber ring: read parses tags until tag end and takes its radius from the subtype
 * and its bounciness from the elasticity value. A circular path is smoothed, and a radius-3
 * circular outline is extruded along it with one frame per path point. The result gets smoothing,
 * tangents, a glossy material and a slightly larger SphereCollider.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;

public class Rubber : pos_element
{
	public float radius;
	public float elasticity;
	public Color color;
	public int subt;
	public int elast;
	
	public void read(StreamReader reader)
	{
		string line = reader.ReadLine();
		
		while(!line.Contains("tag end"))
		{			
			if(line.Contains("wstring name="))
			{
                base.name = m_importerParams.Parse(elem_params.get_string(line, "wstring name="));
			}
			
			if(line.Contains("color color=0x00"))
			{
				color = elem_params.get_color(line, "color color=0x00");
				
			}
			
			if(line.Contains("string surface="))
			{
				surface = elem_params.get_string(line, "\t\tstring surface=");				
			}

			if(line.Contains("vector2d position= ["))
			{
				pos = elem_params.get_position(line, "vector2d position= [");
			}
			
			if (line.Contains("int reflects_off_playfield="))
			{
				reflected = elem_params.get_boolean(line, "int reflects_off_playfield=");				
			}

			if(line.Contains("int subtype="))
			{
				subt = elem_params.get_int(line, "int subtype=");
				// Subtypes 0, 1, 2 and 3 give radii 6, 9, 3 and 18; any other value leaves radius
				// unchanged, which is zero unless it was set before.
				switch(subt)
				{
					case 0:
						radius = 0.25f * 24f;
						break;
						
					case 1:
						radius = 0.375f * 24f;
						break;
						
					case 2:
						radius = 0.125f * 24f;
						break;
						
					case 3:
						radius = 0.75f * 24f;
						break;
				}
				
			}
			
			if(line.Contains("int elasticity="))
			{				
				elast = elem_params.get_int(line, "int elasticity=");					
				elasticity = Utils.set_elasticity(elast);

			}
			
			
			if(line.Contains("int offset="))
			{
				offset = elem_params.get_int(line, "int offset=");
			}
			
			line = reader.ReadLine();

		}

		// The layer is picked from the surface name and reflection flag, before any mesh exists.
		gameObject.layer = Utils.assign_layer(surface, true, false, reflected);
		
		MeshFilter _filter = gameObject.AddComponent<MeshFilter>();
		MeshRenderer _renderer = gameObject.AddComponent<MeshRenderer>();

		Mesh _finalMesh = new Mesh();
		_finalMesh.name = name;
		_finalMesh.Clear();
		Mesh mesh;
		
		List<Dragpoint> lesdragpts = new List<Dragpoint>();
		
		Vector3 BasePoint = Vector3.zero;
		//Creating the ball extrusion path for extrude meshes
		float circleRadius = radius;
		// alpha runs 0, 30, ..., 360, so the path has 13 points on a circle of the rubber's radius
		// and ends where it starts.
		for(float alpha = 0.0f ; alpha < 380 ; alpha += 30f)
		{
			Dragpoint newpt = new Dragpoint(0,0,0);
			newpt.xPosition = BasePoint.x + circleRadius * Mathf.Sin(Mathf.Deg2Rad * alpha);
			newpt.yPosition = BasePoint.y + circleRadius * Mathf.Cos(Mathf.Deg2Rad * alpha);
			newpt.smooth = true;
			lesdragpts.Add(newpt);
		}
		
		//Smoothing the path
		Utils.smooth_points(ref lesdragpts, true, false);
		
		//Creating the outline
		List<Vector2> points = new List<Vector2>();

		BasePoint = Vector3.zero;
		circleRadius = 3f;// le point le plus profond pour utiliser cela sur les flippers 3f;
		// The 40-degree steps from 0 to 360 give 10 outline points, and the last again lands on
		// the first.
		for(float alpha = 0.0f ; alpha < 380f ; alpha +=40)
		{
			Dragpoint newpt = new Dragpoint(0,0,0);
			newpt.xPosition = BasePoint.x + circleRadius * Mathf.Sin(Mathf.Deg2Rad * alpha);
			newpt.yPosition = BasePoint.y + circleRadius * Mathf.Cos(Mathf.Deg2Rad * alpha);
			points.Add(new Vector2(newpt.xPosition, newpt.yPosition));
		}

		mesh = Utils.CreateMesh2Extrude(points.ToArray(), false, false);
		Utils.doUVtex2(mesh);
		//Extruding
		
		// provide an extrusion mesh we're extruding
		Mesh extrusion = new Mesh();			// empty mesh will get populated by the extruder
		// provide a matrix per-keyframe
		Quaternion rotinv = new Quaternion();
		
		List<Matrix4x4> trs = new List<Matrix4x4>();
		Quaternion temprot = new Quaternion();
		// Each frame looks along the current point minus the next, with forward as the up hint;
		// reading index i + 1 at i = 0 means the path needs at least two points.
		for (int i = 0; i < lesdragpts.Count; i++) 
		{
			//Creating a new frame for the extrusion as it is a path
            Matrix4x4 worldToLocal = transform.worldToLocalMatrix;
			if(i == 0)
			{
				Vector3 pos1 = lesdragpts[i].ToVector3() - lesdragpts[i+1].ToVector3();
				Quaternion quat = Quaternion.LookRotation (pos1, Vector3.forward);
				temprot = quat;
				rotinv = quat;
				trs.Add(worldToLocal* Matrix4x4.TRS (lesdragpts[i].ToVector3(), quat, Vector3.one));
			}
			else if(i < lesdragpts.Count - 1)
			{
				Vector3 pos1 = lesdragpts[i].ToVector3() - lesdragpts[i + 1].ToVector3();
				Quaternion quat = Quaternion.LookRotation (pos1, Vector3.forward);
				temprot = quat;
				trs.Add(worldToLocal* Matrix4x4.TRS (lesdragpts[i].ToVector3(), quat, Vector3.one));
			}
			else
			{
				// The last frame points from point 1 toward the last point, which matches the
				// first frame whenever the smoothed path closes on its start.
				Vector3 pos1 = lesdragpts[i].ToVector3() - lesdragpts[1].ToVector3();
				Quaternion quat = Quaternion.LookRotation (pos1, Vector3.forward);
				trs.Add(worldToLocal* Matrix4x4.TRS(lesdragpts[i].ToVector3(), quat, Vector3.one));				
			}
		}

        // The extruded mesh is smoothed and given tangents before it becomes the filter's mesh.
        MeshExtrusion.ExtrudeMesh(mesh, extrusion, trs.ToArray(), false, false, -1, name);
		//smoothing the mesh
		MeshExtrusion.smooth(extrusion);
		
		TangentSolver.Solve(extrusion);
		
		_filter.mesh = extrusion;
		
		position_round_rubber();
		
		//Update material
		appliqueShader(_renderer, color, name);
		
		//Setup the mesh
		SphereCollider _collider = gameObject.AddComponent<SphereCollider>();
		_collider.material = (PhysicMaterial)Instantiate(Resources.Load("PhysicMaterials/Rubber") as PhysicMaterial);
		// For subtype 0 the collider radius is 8; bounciness is the value from
		// Utils.set_elasticity.
		_collider.radius = radius + 2f; //Rubber collision a little bigger to avoid ugly rendering
		_collider.material.bounciness = elasticity;

    }


	//fonction pour appliquer le shader
    protected void appliqueShader(MeshRenderer m, Color col, string nom)
    {
        Material mat = null; 
        
		// A new Normal-Glossy material is made on every call, named after the object, with
		// shininess 1.5 and the color's alpha replaced by 1.
		mat = new Material(Resources.Load("Shaders/Normal-Glossy") as Shader);
		mat.SetFloat("_Shininess", 1.5f);

        mat.SetColor("_Color", new Color(col.r, col.g, col.b, 1));

        mat.name = nom;
        m.material = mat;
    }
}
