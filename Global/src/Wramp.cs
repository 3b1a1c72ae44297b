/*
 * Builds a wire ramp from a text description. read parses the header settings and the point list,
 * sets the point heights, and extrudes two rods plus any flagged guides into one rendered mesh on
 * a child named wire. It places ring models at points with a ring type and extrudes a separate
 * half-pipe mesh that becomes this object's MeshCollider. It also copies optional start and end
 * models from objects under MODELS. Finally it lifts the ramp by a named surface or wall's top
 * height and rotates the whole assembly. Steps that read the second-to-last point (last ring, end
 * model) need at least two points.
 */
using UnityEngine;
using System.Collections.Generic;
using Table_Outliner_3D;

public class Wramp : MonoBehaviour {
	
	/// <summary>
	/// read creates wire as a child holding the combined rod and guide mesh. start and end are set
	/// only when a start or end model name was read, and they become null if that model is not
	/// found.
	/// </summary>
	public GameObject wire, start, end;
	/// <summary>
	/// Header values kept after read: tt is the texture name, surface the surface or wall the ramp
	/// sits on, modlS and modlE the start and end model names, and pf the playfield name used for
	/// layer assignment.
	/// </summary>
	public string tt;
	public Color color;
	public string surface = string.Empty;
	public string modlS = string.Empty;
	public string modlE = string.Empty;
	public string pf = string.Empty;
	
	/// <summary>
	/// reflected and pf choose the layer of every built object, and startH and endH go with
	/// endpoint to the height smoothing.
	/// </summary>
	bool reflected;
	int startH;
	int endH;
	/// <summary>
	/// endpoint is assigned only from the point count, and only while it is still 0, so a second
	/// read on the same component keeps the earlier index.
	/// </summary>
	int endpoint;
	/// <summary>
	/// PhWire is the half-pipe mesh used for collision only.
	/// </summary>
	Mesh PhWire;
	
