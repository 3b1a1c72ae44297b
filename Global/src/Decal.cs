/*
 * Reads one decal block from the table text and turns it into a flat, textured rectangle under
 * TABLE/Decals. read consumes lines until one containing "tag end" and fills the inherited
 * placement fields and the texture name along the way. It then builds the mesh, places and rotates
 * the object, applies the material and sets the layer from the surface.
 */
using System;
using System.IO;
using UnityEngine;


public class Decal : pos_element
{
    public Color color;
    public int transparency;
    protected string dt = string.Empty;
    private Mesh mesh;

    public Decal()
    {
    }

    public void read(StreamReader reader)
    {
        // Every line is tested against each key below, so a line that matches none is skipped. If
        // the stream ends before "tag end", ReadLine returns null and Contains throws.
        for (string str = reader.ReadLine(); !str.Contains("tag end"); str = reader.ReadLine())
        {
            if (str.Contains("wstring name="))
                name = m_importerParams.Parse(elem_params.get_string(str, "wstring name="));

            if (str.Contains("vector2d position= ["))
                pos = elem_params.get_position(str, "vector2d position= [");

            if (str.Contains("string surface="))
                surface = elem_params.get_string(str, "string surface=");

            if (str.Contains("string texture="))
                dt = elem_params.get_string(str, "string texture=");

            if (str.Contains("int rotation="))
                rotation = elem_params.get_int(str, "int rotation=");

            if (str.Contains("int width="))
                width = elem_params.get_int(str, "int width=");

            if (str.Contains("int height="))
                height = elem_params.get_int(str, "int height=");

            if (str.Contains("int transparency="))
                transparency = elem_params.get_int(str, "int transparency=");

            if (str.Contains("color color=0x00"))
                color = elem_params.get_color(str, "color color=0x00");
        }
        transform.parent = GameObject.Find("TABLE/Decals").transform;
        // These are the corners of a width by height rectangle centred on the origin. Float
        // division keeps half units, so width 100 and height 40 give corners from (-50,-20) to
        // (50,20).
        Vector2[] points = new Vector2[] { new Vector2(-width / 2f, -height / 2f), new Vector2(-width / 2f, height / 2f), new Vector2(width / 2f, height / 2f), new Vector2(width / 2f, -height / 2f) };
        mesh = Utils.CreateMesh2Extrude(points, false, false, null);
        MeshFilter component = gameObject.AddComponent<MeshFilter>();
        MeshRenderer renderer = gameObject.AddComponent<MeshRenderer>();
        renderer.enabled = true;
        // A rotation of 90 gives a yaw of -90 degrees.
        transform.eulerAngles = new Vector3(90f, (rotation - 180), 90f);
        Utils.doUVtex(mesh);
        Utils.rotateUVdecal(mesh, 90f);
        TangentSolver.Solve(mesh);
        // The mesh is assigned to the filter only after its UVs and tangents have been set.
        component.mesh = mesh;
        position(0f);
        Material material = Global.Materials.AffectMaterial(renderer, color, name, 0.95f, false, dt.ToLower(),string.Empty, 0, 0f, 0.2f,3000);
        gameObject.layer = Utils.assign_layer(surface, true, true, false);
    }
}
