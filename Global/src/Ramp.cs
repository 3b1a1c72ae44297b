/*
 * Builds a ramp object from one ramp element of a line-based text export. read gathers header
 * values until the point chunk, parses each point's position and flags into Dragpoint objects,
 * smooths them between the start and end heights and extrudes one mesh from widths, side heights
 * and profile. That mesh gets tangents, a material, a layer and a metal MeshCollider. The object
 * is then lifted by the top of a named surface or wall and rotated into the scene's axes.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using Table_Outliner_3D;

public class Ramp : MonoBehaviour 
{
	public string surface;
	public string tt;
    /// <summary>
    /// When true, tt goes into the later texture slot of the material call and the earlier slot
    /// gets an empty string.
    /// </summary>
    public bool sm;
    public Color color;
    public string pf = string.Empty; // playfield ou lequel figure l'objet
    private bool reflected;
    private int transparency;
	private int startH;
	private int endH;
	private int startW;
	private int endW;
	private int endpoint;
	private int profile;
	private float leftSH;
	private float rightSH;

	/// <summary>
	/// The first line read must be the name line; other tags match by substring, so a later
	/// matching line overwrites an earlier value.
	/// </summary>
	public void read(StreamReader reader)
	{
		base.name = reader.ReadLine().Replace("wstring name=", string.Empty).Trim();
		
		MeshFilter _filter = gameObject.AddComponent<MeshFilter>();
		MeshRenderer _renderer = gameObject.AddComponent<MeshRenderer>();
		_filter.mesh = new Mesh();
		_filter.mesh.name = gameObject.name;
		_filter.mesh.Clear();
		
		string line = reader.ReadLine();

		List<Dragpoint> lesdragpts = new List<Dragpoint>();
		
		//On se place dans l'élément Ramp du fichier .u3dp
		tt = string.Empty;
		surface = string.Empty;
		
		// If the stream ends first, ReadLine returns null and the Contains call throws.
		while(!line.Contains("chunklist ramp_point"))
		{			
			if(line.Contains("color color=0x00"))
			{
				color = elem_params.get_color(line, "color color=0x00");
			}
			
			if(line.Contains("int ramp_profile="))
			{
				profile = elem_params.get_int(line, "int ramp_profile=");
			}
			
			if (line.Contains("int reflects_off_playfield="))
			{
				reflected = elem_params.get_boolean(line, "int reflects_off_playfield=");				
			}
			
			if(line.Contains("string surface="))
			{
				surface = elem_params.get_string(line, "\t\tstring surface=");
			}
			
			if(line.Contains("string texture="))
			{
				tt = elem_params.get_string(line, "string texture=");
			}	
			
			if(line.Contains("int start_height="))
			{
				startH = elem_params.get_int(line, "int start_height=");
			}	
			
			if(line.Contains("int end_height="))
			{
				endH = elem_params.get_int(line, "int end_height=");
			}	
			
			if(line.Contains("int start_width="))
			{
				startW = elem_params.get_int(line, "int start_width=");
			}	
			
			if(line.Contains("int end_width="))
			{
				endW = elem_params.get_int(line, "int end_width=");
			}	
			
			if(line.Contains("int left_side_height="))
			{
				leftSH = elem_params.get_int(line, "int left_side_height=");
			}	
			
			if(line.Contains("int right_side_height="))
			{
				rightSH = elem_params.get_int(line, "int right_side_height=");
			}		
	
			if(line.Contains("int sphere_mapping="))
			{
				sm = elem_params.get_boolean(line, "int sphere_mapping=");
			}			

            if (line.Contains("int transparency="))
            {
                transparency = elem_params.get_int(line, "int transparency=");
            }

            if (line.Contains("string playfield="))
            {		// Si on trouve une balise pour playfield si multiple ou associé différemment
                pf = elem_params.get_string(line, "string playfield=");
            }				
				
			line = reader.ReadLine();

		}
		
		//Recherche des dragpoints de la forme et des tags end_point find
		
		List<bool> lesbool = new List<bool>();
		
		// Each position line starts a Dragpoint whose smooth and end-point flags come from the
		// lines up to its tag end; the loop stops when a line read at its bottom contains end.
		while(!line.Contains("end"))
		{

			line = reader.ReadLine();
			
			if(line.Contains("vector2d position= ["))
			{

                line = line.Replace("vector2d position= [", string.Empty);
				line = line.Replace("]", string.Empty);
				
				line.Trim();
				
				string x = string.Empty;
				string y = string.Empty;
				
				// After the prefix and bracket are removed, x takes the characters from index 1 to
				// the first comma and y takes the rest; a remaining " 12.5, 40" gives "12.5" and "
				// 40". Without a comma the index runs past the array and throws.
				int i = 1;
				while(line.ToCharArray()[i] != ',')
				{
					x += line.ToCharArray()[i];
					i++;
				}
				
				i++;
				while(i < line.Length)
				{
					y += line.ToCharArray()[i];
					i++;
				}

				x.Trim();
				y.Trim();

				// float.Parse uses the invariant culture, so values such as "12.5" read the same
				// under any locale.
				float xpos = float.Parse(x, System.Globalization.CultureInfo.InvariantCulture);
				float ypos = float.Parse(y, System.Globalization.CultureInfo.InvariantCulture);
				float zpos = 0;	
				
				Dragpoint newpt = new Dragpoint();
				newpt.xPosition = xpos;
				newpt.yPosition = ypos;
				newpt.zPosition = zpos;
		
				line = reader.ReadLine();							
	
				while(!line.Contains("tag end"))
				{
					if(line.Contains("int smooth="))
					{
						newpt.smooth = elem_params.get_boolean(line, "int smooth=");
					}	
					
					if(line.Contains("int mark_as_ramp_end_point="))
					{
						newpt.end_point = elem_params.get_boolean(line, "int mark_as_ramp_end_point=");
					}						
	
					line = reader.ReadLine();
				}
				
				lesdragpts.Add(newpt);
			}

			line = reader.ReadLine();
		}

		// Zero side heights become 0.00001 so extrude_ramp never gets a zero height.
		if(leftSH == 0)
		{
			leftSH = 0.00001f;
		}
		
		if(rightSH == 0)
		{
			rightSH = 0.00001f;
		}

		// With endpoint still zero, the last dragpoint is marked as the end and its index is
		// passed to smoothing; with no points the index is -1 and this throws.
		if(endpoint == 0)
		{
			endpoint = lesdragpts.Count -1;
			lesdragpts[lesdragpts.Count - 1].end_point = true;
		}

		// Transparency 0 sends opacity 1 and 3000 as the last argument; other values send
		// transparency / 10 (5 gives 0.5) and -1.
		Global.Materials.AffectMaterial(_renderer, color, tt, transparency == 0 ? 1 : transparency / 10f, sm, sm ? string.Empty : tt, sm ? tt : string.Empty, 2, 0f, 0.5f, transparency == 0 ? 3000 : -1);

		//Smoothing
		Utils.smooth_points_ramp(startH, endH, endpoint, ref lesdragpts);

		Vector2[] precoord = new Vector2[8];
		Vector3[] lesvertices = new Vector3[8];
		
		List<Dragpoint> lesfinaldragpts = new List<Dragpoint>();

		Quaternion rotinv = new Quaternion();
		Quaternion rotinv2 = new Quaternion();
		
		CombineInstance[] _combine = new CombineInstance[1];
		_combine[0].mesh = Utils.extrude_ramp(gameObject, ref rotinv,  ref rotinv2, startW, endW, leftSH == 0 ? 0.0001f : leftSH, rightSH == 0 ? 0.0001f : rightSH, lesdragpts, profile);
		
		//On loge chaque face de la rampe en les combinant.
		_filter.mesh.CombineMeshes(_combine, true, false);		
		
		//update tangents
		TangentSolver.Solve(_filter.mesh);
		
		float surftop = 0.0f;

		GameObject surfobj = null;
		// Surfaces are searched before walls; the height is the found object's z plus its
		// topheight, and an unknown name leaves the ramp at zero.
		if(surface != string.Empty)
		{
			surfobj = GameObject.Find("TABLE/Surfaces/" + surface);
			if(surfobj != null)
			{
				surftop = surfobj.transform.position.z + ((Surface) surfobj.GetComponent("Surface")).topheight;
			}
			else
			{
				if(surfobj == null)
				{
					surfobj = GameObject.Find("TABLE/Walls/" + surface);
				}
				if(surfobj != null)
				{
					surftop = surfobj.transform.position.z + ((Wall) surfobj.GetComponent("Wall")).topheight;
				}
			}
		}
		
		if(surfobj != null)
		{
			// Translate works in local axes and runs before the final rotation, so the lift is
			// applied in the unrotated frame.
			transform.Translate(new Vector3(0f,surftop,0f));
		}

        gameObject.layer = Utils.assign_layer(pf, true, false, reflected); 

		// Added after the mesh is built so Unity picks the finished mesh from the MeshFilter; the
		// instantiated physics material gives each ramp its own copy.
		MeshCollider _collider = gameObject.AddComponent<MeshCollider>();
		_collider.material = (PhysicMaterial)Instantiate(Resources.Load("PhysicMaterials/Metal") as PhysicMaterial);
		
		//Rotating transform to fit HUP coordinate system
		transform.Rotate(new Vector3(270f, 180f, 0));
			
	}
}
