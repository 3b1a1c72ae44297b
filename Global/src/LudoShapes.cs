/*
 * Builds Unity colliders from the collision shapes of FPM models and copies them onto table
 * objects. ReadFPMShapes turns a model into a text dump with an external tool, or reuses an
 * existing dump for library models. It then parses the dump line by line and puts the first
 * shape's collider on a holder under SHAPES, with each further shape on a child object.
 * AffectLudoShapes later finds that holder by model name and copies its collider and children onto
 * a target. GenerateMesh and GenerateCyl build the convex meshes for flippers and cylinders by
 * extruding a 2D outline.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Diagnostics;
using UnityEngine;

public static class LudoShapes
{
    /// <summary>
    /// The parser is positional: after a shape_type line it skips a fixed number of lines to reach
    /// collide_ball, the three positions and the dim_val lines, so a dump in another field order
    /// will be misread.
    /// </summary>
    public static void ReadFPMShapes(GameObject root, string fpmpath)
    {
        string tempdir = Application.dataPath + "/../tmp/table.grab/";
        string dumptool = Application.dataPath + "/../tools/fp-dump.exe";
        string fpmtxt = string.Empty;
        // Paths in the fpModels or fpRamps library folders are expected to have their .txt dump
        // already; any other path runs fp-dump with the .fpm and target .txt as quoted arguments
        // and waits for it to exit before reading.
        if (!fpmpath.Contains("fpModels.fpl.grab") && !fpmpath.Contains("fpRamps.fpl.grab"))
        {
            if (!File.Exists(fpmpath))
            {
                Utils.U3DP_Debug(Utils.DebugType.Log, "Gameobject:" + root.name + " FPM-> " + fpmpath + " Not Found", 10);
                return;
            }
            ProcessStartInfo startInfo = new ProcessStartInfo();
            startInfo.CreateNoWindow = false;
            startInfo.UseShellExecute = true;
            startInfo.FileName = dumptool;
            startInfo.WindowStyle = ProcessWindowStyle.Hidden;
            // For example "bumper.fpm" gives "bumper.txt" in the same folder.
            fpmtxt = fpmpath.Replace(".fpm", ".txt");
            startInfo.Arguments = "\"" + fpmpath + "\" \"" + fpmtxt + "\"";
            using (Process exeProcess = Process.Start(startInfo))
            {
                exeProcess.WaitForExit();
            }
        }
        else {
            fpmtxt = fpmpath.Replace(".fpm", ".txt");
        }

        // The holder takes root's name so that AffectLudoShapes can find it as SHAPES/<name>; if
        // no SHAPES object exists, Find returns null and the transform access throws.
        GameObject collider = new GameObject(root.name);
        collider.transform.parent = GameObject.Find("SHAPES").transform;

        bool is_flipper = false;
        // matphys stays null until a material_type line is read, so colliders created before one,
        // or from dumps without one, get no physic material; each material line makes a new
        // instance, so the shared asset is left untouched.
        PhysicMaterial matphys = null;

        StreamReader txtfpm = new StreamReader(fpmtxt, Encoding.Default);
        // The first line is read before the loop, and each pass reads the next one at its end.
        string _line = txtfpm.ReadLine();
        while (!txtfpm.EndOfStream)
        {
            if (_line.Contains("special_value="))
            {
                string val = _line.Replace("special_value=", string.Empty).Trim();
                FPM_Special_Value fpmval = root.AddComponent<FPM_Special_Value>();
                // float.Parse uses the current culture, so the decimal separator in the dump must
                // match it.
                fpmval.Special_Value = float.Parse(val);
            }
            if (_line.Contains("material_type=0 (metal)"))
            {
                matphys = (Resources.Load("PhysicMaterials/Metal") as PhysicMaterial);
                matphys = (PhysicMaterial)PhysicMaterial.Instantiate(matphys);

            }
            if (_line.Contains("material_type=1 (wood)"))
            {
                matphys = (Resources.Load("PhysicMaterials/Wood") as PhysicMaterial);
                matphys = (PhysicMaterial)PhysicMaterial.Instantiate(matphys);
            }
            if (_line.Contains("material_type=2 (plastic)"))
            {
                matphys = (Resources.Load("PhysicMaterials/Plastic") as PhysicMaterial);
                matphys = (PhysicMaterial)PhysicMaterial.Instantiate(matphys);

            }
            if (_line.Contains("material_type=3 (rubber)"))
            {
                matphys = (Resources.Load("PhysicMaterials/Rubber") as PhysicMaterial);
                matphys = (PhysicMaterial)PhysicMaterial.Instantiate(matphys);
            }
            if (_line.Contains("int shape_type=3 (Flipper)"))
            {
                is_flipper = true;
            }
            // Per-polygon collision adds a non-convex MeshCollider that shares root's own render
            // mesh, so root needs a MeshFilter here.
            if (_line.Contains("per_polygon_collision=1"))
            {
                MeshCollider mc = collider.AddComponent<MeshCollider>();
                mc.material = matphys;
                mc.sharedMesh = root.GetComponent<MeshFilter>().sharedMesh;
            }

            // Once the first shape_number line appears, this inner loop consumes the rest of the
            // file, so the outer checks never see the later lines.
            if (_line.Contains("int shape_number="))
            {
                // i counts shapes of every type: the first shape's collider goes directly on the
                // holder, while each later one gets its own child with a ChildCollider and a
                // layer, named by type and index, such as "box2".
                int i=0;
                while (!txtfpm.EndOfStream)
                {
                    // A shape_number line is followed by its shape_type line, so this step moves
                    // onto that line before the type checks.
                    if (_line.Contains("int shape_number="))
                        _line = txtfpm.ReadLine();
                    if ((_line.Contains("int shape_type=2 (Sphere)")))
                    {
                        i++;
                        SphereCollider sphere = null;
                        GameObject collidersphere=null;
                        if(i==1)
                            sphere = collider.AddComponent<SphereCollider>();
                        else
                        {
                            collidersphere = new GameObject("sphere" + i);
                            collidersphere.layer = Utils.assign_layer(string.Empty, false, false, false);
                            sphere = collidersphere.AddComponent<SphereCollider>();
                            collidersphere.AddComponent<ChildCollider>();
                            collidersphere.transform.parent = collider.transform;
                        }
                        sphere.material = matphys;

                        // Two reads reach collide_ball; a value of 0 makes the collider a trigger,
                        // so the ball passes through it.
                        _line = txtfpm.ReadLine();
                        _line = txtfpm.ReadLine();
                        if (_line.Contains("int collide_ball=0"))
                            sphere.isTrigger = true;

                        // Two more reads land on pos_x, and pos_y, pos_z and the dim_val lines
                        // follow one per line.
                        _line = txtfpm.ReadLine(); _line = txtfpm.ReadLine();
                        float _x0 = elem_params.get_float(_line, "float pos_x=");
                        _line = txtfpm.ReadLine();
                        float _y0 = elem_params.get_float(_line, "float pos_y=");
                        _line = txtfpm.ReadLine();
                        float _z0 = elem_params.get_float(_line, "float pos_z=");
                        _line = txtfpm.ReadLine();
                        // Centers are negated on every axis: pos (1, 2, 3) gives center (-1, -2,
                        // -3).
                        sphere.center = new Vector3(-_x0, -_y0, -_z0);
                        // The label is removed so that only the number follows the prefix passed
                        // to get_float.
                        _line = _line.Replace("(Radius)", string.Empty);
                        _line.Trim();
                        float _r = elem_params.get_float(_line, "float dim_val_1=");
                        _line = txtfpm.ReadLine();
                        sphere.radius = _r;
                        // These reads step past the lines after the radius, and the read at the
                        // end of the inner loop advances once more.
                        _line = txtfpm.ReadLine();
                        _line = txtfpm.ReadLine();
                    }
                    if (_line.Contains("int shape_type=5 (Box)"))
                    {
                       i++;
                        BoxCollider box = null;
                        GameObject collidersbox=null;
                        if(i==1)
                            box = collider.AddComponent<BoxCollider>();
                        else
                        {
                            collidersbox = new GameObject("box" + i);
                            collidersbox.layer = Utils.assign_layer(string.Empty, false, false, false);
                            collidersbox.AddComponent<ChildCollider>();
                            box = collidersbox.AddComponent<BoxCollider>();
                            collidersbox.transform.parent = collider.transform;
                        }
                        box.material = matphys;

                        _line = txtfpm.ReadLine();
                        _line = txtfpm.ReadLine();
                        if (_line.Contains("int collide_ball=0"))
                            box.isTrigger = true;

                        _line = txtfpm.ReadLine(); _line = txtfpm.ReadLine();

                        float _x = elem_params.get_float(_line, "float pos_x=");
                        _line = txtfpm.ReadLine();
                        float _y = elem_params.get_float(_line, "float pos_y=");
                        _line = txtfpm.ReadLine();
                        float _z = elem_params.get_float(_line, "float pos_z=");
                        _line = txtfpm.ReadLine();
                        box.center = new Vector3(-_x, -_y, -_z);

                        // Each dim value is a half extent, such as "(Width / 2)", which is why the
                        // sizes below are doubled.
                        _line = _line.Replace("(Width / 2)", string.Empty);
                        _line.Trim();
                        float _sx = elem_params.get_float(_line, "float dim_val_1=");

                        _line = txtfpm.ReadLine();
                        _line = _line.Replace("(Height / 2)", string.Empty);
                        _line.Trim();
                        float _sy = elem_params.get_float(_line, "float dim_val_2=");
                        _line = txtfpm.ReadLine();
                        _line = _line.Replace("(Length / 2)", string.Empty);
                        _line.Trim();
                        float _sz = elem_params.get_float(_line, "float dim_val_3=");
                        _line = txtfpm.ReadLine();
                        // For example, dim values of 0.5, 1 and 2 give a box of 1 by 2 by 4.
                        box.size = new Vector3(_sx * 2, _sy * 2, _sz * 2);

                        _line = txtfpm.ReadLine();
                    }
                    // Cylinders get a convex MeshCollider generated from the raw position, because
                    // GenerateCyl negates the position itself.
                    if ((_line.Contains("int shape_type=1 (Vertical Cylinder)") )||(_line.Contains("int shape_type=7 (Horizontal Cylinder)")))
                    {
                        i++;
                        bool vertical;
                        if(_line.Contains("int shape_type=1 (Vertical Cylinder)"))
                            vertical=true;
                        else
                            vertical=false;

                        MeshCollider meshCollider = null;
                        GameObject colliderh=null;
                        if(i==1)
                            meshCollider = collider.AddComponent<MeshCollider>();
                        else
                        {
                            colliderh = new GameObject((vertical?"vcyl":"hcyl") + i);
                            colliderh.layer = Utils.assign_layer(string.Empty, false, false, false);
                            colliderh.AddComponent<ChildCollider>();
                            colliderh.transform.parent = collider.transform;
                            meshCollider = colliderh.AddComponent<MeshCollider>();
                        }

                        _line = txtfpm.ReadLine();
                        _line = txtfpm.ReadLine();
                        bool _trigger = false;
                        if (_line.Contains("int collide_ball=0"))
                            _trigger = true;
                        _line = txtfpm.ReadLine(); _line = txtfpm.ReadLine();
                        float _x = elem_params.get_float(_line, "float pos_x=");
                        _line = txtfpm.ReadLine();
                        float _y = elem_params.get_float(_line, "float pos_y=");
                        _line = txtfpm.ReadLine();
                        float _z = elem_params.get_float(_line, "float pos_z=");

                        _line = txtfpm.ReadLine();
                        _line = _line.Replace("(Radius)", string.Empty);
                        _line.Trim();
                        float _r = elem_params.get_float(_line, "float dim_val_1=");
                        _line = txtfpm.ReadLine();
                        _line = _line.Replace("(Length / 2)", string.Empty);
                        _line.Trim();
                        float length = elem_params.get_float(_line, "float dim_val_2=");
                        _line = txtfpm.ReadLine();
                        
                        // The holder's transform supplies the world-to-local matrices, even for a
                        // cylinder that sits on a child.
                        meshCollider.sharedMesh = GenerateCyl(vertical,collider.transform, _r, length, _x, _y, _z);
                        meshCollider.convex = true;
                        meshCollider.material = matphys;
                        meshCollider.isTrigger = _trigger;
                        _line = txtfpm.ReadLine();
                        _line = txtfpm.ReadLine();
                    }
                    if ((_line.Contains("int shape_type=3 (Flipper)")))
                    {                        
                        // A flipper's dimensions are the two end radii, the length between the end
                        // centers and the half height, taken from dim_val_1 to dim_val_4.
                        i++;
                        MeshCollider flip_mc = null;
                        GameObject flipcollider=null; 
                        if(i==1)
                            flip_mc=collider.AddComponent<MeshCollider>();
                        else
                        {
                            flipcollider = new GameObject("flipper" + i);
                            flipcollider.layer = Utils.assign_layer(string.Empty, false, false, false);
                            flipcollider.AddComponent<ChildCollider>();
                            flipcollider.transform.parent = collider.transform;
                            flip_mc = flipcollider.AddComponent<MeshCollider>();
                        }

                        _line = txtfpm.ReadLine();
                        _line = txtfpm.ReadLine();
                        bool _trigger = false;
                        if (_line.Contains("int collide_ball=0"))
                            _trigger = true;
                        _line = txtfpm.ReadLine(); _line = txtfpm.ReadLine();
                        float _x = elem_params.get_float(_line, "float pos_x=");
                        _line = txtfpm.ReadLine();
                        float _y = elem_params.get_float(_line, "float pos_y=");
                        _line = txtfpm.ReadLine();
                        float _z = elem_params.get_float(_line, "float pos_z=");
                        _line = txtfpm.ReadLine();
                        _line = _line.Replace("(Radius 1)", string.Empty);
                        _line.Trim();
                        float _r1 = elem_params.get_float(_line, "float dim_val_1=");
                        _line = txtfpm.ReadLine();
                        _line = _line.Replace("(Radius 2)", string.Empty);
                        _line.Trim();
                        float _r2 = elem_params.get_float(_line, "float dim_val_2=");
                        _line = txtfpm.ReadLine();
                        _line = _line.Replace("(Length)", string.Empty);
                        _line.Trim();
                        float lenflip = elem_params.get_float(_line, "float dim_val_3=");
                        _line = txtfpm.ReadLine();
                        _line = _line.Replace("(Height / 2)", string.Empty);
                        _line.Trim();
                        float height = elem_params.get_float(_line, "float dim_val_4=");
                        // The position is negated here because GenerateMesh adds its offsets,
                        // while GenerateCyl subtracts raw ones, so both place the shape at minus
                        // the dumped position. The matrices come from the object that holds the
                        // collider.
                        if(i==1)
                            flip_mc.sharedMesh = GenerateMesh(collider.transform, _r1, _r2, lenflip, height, -_x, -_y, -_z);
                        else
                            flip_mc.sharedMesh = GenerateMesh(flipcollider.transform, _r1, _r2, lenflip, height, -_x, -_y, -_z);
                        flip_mc.material = matphys;
                        flip_mc.isTrigger = _trigger;
                        flip_mc.convex = true;
                    }
                    // This is the inner loop's only advance after a flipper, and the guard stops
                    // it from reading past the end.
                    if (!txtfpm.EndOfStream)
                        _line = txtfpm.ReadLine();

                }
            }
            if (!txtfpm.EndOfStream)
                _line = txtfpm.ReadLine();
        }
        txtfpm.Close();
    }
    /// <summary>
    /// At most one collider is copied, checking sphere, then box, then mesh, so only the first type
    /// found is passed on. Each child shape is then cloned under obj with zero local position,
    /// identity rotation and unit scale. Nothing happens when the model has no entry.
    /// </summary>
    public static void AffectLudoShapes(GameObject obj,string model)
    {
        // For example, model "bumper" is looked up as the child named bumper of the top-level
        // SHAPES object.
        if (GameObject.Find("SHAPES/" + model) != null)
        {
            SphereCollider sph = GameObject.Find("SHAPES/" + model).GetComponent<SphereCollider>();
            if (sph != null)
            {
                SphereCollider fsph = obj.AddComponent<SphereCollider>();
                fsph.material = sph.material;
                fsph.center = sph.center;
                fsph.radius = sph.radius;
                fsph.isTrigger = sph.isTrigger;
            }
            else
            {
                BoxCollider box = GameObject.Find("SHAPES/" + model).GetComponent<BoxCollider>();
                if (box != null)
                {
                    BoxCollider bbox = obj.AddComponent<BoxCollider>();
                    bbox.material = box.material;
                    bbox.center = box.center;
                    bbox.size = box.size;
                    bbox.isTrigger = box.isTrigger;
                }
                else
                {
                    MeshCollider meshCol = GameObject.Find("SHAPES/" + model).GetComponent<MeshCollider>();
                    if (meshCol != null)
                    {
                        MeshCollider fmesh = obj.AddComponent<MeshCollider>();
                        fmesh.material = meshCol.material;
                        // The mesh is shared rather than rebuilt, so every object using this model
                        // points to the same generated mesh.
                        fmesh.sharedMesh = meshCol.sharedMesh;
                        fmesh.convex = meshCol.convex;
                        fmesh.isTrigger = meshCol.isTrigger;
                    }
                }
            }

            int count_child = GameObject.Find("SHAPES/" + model).transform.childCount;
            if (count_child>0)
            {
                for (int i = 0; i < count_child; i++)
                {
                    GameObject fchld = (GameObject)GameObject.Instantiate(GameObject.Find("SHAPES/" + model).transform.GetChild(i).gameObject);
                    fchld.transform.parent = obj.transform;
                    fchld.transform.localPosition = Vector3.zero;
                    fchld.transform.localRotation = Quaternion.identity;
                    fchld.transform.localScale = Vector3.one;
                }
            }
        }
    }

    /// <summary>
    /// Returns a flipper-shaped prism: an outline of two semicircles joined by straight sides,
    /// extruded through twice the half height.
    /// </summary>
    private static Mesh GenerateMesh(Transform t, float radius1, float radius2, float length, float height, float x,float y,float z)
    {
        Mesh mMesh = null;
        Mesh renderMesh = null;
        List<Vector2> verts2d = new List<Vector2>();
        Vector2 p0 = new Vector2(0, 0);
        Vector2 c = new Vector2(0, 0);
        //HALF CIRCLE
        for (int i = 180; i < 375; i = i + 15)
        {
            c.x = p0.x + radius1 * Mathf.Sin(Mathf.Deg2Rad * i);
            c.y = p0.y + radius1 * Mathf.Cos(Mathf.Deg2Rad * i);
            verts2d.Add(c);
        }
        // The second arc has radius2 around (length, 0) and gives 13 points from (length, radius2)
        // through (length + radius2, 0) to (length, -radius2), closing a 26-point outline; radius1
        // = 1, radius2 = 0.5 and length = 4 span x from -1 to 4.5.
        for (int i = 360; i > 165; i = i - 15)
        {
            c.x = p0.x + length - radius2 * Mathf.Sin(Mathf.Deg2Rad * i);
            c.y = p0.y + radius2 * Mathf.Cos(Mathf.Deg2Rad * i);
            verts2d.Add(c);
        }
        Vector2[] verts = new Vector2[verts2d.Count];
        Vector3[] positions = new Vector3[verts2d.Count];
        // Outline x becomes world z and outline y world x, each offset by the position, and every
        // point starts at y - height. positions holds these vertex positions in the same order as
        // verts, so the triangle indices from Triangulator apply to both.
        for (int i = 0; i < verts2d.Count; i++)
        {
            verts[i].x = verts2d[i].x;
            verts[i].y = verts2d[i].y;
            positions[i].z = verts[i].x + z;
            positions[i].y = -height + y;
            positions[i].x = verts[i].y + x;

        }
        mMesh = new Mesh();
        renderMesh = new Mesh();
        // Triangulator returns triangle indices into verts, and the same indices are valid for
        // positions.
        Triangulator tr = new Triangulator(verts);
        mMesh.vertices = positions;
        mMesh.triangles = tr.Triangulate();
        mMesh.RecalculateBounds();
        mMesh.RecalculateNormals();
        Utils.doUVtex(mMesh);
        Matrix4x4[] mats = new Matrix4x4[2];
        Matrix4x4 worldToLocal = t.worldToLocalMatrix;

        // Looking along +z with +y up is the identity rotation, so the two matrices only
        // translate, 2 * height apart along y, and both are taken into t's local space.
        Quaternion q = Quaternion.LookRotation(new Vector3(0, 0, 1), Vector3.up);
        mats[0] = worldToLocal * Matrix4x4.TRS(new Vector3(0, 0, 0), q, Vector3.one);
        mats[1] = worldToLocal * Matrix4x4.TRS(new Vector3(0, height * 2, 0), q, Vector3.one);
        MeshExtrusion.ExtrudeMesh2(mMesh, renderMesh, mats, false, "flipper", true,false,true,true);
        return renderMesh;
    }
	/// <summary>
	/// Returns a 12-sided convex cylinder: a circle of the given radius at 30-degree steps lies in
	/// a plane through the negated position and is offset by twice the half length, along y when
	/// vertical and along z otherwise.
	/// </summary>
	private static Mesh GenerateCyl(bool vertical,Transform t, float radius, float length,float x,float y,float z)
    {
        Mesh mMesh = null;
        Mesh renderMesh = null;
        List<Vector2> verts2d = new List<Vector2>();
        Vector2 p0 = new Vector2(0, 0);
        Vector2 c = new Vector2(0, 0);
        for (int i = 0; i < 360; i = i + 30)
        {
            c.x = p0.x + radius * Mathf.Sin(Mathf.Deg2Rad * i);
            c.y = p0.y + radius * Mathf.Cos(Mathf.Deg2Rad * i);
            verts2d.Add(c);
        }
        Vector2[] verts = new Vector2[verts2d.Count];
        Vector3[] positions = new Vector3[verts2d.Count];
        for (int i = 0; i < verts2d.Count; i++)
        {
            verts[i].x = verts2d[i].x;
            verts[i].y = verts2d[i].y;
            // When vertical, the circle lies in the x-z plane at y = -y - length; when horizontal,
            // it lies in the x-y plane at z = -z - length; for example, vertical with y = 0 and
            // length = 2 puts the circle at y = -2.
            if(vertical)
                positions[i].z = verts[i].x - z;
            else
                positions[i].x = verts[i].x - x;
            if(vertical)
                positions[i].y = -y - length;
            else
                positions[i].z = -z - length;
            
            if(vertical)
                positions[i].x = verts[i].y - x;
            else
                positions[i].y = verts[i].y - y;

        }
        mMesh = new Mesh();
        renderMesh = new Mesh();
        Triangulator tr = new Triangulator(verts);
        mMesh.vertices = positions;
        mMesh.triangles = tr.Triangulate();
        mMesh.RecalculateBounds();
        mMesh.RecalculateNormals();
        Utils.doUVtex(mMesh);
        Matrix4x4[] mats = new Matrix4x4[2];
        Matrix4x4 worldToLocal = t.worldToLocalMatrix;

        Quaternion q = Quaternion.LookRotation(new Vector3(0, 0, 1), Vector3.up);
        mats[0] = worldToLocal * Matrix4x4.TRS(new Vector3(0, 0, 0), q, Vector3.one);
        // The second matrix is offset by 2 * length along the cylinder's axis, the full length
        // because dim_val_2 holds half of it.
        if(vertical)
            mats[1] = worldToLocal * Matrix4x4.TRS(new Vector3(0, length * 2, 0), q, Vector3.one);
        else	
            mats[1] = worldToLocal * Matrix4x4.TRS(new Vector3(0, 0, length * 2), q, Vector3.one);
        MeshExtrusion.ExtrudeMesh2(mMesh, renderMesh, mats, false, "cylinder", true,true,true,true);
        return renderMesh;
    }
}
