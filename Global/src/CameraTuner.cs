/*
 * Draws the per-field editor GUI for the StandardCam selected in the camera manager's tree,
 * replacing the base tuner's drawing for known field names. Each call first sets thetype from the
 * selected camera's Type string, then matches the field by name. Name and Type show only for
 * ordinary entries, while position fields show only under the "Custom" or "Default" entries:
 * Custom shows the custom_ fields and Default the plain ones. An edit goes through the tmp[i]
 * string, is written to m_object by reflection, reported through m_valueChangedCB, copied into
 * m_man.Camlist at the camera's id, and then ChangeCamera runs. camposZ and targetposZ carry
 * slider values from one field to the next, so each Z slider's range depends on the others drawn
 * before it.
 */
using System.Reflection;
using UnityEngine;
using System;
using System.Collections.Generic;


public class CameraTuner : BxGenericTuner
{
	/// <summary>
	/// Set in Start; GUIAddField reads its editor tree selection and Camlist, so Start must run
	/// before any field is drawn.
	/// </summary>
	CameraManager m_man;
	/// <summary>
	/// Recomputed from the selection on every GUIAddField call. It picks which Z fields appear: 2
	/// hides PosZ and shows KeepAtDistance, 0 shows TargetPosZ, and any non-zero value shows the
	/// min and max target fields.
	/// </summary>
	public int thetype =0; //0 fixed, 1=updown, 2=scroll
	/// <summary>
	/// Last value of the camera Z slider, stored on every draw; it sets the left end of the target
	/// sliders.
	/// </summary>
	public float camposZ;
	/// <summary>
	/// Last value of a target slider, stored on every draw; it sets the left end of the camera Z
	/// slider.
	/// </summary>
	public float targetposZ;
	FieldInfo selecting;
	// Use this for initialization
	public override void Start ()
	{
		base.Start ();
		// Looks the camera object up by its full hierarchy path.
		m_man = GameObject.Find("CAMERAS/UserCams/Camera").GetComponent<CameraManager>();
	}

