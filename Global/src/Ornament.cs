/*
 * Builds one ornament from a text block: each line up to "tag end" is matched against known keys
 * to fill the fields, then a clone of the named object under MODELS lends its mesh to this object.
 * The clone's first child, if any, is kept as a mask, which changes both the vertical placement
 * and the last material argument. After placement, material and layer are set, the clone is
 * destroyed. An FP_Ornament marker carrying the ornamental flag is added whether or not the model
 * was found.
 */
using System;
using System.IO;
using UnityEngine;

public class Ornament : pos_element
{
    protected string texture = String.Empty;
    public string pf = string.Empty;
    public GameObject mask;
    public Color color;
    public bool ornemental;
    public bool sm;

    private void Start()
    {

    }
    
    public void read(StreamReader reader)
    {
        string line = reader.ReadLine();
        // The block must end with a line containing "tag end" before the stream does; at end of
        // stream ReadLine returns null and Contains would throw. Each line is tested against every
        // key, not just the first one that matches.
        while(!line.Contains("tag end"))
        {
            if(line.Contains("wstring name="))
            {
                this.name = m_importerParams.Parse(elem_params.get_string(line, "wstring name="));
            }
            
            if(line.Contains("vector2d position= ["))
            {
                this.pos = elem_params.get_position(line, "vector2d position= [");
            }
            
            if(line.Contains("string model="))
            {
                this.modl_str = elem_params.get_string(line, "string model=");
            }
            
            if(line.Contains("string surface="))
            {
                this.surface = elem_params.get_string(line, "		string surface=");
            }
            
            if(line.Contains("		string texture="))
            {
                this.texture = elem_params.get_string(line, "		string texture=");                 
            }
            
            if(line.Contains("int sphere_mapping="))
            {
                this.sm = elem_params.get_boolean(line, "int sphere_mapping=");
            }
            
            if(line.Contains("int mask_as_ornamental="))
            {
                this.ornemental = elem_params.get_boolean(line, "int mask_as_ornamental=");   
            }
            
            if(line.Contains("int reflects_off_playfield="))
            {
                this.reflected = elem_params.get_boolean(line, "int reflects_off_playfield=");   
            }
            
            if(line.Contains("color color=0x00"))
            {
                this.color = elem_params.get_color(line, "color color=0x00");
            }
            
            if(line.Contains("int rotation="))
            {
                this.rotation = elem_params.get_int(line, "int rotation=");
            }
            
            if(line.Contains("int offset="))
            {
                this.offset = elem_params.get_int(line, "int offset=");
            }
            
            if(line.Contains("string playfield="))
            {
                pf = elem_params.get_string(line, "string playfield=");
            }
            
            line = reader.ReadLine();
        }      
        
        // The source is looked up by hierarchy path under MODELS; when it is missing the clone
        // step is skipped and only a log message is written below.
        if(GameObject.Find("MODELS/" + this.modl_str) != null)
        {
            this.modl = (GameObject) GameObject.Instantiate(GameObject.Find("MODELS/" + this.modl_str));
        }
        
        if(this.modl == null)
        {
            Utils.U3DP_Debug(Utils.DebugType.Log, "model " + this.modl_str + " can not be found", 10);
        }
        else
        {
            modl.transform.parent = this.transform;
            modl.name = this.name;
            MeshFilter filter = gameObject.AddComponent<MeshFilter>();
            filter.mesh = ((MeshFilter) modl.GetComponent("MeshFilter")).mesh;
            this.transform.parent = GameObject.Find("TABLE/Ornaments").transform;
            MeshRenderer render = gameObject.AddComponent<MeshRenderer>();
            render.enabled = true;		
            // A parsed rotation of 90, for example, gives a turn of (0, 270, 180).
            this.transform.Rotate(new Vector3(0, this.rotation + 180, 180));


            if(modl.transform.childCount > 0)
            {
                this.mask = modl.transform.GetChild(0).gameObject;            
            }

            // The mask is moved under this object before the clone is destroyed, which keeps it
            // alive. With a clone local y of 3, the ornament is positioned at -3 and the mask is
            // moved down by 6.1.
            if(this.mask != null)
            {
                this.offset = 0;
                this.position(-modl.transform.localPosition.y);	
                this.mask.transform.parent = this.gameObject.transform;
                this.mask.transform.Translate(new Vector3(0, -modl.transform.localPosition.y * 2 - 0.1f, 0));
                MeshRenderer maskRender = (MeshRenderer)mask.GetComponent("MeshRenderer");
                // With sphere mapping on, the texture is passed as the seventh argument and the
                // sixth is empty. The height is passed rounded after scaling by ten, so y 1.26
                // gives 13.
                Global.Materials.AffectMaterial(render, color, this.name, 1, sm, sm ? string.Empty : texture, sm ? texture : string.Empty, 2, Mathf.RoundToInt(this.transform.position.y * 10), 0.4f, 100);		
            }
            else
            {
                position(modl.transform.localPosition.y);				      
                Global.Materials.AffectMaterial(render, color, this.name, 1, sm, sm ? string.Empty : texture, sm ? texture : string.Empty, 2, Mathf.RoundToInt(this.transform.position.y * 10), 0.4f, -1);		
            }
            
           
            // The clone only supplied the mesh and mask; Unity destroys it after the current frame
            // together with any children still under it.
            UnityEngine.Object.Destroy(this.modl);
            gameObject.layer = Utils.assign_layer(pf, true, false, this.reflected);
        }
        FP_Ornament marking = gameObject.AddComponent<FP_Ornament>();
        marking.MarkAsOrnemental = this.ornemental;
    }   
}
