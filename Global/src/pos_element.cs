/*
 * Places an imported element by its pos and offset, adding the top height of a named surface or
 * wall. get_surf_or_wall finds that object and stores the height in surftop. position and
 * position_Lamp use it only when a match is found. Awake adds an ImporterParams component and
 * keeps it in m_importerParams.
 */
using UnityEngine;
using Table_Outliner_3D;

public class pos_element : MonoBehaviour {
	#region VARIABLES
	public int rotation;
	public string surface = string.Empty;
	public string modl_str = string.Empty;
    public bool sfplayfield;
	public float offset;
	public int width;
	public int height;
	public GameObject modl;
	public Vector3 pos;
	public float surftop;
	public bool reflected;
	public bool lighted;
	
	public ImporterParams m_importerParams;
	#endregion
	
	void Awake() {
		m_importerParams = gameObject.AddComponent<ImporterParams>();
	}
	
	public GameObject get_surf_or_wall(string s) {
		//find surface or wall
		GameObject curobj = null;
		// Surfaces are searched before Walls. If the name is empty or nothing matches, the method
		// returns null and surftop keeps its earlier value.
		if (s != string.Empty) {
			curobj = GameObject.Find("TABLE/Surfaces/" + s);
			if (curobj != null)
				surftop = curobj.transform.position.z + ((Surface)curobj.GetComponent("Surface")).topheight;
			else {
                if (curobj == null)
                    curobj = GameObject.Find("TABLE/Walls/" + s);
                if (curobj != null)
                    surftop = curobj.transform.position.z + ((Wall)curobj.GetComponent("Wall")).topheight;
            }
		}	
		return curobj;
	}
	
	public void position(float original_posy) {
		// pos.x is negated and pos.y becomes world Z. For example, pos (100, 50) with
		// original_posy 2, offset 1 and surftop 25 gives (-100, 28, 50).
		if (get_surf_or_wall(surface)!= null)
			transform.position = new Vector3(-pos.x, original_posy +  surftop + offset, pos.y); // for hc scene 5 corr global scale
		else
			transform.position = new Vector3(-pos.x, original_posy + offset, pos.y);
	}
	
	public void position_Lamp() {
		if (get_surf_or_wall(surface) != null)
			transform.Translate(new Vector3(0, 0, surftop + offset));
		else
			transform.Translate(new Vector3(0, 0, offset ));
	}
	
	public void position_round_rubber() {
		//trigger_circle_rubber
		get_surf_or_wall(surface);
		transform.Rotate(new Vector3(0, 0, 180f));
		transform.position = new Vector3(pos.x, pos.y, 2f + offset + surftop);
	}	
}