	protected override void GUIAddField(MemberInfo inf, int i)
	{
		FieldInfo f = inf as FieldInfo;
		if (f == null)
			return;
		// Requires at least one selected tree node; when the root is selected, no fields are
		// drawn.
		if (m_man.editor.m_tree.m_selection[0] == m_man.editor.m_tree.m_root)
			return;
		// True for both special entries, so position fields appear only under these and Name/Type
		// only elsewhere.
		bool isCustom =  m_man.editor.m_tree.m_selection[0].name == "Custom" ||
						 m_man.editor.m_tree.m_selection[0].name == "Default";

		string val;
		// The selected node's object is read as a StandardCam.
		string type = (m_man.editor.m_tree.m_selection[0].o as StandardCam).Type;
		Dictionary<string, int> typeDict = new Dictionary<string, int> (3) {
			{ "fixed", 0 },
			{ "updown", 1 },
			{ "scroll", 2 }
		};
		int type_val;
		// Maps the type string to 0–2, so "scroll" gives 2. A null or unknown string leaves
		// thetype as it was on the previous call.
		if (type != null && typeDict.TryGetValue (type, out type_val)) {
			switch (type_val) {
			case 0:
				thetype = 0;
				break;
			case 1:
				thetype = 1;
				break;
			case 2:
				thetype = 2;
				break;
			}
		}

		if (f.Name.Equals("Name"))
		{
			if (isCustom)
				return;
			GUILayout.BeginHorizontal();
			GUILayout.Label(f.Name,GUILayout.Width(60));
			val = tmp[i];
			tmp[i] = GUILayout.TextField(val,GUILayout.Width(280));
			// The trailing space keeps a camera from being named exactly "Custom" or "Default",
			// which isCustom would read as the special entries. Typing "Custom" stores "Custom ".
			if (tmp[i] =="Custom" || tmp[i] =="Default")
			{
				tmp[i] += " ";
			}
			if (val != tmp[i])
			{
				f.SetValue(m_object, tmp[i]);
				m_valueChangedCB(m_object, f.Name, tmp[i]);
				
				// Rebuilds the tree so the new name shows, then toggles the edited object in the
				// rebuilt tree.
				m_man.editor.m_tree.BuildGameObjectTree(m_man.Camlist,true);
				m_man.editor.m_tree.ToggleObject(m_object);
			}
			GUILayout.EndHorizontal();
			
			
			return;	
		}
		
		if (f.Name.Equals("Type"))
		{
			if (isCustom)
				return;
			GUILayout.BeginHorizontal();
			GUILayout.Label(f.Name,GUILayout.Width(60));
			val = tmp[i];
			// An unknown type string shows as "fixed" (0). Because new_sel then equals
			// newSelected, nothing is written until the user picks another option.
			int newSelected = 0;
			type = val;
			if (type != null && typeDict.TryGetValue (type, out type_val)) {
				switch (type_val) {
				case 0:
					newSelected = 0;
					break;
				case 1:
					newSelected = 1;
					break;
				case 2:
					newSelected = 2;
					break;
				}
			}
			int new_sel = GUILayout.SelectionGrid(newSelected,new string[] {"fixed", "updown","scroll"},3, "toggle");
			switch (new_sel) {
			case 0:
				tmp [i] = "fixed";
				break;
			case 1:
				tmp [i] = "updown";
				break;
			case 2:
				tmp [i] = "scroll";
				break;
			}
			// Updated on every draw from the grid, so fields drawn later in the same pass use the
			// new choice.
			thetype = new_sel ;
			if (new_sel != newSelected)
			{
				f.SetValue(m_object, tmp[i]);
				m_valueChangedCB(m_object, f.Name, tmp[i]);
				m_man.ChangeCamera((m_object as StandardCam).id,false,(m_object as StandardCam).Custom);
			}
			GUILayout.EndHorizontal();
			return;	
		}
		
		if (f.Name.Equals("PosY") || f.Name.Equals("custom_PosY"))
		{
			if (!isCustom)
				return;
			// Each special entry shows only its own variant of the field.
			if (m_man.editor.m_tree.m_selection[0].name == "Custom" && f.Name.Equals("PosY"))
			{
				return;
			}
			if (m_man.editor.m_tree.m_selection[0].name == "Default" && f.Name.Equals("custom_PosY"))
			{
				return;
			}
			GUILayout.BeginVertical();
			GUILayout.Box("Camera Y Position");
			GUILayout.EndVertical();
			GUILayout.BeginHorizontal();
			val = tmp[i];
			// The slider value is cut to an int and turned back into a string, so the change test
			// fires only when the integer changes; 512.7 becomes "512". float.Parse expects tmp[i]
			// to hold a number.
			tmp[i] = ""+(int)GUILayout.HorizontalSlider(float.Parse(val), 0.0f, 1000.0f,GUILayout.Width(300));
			GUILayout.Label(tmp[i],GUILayout.Width(40));
			if (val != tmp[i])
			{
				f.SetValue(m_object, float.Parse(tmp[i]));
				m_valueChangedCB(m_object, f.Name, tmp[i]);
				if (f.Name.Equals("PosY"))
				{
					// Besides the reflected write, the value is copied into the Camlist entry at
					// the object's id, so id must be a valid Camlist index.
					m_man.Camlist[(m_object as StandardCam).id].PosY = float.Parse(tmp[i]);
				}
				else 
				{
					m_man.Camlist[(m_object as StandardCam).id].custom_PosY = float.Parse(tmp[i]);
				}	
				m_man.ChangeCamera((m_object as StandardCam).id,false,m_man.editor.m_tree.m_selection[0].name == "Custom");
				
				
			}
			GUILayout.EndHorizontal();						
			return;
		}
		
		if (f.Name.Equals("PosZ") || f.Name.Equals("custom_PosZ"))
		{
			// Scroll cameras have no Z position field.
			if (thetype == 2)
				return;
			if (!isCustom)
				return;
			if (m_man.editor.m_tree.m_selection[0].name == "Custom" && f.Name.Equals("PosZ"))
			{
				return;
			}
			if (m_man.editor.m_tree.m_selection[0].name == "Default" && f.Name.Equals("custom_PosZ"))
			{
				return;
			}
			GUILayout.BeginVertical();
			GUILayout.Box("Camera Z Position");
			GUILayout.EndVertical();
			GUILayout.BeginHorizontal();
			val = tmp[i];
			// The left end is the last target position, so with targetposZ = -200 the slider runs
			// from -200 to 1500.
			tmp[i] = ""+(int)GUILayout.HorizontalSlider(float.Parse(val), targetposZ, 1500.0f,GUILayout.Width(300));
			GUILayout.Label(tmp[i],GUILayout.Width(40));
			
			// Stored on every draw, even without a change, because the target sliders read it.
			camposZ = float.Parse(tmp[i]);
			
			if (val != tmp[i])
			{
				f.SetValue(m_object, float.Parse(tmp[i]));
				m_valueChangedCB(m_object, f.Name, tmp[i]);
				if (f.Name.Equals("PosZ"))
				{
					m_man.Camlist[(m_object as StandardCam).id].PosZ = float.Parse(tmp[i]);
				}
				else 
				{
					m_man.Camlist[(m_object as StandardCam).id].custom_PosZ = float.Parse(tmp[i]);
				}	
				m_man.ChangeCamera((m_object as StandardCam).id,false,m_man.editor.m_tree.m_selection[0].name == "Custom");
			}
			GUILayout.EndHorizontal();	
			return;
		}
		
		if (f.Name.Equals("TargetPosZ") || f.Name.Equals("custom_TargetPosZ"))
		{
			if (thetype != 0)
				return;
			if (!isCustom)
				return;
			if (m_man.editor.m_tree.m_selection[0].name == "Custom" && f.Name.Equals("TargetPosZ"))
			{
				return;
			}
			if (m_man.editor.m_tree.m_selection[0].name == "Default" && f.Name.Equals("custom_TargetPosZ"))
			{
				return;
			}

			
			GUILayout.BeginVertical();
			GUILayout.Box("Target Position");
			GUILayout.EndVertical();
			{
				GUILayout.BeginHorizontal();
				val = tmp[i];
				// The left end follows the camera Z: with camposZ 1500 the slider runs from 1499
				// to 0.
				tmp[i] = ""+(int)GUILayout.HorizontalSlider(float.Parse(val), camposZ -1, 0.0f,GUILayout.Width(300));
				GUILayout.Label(tmp[i],GUILayout.Width(40));
				targetposZ = float.Parse(tmp[i]);
			}
			if (val != tmp[i])
			{
				f.SetValue(m_object, float.Parse(tmp[i]));
				m_valueChangedCB(m_object, f.Name, tmp[i]);
				if (f.Name.Equals("TargetPosZ"))
				{
					m_man.Camlist[(m_object as StandardCam).id].TargetPosZ = float.Parse(tmp[i]);
				}
				else 
				{
					m_man.Camlist[(m_object as StandardCam).id].custom_TargetPosZ = float.Parse(tmp[i]);
				}	
				m_man.ChangeCamera((m_object as StandardCam).id,false,m_man.editor.m_tree.m_selection[0].name == "Custom");
								
			}
			
			GUILayout.EndHorizontal();							
			return;
		}
		
		if (f.Name.Equals("TargetMinPosZ") || f.Name.Equals("custom_TargetMinPosZ"))
		{
			// Min and max targets apply only to the updown and scroll types.
			if (thetype == 0)
				return;
			if (!isCustom)
				return;
			if (m_man.editor.m_tree.m_selection[0].name == "Custom" && f.Name.Equals("TargetMinPosZ"))
			{
				return;
			}
			if (m_man.editor.m_tree.m_selection[0].name == "Default" && f.Name.Equals("custom_TargetMinPosZ"))
			{
				return;
			}

			
			GUILayout.BeginVertical();
			GUILayout.Box("Higher Target Position");
			GUILayout.EndVertical();
			GUILayout.BeginHorizontal();
			val = tmp[i];
			tmp[i] = ""+(int)GUILayout.HorizontalSlider(float.Parse(val), camposZ +1, 0.0f,GUILayout.Width(300));
			GUILayout.Label(tmp[i],GUILayout.Width(40));
			targetposZ = float.Parse(tmp[i]);
			if (val != tmp[i])
			{
				f.SetValue(m_object, float.Parse(tmp[i]));
				m_valueChangedCB(m_object, f.Name, tmp[i]);
				if (f.Name.Equals("TargetMinPosZ"))
				{
					m_man.Camlist[(m_object as StandardCam).id].TargetMinPosZ = float.Parse(tmp[i]);
				}
				else 
				{
					m_man.Camlist[(m_object as StandardCam).id].custom_TargetMinPosZ = float.Parse(tmp[i]);
				}	

				// Records that the min target was edited last; the KeepAtDistance branch later
				// passes this flag to ChangeCamera.
				m_man.last_mod_max = false;
				m_man.ChangeCamera((m_object as StandardCam).id,false,m_man.editor.m_tree.m_selection[0].name == "Custom",false);
			}
			
			GUILayout.EndHorizontal();							
			return;
		}
		
		if (f.Name.Equals("TargetMaxPosZ") || f.Name.Equals("custom_TargetMaxPosZ"))
		{
			if (thetype == 0)
				return;
			if (!isCustom)
				return;
			if (m_man.editor.m_tree.m_selection[0].name == "Custom" && f.Name.Equals("TargetMaxPosZ"))
			{
				return;
			}
			if (m_man.editor.m_tree.m_selection[0].name == "Default" && f.Name.Equals("custom_TargetMaxPosZ"))
			{
				return;
			}
			GUILayout.BeginVertical();
			
			GUILayout.Box("Lower Target position");

			
			
			GUILayout.EndVertical();
			GUILayout.BeginHorizontal();
			val = tmp[i];
			tmp[i] = ""+(int)GUILayout.HorizontalSlider(float.Parse(val), camposZ +1, 0.0f,GUILayout.Width(300));
			GUILayout.Label(tmp[i],GUILayout.Width(40));
			targetposZ = float.Parse(tmp[i]);
			if (val != tmp[i])
			{
				f.SetValue(m_object, float.Parse(tmp[i]));
				m_valueChangedCB(m_object, f.Name, tmp[i]);
				if (f.Name.Equals("TargetMaxPosZ"))
				{
					m_man.Camlist[(m_object as StandardCam).id].TargetMaxPosZ = float.Parse(tmp[i]);
				}
				else 
				{
					m_man.Camlist[(m_object as StandardCam).id].custom_TargetMaxPosZ = float.Parse(tmp[i]);
				}
				// Records that the max target was edited last.
				m_man.last_mod_max = true;
				m_man.ChangeCamera((m_object as StandardCam).id,false,m_man.editor.m_tree.m_selection[0].name == "Custom");
			}
			
			GUILayout.EndHorizontal();							
			return;
		}

		if (f.Name.Equals("KeepAtDistance") || f.Name.Equals("custom_KeepAtDistance"))
		{
			// Shown only for scroll cameras.
			if (thetype != 2)
				return;
			if (!isCustom)
				return;
			if (m_man.editor.m_tree.m_selection[0].name == "Custom" && f.Name.Equals("KeepAtDistance"))
			{
				return;
			}
			if (m_man.editor.m_tree.m_selection[0].name == "Default" && f.Name.Equals("custom_KeepAtDistance"))
			{
				return;
			}
			GUILayout.BeginVertical();
			GUILayout.Box("Keep Camera At Distance");
			GUILayout.EndVertical();
			GUILayout.BeginHorizontal();
			val = tmp[i];
			tmp[i] = ""+(int)GUILayout.HorizontalSlider(float.Parse(val), 0f, 1000,GUILayout.Width(300));
			GUILayout.Label(tmp[i],GUILayout.Width(40));
			if (val != tmp[i])
			{
				f.SetValue(m_object, float.Parse(tmp[i]));
				m_valueChangedCB(m_object, f.Name, tmp[i]);
				if (f.Name.Equals("KeepAtDistance"))
				{
					m_man.Camlist[(m_object as StandardCam).id].KeepAtDistance = float.Parse(tmp[i]);
				}
				else 
				{
					m_man.Camlist[(m_object as StandardCam).id].custom_KeepAtDistance = float.Parse(tmp[i]);
				}
				// Passes whichever of min or max was edited last, as recorded by those branches.
				m_man.ChangeCamera((m_object as StandardCam).id,false,m_man.editor.m_tree.m_selection[0].name == "Custom",m_man.last_mod_max);
			}
			
			GUILayout.EndHorizontal();							
			return;
		}
		// These fields are never drawn.
		if (f.Name.Equals("id") ||  f.Name.Equals("Custom")|| f.Name.Equals("Standard"))
		{
			return;
		}
		
		// Any field not matched above falls back to the base tuner's drawing.
		base.GUIAddField(f, i);

	}
}
