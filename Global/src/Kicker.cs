/*
 * Builds a kicker hole from a text block. After the key lines up to "tag end" are read, the named
 * model's mesh is copied onto this object, the clone is destroyed, and an FP_Kicker component gets
 * the type, strength and hit sound. Existing "_animated" and "mask" objects under
 * TABLE/Kickers/<name>/<name> are moved under this kicker. The mask's first border loop becomes
 * the hole outline in hol, and the mask's bounds size a trigger box. With render_model set, the
 * kicker is registered in the caller's holes list or in its surface's holes. The shared sfholes
 * list ensures each surface is prepared only once.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.IO;


public class Kicker : pos_element
{
    public Color color;
    public string texture = string.Empty;
    public int type_;
    public int strength;
    public float y;
    public bool render;

    public List<Vector2> hol;
    public float distance;


    public GameObject ani;
    public int switchN;
    public AudioSource solsound;
    public string solsoundstr = string.Empty;

    public Kicker() : base() { }

    /// <summary>
    /// holes and sfholes are shared across kicker reads. holes collects kickers that sit on no
    /// surface, and sfholes names each surface already prepared for holes.
    /// </summary>
    public void read(StreamReader reader, List<Kicker> holes, List<string> sfholes)
    {
        for (string l = reader.ReadLine(); !l.Contains("tag end"); l = reader.ReadLine())
        {
            if (l.Contains("wstring name="))
            {
                name = m_importerParams.Parse(elem_params.get_string(l, "wstring name="));
            }

            if (l.Contains("vector2d position= ["))
            {
                pos = elem_params.get_position(l, "vector2d position= [");
            }

            if (l.Contains("string model="))
            {
                modl_str = elem_params.get_string(l, "\t\tstring model=");
            }

            if (l.Contains("string surface="))
            {
                surface = elem_params.get_string(l, "\t\tstring surface=");
            }

            if (l.Contains("string texture="))
            {
                texture = elem_params.get_string(l, "\t\tstring texture=");
            }

            if (l.Contains("color color=0x00"))
            {
                color = elem_params.get_color(l, "\t\tcolor color=0x00");
            }

            if (l.Contains("int rotation="))
            {
                rotation = elem_params.get_int(l, "int rotation=");
            }

            if (l.Contains("int strength="))
            {
                strength = elem_params.get_int(l, "int strength=");
            }

            if (l.Contains("int type="))
            {
                type_ = elem_params.get_int(l, "int type=");
            }

            if (l.Contains("int render_model="))
            {
                render = elem_params.get_boolean(l, "int render_model=");
            }

            if (l.Contains("string sound_when_hit="))
            {
                solsoundstr = elem_params.get_string(l, "string sound_when_hit=");
            }
        }

        if (GameObject.Find("MODELS/" + modl_str) != null)
        {
            modl = (GameObject)Instantiate(GameObject.Find("MODELS/" + modl_str));
        }

        if (modl == null)
        {
            Utils.U3DP_Debug(Utils.DebugType.Log, modl_str + " est null", 10);
        }
        else
        {
            modl.name = name;

            MeshFilter mf = gameObject.AddComponent<MeshFilter>();
            MeshRenderer mr = gameObject.AddComponent<MeshRenderer>();
            mf.mesh = ((MeshFilter)modl.GetComponent("MeshFilter")).mesh;
            mr.enabled = true;

            // This is the height from the mesh centre to its top; for example, max y 2 and center
            // y 0.5 give 1.5. It later sets the trigger height.
            float dh = mf.mesh.bounds.max.y - mf.mesh.bounds.center.y;

            SetPivot setpivot = new SetPivot(mf.mesh, 0, -1, 0, false);
            modl.transform.position = Vector3.zero;

            modl.transform.parent = transform;
            // offset is fixed at 0.1 whatever the block says, and y keeps the y coordinate of the
            // table position.
            offset = 0.1f;
            y = pos.y;
            position(0);
            transform.Rotate(new Vector3(0, rotation + 180, 180));

            gameObject.layer = Utils.assign_layer(surface, false, false, false);


            Material mat;
            // mat is kept so the animated skinned mesh below can share it.
            mat = Global.Materials.AffectMaterial(mr, color, name, 1, false, texture, string.Empty, 2, surftop, 0, 1000);

            //animation_
            ani = GameObject.Find("TABLE/Kickers/" + name + "/" + name + "/" + modl_str + "_animated");
            if (ani != null)
            {
                SkinnedMeshRenderer sr = (SkinnedMeshRenderer)ani.GetComponent("SkinnedMeshRenderer");
                sr.material = mat;
                if (sr.sharedMesh != null)
                {
                    // The animated mesh is raised by half its height; for example, extents y 0.3
                    // lifts it 0.3 units.
                    sr.gameObject.transform.Translate(0, sr.sharedMesh.bounds.extents.y, 0);
                }
                ani.transform.parent = transform;
                ani.name = name + "_animated";
                ani.layer = Utils.assign_layer(surface, false, false, false);
            }

            GameObject ms = GameObject.Find("TABLE/Kickers/" + name + "/" + name + "/" + "mask");
            if (ms != null)
            {
                ms.transform.parent = transform;
                MeshFilter mh = (MeshFilter)ms.GetComponent("MeshFilter");
                hol = new List<Vector2>();
                //testing holes algorithm
                HE_Mesh maskEdges = new HE_Mesh();
                maskEdges.ConstructFromMesh(mh.mesh, 0.001f);

                List<List<HE_Edge>> edge_cycles = maskEdges.ExtractBorders();
                if (edge_cycles.Count > 0)
                {
                    Quaternion qRot = Quaternion.Euler(0, (180 - rotation), 0);
                    // Only the first border cycle is used. Each edge's start vertex is turned by
                    // 180 - rotation about y and then offset by pos. With rotation 90, the vertex
                    // (1, 0, 0) becomes (0, 0, -1), which at pos (10, 20) gives the point (10,
                    // 19).
                    for (int i = 0; i < edge_cycles[0].Count; i++)
                    {
                        Vector3 v3 = maskEdges._vertices[edge_cycles[0][i].v0].pos;
                        v3 = qRot * v3;// rotate around 0,0,0 i dont like rotation around 0,0,0
                        hol.Add(new Vector2(pos.x + v3.x, pos.y + v3.z));
                    }
                }

                GameObject tgobj = new GameObject();
                tgobj.name = "Trigger";
                tgobj.transform.parent = transform;
                tgobj.transform.position = ms.transform.position;
                tgobj.transform.rotation = ms.transform.rotation;


                BoxCollider trg = tgobj.AddComponent<BoxCollider>();
                trg.isTrigger = true;
                // The box takes the mask's x and z extent, with a fixed height of 2.
                trg.size = new Vector3(mh.mesh.bounds.size.x, 2, mh.mesh.bounds.size.z);
                float colliderPosition = dh;

                FPM_Special_Value special = modl.GetComponent<FPM_Special_Value>();

                if (special != null)
                {
                    // For example, dh 1.5 and a special value of 0.5 put the box centre at y 1.0.
                    colliderPosition -= special.Special_Value;
                }

                colliderPosition += 1f;
                colliderPosition -= 1f;

                trg.center = new Vector3(mh.mesh.bounds.center.x, colliderPosition, mh.mesh.bounds.center.z);
                tgobj.layer = gameObject.layer;

                if (render == true)
                {
                    if (surface == string.Empty)
                    {
                        holes.Add(this);
                    }
                    else
                    {
                        GameObject obj;
                        Surface bsr;
                        obj = GameObject.Find("TABLE/Surfaces/" + surface);
                        // The surface named in the block must exist under TABLE/Surfaces and carry
                        // a Surface component.
                        bsr = (Surface)obj.GetComponent("Surface");
                        bsr.holes.Add(this);

                        Boolean exist = false;
                        // The surface counts as seen when any earlier kicker already added its
                        // name.
                        for (int cur = 0; cur < sfholes.Count; cur++)
                        {
                            if (sfholes[cur] == surface)
                            {
                                exist = true;
                            }
                        }

                        //maillage de la surface
                        if (!exist)
                        {
                            sfholes.Add(surface);
                            // Only the first kicker on a surface creates its "_PH" object at z =
                            // topheight and removes the MeshCollider from the surface top.
                            bsr.sfph = new GameObject();
                            bsr.sfph.name = bsr.name + "_PH";
                            bsr.sfph.transform.parent = bsr.gameObject.transform;
                            bsr.sfph.transform.position = new Vector3(0, 0, bsr.topheight);

                            //suppression du collider de sl surface nverneinee
                            if (bsr.s_top != null)
                            {
                                Destroy(bsr.s_top.GetComponent("MeshCollider"));
                            }
                        }

                    }
                }
            }

            {
                MeshCollider mc = gameObject.AddComponent<MeshCollider>();
                // Each kicker gets its own copy of the Plastic physic material.
                mc.material = Instantiate(Resources.Load("PhysicMaterials/Plastic") as PhysicMaterial) as PhysicMaterial;
            }

            // The clone serves only as a mesh source, and its special value was already read.
            // Unity's Destroy runs at the end of the frame.
            Destroy(modl);
        }

        //Sound
        if (solsoundstr != string.Empty)
        {
            // A missing sound is logged as a warning and leaves SolenoidSound null.
            if (GameObject.Find("SOUNDS/" + solsoundstr) != null)
            {

                solsound = (AudioSource)GameObject.Find("SOUNDS/" + solsoundstr).GetComponent("AudioSource");
            }
            else
            {
                Utils.U3DP_Debug(Utils.DebugType.Warning, "Sound not found:" + solsoundstr, 5);
            }
        }

        //add plugin stuff
        FP_Kicker f = gameObject.AddComponent<FP_Kicker>();
        f.KickerType = type_;
        f.Strength = strength;
        f.SolenoidSound = solsound;
    }
}