	#region READ
	public void read(System.IO.StreamReader reader) {
		wire = new GameObject();
		// Component.name renames this GameObject. The first line must be the name line, since a
		// null line at end of stream would throw here.
		name = reader.ReadLine().Replace("wstring name=", string.Empty).Trim(); //player a besoin du nom pour remonter toutes les couleurs à chaque rechargement de table
		wire.name = "wire";
		wire.transform.parent = transform;
		
		MeshFilter wire_filter = wire.AddComponent<MeshFilter>();
		MeshRenderer wire_rendered = wire.AddComponent<MeshRenderer>();
		wire_filter.mesh = new Mesh();
		wire_filter.mesh.name = "wire";
		wire_filter.mesh.Clear();
				
		string s = reader.ReadLine();

		List<Dragpoint> arraydragpoint = new List<Dragpoint>();
		// tt and surface are cleared before parsing, but modlS, modlE and pf are not, so a header
		// without those keys keeps values from an earlier read.
		tt = string.Empty;
		surface = string.Empty;

		List<CombineInstance> first_part = new List<CombineInstance>(); //rods + rails
		List<GameObject> rings = new List<GameObject>(); //rings
		List<Dragpoint> redragpoint = new List<Dragpoint>();

		// Every header line is tested against every key until the ramp_point chunk starts. The
		// marker must exist, because ReadLine returns null at end of stream and Contains would
		// then throw.
		while (!s.Contains("chunklist ramp_point")) {
			// The key includes the first two hex digits, so get_color reads the next six as blue,
			// green, red. For example, 'FF8000' gives red 0, green 128/256 = 0.5 and blue 255/256
			// ≈ 0.996.
			if (s.Contains("color color=0x00"))
				color = elem_params.get_color(s, "color color=0x00"); // BLue Green Red
			// get_boolean returns false only when the key is followed by 0, so 1 or any other
			// value reads as true.
			if (s.Contains("int reflects_off_playfield="))
				reflected = elem_params.get_boolean(s, "int reflects_off_playfield=");
			if (s.Contains("string surface="))
				surface = elem_params.get_string(s, "\t\tstring surface=");
			if (s.Contains("string texture="))
				tt = elem_params.get_string(s, "string texture="); 
			// get_int keeps the characters up to the first space after the key, so '120 ' gives
			// 120. A non-numeric value makes int.Parse throw.
			if (s.Contains("int start_height="))
				startH = elem_params.get_int(s, "int start_height=");
			if (s.Contains("int end_height="))
				endH = elem_params.get_int(s, "int end_height=");
			if (s.Contains("string start_model="))
				modlS = elem_params.get_string(s,"string start_model=");
			if (s.Contains("string end_model="))
				modlE = elem_params.get_string(s,"string end_model=");
			if (s.Contains("string playfield="))
				pf = elem_params.get_string(s,"string playfield=");
			
			s = reader.ReadLine();
		}

		List<bool> bol = new List<bool>();
		// Each pass reads one line at the top and one at the bottom. Only the top line is checked
		// for a position; the bottom line is only tested for 'end', which stops the loop.
		while (!s.Contains("end")) {
			s = reader.ReadLine();
		
			// The prefix and bracket are removed, the first character is skipped, and the text is
			// split at the first comma. For example, ' 12.5, 30 ' gives '12.5' and ' 30 ', which
			// float.Parse accepts with surrounding spaces, using the current culture's decimal
			// separator.
			if (s.Contains("vector2d position= [")) {
				s = s.Replace("vector2d position= [", string.Empty);
				s = s.Replace("]", string.Empty);
				s.Trim();
				string n1 = string.Empty, n2 = string.Empty;
				int i = 1;
				while (s.ToCharArray()[i] != ',') {
					n1 += s.ToCharArray()[i];
					i++;
				}
				i++;
				for (; i<s.Length; i++)
					n2 += s.ToCharArray()[i];
				n1.Trim();
				n2.Trim();
				float x = float.Parse(n1);
				float y = float.Parse(n2);
				float z = 0;
				
				Dragpoint point = new Dragpoint();
				point.xPosition = x;
				point.yPosition = y;
				point.zPosition = z; //recalculated after
				
				s = reader.ReadLine();
				// Point properties are read until the point's 'tag end' line. Guide flags are true
				// unless their value is 0, and ring_type is an integer where only values above 0
				// produce a ring.
				while (!s.Contains("tag end")) {
					if (s.Contains("int smooth="))
						point.smooth = elem_params.get_boolean(s, "int smooth=");
					if (s.Contains("int left_guide="))
						point.left_guide = elem_params.get_boolean(s, "int left_guide=");
					if (s.Contains("int left_upper_guide="))
						point.left_upper_guide = elem_params.get_boolean(s, "int left_upper_guide=");
					if (s.Contains("int right_guide="))
						point.right_guide = elem_params.get_boolean(s, "int right_guide=");
					if (s.Contains("int right_upper_guide="))
						point.right_upper_guide = elem_params.get_boolean(s, "int right_upper_guide=");

					if (s.Contains("int top_wire="))
						point.top_guide = elem_params.get_boolean(s, "int top_wire=");
					if (s.Contains("int mark_as_ramp_end_point=")) {
						point.end_point = elem_params.get_boolean(s, "int mark_as_ramp_end_point=");
					}
					if (s.Contains("int ring_type=")) {
						point.ringtype = elem_params.get_int(s, "int ring_type=");
					}
					s = reader.ReadLine();
				}
				redragpoint.Add(point);
			}
			s = reader.ReadLine();
		}
		//end point
		if (endpoint == 0) {
        	// With 7 points this sets endpoint to 6 and marks point 6 as an end point, whatever
        	// points the file marked. An empty point list makes the index -1 and throws.
        	endpoint = redragpoint.Count-1;
			redragpoint[redragpoint.Count-1].end_point = true;
		}
	
		// The wire material is set here, before the rings and the start and end models copy it
		// from wire_rendered.material.
		Global.Materials.AffectMaterial(wire_rendered, color, name, 1, true, string.Empty, tt,0,transform.position.y,0,-1);

		//interpolate height
		Utils.smooth_points_ramp(startH, endH, endpoint, ref redragpoint);

		// ROD
		Vector2[] section = new Vector2[1];
		// section and normal are passed by ref, so each circle call replaces them before the next
		// extrusion. The height smoothing just above runs first, so every extrusion, ring and end
		// model reads the smoothed points.
		Vector3[] normal = new Vector3[1];
		arraydragpoint = new List<Dragpoint>();
		// The two rods use the same first and third arguments and opposite second arguments (11
		// and -11), and each runs along every point.
		Utils.create_circle_ramp(2f, 11f, -2f, ref section, ref normal);
		
		Quaternion rot; rot = new Quaternion();
		Quaternion invrot; invrot = new Quaternion();
		CombineInstance rod = new CombineInstance();
		// extrude_wire takes rot and invrot by ref, so it can leave values in them for any later
		// call sharing them.
		rod.mesh = Utils.extrude_wire(gameObject, ref rot, ref invrot, section, normal, redragpoint, false);
		first_part.Add(rod);
		
		// ROD 2
		Utils.create_circle_ramp(2f, -11f, -2f, ref section, ref normal);
		rot = new Quaternion();
		invrot = new Quaternion();
		// Rod 2 gets its own rot2, which is kept to orient the start model later.
		Quaternion rot2; rot2 = new Quaternion();
		Quaternion invrot2; invrot2 = new Quaternion();
		CombineInstance rod2 = new CombineInstance();
		rod2.mesh = Utils.extrude_wire(gameObject, ref rot2, ref invrot2, section, normal, redragpoint, false);	
		first_part.Add(rod2);
		
		// GUIDES
		// LEFT
		Utils.create_circle_ramp(2f, 17f, 11f, ref section, ref normal);
		// Each run of consecutive left_guide points becomes one guide, plus the first unflagged
		// point after it. For example, with 7 points and flags on 2, 3 and 4, the guide spans
		// points 2 to 5. A run ending on the last point gets no extra point, and a single-point
		// list draws nothing.
		for (int i=0; i<redragpoint.Count; i++) {
			if (redragpoint[i].left_guide) {
				int j = i;
				arraydragpoint = new List<Dragpoint>();
				// i and j start equal and advance together, so j < Count also keeps redragpoint[i]
				// in range. Setting j to Count ends the run.
				while (j < redragpoint.Count) {
					if (redragpoint[i].left_guide) {
						arraydragpoint.Add(redragpoint[i]);	
						j++;
						i++;
					} else 
						j = redragpoint.Count;
				}
				if (i < redragpoint.Count)
					arraydragpoint.Add(redragpoint[i]);
				//connect rod
				if (arraydragpoint.Count > 1) {
					rot = new Quaternion();
					invrot = new Quaternion();
					CombineInstance rod3 = new CombineInstance();
					rod3.mesh = Utils.extrude_wire(gameObject, ref rot, ref invrot, section, normal, arraydragpoint, false);
					first_part.Add(rod3);
				}
			}
		}
		// LEFT UPPER
		Utils.create_circle_ramp(2f, 11f, 24f, ref section, ref normal);
		// Same run rule as the left guide, applied to left_upper_guide with the section built just
		// above.
		for (int i=0; i<redragpoint.Count; i++) {
			if (redragpoint[i].left_upper_guide) {
				int j = i;
				arraydragpoint = new List<Dragpoint>();
				while (j < redragpoint.Count) {
					if (redragpoint[i].left_upper_guide) {
						arraydragpoint.Add(redragpoint[i]);	
						j++;
						i++;
					} else 
						j = redragpoint.Count;
				}
				if (i < redragpoint.Count)
					arraydragpoint.Add(redragpoint[i]);
				if (arraydragpoint.Count > 1) {
					rot = new Quaternion();
					invrot = new Quaternion();
					CombineInstance rod3 = new CombineInstance();
					rod3.mesh = Utils.extrude_wire(gameObject, ref rot, ref invrot, section, normal, arraydragpoint, false);
					first_part.Add(rod3);
				}
			}
		}
		// RIGHT
		Utils.create_circle_ramp(2f, -17f, 11f, ref section, ref normal);
		// The right guide mirrors the left one: its section differs only in the sign of the second
		// argument (-17 against 17).
		for (int i=0; i<redragpoint.Count; i++) {
			if (redragpoint[i].right_guide) {
				int j = i;
				arraydragpoint = new List<Dragpoint>();
				while (j < redragpoint.Count) {
					if (redragpoint[i].right_guide) {
						arraydragpoint.Add(redragpoint[i]);	
						j++;
						i++;
					} else 
						j = redragpoint.Count;
				}
				if (i < redragpoint.Count)
					arraydragpoint.Add(redragpoint[i]);
				if (arraydragpoint.Count > 1) {
					rot = new Quaternion();
					invrot = new Quaternion();
					CombineInstance rod3 = new CombineInstance();
					rod3.mesh = Utils.extrude_wire(gameObject, ref rot, ref invrot, section, normal, arraydragpoint, false);
					first_part.Add(rod3);
				}
			}
		}
		// RIGHT UPPER
		Utils.create_circle_ramp(2f, -11f, 24f, ref section, ref normal);
		// The right upper guide mirrors the left upper one, with second argument -11 against 11.
		for (int i=0; i<redragpoint.Count; i++) {
			if (redragpoint[i].right_upper_guide) {
				int j = i;
				arraydragpoint = new List<Dragpoint>();
				while (j < redragpoint.Count) {
					if (redragpoint[i].right_upper_guide) {
						arraydragpoint.Add(redragpoint[i]);	
						j++;
						i++;
					} else 
						j = redragpoint.Count;
				}
				if (i < redragpoint.Count)
					arraydragpoint.Add(redragpoint[i]);
				if (arraydragpoint.Count > 1) {
					rot = new Quaternion();
					invrot = new Quaternion();
					CombineInstance rod3 = new CombineInstance();
					rod3.mesh = Utils.extrude_wire(gameObject, ref rot, ref invrot, section, normal, arraydragpoint, false);
					first_part.Add(rod3);
				}
			}
		}
		// TOP 
		Utils.create_circle_ramp(1.5f, 0f, 30f, ref section, ref normal);
		// Top guides use a first argument of 1.5 instead of 2 and a second argument of 0.
		for (int i=0; i<redragpoint.Count; i++) {
			if (redragpoint[i].top_guide) {
				int j = i;
				arraydragpoint = new List<Dragpoint>();
				while (j < redragpoint.Count) {
					if (redragpoint[i].top_guide) {
						arraydragpoint.Add(redragpoint[i]);	
						j++;
						i++;
					} else 
						j = redragpoint.Count;
				}
				if (i < redragpoint.Count)
					arraydragpoint.Add(redragpoint[i]);
				if (arraydragpoint.Count > 1) {
					rot = new Quaternion();
					invrot = new Quaternion();
					CombineInstance rod3 = new CombineInstance();
					rod3.mesh = Utils.extrude_wire(gameObject, ref rot, ref invrot, section, normal, arraydragpoint, false);
					first_part.Add(rod3);
				}
			}
		};

		// RINGS
		for (int i = 0; i < redragpoint.Count; i++) {
			// A type below 10 is padded with a zero: type 3 loads
			// wirering03.fpm.grab/wirering03.ms3d, and type 12 loads
			// wirering12.fpm.grab/wirering12.ms3d, under libs/MODELS beside the data folder.
			if (redragpoint[i].ringtype > 0) {
				GameObject ring = new GameObject("ring" + i);
				MeshFilter mesh_ring = ring.AddComponent<MeshFilter>();
				MeshRenderer rend_ring = ring.AddComponent<MeshRenderer>();
				msModel ms3d_ring = ring.AddComponent<msModel>(); 		
				if (redragpoint[i].ringtype>9) {
					ms3d_ring.creation(Application.dataPath + "/../libs/MODELS/wirering" + redragpoint[i].ringtype + ".fpm.grab/wirering" + redragpoint[i].ringtype + ".ms3d", "ring" + redragpoint[i].ringtype, ring);
				} else {
					ms3d_ring.creation(Application.dataPath + "/../libs/MODELS/wirering0" + redragpoint[i].ringtype + ".fpm.grab/wirering0" + redragpoint[i].ringtype + ".ms3d", "ring" + redragpoint[i].ringtype, ring);
				}
				
				// wire's parent is this transform, so rings are siblings of wire, move with this
				// object, and use its material.
				ring.transform.parent = wire.transform.parent;
				rend_ring.material = wire_rendered.material;
				
				ring.transform.position = new Vector3 (redragpoint[i].xPosition, redragpoint[i].yPosition, redragpoint[i].zPosition);
				// A ring faces the next point and is later turned 180 degrees about its Y axis.
				// The last ring faces the previous point and is not turned, so every ring ends
				// facing back along the ramp.
				if (i < redragpoint.Count-1)
					ring.transform.LookAt(new Vector3(redragpoint[i+1].xPosition, redragpoint[i+1].yPosition, redragpoint[i+1].zPosition),- Vector3.forward);
				else
					ring.transform.LookAt(new Vector3(redragpoint[redragpoint.Count-2].xPosition, redragpoint[redragpoint.Count-2].yPosition, redragpoint[redragpoint.Count-2].zPosition),-Vector3.forward);
				// Translate works in the ring's own axes, here 12 units down its local Y.
				ring.transform.Translate(new Vector3(0, -12.0f, 0));
				if (i < redragpoint.Count-1)
					ring.transform.Rotate(new Vector3(0, 180.0f, 0));
				ring.layer = Utils.assign_layer(pf,true,false,reflected);
				rings.Add(ring);
			}
		}
		
		// useMatrices is false, so the unset CombineInstance transforms are ignored and the
		// vertices stay as extruded. Merging gives one submesh for the single material.
		wire_filter.mesh.CombineMeshes(first_part.ToArray(), true, false);
		
		// Tangents are solved on the finished mesh, after all parts are merged.
		TangentSolver.Solve(wire_filter.mesh);

		// HALFPIPE
		rot = new Quaternion();
		invrot = new Quaternion();
		List<CombineInstance> halfpipe = new List<CombineInstance>();
		
		List<Dragpoint> piecepoint= null;
		// Each segment from point i to i+1 gets a base section (last argument 0) plus one more per
		// guide flag on point i: right 1, right upper 2, left upper 3, left 4. With fewer than two
		// points the loop does not run and PhWire stays empty.
		for (int i = 0; i < redragpoint.Count-1; i++) {
			Utils.create_circle_section(18f, 0f, 10f, ref section, ref normal, 0);
			piecepoint = new List<Dragpoint>();
			piecepoint.Add(redragpoint[i]);
			piecepoint.Add(redragpoint[i+1]);
			// CombineInstance is a struct, so each Add stores a copy. Reassigning
			// halfpipepart.mesh for a rail leaves earlier entries unchanged.
			CombineInstance halfpipepart = new CombineInstance();
			halfpipepart.mesh = Utils.extrude_wire(gameObject, ref rot, ref invrot, section, normal, piecepoint, false);
			halfpipe.Add(halfpipepart);
			
			//rail right
			if (redragpoint[i].right_guide) {
				Utils.create_circle_section(18f, 0f, 10f, ref section, ref normal, 1);
				halfpipepart.mesh = Utils.extrude_wire(gameObject, ref rot, ref invrot, section, normal, piecepoint, false);
				halfpipe.Add(halfpipepart);			
			}
			
			//top rail
			if (redragpoint[i].right_upper_guide) {
				Utils.create_circle_section(18f, 0f, 10f, ref section, ref normal, 2);
				halfpipepart.mesh = Utils.extrude_wire(gameObject, ref rot, ref invrot, section, normal, piecepoint, false);
				halfpipe.Add(halfpipepart);			
			}

			//top left rail
			if (redragpoint[i].left_upper_guide) {
				Utils.create_circle_section(18f, 0f, 10f, ref section, ref normal, 3);
				halfpipepart.mesh = Utils.extrude_wire(gameObject, ref rot, ref invrot, section, normal, piecepoint, false);
				halfpipe.Add(halfpipepart);			
			}			
			
			//left rail
			if (redragpoint[i].left_guide) {			
				Utils.create_circle_section(18f, 0f, 10f, ref section, ref normal, 4);
				halfpipepart.mesh = Utils.extrude_wire(gameObject, ref rot, ref invrot, section, normal, piecepoint, false);
				halfpipe.Add(halfpipepart);			
			}
		}
		// PhWire is built from the half-pipe parts, not the rods, and only the collider uses it.
		PhWire = new Mesh();
		PhWire.name = "PhWire";
		PhWire.CombineMeshes(halfpipe.ToArray(), true, false);		
		
		// The start model is copied from the object at MODELS/ plus the name. If none is found,
		// start becomes null and only a log line is written.
		if (modlS != string.Empty) {
			GameObject modelS = GameObject.Find("MODELS/" + modlS);
			start = modelS != null ? (GameObject)Instantiate(modelS) : null;
			if (start != null) {
				start.name = "start";
				start.layer = Utils.assign_layer(pf,true,false,reflected);
				start.transform.parent = gameObject.transform;
				start.renderer.enabled = true;
                start.renderer.material = wire_rendered.material;
                // The start model is placed at the first point, oriented from rot2 as left by the
                // rod 2 extrusion, then turned 180 degrees about Y and Z.
                start.transform.position = redragpoint[0].ToVector3();
                start.transform.rotation = rot2;
                start.transform.Rotate(new Vector3(0, 180f, 180f));
                // MeshFilter.mesh gives this copy its own mesh instance, so SetPivot's changes do
                // not reach the template's shared mesh.
                MeshFilter mscoin = (MeshFilter)start.GetComponent("MeshFilter");
                SetPivot b = new SetPivot(mscoin.mesh, 0f, -1.0f, 0.0f, false);
				start.transform.Translate(new Vector3(0, -26.0f, 0));
				// DestroyImmediate removes old colliders before the new MeshCollider is added.
				// Destroy would wait until the end of the frame.
				if (start.GetComponent<MeshCollider>() != null)
					DestroyImmediate(start.GetComponent<MeshCollider>());
				if (start.GetComponent<BoxCollider>() != null)
					DestroyImmediate(start.GetComponent<BoxCollider>());
				if (start.GetComponent<SphereCollider>() != null)
					DestroyImmediate(start.GetComponent<SphereCollider>());
				MeshCollider phstart = start.AddComponent<MeshCollider>();
				// Each collider gets its own copy of the Metal physic material. The asset must
				// exist in a Resources folder, since a null load cannot be instantiated.
				phstart.material = (PhysicMaterial)Instantiate(Resources.Load("PhysicMaterials/Metal") as PhysicMaterial);
			} else {
				Utils.U3DP_Debug(Utils.DebugType.Log, modlS + " est null", 10);
            }
		}

		// The end model follows the same steps at the last point, but it faces the second-to-last
		// point instead of using rot2 and gets no extra 180 degree turn.
		if (modlE != string.Empty) {
			GameObject modelE = GameObject.Find("MODELS/" + modlE);
			end = modelE != null ? (GameObject)Instantiate(modelE) : null;
			if (end != null) {
				end.name = "end";
				end.layer = Utils.assign_layer(pf,true,false,reflected);
				end.transform.parent = gameObject.transform;
				end.renderer.enabled = true;
                end.renderer.material = wire_rendered.material;
                end.transform.position = redragpoint[redragpoint.Count - 1].ToVector3();
                end.transform.LookAt(redragpoint[redragpoint.Count - 2].ToVector3(), -Vector3.forward);
                MeshFilter mscoin = (MeshFilter)end.GetComponent("MeshFilter");
                SetPivot b = new SetPivot(mscoin.mesh, 0f, -1.0f, 0.0f, false);
				end.transform.Translate(new Vector3(0, -26.0f, 0));
				if (end.GetComponent<MeshCollider>() != null)
					DestroyImmediate(end.GetComponent<MeshCollider>());
				if (end.GetComponent<BoxCollider>() != null)
					DestroyImmediate(end.GetComponent<BoxCollider>());
				if (end.GetComponent<SphereCollider>() != null)
					DestroyImmediate(end.GetComponent<SphereCollider>());
				MeshCollider phend = end.AddComponent<MeshCollider>();
				phend.material = (PhysicMaterial)Instantiate(Resources.Load("PhysicMaterials/Metal") as PhysicMaterial);
			} else {
				Utils.U3DP_Debug(Utils.DebugType.Log, modlE + " est null", 10);
            }
		}

		// surface 
		float surftop = 0;
		// Surfaces are searched before Walls. surftop is the found object's z plus its topheight:
		// z 5 and topheight 20 give 25. The object needs the matching Surface or Wall component,
		// or reading topheight throws. If nothing is found, surftop stays 0.
		GameObject cursurf = null;
		if (surface != string.Empty) {
			cursurf = GameObject.Find("TABLE/Surfaces/" + surface);
			if (cursurf != null) //playfield becomes wall
				surftop = cursurf.transform.position.z + ((Surface)cursurf.GetComponent("Surface")).topheight;
            else {
                if (cursurf == null)
                    cursurf = GameObject.Find("TABLE/Walls/" + surface);
				if (cursurf != null)
					surftop = cursurf.transform.position.z + ((Wall)cursurf.GetComponent("Wall")).topheight;
            }
		}
		// The lift is applied along local Y, before the final rotation below.
		if (cursurf != null)
			transform.Translate(new Vector3(0.0f, surftop, 0.0f));			
		// The ramp, rings and end models all take their layer from the same pf and reflected
		// values.
		gameObject.layer = Utils.assign_layer(pf,true,false,reflected);

		// The collider uses PhWire, which no renderer shows, with its own Metal material copy.
		MeshCollider ph = gameObject.AddComponent<MeshCollider>();
		ph.material = (PhysicMaterial)Instantiate(Resources.Load("PhysicMaterials/Metal") as PhysicMaterial);
		ph.sharedMesh = PhWire;
		// The rotation comes last so it turns the whole assembly, including the wire child, rings
		// and end models, as one unit.
		transform.Rotate(new Vector3(270.0f, 180.0f, 0.0f));
	}
	#endregion
}
