/*
 * Builds a wire guide from a text dump read line by line: a name line, attribute lines up to the
 * shape point chunk, then one block per point. The points are smoothed and a circle of diameter w
 * is swept along them to make the body. A second sweep of the same circle, along a straight drop
 * of height h followed by an arc, makes an end cap, which is cloned for the other end. Body and
 * caps are placed, raised to the referenced surface, merged on this object and then destroyed.
 * read expects a reader positioned at the name line.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using Table_Outliner_3D;

public class Wguide : MonoBehaviour
{
    /// <summary>
    /// Extruded body of the wire; destroyed after the merge in read, like debu and fin.
    /// </summary>
    public GameObject wire;
    /// <summary>
    /// End cap at the first path point; fin is its clone placed at the last point.
    /// </summary>
    public GameObject debu;
    public GameObject fin;
    public string surface;
    protected string tc;
    protected string tt;
    protected string sc;
    protected string st;
    public bool sm;
    public bool ornemental;
    /// <summary>
    /// Wire diameter: the swept circle and the cap use radius w / 2, and the object is lifted by h
    /// + w / 2.
    /// </summary>
    public int w;
    /// <summary>
    /// Length of the straight drop at the start of the cap profile, also part of the lift.
    /// </summary>
    public int h;
    public int table_width;
    public int table_height;
    public Color color;
    private bool reflected;

    public CombineMeshes co;
    public void read(StreamReader reader)
    {
        wire = new GameObject();
        debu = new GameObject();
        // name is the inherited Object.name, so this line also renames this component's
        // GameObject.
        name = reader.ReadLine().Replace("wstring name=", string.Empty).Trim();
        wire.name = name;
        debu.name = name + "_debut";
        wire.transform.parent = transform;
        MeshFilter mf = wire.AddComponent<MeshFilter>();
        MeshRenderer mr = wire.AddComponent<MeshRenderer>();
        MeshFilter mfd = debu.AddComponent<MeshFilter>();
        MeshRenderer mrd = debu.AddComponent<MeshRenderer>();
        mf.mesh = new Mesh();
        mf.mesh.name = wire.name;
        mf.mesh.Clear();
        string str = reader.ReadLine();
        var dragpointz = new List<Dragpoint>();

        tc = string.Empty;
        tt = string.Empty;
        surface = string.Empty;
        st = string.Empty;
        // Attribute lines are matched by substring, in any order, until the shape point chunk
        // starts; a key that never appears keeps its earlier value.
        while (!str.Contains("chunklist shape_point"))
        {
            if (str.Contains("color color=0x00"))
            {
                color = elem_params.get_color(str, "color color=0x00");
            }
            if (str.Contains("int reflects_off_playfield="))
            {
                reflected = elem_params.get_boolean(str, "int reflects_off_playfield=");
            }
            if (str.Contains("int mark_as_ornamental="))
            {
                ornemental = elem_params.get_boolean(str, "int mark_as_ornamental=");
            }

            if (str.Contains("string surface="))
            {
                surface = elem_params.get_string(str, "\t\tstring surface=");
            }

            if (str.Contains("string texture="))
            {
                tt = elem_params.get_string(str, "string texture=");
            }
            if (str.Contains("int sphere_map="))
            {
                sm = elem_params.get_boolean(str, "int sphere_map=1");
            }
            if (str.Contains("int width="))
            {
                w = elem_params.get_int(str, "int width=");
            }
            if (str.Contains("int height="))
            {
                h = elem_params.get_int(str, "int height=");
            }
            str = reader.ReadLine();
        }
        // The loop condition tests the line read at the end of each point block, but the loop body
        // first reads a fresh line; the loop stops at the first tested line that contains end.
        while (!str.Contains("end"))
        {
            str = reader.ReadLine();
            if (str.Contains("vector2d position= ["))
            {
                str = str.Replace("vector2d position= [", string.Empty);
                str = str.Replace("]", string.Empty);
                str.Trim();
                string x = string.Empty;
                string y = string.Empty;
                // x is collected from index 1 up to the first comma, and y from just past that
                // comma. For example, " 1.5, 2.0" gives "1.5" and " 2.0", and float.Parse accepts
                // the leading space.
                for (int i = 1; str.ToCharArray()[i] != ','; i++)
                {
                    x += str.ToCharArray()[i];
                }
                for (int i = x.Length + 2; i < str.Length; i++)
                {
                    y += str.ToCharArray()[i];
                }

                x.Trim();
                y.Trim();

                // The dump writes a dot decimal separator, whatever the culture.
                float pointx = float.Parse(x, CultureInfo.InvariantCulture);
                float pointy = float.Parse(y, CultureInfo.InvariantCulture);
                // Every path point lies at z = 0; height comes only from the translations further
                // down.
                float pointz = 0f;

                var draggy = new Dragpoint();
                draggy.xPosition = pointx;
                draggy.yPosition = pointy;
                draggy.zPosition = pointz;
                str = reader.ReadLine();
                if (str.Contains("int smooth="))
                {
                    draggy.smooth = elem_params.get_boolean(str, "int smooth=");
                }
                dragpointz.Add(draggy);
                // Skips the rest of the point block up to its end line.
                while (!str.Contains("end"))
                {
                    str = reader.ReadLine();
                }
                str = reader.ReadLine();
            }
        }
        Utils.smooth_points(ref dragpointz, false, false);

        // Moule du fil
        var res_primary = new List<Vector3>(); // Resulting spline list
        var center = Vector3.zero;
        var p4 = new Dragpoint(0, 0, 0);
        var radius = w / 2f;
        // Nine section points at 0, 40, ..., 320 degrees. With w = 8 each lies 4 units from the
        // centre, e.g. (0, 4) at 0 degrees.
        for (float an = 0; an < 360; an += 40)
        {
            p4.xPosition = center.x + radius * Mathf.Sin(Mathf.Deg2Rad * an);
            p4.yPosition = center.y + radius * Mathf.Cos(Mathf.Deg2Rad * an);
            res_primary.Add(p4.ToVector3());
        }
        // The same circle is kept in 2D for triangulation and in 3D for sweeping.
        var vcircle2d = new Vector2[res_primary.Count];
        var vcircle3d = new Vector3[res_primary.Count];
        for (int i = 0; i < res_primary.Count; i++)
        {
            vcircle2d[i].x = res_primary[i].x;
            vcircle2d[i].y = res_primary[i].y;
            vcircle3d[i].x = vcircle2d[i].x;
            vcircle3d[i].z = 0;
            vcircle3d[i].y = vcircle2d[i].y;
        }
        // Extrusion du fil
        var dec_dbt = new Quaternion();
        var dec_fin = new Quaternion();
        // dec_dbt and dec_fin receive the path orientation at its start and end; they are used
        // below to turn the two caps.
        var wir_m = Utils.extrude_wire(this.gameObject, ref dec_dbt, ref dec_fin, vcircle2d, vcircle3d, dragpointz, false);

        // Debut du fil
        var capMesh = new Mesh();
        var capProfile = new List<Vector3>();  // Resulting spline list
        radius = w / 2f;
        // The first point is (-r, -h). At 90 degrees the loop gives (-r, 0), so the cap rises
        // straight by h, then arcs through (0, r) at 0 degrees to about (0.17r, 0.98r) at -10
        // degrees.
        capProfile.Add(new Vector3(-radius, -h, 0));
        center = Vector3.zero;
        p4 = new Dragpoint(0, 0, 0);
        // Eleven points from 90 down to -10 degrees; with the point above, capProfile holds 12
        // points and the i + 1 lookups stay in range.
        for (float an = 90; an >= -10; an -= 10)
        {
            p4.xPosition = center.x - radius * Mathf.Sin(Mathf.Deg2Rad * an);
            p4.yPosition = center.y + radius * Mathf.Cos(Mathf.Deg2Rad * an);
            capProfile.Add(p4.ToVector3());
        }
        var hmesh = new Mesh();
        // The circle is triangulated into a filled disc, which is then swept along one matrix per
        // cap profile point.
        var tria = new Triangulator(vcircle2d);
        hmesh.vertices = vcircle3d;
        hmesh.triangles = tria.Triangulate();
        hmesh.RecalculateBounds();
        hmesh.RecalculateNormals();
        Utils.doUVtex2(hmesh);

        var wmat = new List<Matrix4x4>();
        var decal = new Quaternion();
        for (int i = 0; i < capProfile.Count; i++)
        {
            //Step 7: Make Cross section align with the spline, and move it to the particular spline point.
            Matrix4x4 trsMatrix = transform.worldToLocalMatrix;
            //Get current spline point, subtract its position to current pos giving me relative position to spline start point
            //We don't want rotations for the first point. We just want to keep it going in the same direction without twisting.
            if (i == 0)
            {
                var sub = capProfile[i] - (capProfile[i + 1]);
                Quaternion MyRotation = Quaternion.LookRotation(sub, Vector3.forward);
                decal = MyRotation;
                wmat.Add(trsMatrix * Matrix4x4.TRS(capProfile[i], MyRotation, Vector3.one));
            }
            else if (i < capProfile.Count - 1)
            {
                var sub = capProfile[i] - (capProfile[i + 1]);
                Quaternion MyRotation = Quaternion.LookRotation(sub, Vector3.forward);
                // When consecutive segment directions differ by more than 20 degrees, the rotation
                // moves only halfway toward the new direction, so the section turns gradually
                // where the straight drop meets the arc.
                if (Quaternion.Angle(decal, MyRotation) > 20)
                {
                    MyRotation = Quaternion.Slerp(decal, MyRotation, 0.5f);
                }
                decal = MyRotation;
                wmat.Add(trsMatrix * Matrix4x4.TRS(capProfile[i], MyRotation, Vector3.one));
            }
            else
            {
                //from this point the datapoints ar no more reliable, so we set the rotation to the previous one. 
                var sub = capProfile[i - 1] - (capProfile[i]);
                Quaternion MyRotation = Quaternion.LookRotation(sub, Vector3.forward);
                wmat.Add(trsMatrix * Matrix4x4.TRS(capProfile[i], MyRotation, Vector3.one));
            }
        }
        MeshExtrusion.ExtrudeMesh(hmesh, capMesh, wmat.ToArray(), true, false, -1, gameObject.name);
        MeshExtrusion.smooth(capMesh);

        mfd.mesh = capMesh;
        // The clone is made after the cap mesh is assigned, so fin carries the same mesh and
        // renderer as debu.
        fin = (GameObject)Instantiate(debu);
        fin.name = name + "_fin";

        debu.transform.parent = transform;
        // The caps sit at the first and last path points at z = -w / 2. On top of the path
        // orientation they are turned +90 and -90 degrees about y, mirroring each other.
        debu.transform.position = new Vector3(dragpointz[0].xPosition, dragpointz[0].yPosition, -w / 2f);
        debu.transform.rotation = dec_dbt;
        debu.transform.Rotate(new Vector3(0, 1, 0), 90);

        fin.transform.parent = transform;
        fin.transform.position = new Vector3(dragpointz[dragpointz.Count - 1].xPosition, dragpointz[dragpointz.Count - 1].yPosition, -w / 2f);
        fin.transform.rotation = dec_fin;
        fin.transform.Rotate(new Vector3(0, 1, 0), -90);

        mf.mesh = wir_m;

        // The lift is h + w / 2; with w = 8 and h = 20 that is 24 units.
        transform.Translate(0, 0, h + w / 2f);

        var refsurf = (GameObject)null;
        float z = 0;
        // The surface name is looked up under TABLE/Surfaces first, then under TABLE/Walls. The
        // lift is that object's z plus its topheight; if neither object is found, the height is
        // left unchanged.
        if (surface != string.Empty)
        {
            refsurf = GameObject.Find("TABLE/Surfaces/" + surface);
            if (refsurf != null)
            {
                z = refsurf.transform.position.z + ((Surface) refsurf.GetComponent("Surface")).topheight;
            }
            else
            {
                if (refsurf == null)
                {
                    refsurf = GameObject.Find("TABLE/Walls/" + surface);
                }
                if (refsurf != null)
                {
                    z = refsurf.transform.position.z + ((Wall) refsurf.GetComponent("Wall")).topheight;
                }
            }
        }
        if (refsurf != null)
        {
            transform.Translate(new Vector3(0, 0, z));
        }

        var mr2 = (MeshRenderer) fin.GetComponent("MeshRenderer");
        // sm decides which of the two texture arguments receives tt; the other receives an empty
        // string.
        var mate2 = Global.Materials.AffectMaterial(mr, color, name, 1f, sm, sm ? string.Empty : tt,
            sm ? tt : string.Empty, 0, transform.position.y, 0, -1);
        // Both caps share the same material instance.
        mr2.material = mate2;
        mrd.material = mate2;
        TangentSolver.Solve(mfd.mesh);
        co = gameObject.AddComponent<CombineMeshes>();
        co.Objects = new GameObject [3];
        co.Objects[0] = wire;
        co.Objects[1] = debu;
        co.Objects[2] = fin;
        // Once merged, the three parts are destroyed at once; the MeshFilter read next from this
        // object is then renamed and its bounds recalculated.
        co.Combine(true);
        DestroyImmediate(wire);
        DestroyImmediate(debu);
        DestroyImmediate(fin);
        mf = (MeshFilter)gameObject.GetComponent("MeshFilter");
        mf.mesh.name = gameObject.name;
        mf.mesh.RecalculateBounds();
        var fp = gameObject.AddComponent<FP_Wguide>();
        fp.MarkAsOrnemental = ornemental;
        if (co != null)
        {
            Destroy(co);
        }
        // The layer is chosen from the surface name and the reflects_off_playfield flag.
        gameObject.layer = Utils.assign_layer(surface, true, false, reflected);
        // The placement translations above were applied before the merge; the object itself is
        // then moved back to the origin.
        transform.position = Vector3.zero;
        if (!ornemental)
        {
            // Non-ornamental guides get a mesh collider with their own copy of the Metal physic
            // material loaded from Resources.
            var mec = gameObject.AddComponent<MeshCollider>();
            mec.material = (PhysicMaterial)Instantiate(Resources.Load("PhysicMaterials/Metal") as PhysicMaterial);
        }

    }
}
