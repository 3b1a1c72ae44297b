/*
 * Static helpers that build and run a table scene in Unity. The readers take a StreamReader placed
 * inside an image, model or sound block, consume lines up to one containing "tag end", and create
 * GameObjects under the root IMAGES, MODELS and SOUNDS containers. The mesh helpers set UVs, flip
 * normals or winding, triangulate outlines (Poly2Tri for shapes with holes), and extrude profiles
 * along point paths: extrude_ramp builds one matrix per point and hands them to
 * ExtrudeProfile_ramps, which rebuilds the cross-section through create_profileMesh →
 * GetProfileLine → Extrude2DLine → MeshExtruded2DLine for each frame. Other helpers map integer
 * settings to layers, physics materials, elasticity and damping, switch cameras and renderers, and
 * log through a verbosity filter. The only shared state is s_cullMasks, which DisableRendering
 * fills and EnableRendering reads, so EnableRendering changes nothing for a camera until
 * DisableRendering has seen it.
 */
using UnityEngine;
using System;
using System.IO;
using System.Diagnostics;
using System.Collections.Generic;
using System.Xml;
using System.Linq;

using Poly2Tri;
using Table_Outliner_3D;

/// <summary>
/// Most members look up scene objects by fixed hierarchy paths such as IMAGES, MODELS, SOUNDS,
/// TABLE/... and CAMERAS/..., so they fail with a null reference when those containers are missing
/// from the scene.
/// </summary>
public static class Utils
{
    /// <summary>
    /// Holds each camera's culling mask from the first DisableRendering call that saw it. Entries
    /// are never removed, so a second DisableRendering keeps the original mask instead of storing
    /// the zero it set.
    /// </summary>
    private static Dictionary<Camera, int> s_cullMasks = new Dictionary<Camera, int>();

    /// <summary>
    /// Picks both the Unity log channel and the text prefix that U3DP_Debug uses.
    /// </summary>
    public enum DebugType
    {
        Log,
        Warning,
        Error
    }

    /// <summary>
    /// The part of the player a message comes from; it is written in front of the message.
    /// </summary>
    public enum DebugModuleType
    {
        General,
        SinglePlayer
    }

    /// <summary>
    /// Central-difference tangent: half of the vector from the previous point pk_1 to the next
    /// point pk1, not normalized. Example: pk_1 (0,0,0) and pk1 (4,2,0) give (2,1,0).
    /// </summary>
    public static Vector3 tangent(Vector3 pk1, Vector3 pk_1)
    {
        return new Vector3((pk1.x - pk_1.x)/2, (pk1.y - pk_1.y)/2, (pk1.z - pk_1.z)/2);
    }

    /// <summary>
    /// Chooses one of sixteen layer numbers from the three flags. Without reflection the result is
    /// 20, plus 2 if lighted, plus 1 if bloomed. With reflection it is 8, plus 6 if lighted, plus 3
    /// if bloomed, plus the surface's index from surf_is_pf; an index of -1 falls back to the
    /// non-reflected layer. Example: lighted, not bloomed, reflected, index 1 gives 8+6+0+1 = 15.
    /// The starting -1 is never returned because surf_is_pf only yields -1 to 2.
    /// </summary>
    public static int assign_layer(string sf_name, bool lighted, bool bloomed, bool reflected)
    {
        int layer = -1;

        if (!lighted)
        {
            if (!bloomed)
            {
                if (!reflected)
                {
                    layer = 20;
                }
                else
                {
                    switch (surf_is_pf(sf_name))
                    {
                        case -1:
                            layer = 20;
                            break;

                        case 0:
                            layer = 8;
                            break;

                        case 1:
                            layer = 9;
                            break;

                        case 2:
                            layer = 10;
                            break;
                    }
                }
            }
            else
            {
                if (!reflected)
                {
                    layer = 21;
                }
                else
                {
                    switch (surf_is_pf(sf_name))
                    {
                        case -1:
                            layer = 21;
                            break;

                        case 0:
                            layer = 11;
                            break;

                        case 1:
                            layer = 12;
                            break;

                        case 2:
                            layer = 13;
                            break;
                    }
                }
            }
        }
        else
        {
            if (!bloomed)
            {
                if (!reflected)
                {
                    layer = 22;
                }
                else
                {
                    switch (surf_is_pf(sf_name))
                    {
                        case -1:
                            layer = 22;
                            break;

                        case 0:
                            layer = 14;
                            break;

                        case 1:
                            layer = 15;
                            break;

                        case 2:
                            layer = 16;
                            break;
                    }
                }
            }
            else
            {
                if (!reflected)
                {
                    layer = 23;
                }
                else
                {
                    switch (surf_is_pf(sf_name))
                    {
                        case -1:
                            layer = 23;
                            break;

                        case 0:
                            layer = 17;
                            break;

                        case 1:
                            layer = 18;
                            break;

                        case 2:
                            layer = 19;
                            break;
                    }
                }
            }
        }

        return layer;
    }

    /// <summary>
    /// Returns the slot (0–2) of the first non-null Globals.refl_pfs entry whose name equals sf_n,
    /// or -1 when none matches. An empty name counts as slot 0 without any search. Only the first
    /// three slots are checked.
    /// </summary>
    public static int surf_is_pf(string sf_n)
    {
        int result = -1;
        if (sf_n == string.Empty)
        {
            result = 0;
        }
        else
        {
            for (int x = 0; x < 3; x++)
            {
                if (Globals.refl_pfs[x] != null)
                {
                    if (Globals.refl_pfs[x].name == sf_n)
                    {
                        result = x;
                        // Pushing x past the bound ends the loop, so when names repeat the lowest
                        // slot wins.
                        x = 3;
                    }
                }
            }
        }

        return result;
    }

    /// <summary>
    /// Planar UVs from x and y scaled by width and height, with v negated. Example: vertex
    /// (50,-100), width 100, height 200 gives (0.5, 0.5). A width or height of zero produces
    /// infinite or NaN coordinates.
    /// </summary>
    public static void doUV(Mesh mesh, int width, int height)
    {
        Vector3[] vertices = mesh.vertices;
        var uvs = new Vector2[vertices.Length];

        for (int i = 0; i < uvs.Length; i++)
        {
            uvs[i] = new Vector2((vertices[i].x) / width, -(vertices[i].y) / height);
        }
        mesh.uv = uvs;
    }

    /// <summary>
    /// Fits x and y into the mesh bounds: u runs 0→1 from left to right and v runs 0→-1 from bottom
    /// to top. Example: bounds min (0,0) and size (10,20), vertex (5,10) gives (0.5,-0.5). Reads
    /// mesh.bounds, so the bounds must match the current vertices, and a flat axis (size 0) divides
    /// by zero.
    /// </summary>
    public static void doUVtex(Mesh mesh)
    {
        Vector3[] vertices = mesh.vertices;
        var uvs = new Vector2[vertices.Length];

        for (int i = 0; i < uvs.Length; i++)
        {
            uvs[i] = new Vector2((vertices[i].x - mesh.bounds.min.x) / mesh.bounds.size.x, -(vertices[i].y - mesh.bounds.min.y) / mesh.bounds.size.y);
        }
        mesh.uv = uvs;
    }

    /// <summary>
    /// Like doUVtex, but u comes from z and v from y, both fitted into the bounds and neither
    /// negated. It suits shapes that extend along z and y.
    /// </summary>
    public static void doUVtex2(Mesh mesh)
    {
        Vector3[] vertices = mesh.vertices;
        var uvs = new Vector2[vertices.Length];

        for (int i = 0; i < uvs.Length; i++)
        {
            uvs[i] = new Vector2((vertices[i].z - mesh.bounds.min.z) / mesh.bounds.size.z, (vertices[i].y - mesh.bounds.min.y) / mesh.bounds.size.y);
        }
        mesh.uv = uvs;
    }

    /// <summary>
    /// Rotates every UV by -zangle degrees about the UV origin (0,0), not about the texture centre.
    /// The Vector2 is widened to a Vector3 with z 0 for the quaternion and narrowed back. Example:
    /// zangle 90 turns (1,0) into (0,-1). Only zangle affects the result.
    /// </summary>
    public static void rotateUVrefl(Mesh mesh, float yangle, float zangle)
    {
        Vector2 point;
        Vector2[] uvs = mesh.uv;
        Quaternion rotRot = Quaternion.Euler(0, 0, -zangle);
        for (int i = 0; i < uvs.Length; i++)
        {
            point = uvs[i];
            point = rotRot * point;
            uvs[i] = point;
        }
        mesh.uv = uvs;
    }

    /// <summary>
    /// Same rotation about the UV origin as rotateUVrefl. Example: zangle 180 turns (0.5,0.25) into
    /// (-0.5,-0.25).
    /// </summary>
    public static void rotateUV(Mesh mesh, float zangle)
    {
        Vector2 point;
        Vector2[] uvs = mesh.uv;
        Quaternion rotRot = Quaternion.Euler(0, 0, -zangle);
        for (int i = 0; i < uvs.Length; i++)
        {
            point = uvs[i];
            point = rotRot * point;
            uvs[i] = point;
        }
        mesh.uv = uvs;
    }

    /// <summary>
    /// A rotation about X applied to a point with z 0 keeps u and gives v·cos(zangle); the z part
    /// is dropped when narrowed back to Vector2. The net effect is to scale v. Example: zangle 60
    /// halves every v.
    /// </summary>
    public static void rotateUV2(Mesh mesh, float zangle)
    {
        Vector2 point;
        Vector2[] uvs = mesh.uv;
        Quaternion rotRot = Quaternion.Euler(-zangle, 0, 0);
        for (int i = 0; i < uvs.Length; i++)
        {
            point = uvs[i];
            point = rotRot * point;
            uvs[i] = point;
        }
        mesh.uv = uvs;
    }

    /// <summary>
    /// Unity applies the Z rotation (angle) first and the Y rotation (2·angle) second. The Y turn
    /// moves part of u into z, which is discarded, so the result is the UV turned by angle with u
    /// then scaled by cos(2·angle). Example: angle 30 turns each UV by 30° and halves its u.
    /// </summary>
    public static void rotateUVdecal(Mesh mesh, float angle)
    {
        Vector2 point;
        Vector2[] uvs = mesh.uv;
        Quaternion rotRot = Quaternion.Euler(0, angle * 2, angle);
        for (int i = 0; i < uvs.Length; i++)
        {
            point = uvs[i];
            point = rotRot * point;
            uvs[i] = point;
        }
        mesh.uv = uvs;
    }

    /// <summary>
    /// Only negates the stored normals. Triangle winding is unchanged (invert_winding handles
    /// that), and a later RecalculateNormals recomputes normals from the winding and undoes this.
    /// </summary>
    public static void InvertNormals(Mesh m) 
    {
        Vector3[] normals = m.normals;
        for (int i = 0; i < normals.Length; i++)
            normals[i] = -normals[i];

        m.normals = normals;
    }

    /// <summary>
    /// Parses hex digits from right to left, adding digit·16^k, without case sensitivity. Example:
    /// "1A" gives 10 + 1·16 = 26. Any other character, including a "0x" prefix or spaces, returns
    /// -1, and an empty string gives 0. Sums past int range wrap in the default unchecked context,
    /// so "FFFFFFFF" also yields -1.
    /// </summary>
    public static int HexStringToInt(string hexString)
    {
        int nVal = 0;

        int multiplier = 1;
        hexString = hexString.ToUpper();
        char[] ch = hexString.ToCharArray(0, hexString.Length);

        for (int i = hexString.Length - 1; i >= 0; i--)
        {
            int value = 0;
            if (ch[i] >= '0' && ch[i] <= '9')
                value = ch[i] - '0';
            else if (ch[i] >= 'A' && ch[i] <= 'F')
                value = (int)ch[i] - 65 + 10;
            else
                return -1;
            nVal += value * multiplier;
            multiplier *= 16;
        }
        return nVal;
    }

    /// <summary>
    /// Prepends "/name" for the object and for each ancestor up to the root. Example: object b
    /// under root a gives "/a/b".
    /// </summary>
    public static string GetGameObjectPath(GameObject obj)
    {
        string path = "/" + obj.name;
        while (obj.transform.parent != null)
        {
            obj = obj.transform.parent.gameObject;
            path = "/" + obj.name + path;
        }
        return path;
    }

    /// <summary>
    /// Reads attribute lines until the block end. Each field is found by substring anywhere in the
    /// line, so a later matching line overwrites an earlier value. If the stream ends before "tag
    /// end", ReadLine returns null and Contains throws. The colour stays black and is passed
    /// unchanged to Images.creation.
    /// </summary>
    public static void read_image(StreamReader reader)
    {
        string img_name = String.Empty;
        string img_path = String.Empty;
        Color color = Color.black;
        int img_file_type = -1;
        bool is_linked = false;
        string line_tmp;
        for (line_tmp = reader.ReadLine(); !line_tmp.Contains("tag end"); line_tmp = reader.ReadLine())
        {
            // Replace removes every occurrence of the prefix, and Trim strips the indentation.
            if (line_tmp.Contains("string id=")) img_name = line_tmp.Replace("string id=", String.Empty).Trim();
            if (line_tmp.Contains("int type=")) img_file_type = elem_params.get_int(line_tmp, "int type=");
            if (line_tmp.Contains("string path=")) img_path = line_tmp.Replace("string path=", String.Empty).Trim();
            // Runs after the plain path assignment above, so for a path inside a library it
            // replaces that value with the ".fpl\" → ".fpl.grab/" form. Swapping the order would
            // lose the rewrite.
            if ((line_tmp.Contains("string path=")) && (line_tmp.Contains(".fpl\\")))
                img_path = line_tmp.Replace("string path=", String.Empty).Trim().Replace(".fpl\\", ".fpl.grab/");
            if (line_tmp.Contains("int linked=1")) is_linked = true;
        }

        // Images whose path contains "dmd" or "DMD" get no GameObject at all. The check covers
        // only those two spellings, so mixed case such as "Dmd" passes.
        if ((!img_path.Contains("dmd")) && (!img_path.Contains("DMD")))
        {
            GameObject go = new GameObject(img_name);
            go.transform.parent = GameObject.Find("IMAGES").transform;
            Images img = go.AddComponent<Images>();
            if (!is_linked)
            {
                // Embedded images are looked up by name under table.grab, with types 1 to 4
                // selecting bmp, jpg, png or tga. Any other type keeps the path read from the
                // block.
                switch (img_file_type) 
                {
                    case 1:
                        img_path = "table.grab/" + img_name + ".bmp";
                        break;

                    case 2:
                        img_path = "table.grab/" + img_name + ".jpg";
                        break;

                    case 3:
                        img_path = "table.grab/" + img_name + ".png";
                        break;

                    case 4:
                        img_path = "table.grab/" + img_name + ".tga";
                        break;
                }
            }
            img.creation(img_file_type, img_path, color);
        }
    }

    /// <summary>
    /// Parses a model block, then creates a GameObject under MODELS with an msModel, a MeshFilter
    /// and a disabled MeshRenderer. Paths for the .fpm file and the .ms3d mesh follow one of three
    /// layouts: embedded in a library folder, embedded as the table's primary model, or linked.
    /// Linked models from fpRamps or fpModels are redirected to the libs folder. Any *_mask.ms3d
    /// file found alongside becomes a child through cree_mask. After loading, the object is
    /// shifted, the mesh goes to the filter, shapes are read from the .fpm, and the loader
    /// component is destroyed.
    /// </summary>
    public static void read_model(StreamReader reader)
    {
        string tablepath = Application.dataPath + "/../tmp/";
        string libspath = Application.dataPath + "/../libs/";
        string fpm_path = string.Empty;
        Mesh mesh = new Mesh();
        bool is_primary = false;
        bool is_linked = false;
        string line_tmp;
        string model_path = string.Empty;

        for (line_tmp = reader.ReadLine(); !line_tmp.Contains("tag end"); line_tmp = reader.ReadLine())
        {
            // Only the prefix with exactly two leading tabs is stripped, so a name line with other
            // indentation keeps "string name=" in the mesh name.
            if (line_tmp.Contains("string name=")) mesh.name = line_tmp.Replace("\t\tstring name=", String.Empty);
            if (line_tmp.Contains("int linked=1")) is_linked = true;
            // linked_path and primary_model_path both write model_path, so whichever of the two
            // lines comes later in the block wins.
            if (line_tmp.Contains("string linked_path=")) model_path = line_tmp.Replace("string linked_path=", String.Empty).Trim();
            if (line_tmp.Contains("string primary_model_path=")) model_path = line_tmp.Replace("string primary_model_path=", String.Empty).Trim();
            if (line_tmp.Contains("int primary_model_enabled=1")) is_primary = true;
        }

        string mask_path = string.Empty;
        GameObject go = new GameObject(mesh.name);
        go.transform.parent = GameObject.Find("MODELS").transform;
        msModel ms3d = go.AddComponent<msModel>();
        MeshFilter mf = go.AddComponent<MeshFilter>();
        MeshRenderer mr = go.AddComponent<MeshRenderer>();
        // The model starts hidden; enabling its renderer is left to later code.
        mr.enabled = false;

        if (!is_linked)
        {
            if (!is_primary)
            {
                // get_fpl takes the text before the first separator. Example: model_path
                // "Lib.fpl\Thing" gives tmp/Lib.fpl/<name>.fpm, and the mesh is read from
                // tmp/Lib.fpl/<name>.fpm.grab/<name>.ms3d.
                fpm_path = tablepath + get_fpl(model_path) + "/" + mesh.name + ".fpm";
                model_path = tablepath + get_fpl(model_path) + "/" + mesh.name + ".fpm.grab/" + mesh.name + ".ms3d";
                mask_path = model_path.Replace(".ms3d", "_mask.ms3d");
                if (File.Exists(mask_path))
                {
                    cree_mask(mask_path, go);
                }
            }
            else // primary model
            {
                // The chained assignment sets fpm_path; model_path is overwritten again on the
                // next line.
                fpm_path = model_path = tablepath + "table.grab/" + mesh.name + ".fpm";
                model_path = tablepath + "table.grab/" + mesh.name + ".fpm.grab/" + mesh.name + ".ms3d";
                mask_path = model_path.Replace(".ms3d", "_mask.ms3d");
                if (File.Exists(mask_path))
                {
                    cree_mask(mask_path, go);
                }
            }
        }
        else // models are linked
        {

            // Example: linked path "Lib.fpl\Thing" gives fpm_path tmp/Lib.fpl.grab/Thing and
            // model_path tmp/Lib.fpl.grab/Thing.grab/<name>.ms3d.
            fpm_path = tablepath + model_path.Replace(".fpl\\", ".fpl.grab/");
            model_path = tablepath + model_path.Replace(".fpl\\", ".fpl.grab/") + ".grab/" + mesh.name + ".ms3d";
            mask_path = model_path.Replace(".ms3d", "_mask.ms3d");
            if (File.Exists(mask_path))
            {
                cree_mask(mask_path, go);
            }
            // The library name is matched anywhere in the built path. These two libraries are read
            // from libs by mesh name instead of from the linked path under tmp.
            if (model_path.Contains("fpRamps.fpl"))
            {
                fpm_path = libspath + "fpRamps.fpl.grab/" + mesh.name + ".fpm";
                model_path = libspath + "fpRamps.fpl.grab/" + mesh.name + ".fpm.grab/" + mesh.name + ".ms3d";
                mask_path = libspath + "fpRamps.fpl.grab/" + mesh.name + ".fpm.grab/" + mesh.name + "_mask.ms3d";
                if (File.Exists(mask_path))
                {
                    cree_mask(mask_path, go);
                }
            }
            else if (model_path.Contains("fpModels.fpl"))
            {
                fpm_path = libspath + "fpModels.fpl.grab/" + mesh.name + ".fpm";
                model_path = libspath + "fpModels.fpl.grab/" + mesh.name + ".fpm.grab/" + mesh.name + ".ms3d";
                mask_path = libspath + "fpModels.fpl.grab/" + mesh.name + ".fpm.grab/" + mesh.name + "_mask.ms3d";
                if (File.Exists(mask_path))
                {
                    cree_mask(mask_path, go);
                }
            }
        }
        // creation returns a vertical offset, and the object is moved down by it along its own y
        // axis (Translate defaults to Space.Self).
        float shift = ms3d.creation(model_path, mesh.name, go);
        go.transform.Translate(new Vector3(0, -shift, 0));
        mf.mesh = ms3d.mesh;

        LudoShapes.ReadFPMShapes(go, fpm_path);

        // The mesh has already been handed to the MeshFilter, so only the loader component is
        // removed. Unity's Destroy takes effect at the end of the frame.
        UnityEngine.Object.Destroy(ms3d);
    }

    /// <summary>
    /// The GameObject is created before parsing so that the name line can set go.name directly.
    /// Types 6 and 9 pick .wav and .ogg; other types leave the extension empty. Embedded sounds and
    /// linked sounds outside fpSounds are flagged external and registered in
    /// Globals.external_audio_files, while fpSounds sounds are read from libs and are not
    /// registered. snd.path is relative to the Unity data folder ("../tmp/…" or "../libs/…").
    /// </summary>
    public static void read_sound(StreamReader reader)
    {
        string tablepath = Application.dataPath + "/../tmp/";
        string libspath = Application.dataPath + "/../libs/";
        AudioClip sound = new AudioClip();
        bool is_linked = false;
        string line_tmp;
        string snd_path = string.Empty;
        string ext = string.Empty;
        int sndType = 0;

        GameObject go = new GameObject();
        AudioSource asource = go.AddComponent<AudioSource>();

        // Same line loop as read_image: it ends at the first line containing "tag end" and throws
        // if the stream runs out first.
        for (line_tmp = reader.ReadLine(); !line_tmp.Contains("tag end"); line_tmp = reader.ReadLine())
        {
            if (line_tmp.Contains("int type=")) sndType = elem_params.get_int(line_tmp, "int type=");
            if (line_tmp.Contains("string name=")) go.name = elem_params.get_string(line_tmp, "string name=");
            if (line_tmp.Contains("int linked=1")) is_linked = true;
            if (line_tmp.Contains("string path=")) snd_path = line_tmp.Replace("string path=", String.Empty).Trim();
        }

        go.transform.parent = GameObject.Find("SOUNDS").transform;
        switch (sndType)
        {
            case 6: ext = ".wav"; break;
            case 9: ext = ".ogg"; break;
        }

        FP_Sound snd = go.AddComponent<FP_Sound>();

        if (!is_linked)
        {
            // Embedded sounds are looked up by object name plus extension, not by the path read
            // from the block.
            snd_path = "../tmp/table.grab/" + go.name + ext;

            snd.external_path = "table.grab/" + go.name + ext;
            snd.is_external = true;
            Globals.external_audio_files.Add(snd);
        }
        else
        {
            if (!snd_path.Contains("fpSounds.fpl"))
            {
                // Example: "Lib.fpl\Beep.wav" becomes external path "Lib.fpl.grab/Beep.wav" and
                // path "../tmp/Lib.fpl.grab/Beep.wav".
                snd.external_path = snd_path.Replace(".fpl\\", ".fpl.grab/");
                snd.is_external = true;
                Globals.external_audio_files.Add(snd);
                snd_path = "../tmp/" + snd_path.Replace(".fpl\\", ".fpl.grab/");
            }
            else
            {
                snd_path = "../libs/fpSounds.fpl.grab/" + go.name + ext;
            }
        }

        snd.path = snd_path;
    }

    /// <summary>
    /// Calls reload on every FP_Sound under SOUNDS. Any exception, whether from a missing container
    /// or from one reload, ends the loop at that sound, skips the rest, and logs at verbosity 10.
    /// </summary>
    public static void reload_sounds()
    {
        try
        {
            FP_Sound[] sounds = GameObject.Find("SOUNDS").GetComponentsInChildren<FP_Sound>();
            foreach (FP_Sound sound in sounds)
            {
                sound.reload();
            }
        }
        catch
        {
            Utils.U3DP_Debug(DebugType.Log, "Unable To Load Sounds.", 10);
        }
    }

    /// <summary>
    /// Builds a child named "mask" under mo from the mask mesh file, drawn with the ColorMask0
    /// shader. The loader component is destroyed once its mesh has been copied into the filter.
    /// </summary>
    public static void cree_mask(string pa, GameObject mo)
    {
        GameObject go = new GameObject("mask");
        MeshFilter mf = go.AddComponent<MeshFilter>();
        MeshRenderer mr = go.AddComponent<MeshRenderer>();
        go.transform.parent = mo.transform;
        msModel ms3d = go.AddComponent<msModel>();
        ms3d.creation(pa, "mask", go);
        mf.mesh = ms3d.mesh;
        mr.material = new Material(Resources.Load("Shaders/ColorMask0") as Shader);
        UnityEngine.Object.Destroy(ms3d);
    }

    /// <summary>
    /// Lays a 2D outline flat in XY (z 0) or, when z is set, in XZ with each point's y used as z.
    /// The Triangulator works on the same 2D points, so its indices match the vertex order. Any uvs
    /// given must have points.Length entries.
    /// </summary>
    public static Mesh CreateMesh2Extrude(Vector2[] points, bool side, bool z = false, Vector2[] uvs = null)
    {
        Mesh mesh = new Mesh();
        if (side)
            mesh.name = "sidemesh";
        else
            mesh.name = "topmesh";

        Vector3[] vertices = new Vector3[points.Length];
        for (int i = 0; i < points.Length; i++)
        {
            vertices[i].x = points[i].x;
            if (!z)
            {
                vertices[i].y = points[i].y;
                vertices[i].z = 0;
            }
            else
            {
                vertices[i].y = 0;
                vertices[i].z = points[i].y;
            }
        }
        Triangulator tr = new Triangulator(points);
        mesh.vertices = vertices;
        mesh.triangles = tr.Triangulate();
        if (uvs != null)
        {
            mesh.uv = uvs;
        }
        mesh.RecalculateBounds();
        mesh.RecalculateNormals();

        return mesh;
    }

    /// <summary>
    /// Scans back to the last '/' or '\' and returns everything after it. Example: "a\b/c.bmp"
    /// gives "c.bmp". With no separator the whole string is returned; with a trailing separator the
    /// result is empty.
    /// </summary>
    public static string get_filename(string t)
    {
        string result = string.Empty;
        int x = t.Length - 1;
        while ((x >= 0) && (t.ToCharArray()[x] != '\\') && (t.ToCharArray()[x] != '/'))
        {
            x--;
        }
        x++;
        while (x < t.Length)
        {
            result += t.ToCharArray()[x];
            x++;
        }

        return result;
    }

    /// <summary>
    /// Returns the text before the first '/' or '\'. Example: "Lib.fpl\Model" gives "Lib.fpl". With
    /// no separator the whole string is returned; with a leading separator the result is empty.
    /// </summary>
    public static string get_fpl(string t)
    {
        string result = string.Empty;
        int x = 0;
        while ((x < t.Length) && (t.ToCharArray()[x] != '\\') && (t.ToCharArray()[x] != '/'))
        {
            result += t.ToCharArray()[x];
            x++;
        }

        return result;
    }

    public static GameObject CreateBorder(GameObject parent, Color bcolor, int border, List<Vector3> listpts, List<Dragpoint> drag)
    {
        GameObject result = new GameObject();

        return result;
    }

    /// <summary>
    /// A 2×2 texture filled with one colour. Apply uploads the pixels so the texture can be used
    /// for rendering.
    /// </summary>
    public static Texture2D CreateUniTex(Color color)
    {
        Texture2D tex = new Texture2D(2, 2);
        tex.SetPixels(new Color[] { color, color, color, color });
        tex.Apply();

        return tex;
    }

    /// <summary>
    /// Looks for an image object at IMAGES/&lt;lowercased name&gt; first, then falls back to
    /// Resources/BITMAP/&lt;name&gt; with the original case. A null or empty name returns null. The
    /// texture found is renamed to the requested name, which changes the shared texture object.
    /// </summary>
    public static Texture2D set_texture(string texname)
    {
        Texture2D tex = null;
        if ((texname != string.Empty) & (texname != null))
        {
            GameObject img = GameObject.Find("IMAGES/" + texname.ToLower());
            if (img != null)
            {
                tex = img.GetComponent<Images>().texture;
            }
            else
            {
                tex = Resources.Load("BITMAP/" + texname) as Texture2D;
            }
        }

        if (tex != null)
        {
            tex.name = texname;
        }
        return tex;
    }

    /// <summary>
    /// Types 0 to 3 select the Metal, Wood, Plastic or Rubber asset; any other value leaves the
    /// collider's material as it was. Instantiate gives each collider its own copy, so tuning one
    /// does not change the others.
    /// </summary>
    public static void AppliquePhysique(MeshCollider col, int ptyp)
    {
        switch (ptyp)
        {
            case 0:
                {
                    col.material = (PhysicMaterial)UnityEngine.Object.Instantiate(Resources.Load("PhysicMaterials/Metal") as PhysicMaterial);
                    break;
                }
            case 1:
                {
                    col.material = (PhysicMaterial)UnityEngine.Object.Instantiate(Resources.Load("PhysicMaterials/Wood") as PhysicMaterial);
                    break;
                }
            case 2:
                {
                    col.material = (PhysicMaterial)UnityEngine.Object.Instantiate(Resources.Load("PhysicMaterials/Plastic") as PhysicMaterial);
                    break;
                }
            case 3:
                {
                    col.material = (PhysicMaterial)UnityEngine.Object.Instantiate(Resources.Load("PhysicMaterials/Rubber") as PhysicMaterial);
                    break;
                }
            default:
                break;
        }
    }

    /// <summary>
    /// Swaps the first and third index of each triangle, which reverses its facing. Example:
    /// (0,1,2) becomes (2,1,0). Normals are not recomputed here.
    /// </summary>
    public static void invert_winding(Mesh mesh)
    {
        int[] triangles = mesh.triangles;
        int numSurfaces = triangles.Length / 3;
        for (int i = 0; i < numSurfaces; i++)
        {
            int tmp = triangles[i * 3];
            triangles[i * 3] = triangles[(i * 3) + 2];
            triangles[(i * 3) + 2] = tmp;
        }
        mesh.triangles = triangles;
    }

    /// <summary>
    /// l selects the short (0), regular (1) or long (2) shooter-lane model and its matching mask;
    /// any other value loads neither. The lane is parented to gameObject and flipped 180° about X,
    /// and its material is set. The mask is then made a child of the lane and flipped again
    /// relative to it. Finally the lane is pushed along its local z.
    /// </summary>
    public static void create_vcut(GameObject vcut, GameObject gameObject, GameObject mask, string vcut_texture, Color color_vcut, Vector3 pos, Vector3 vpos, int l)
    {
        string libspath = Application.dataPath + "/../libs/";
        msModel ms3d = vcut.AddComponent<msModel>();
        switch (l)
        {
            case 0:
                ms3d.creation(libspath + "MODELS/ShooterLane-Short.fpm.grab/ShooterLane-Short.ms3d", "shooterlane", vcut);
                break;

            case 1:
                ms3d.creation(libspath + "MODELS/ShooterLane-Regular.fpm.grab/ShooterLane-Regular.ms3d", "shooterlane", vcut);
                break;

            case 2:
                ms3d.creation(libspath + "MODELS/ShooterLane-Long.fpm.grab/ShooterLane-Long.ms3d", "shooterlane", vcut);
                break;
        }

        MeshFilter mf = vcut.AddComponent<MeshFilter>();
        MeshRenderer mr = vcut.AddComponent<MeshRenderer>();
        SetPivot setpivot = new SetPivot(ms3d.mesh, 0, 1, 0, true);
        mf.mesh = ms3d.mesh;
        vcut.transform.parent = gameObject.transform;
        vcut.transform.Rotate(new Vector3(180, 0, 0));
        Texture2D pic_vcut = set_texture(vcut_texture);
        Global.Materials.AffectMaterial(vcut.GetComponent<Renderer>(), color_vcut, string.Empty, 1, false, vcut_texture, string.Empty, -1, 0, 0, 1000);

        ms3d = mask.AddComponent<msModel>();
        switch (l)
        {
            case 0:
                ms3d.creation(libspath + "MODELS/ShooterLane-Short.fpm.grab/ShooterLane-Short_mask.ms3d", "shooterlane_mask", mask);
                break;

            case 1:
                ms3d.creation(libspath + "MODELS/ShooterLane-Regular.fpm.grab/ShooterLane-Regular_mask.ms3d", "shooterlane_mask", mask);
                break;

            case 2:
                ms3d.creation(libspath + "MODELS/ShooterLane-Long.fpm.grab/ShooterLane-Long_mask.ms3d", "shooterlane_mask", mask);
                break;
        }

        MeshFilter mf2 = mask.AddComponent<MeshFilter>();
        MeshRenderer mr2 = mask.AddComponent<MeshRenderer>();
        mf2.mesh = ms3d.mesh;
        mask.GetComponent<Renderer>().material = new Material(Resources.Load("Shaders/ColorMask0") as Shader);
        mask.transform.parent = vcut.transform;
        mask.transform.Rotate(new Vector3(180, 0, 0));
        // Example: pos.y 100, vpos.y 40 and half-depth extents.z 5 move the lane 65 units along
        // its own z axis.
        vcut.transform.Translate(new Vector3(0, 0, pos.y - vpos.y + mf.mesh.bounds.extents.z));

        UnityEngine.Object.Destroy(ms3d);
    }

    /// <summary>
    /// Replaces the caller's list with the spline-compiled version: CompileSurf when compilesurf is
    /// set, otherwise CompileWalls.
    /// </summary>
    public static void smooth_points(ref List<Dragpoint> drag, bool round, bool compilesurf)
    {
        if (compilesurf)
        {
            drag = Splines.CompileSurf(drag);
        }
        else
        {
            drag = Splines.CompileWalls(drag);
        }
    }

    /// <summary>
    /// Appends one Dragpoint per entry of listpts to whatever drag already holds, using true for
    /// the smooth argument when round is set and lstsmooth[i] otherwise, so lstsmooth needs at
    /// least listpts.Count entries. After compiling, listpts is rebuilt from the compiled x and y
    /// with z set to 0.
    /// </summary>
    public static void smooth_points_old(ref List<Dragpoint> drag, ref List<Vector3> listpts, bool round, bool compilesurf, List<bool> lstsmooth)
    {
        if (round)
        {
            for (int i = 0; i < listpts.Count; i++)
            {
                drag.Add(new Dragpoint(false, listpts[i].x, listpts[i].y, listpts[i].z, true, false, false, false, false, false, FullCollider_Enum.MagnetOrBoolean.Off));
            }
        }
        else
        {
            for (int i = 0; i < listpts.Count; i++)
            {
                drag.Add(new Dragpoint(false, listpts[i].x, listpts[i].y, listpts[i].z, lstsmooth[i], false, false, false, false, false, FullCollider_Enum.MagnetOrBoolean.Off));
            }
        }

        if (compilesurf)
        {
            drag = Splines.CompileSurf(drag);
        }
        else
        {
            drag = Splines.CompileWalls(drag);
        }
        listpts = new List<Vector3>();
        for (int i = 0; i < drag.Count; i++)
        {
            listpts.Add(new Vector3(drag[i].xPosition, drag[i].yPosition, 0));
        }
    }

    /// <summary>
    /// After compiling the ramp spline, finds the first point marked end_point (none makes the
    /// index run out of range) and sets endp to its index plus 1. Heights are then interpolated
    /// from stH to endH by path distance. The point at index 0 gets stH, indices 1 to endp-2 get
    /// the interpolated value, and the rest get endH. The endp argument is taken by value and
    /// overwritten.
    /// </summary>
    public static void smooth_points_ramp(int stH, int endH, int endp, ref List<Dragpoint> dragpoints)
    {
        dragpoints = Splines.CompileRamp(dragpoints);
        int ii = 0;
        while (!dragpoints[ii].end_point)
        {
            ii++;
        }
        endp = ii + 1;

        // dist[i] is the cumulative 2D length from point 0 to point i, and refDist ends as the
        // total length up to endp-1. If all these points coincide, refDist is 0 and the
        // interpolation gives NaN.
        float refDist = 0;
        List<float> dist = new List<float>();
        dist.Add(0);
        for (int i = 1; i < endp; i++)
        {
            Dragpoint dp = dragpoints[i];
            Dragpoint pdp = dragpoints[i - 1];
            Vector2 v2 = new Vector2(dp.xPosition, dp.yPosition);
            Vector2 pv2 = new Vector2(pdp.xPosition, pdp.yPosition);
            float curDist = refDist + (v2 - pv2).magnitude;
            dist.Add(curDist);
            refDist = curDist;
        }

        for (int i = 0; i < dragpoints.Count; i++)
        {
            Dragpoint pdp = null; // prev dp;
            if (i != 0)
            {
                pdp = dragpoints[i - 1];
            }
            Dragpoint dp = dragpoints[i];
            Dragpoint ndp = null; // next dp;
            if (i < dragpoints.Count - 2)
            {
                ndp = dragpoints[i + 2];
            }
            float h1 = endH;
            float h2 = endH;
            if (i < endp - 1)
            {// -1 because we must set h2 at last 
                // Example: three points at x 0, 10, 30 (dist 0, 10, 30, refDist 30), stH 0 and
                // endH 60 give z values 0, 20 and 60.
                h1 = stH + (endH - stH) * dist[i] / refDist;
                float h11 = stH + (endH - stH) * dist[i + 1] / refDist;
                float tangent1 = h1 + (h11 - h1);
                if (i > 0)
                {
                    tangent1 = stH + (endH - stH) * dist[i - 1] / refDist;
                }
                h2 = h11 - (h11 - h1);
                if (i < endp - 2)
                {
                    h2 = stH + (endH - stH) * dist[i + 2] / refDist;
                }
            }
            if (i == 0)
            {
                dragpoints[i].zPosition = stH;
            }
            else if (i > endp)
            {
                dragpoints[i].zPosition = endH;
            }
            else
            {
                dragpoints[i].zPosition = h1;
            }
        }

    }

    /// <summary>
    /// A red sphere twice the default size, placed at v, used as a visible marker. It uses the
    /// legacy .renderer accessor.
    /// </summary>
    public static void Debug_ball(Vector3 v)
    {
        GameObject o = GameObject.CreatePrimitive(PrimitiveType.Sphere);
        o.transform.position = v;
        o.transform.localScale = new Vector3(2, 2, 2);
        o.renderer.material.color = Color.red;
    }

    /// <summary>
    /// Triangulates the cross-section (vertices2 drives the triangulation, vertices become the
    /// mesh) and builds one matrix per path point: the point's TRS in world space followed by go's
    /// world-to-local transform. Each rotation looks along the vector from the next point back to
    /// the current one. The first and last directions are flattened to XY, and their rotations are
    /// returned through firstrot and lastrot. At least two points are needed because index j+1 is
    /// read at j 0.
    /// </summary>
    public static Mesh extrude_wire(GameObject go, ref Quaternion firstrot, ref Quaternion lastrot, Vector2[] vertices2, Vector3[] vertices, List<Dragpoint> listpts, bool cap)
    {
        Mesh mesh = new Mesh();
        var triangulator = new Triangulator(vertices2);
        mesh.vertices = vertices;
        mesh.triangles = triangulator.Triangulate();
        mesh.RecalculateBounds();
        mesh.RecalculateNormals();
        doUVtex2(mesh);

        Mesh extrudedMesh = new Mesh();
        List<Matrix4x4> pointMatrices = new List<Matrix4x4>();
        Quaternion rep = new Quaternion();

        for (int j = 0; j < listpts.Count; j++)
        {
            Matrix4x4 transform = go.transform.worldToLocalMatrix;
            if (j == 0)
            {
                Vector3 dir = listpts[j].ToVector3() - listpts[j + 1].ToVector3();
                Quaternion q = Quaternion.LookRotation(new Vector3(dir.x, dir.y, 0), new Vector3(0, 0, 1));
                rep = q;
                firstrot = q;
                pointMatrices.Add(transform * Matrix4x4.TRS(listpts[j].ToVector3(), q, Vector3.one));
            }
            else if (j < listpts.Count - 1)
            {
                Vector3 dir = listpts[j].ToVector3() - listpts[j + 1].ToVector3();
                Quaternion q = Quaternion.LookRotation(dir, new Vector3(0, 0, 1));
                // Each inner rotation is blended halfway with the previous, already blended one.
                // Example: with the previous at 0° and this one at 90°, the joint gets 45°.
                q = Quaternion.Slerp(rep, q, 0.5f);
                rep = q;
                pointMatrices.Add(transform * Matrix4x4.TRS(listpts[j].ToVector3(), q, Vector3.one));
            }
            else
            {
                Vector3 dir = listpts[j - 1].ToVector3() - listpts[j].ToVector3();
                Quaternion q = Quaternion.LookRotation(new Vector3(dir.x, dir.y, 0), new Vector3(0, 0, 1));
                lastrot = q;
                pointMatrices.Add(transform * Matrix4x4.TRS(listpts[j].ToVector3(), q, Vector3.one));
            }
        }

        MeshExtrusion.ExtrudeMesh(mesh, extrudedMesh, pointMatrices.ToArray(), true, cap, -1, go.name);
        MeshExtrusion.smooth(extrudedMesh);

        return extrudedMesh;
    }

    /// <summary>
    /// Nine points on a circle of radius distance centred at (decalX, decalY), at 0°, 40° … 320°.
    /// Sin drives x and cos drives y, so 0° is straight up (+y) and the points run clockwise. Both
    /// output arrays are replaced with new ones of that size.
    /// </summary>
    public static void create_circle_ramp(float distance, float decalX, float decalY, ref Vector2[] vertices2, ref Vector3[] vertices)
    {
        List<Vector3> points = new List<Vector3>();
        Vector3 center = new Vector3(0, 0, 0);
        Vector3 curPt = Vector3.zero;
        for (float deg = 0; deg < 360; deg += 40)
        {
            curPt.x = center.x + decalX + distance * Mathf.Sin(Mathf.Deg2Rad * deg);
            curPt.y = center.y + decalY + distance * Mathf.Cos(Mathf.Deg2Rad * deg);
            points.Add(curPt);
        }
        vertices2 = new Vector2[points.Count];
        vertices = new Vector3[points.Count];
        for (int i = 0; i < points.Count; i++)
        {
            vertices2[i].x = points[i].x;
            vertices2[i].y = points[i].y;
            vertices[i].x = vertices2[i].x;
            vertices[i].z = 0;
            vertices[i].y = vertices2[i].y;
        }
    }

    /// <summary>
    /// Builds thin arcs of a circle centred at (decalX, decalY), where 0° is +y and angles grow
    /// clockwise. Case 0 has five points from 120° to 240°, then returns through 210°, 180° and
    /// 150° lifted 0.1 in y (eight points). Cases 1 to 4 each have three points 30° apart plus the
    /// middle angle nudged 0.1 in x or y (four points). Any other section value gives empty arrays.
    /// </summary>
    public static void create_circle_section(float distance, float decalX, float decalY, ref Vector2[] vertices2, ref Vector3[] vertices, int section)
    {
        List<Vector3> points = new List<Vector3>();
        Vector3 center = new Vector3(0, 0, 0);
        Vector3 curPt = Vector3.zero;
        int deg;
        switch (section)
        {
            case 0:
                for (deg = 120; deg < 270; deg += 30)
                {
                    curPt.x = center.x + decalX + distance * Mathf.Sin(Mathf.Deg2Rad * deg);
                    curPt.y = center.y + decalY + distance * Mathf.Cos(Mathf.Deg2Rad * deg);
                    points.Add(curPt);
                }
                for (deg = 210; deg > 120; deg -= 30)
                {
                    curPt.x = center.x + decalX + distance * Mathf.Sin(Mathf.Deg2Rad * deg);
                    curPt.y = center.y + decalY + 0.1f + distance * Mathf.Cos(Mathf.Deg2Rad * deg);
                    points.Add(curPt);
                }
                break;
            case 1:
                for (deg = 240; deg < 330; deg += 30)
                {
                    curPt.x = center.x + decalX + distance * Mathf.Sin(Mathf.Deg2Rad * deg);
                    curPt.y = center.y + decalY + distance * Mathf.Cos(Mathf.Deg2Rad * deg);
                    points.Add(curPt);
                }
                deg = 270;
                curPt.x = center.x + decalX - 0.1f + distance * Mathf.Sin(Mathf.Deg2Rad * deg);
                curPt.y = center.y + decalY + distance * Mathf.Cos(Mathf.Deg2Rad * deg);
                points.Add(curPt);
                break;
            case 2:
                for (deg = 300; deg < 390; deg += 30)
                {
                    curPt.x = center.x + decalX + distance * Mathf.Sin(Mathf.Deg2Rad * deg);
                    curPt.y = center.y + decalY + distance * Mathf.Cos(Mathf.Deg2Rad * deg);
                    points.Add(curPt);
                }
                deg = 330;
                curPt.x = center.x + decalX - 0.1f + distance * Mathf.Sin(Mathf.Deg2Rad * deg);
                curPt.y = center.y + decalY + distance * Mathf.Cos(Mathf.Deg2Rad * deg);
                points.Add(curPt);
                break;
            case 3:
                for (deg = 0; deg < 90; deg += 30)
                {
                    curPt.x = center.x + decalX + distance * Mathf.Sin(Mathf.Deg2Rad * deg);
                    curPt.y = center.y + decalY + distance * Mathf.Cos(Mathf.Deg2Rad * deg);
                    points.Add(curPt);
                }
                deg = 30;
                curPt.x = center.x + decalX + distance * Mathf.Sin(Mathf.Deg2Rad * deg);
                curPt.y = center.y + decalY + 0.1f + distance * Mathf.Cos(Mathf.Deg2Rad * deg);
                points.Add(curPt);
                break;
            case 4:
                for (deg = 60; deg < 150; deg += 30)
                {
                    curPt.x = center.x + decalX + distance * Mathf.Sin(Mathf.Deg2Rad * deg);
                    curPt.y = center.y + decalY + distance * Mathf.Cos(Mathf.Deg2Rad * deg);
                    points.Add(curPt);
                }
                deg = 90;
                curPt.x = center.x + decalX + 0.1f + distance * Mathf.Sin(Mathf.Deg2Rad * deg);
                curPt.y = center.y + decalY + distance * Mathf.Cos(Mathf.Deg2Rad * deg);
                points.Add(curPt);
                break;
        }
        vertices2 = new Vector2[points.Count];
        vertices = new Vector3[points.Count];
        for (int i = 0; i < points.Count; i++)
        {
            vertices2[i].x = points[i].x;
            vertices2[i].y = points[i].y;
            vertices[i].x = vertices2[i].x;
            vertices[i].z = 0;
            vertices[i].y = vertices2[i].y;
        }
    }

    /// <summary>
    /// Writes eight points into the caller's arrays, which must already hold at least eight entries
    /// because they are not reallocated. The shape is a channel: a floor at y 0 between ±width/2,
    /// inner walls up to leftSH on +x and rightSH on −x, and an outer skin one unit further out
    /// reaching down to y −1. Example: width 10, leftSH 5, rightSH 3 gives (6,5), (6,−1), (−6,−1),
    /// (−6,3), (−5,3), (−5,0), (5,0), (5,5).
    /// </summary>
    public static void create_profilet2(int width, int leftSH, int rightSH, ref Vector2[] vertices2, ref Vector3[] vertices)
    {
        vertices2[0] = new Vector2((float)width / 2 + 1, leftSH);
        vertices[0] = new Vector3((float)width / 2 + 1, leftSH, 0);
        vertices2[1] = new Vector2((float)width / 2 + 1, -1);
        vertices[1] = new Vector3((float)width / 2 + 1, -1, 0);
        vertices2[2] = new Vector2((float)-width / 2 - 1, -1);
        vertices[2] = new Vector3((float)-width / 2 - 1, -1, 0);
        vertices2[3] = new Vector2((float)-width / 2 - 1, rightSH);
        vertices[3] = new Vector3((float)-width / 2 - 1, rightSH, 0);
        vertices2[4] = new Vector2((float)-width / 2, rightSH);
        vertices[4] = new Vector3((float)-width / 2, rightSH, 0);
        vertices2[5] = new Vector2((float)-width / 2, 0);
        vertices[5] = new Vector3((float)-width / 2, 0, 0);
        vertices2[6] = new Vector2((float)width / 2, 0);
        vertices[6] = new Vector3((float)width / 2, 0, 0);
        vertices2[7] = new Vector2((float)width / 2, leftSH);
        vertices[7] = new Vector3((float)width / 2, leftSH, 0);
    }

    /// <summary>
    /// Intersects the lines p + t·r and q + u·s in XY: t = cross(q−p, s) / cross(r, s), where D is
    /// the numerator and C the denominator. Parallel directions make C zero and the result infinite
    /// or NaN.
    /// </summary>
    public static Vector3 raysIntersection2D(Vector3 p, Vector3 q, Vector3 r, Vector3 s)
    {
        float A = -r.y * (p.x - q.x) + r.x * (p.y - q.y);
        float B = -s.x * r.y + r.x * s.y;
        float D = s.x * (p.y - q.y) - s.y * (p.x - q.x);
        float C = -s.x * r.y + r.x * s.y; float t = D / C;
        return p + (r * t);
    }

    /// <summary>
    /// Builds the open cross-section polyline for a ramp. Profile 1 is a U of four points: left
    /// wall top, the two floor corners, right wall top. Example: width 20, left 5, right 3 gives
    /// (−10,5), (−10,0), (10,0), (10,3). Profile 0 adds a bevel of size thickness at each wall top
    /// and a fixed outward lip at the wall heights (eight points). Other values log a warning at
    /// verbosity 5 and return null.
    /// </summary>
    public static Vector3[] GetProfileLine(int profileType, float width, float left, float right, float thickness = 1)
    {
        Vector3[] points;
        switch (profileType)
        {
            case 0:
                points = new Vector3[8];
                float offsetL = 6;
                float offsetR = 6;
                points[0] = new Vector3(-width * 0.5f - offsetL, left, 0);
                points[1] = new Vector3(-width * 0.5f - thickness, left, 0);
                points[2] = new Vector3(-width * 0.5f, left - thickness, 0);
                points[3] = new Vector3(-width * 0.5f, 0, 0);
                points[4] = new Vector3(width * 0.5f, 0, 0);
                points[5] = new Vector3(width * 0.5f, right - thickness, 0);
                points[6] = new Vector3(width * 0.5f + thickness, right, 0);
                points[7] = new Vector3(width * 0.5f + offsetR, right, 0);
                break;

            case 1:
                points = new Vector3[4];
                points[0] = new Vector3(-width * 0.5f, left, 0);
                points[1] = new Vector3(-width * 0.5f, 0, 0);
                points[2] = new Vector3(width * 0.5f, 0, 0);
                points[3] = new Vector3(width * 0.5f, right, 0);
                break;
            default:
                Utils.U3DP_Debug(DebugType.Warning, "Ramp Profile " + profileType + " is not handled yet.", 5);
                return null;
        }
        return points;
    }

    /// <summary>
    /// Turns an open polyline of n points into a closed outline of 2n+1 points: the line forward,
    /// then an offset copy walking backward, then point 0 again. Crossing each edge with −Z puts
    /// the offset to the left of the direction of travel. Example: (0,0)→(10,0) with thickness 1
    /// gives (0,0), (10,0), (10,1), (0,1), (0,0).
    /// </summary>
    public static Vector3[] Extrude2DLine(Vector3[] line, float thickness)
    {
        Vector3[] points = new Vector3[line.Length * 2 + 1];
        int depth = 0;
        for (int i = 0; i < line.Length; i++)
        {
            points[depth++] = line[i];
        }
        Vector3 normal = new Vector3(0, 0, -1);
        for (int i = line.Length - 1; i >= 0; i--)
        {
            Vector3 p = line[i];
            Vector3 r = p;
            Vector3 s = p;
            if (i < (line.Length - 1))
            {
                r = line[i + 1];
            }
            if (i > 0)
            {
                s = line[i - 1];
            }
            Vector3 V = r - p;
            Vector3 U;

            Vector3 g1 = Vector3.Cross(V.normalized, normal).normalized;
            U = p - s;
            Vector3 g2 = Vector3.Cross(U.normalized, normal).normalized;

            Vector3 g;
            if (i == 0)
            {
                g = p + g1 * thickness;
            }
            else if (i == (line.Length - 1))
            {
                g = p + g2 * thickness;
            }
            else
            {
                // Inner corners are mitred: the offset edge through r along V is intersected with
                // the offset edge through s along U. Collinear neighbours make V and U parallel,
                // and raysIntersection2D then divides by zero.
                g = raysIntersection2D(r + g1 * thickness, s + g2 * thickness, V, U);
            }
            points[depth++] = g;
        }
        points[depth++] = points[0];
        return points;
    }

    // Make 2D line from Vector3
    public static void MeshExtruded2DLine(Vector3[] line, Mesh outMesh, float[] u = null)
    {
        // Expects Extrude2DLine output, 2n+1 points with the last repeating the first, so
        // sizeExtrude is n. Each forward segment i→i+1 is joined to its mirrored offset partner as
        // a quad of two triangles, 2(n−1) triangles in all. The first quad uses the closing
        // duplicate e in place of index 0. Example: seven points give (0,1,4), (4,5,6), (1,2,3)
        // and (1,3,4).
        int sizeExtrude = (line.Length - 1) / 2;
        int[] tri = new int[(sizeExtrude - 1) * 3 * 2];
        int depthTri = 0;
        int a = 0;
        int b = 1;
        int c = line.Length - 3;
        int d = line.Length - 2;
        int e = line.Length - 1;

        tri[depthTri++] = a;
        tri[depthTri++] = b;
        tri[depthTri++] = c;
        tri[depthTri++] = c;
        tri[depthTri++] = d;
        tri[depthTri++] = e;

        for (int i = 1; i < sizeExtrude - 1; i++)
        {
            int ta = i;
            int tb = i + 1;
            int tc = line.Length - 3 - i;
            int td = line.Length - 2 - i;

            tri[depthTri++] = ta;
            tri[depthTri++] = tb;
            tri[depthTri++] = tc;
            tri[depthTri++] = ta;
            tri[depthTri++] = tc;
            tri[depthTri++] = td;
        }

        Vector2[] u2;

        // The second UV coordinate is fixed at 0. When u is given its length sets the UV count, so
        // it must equal line.Length for the mesh to accept it.
        u2 = new Vector2[u == null ? line.Length : u.Length];
        for (int i = 0; i < u2.Length; i++)
        {
            u2[i] = new Vector2(u == null ? 0f : u[i], 0);
        }
        outMesh.Clear();
        outMesh.name = "extruded Line";
        outMesh.vertices = line;
        outMesh.uv = u2;
        outMesh.triangles = tri;
        outMesh.RecalculateNormals();
        outMesh.RecalculateBounds();
        TangentSolver.Solve(outMesh);
    }


    /// <summary>
    /// u[i] is the arc length from point 0 to point i divided by the perimeter, which includes the
    /// segment from last back to first. Example: (0,0), (10,0), (10,1), (0,1), (0,0) has segments
    /// 10, 1, 10, 1, 0 (total 22) and gives u = 0, 10/22, 11/22, 21/22, 1. A line of zero total
    /// length gives NaN.
    /// </summary>
    static public float[] GetAutoUFromLine(Vector3[] line)
    {
        if (line == null)
            return null;

        float[] u = new float[line.Length];

        float length = 0;
        for (int i = 0; i < line.Length; i++)
        {
            // last-first is separate
            length += (line[(i + 1) % line.Length] - line[i]).magnitude;
        }

        float currentL = 0;
        for (int i = 0; i < line.Length; i++)
        {
            u[i] = currentL / length;

            // last-first is separate
            currentL += (line[(i + 1) % line.Length] - line[i]).magnitude;
        }

        return u;
    }

    /// <summary>
    /// Mirrors the points across the y axis in place, so the caller's array is changed.
    /// </summary>
    static public void reverseXLine(Vector3[] line)
    {
        for (int i = 0; i < line.Length; i++)
        {
            line[i].x = -line[i].x;
        }
    }

    // Front and behind layer with profileType on a MeshExtruded2DLine
    public static void create_profileMesh(int profileType, Mesh outMesh, float width, float left, float right, float thickness = 1, bool reverseX = true, float[] u = null)
    {
        // Passing a precomputed u keeps the U coordinates fixed while width changes between calls;
        // ExtrudeProfile_ramps relies on this so that all its frames share one set of U values.
        Vector3[] line = GetProfileLine(profileType, width, left, right, thickness);
        if (reverseX)
        {
            reverseXLine(line);
        }
        Vector3[] wireline2 = Extrude2DLine(line, thickness);
        if (u == null)
        {
            MeshExtruded2DLine(wireline2, outMesh, GetAutoUFromLine(wireline2));
        }
        else
        {
            MeshExtruded2DLine(wireline2, outMesh, u);
        }
    }

    /// <summary>
    /// Sweeps the ramp profile along the extrusion matrices. Each frame stores two vertices per
    /// outline vertex v (v and its successor), so every segment has its own edge pair. Two caps
    /// follow, each with one copy of the outline. Side quads join consecutive frames, and the caps
    /// reuse the profile's own triangulation. At least two matrices are needed, because the frame
    /// fraction divides by extrusion.Length − 1.
    /// </summary>
    public static void ExtrudeProfile_ramps(Mesh extrudedMesh, Matrix4x4[] extrusion, float startW, float endW, float leftH, float rightH, bool invertFaces, string name, int profile = 1)
    {
        Mesh thewire = new Mesh();
        float thicknessW = 1;
        bool reverseX = true;
        float[] u = null;
        Vector3[] line = GetProfileLine(profile, startW, leftH, rightH, thicknessW);
        reverseXLine(line);
        // U values come from the start-width outline, computed once, so texture seams stay at the
        // same outline positions along the whole ramp.
        u = GetAutoUFromLine(Extrude2DLine(line, thicknessW));
        create_profileMesh(profile, thewire, startW, leftH, rightH, thicknessW, reverseX, u);
        int[] faces = new int[2];

        // the verticies from all the added meshes together
        int verticiesLength = thewire.vertexCount * 2 * extrusion.Length;
        // Example: profile 1 gives a 9-vertex outline. With 3 frames that is 54 side vertices plus
        // 18 cap vertices, and 108 side indices plus 36 cap indices.
        int trianglesLength = thewire.vertexCount * 6;
        int trianglesSteps = (trianglesLength) * (extrusion.Length - 1);

        Vector3[] srcVerticies = thewire.vertices;
        Vector2[] srcUVs = thewire.uv;
        int[] srcTris = thewire.triangles;
        Vector3[] dstVerticies = new Vector3[verticiesLength + thewire.vertexCount * 2];
        Vector2[] dstUVs = new Vector2[dstVerticies.Length];
        int[] dstTris = new int[trianglesSteps + srcTris.Length * 2];

        int currentVertex = 0;

        for (int extrusionIndex = 0; extrusionIndex < extrusion.Length; extrusionIndex++)
        {
            Matrix4x4 forward = extrusion[extrusionIndex];
            // The frame fraction runs from 0 at the first frame to 1 at the last. It drives both
            // the V coordinate and a linear width blend by frame index, not by distance. Example:
            // 5 frames, startW 20, endW 40, frame 2 gives 0.5 and width 30.
            float extrustDistance = (float)extrusionIndex / (float)(extrusion.Length - 1);
            float width = (float)(startW + (endW - startW) * extrustDistance);
            create_profileMesh(profile, thewire, width, leftH, rightH, thicknessW, reverseX, u);
            // add all the verticies in this extrusion but transformed by localToWorld of th extrusion
            for (int v = 0; v < thewire.vertexCount; v++)
            {
                // add vertex
                dstVerticies[currentVertex] = forward.MultiplyPoint(thewire.vertices[v]);
                // The successor index wraps to 0. Since the outline's last vertex repeats the
                // first, that wrapped segment has zero length.
                dstVerticies[currentVertex + 1] = forward.MultiplyPoint(thewire.vertices[(v + 1) % thewire.vertexCount]);

                // add texture coordinate
                dstUVs[currentVertex] = new Vector2(thewire.uv[v].x, extrustDistance);
                dstUVs[currentVertex + 1] = new Vector2(thewire.uv[(v + 1) % thewire.vertexCount].x, extrustDistance);

                currentVertex = currentVertex + 2;
            }
        }


        // now create faces for begin and end
        for (int i = 0; i < 2; i++)
        {
            Matrix4x4 locToWorld = extrusion[i == 0 ? 0 : extrusion.Length - 1];
            // The start cap's vertices begin right after all side vertices and the end cap's
            // follow those; this is what the extra 2·vertexCount in dstVerticies makes room for.
            // Every cap vertex gets the UV (1,1).
            int v = i == 0 ? verticiesLength : verticiesLength + thewire.vertexCount;
            if (i == 0)
            {
                create_profileMesh(profile, thewire, startW, leftH, rightH, thicknessW, reverseX, u);
            }
            else
            {
                create_profileMesh(profile, thewire, endW, leftH, rightH, thicknessW, reverseX, u);
            }
            // add all the verticies in this extrusion but transformed by localToWorld of th extrusion
            for (int j = 0; j < thewire.vertexCount; j++)
            {
                // add vertex
                dstVerticies[v + j] = locToWorld.MultiplyPoint(thewire.vertices[j]);

                // add texture coordinate
                dstUVs[v + j].x = 1.0f;
                dstUVs[v + j].y = 1.0f;
            }
        }

        // write triangles
        for (int i = 0; i < extrusion.Length - 1; i++)
        {
            // Each frame occupies 2·vertexCount vertices. Within a frame, j·2 is the first vertex
            // of segment j's pair and j·2+1 the second.
            int currentFrame = thewire.vertexCount * 2 * i;
            int nextFrame = thewire.vertexCount * 2 * (i + 1);

            for (int j = 0; j < thewire.vertexCount; j++)
            {
                int t = i * (trianglesLength) + j * 6;

                dstTris[t + 0] = currentFrame + j * 2 + 0;
                dstTris[t + 1] = nextFrame + j * 2 + 0;
                dstTris[t + 2] = currentFrame + j * 2 + 1;

                dstTris[t + 3] = nextFrame + j * 2 + 0;
                dstTris[t + 4] = nextFrame + j * 2 + 1;
                dstTris[t + 5] = currentFrame + j * 2 + 1;
            }
        }

        // tris for first 
        int trisSize = srcTris.Length / 3;
        // Cap triangles go after all side triangles: the start cap at trianglesSteps, the end cap
        // directly after it.
        int addV1 = verticiesLength;
        int triOfset1 = trianglesSteps;
        for (int i = 0; i < trisSize; i++)
        {
            // The order (1,2,0) is a rotation of each source triangle, so the start cap keeps the
            // profile's winding.
            dstTris[i * 3 + triOfset1 + 0] = thewire.triangles[i * 3 + 1] + addV1;
            dstTris[i * 3 + triOfset1 + 1] = thewire.triangles[i * 3 + 2] + addV1;
            dstTris[i * 3 + triOfset1 + 2] = thewire.triangles[i * 3 + 0] + addV1;
        }

        // tris for last
        int addVLast = verticiesLength + thewire.vertexCount;
        int triOfsetLast = trianglesSteps + trisSize * 3;
        for (int i = 0; i < trisSize; i++)
        {
            // The order (1,0,2) swaps two indices, so the end cap faces the opposite way from the
            // start cap.
            dstTris[i * 3 + triOfsetLast + 0] = thewire.triangles[i * 3 + 1] + addVLast;
            dstTris[i * 3 + triOfsetLast + 1] = thewire.triangles[i * 3 + 0] + addVLast;
            dstTris[i * 3 + triOfsetLast + 2] = thewire.triangles[i * 3 + 2] + addVLast;
        }

        if (invertFaces)
        {
            // Swapping the first two indices of every triangle flips all faces, caps included.
            for (int i = 0; i < dstTris.Length / 3; i++)
            {
                int t = dstTris[i * 3 + 0];
                dstTris[i * 3 + 0] = dstTris[i * 3 + 1];
                dstTris[i * 3 + 1] = t;
            }
        }
        extrudedMesh.Clear();
        extrudedMesh.name = name;
        extrudedMesh.vertices = dstVerticies;
        extrudedMesh.uv = dstUVs;
        extrudedMesh.triangles = dstTris;
        extrudedMesh.RecalculateNormals();
        TangentSolver.Solve(extrudedMesh);
    }

    /// <summary>
    /// Builds the per-point matrices the same way as extrude_wire, except that an inner rotation is
    /// blended halfway with the previous one only when the two differ by more than 20°. The
    /// matrices then go to ExtrudeProfile_ramps with invertFaces off. At least two points are
    /// needed.
    /// </summary>
    public static Mesh extrude_ramp(GameObject go, ref Quaternion firstrot, ref Quaternion lastrot, float startW, float endW, float leftH, float rightH, List<Dragpoint> listpts, int profile = 1)
    {
        Mesh extrudedMesh = new Mesh();
        Mesh thewire = new Mesh();
        List<Matrix4x4> pointMatrices = new List<Matrix4x4>();
        Quaternion rep = new Quaternion();
        for (int j = 0; j < listpts.Count; j++)
        {
            Matrix4x4 transform = go.transform.worldToLocalMatrix;
            if (j == 0)
            {
                Vector3 dir = listpts[j].ToVector3() - listpts[j + 1].ToVector3();
                Quaternion q = Quaternion.LookRotation(new Vector3(dir.x, dir.y, 0), new Vector3(0, 0, 1));
                rep = q;
                firstrot = q;
                pointMatrices.Add(transform * Matrix4x4.TRS(listpts[j].ToVector3(), q, Vector3.one));
            }
            else if (j < listpts.Count - 1)
            {
                Vector3 dir = listpts[j].ToVector3() - listpts[j + 1].ToVector3();
                Quaternion q = Quaternion.LookRotation(dir, new Vector3(0, 0, 1));
                // Example: with the previous rotation at 0°, a new one at 30° becomes 15°, while
                // one at 10° is kept as it is.
                if (Quaternion.Angle(rep, q) > 20)
                {
                    q = Quaternion.Slerp(rep, q, 0.5f);
                }
                rep = q;
                pointMatrices.Add(transform * Matrix4x4.TRS(listpts[j].ToVector3(), q, Vector3.one));
            }
            else
            {
                Vector3 dir = listpts[j - 1].ToVector3() - listpts[j].ToVector3();
                Quaternion q = Quaternion.LookRotation(new Vector3(dir.x, dir.y, 0), new Vector3(0, 0, 1));
                lastrot = q;
                pointMatrices.Add(transform * Matrix4x4.TRS(listpts[j].ToVector3(), q, Vector3.one));
            }
        }
        ExtrudeProfile_ramps(extrudedMesh, pointMatrices.ToArray(), startW, endW, leftH, rightH, false, go.name, profile);
        return extrudedMesh;
    }

    /// <summary>
    /// A w×h quad in XY, either from the origin or centred on it, made of triangles (0,1,2) and
    /// (2,3,0). doUVtex then gives u 0→1 across and v 0→−1 upward. Example: w 4, h 2 and centered
    /// give corners at x ±2 and y ±1.
    /// </summary>
    public static Mesh create_plane(int w, int h, bool center = false)
    {
        Mesh mesh = new Mesh();
        Vector3[] vertices = new Vector3[4];
        if (center)
        {
            vertices[0] = new Vector3(-w * 0.5f, -h * 0.5f, 0);
            vertices[1] = new Vector3(w * 0.5f, -h * 0.5f, 0);
            vertices[2] = new Vector3(w * 0.5f, h * 0.5f, 0);
            vertices[3] = new Vector3(-w * 0.5f, h * 0.5f, 0);
        }
        else
        {
            vertices[0] = new Vector3(0, 0, 0);
            vertices[1] = new Vector3(w, 0, 0);
            vertices[2] = new Vector3(w, h, 0);
            vertices[3] = new Vector3(0, h, 0);
        }
        mesh.vertices = vertices;

        int[] tri = new int[6];

        tri[0] = 0;
        tri[1] = 1;
        tri[2] = 2;
        tri[3] = 2;
        tri[4] = 3;
        tri[5] = 0;

        mesh.SetIndices(tri, MeshTopology.Triangles, 0);
        mesh.RecalculateBounds();
        mesh.RecalculateNormals();
        doUVtex(mesh);

        return mesh;
    }

    /// <summary>
    /// Returns 0 only when an object named s exists under TABLE/Surfaces. Anything else, including
    /// a name found nowhere, returns 1, so callers check Walls separately, as attach_to does.
    /// </summary>
    public static int is_surf_or_wall(string s)
    {
        GameObject surf = GameObject.Find("TABLE/Surfaces/" + s);
        if (surf != null)
        {
            return 0;
        }
        else
        {
            return 1;
        }
    }


    /// <summary>
    /// Parents child under a group named child_elem_type + "s" inside the playfield, or inside the
    /// named surface or wall. Example: parent "" and type "Bumper" give TABLE/Playfield/Bumpers;
    /// parent "W1" under Walls gives TABLE/Walls/W1/Bumpers. A parent found under neither folder
    /// falls back to the playfield. With ontranslite set, the child is not moved.
    /// </summary>
    public static void attach_to(string parent, GameObject child, string child_elem_type, bool ontranslite = false)
    {
        int is_surf = is_surf_or_wall(parent);
        if (!ontranslite)
        {
            string folder;
            if (parent == string.Empty)
            {
                folder = "TABLE/Playfield";
            }
            else
            {
                if (is_surf == 0)
                {
                    folder = "TABLE/Surfaces";
                }
                else
                {
                    folder = "TABLE/Walls";
                }
            }

            // With & all three operands are evaluated, so both lookups run even for an empty
            // parent; the outcome is the same.
            if ((parent != string.Empty) & (GameObject.Find("TABLE/Surfaces/" + parent) == null) & (GameObject.Find("TABLE/Walls/" + parent) == null))
            {
                parent = string.Empty;
                folder = "TABLE/Playfield";
            }

            // get proper folder based on parent table element type (surf / wall)
            GameObject obj;
            if (parent == string.Empty)
            {
                obj = GameObject.Find(folder + "/" + child_elem_type + "s");
            }
            else
            {
                obj = GameObject.Find(folder + "/" + parent + "/" + child_elem_type + "s");
            }
            if (obj == null)
            {
                obj = new GameObject(child_elem_type + "s");
                if (parent == string.Empty)
                {
                    obj.transform.parent = GameObject.Find(folder).transform;
                }
                else
                {
                    obj.transform.parent = GameObject.Find(folder + "/" + parent).transform;
                }
                // A newly created group is placed at the world origin, so children keep positions
                // measured from it.
                obj.transform.position = Vector3.zero;
            }
            child.transform.parent = obj.transform;
        }
    }

    /// <summary>
    /// 0, 1 and 2 map to 0.2, 0.5 and 0.8. Any other value gives 0.5, the same as 1.
    /// </summary>
    public static float set_elasticity(int elast)
    {
        float result = 0.5f;
        switch (elast)
        {
            case 0: result = 0.2f; break;
            case 1: result = 0.5f; break;
            case 2: result = 0.8f; break;
        }

        return result;
    }

    /// <summary>
    /// 0, 1 and 2 map to 0, 1 and 5. Any other value gives 1.
    /// </summary>
    public static float set_spinner_damping(int damp)
    {
        float result = 1f;
        switch (damp)
        {
            case 0: result = 0f; break;
            case 1: result = 1f; break;
            case 2: result = 5f; break;
        }

        return result;
    }

    /// <summary>
    /// 0, 1 and 2 map to 0, 200 and 500. Any other value gives 1, which matches none of the three
    /// cases.
    /// </summary>
    public static float set_spindisk_damping(int damp)
    {
        float result = 1f;
        switch (damp)
        {
            case 0: result = 0.0f; break;
            case 1: result = 200f; break;
            case 2: result = 500f; break;
        }

        return result;
    }

    /// <summary>
    /// The script path is Globals.TablePath joined directly to "Script.cs", so TablePath must end
    /// with a separator. When the file is missing, output holds the message, which is also logged
    /// at verbosity 1, and the result is false.
    /// </summary>
    public static bool ApplyCompiler(string app_name, out string output)
    {
        if (File.Exists(Globals.TablePath + "Script.cs"))
        {
            Compiler comp = new Compiler();
            comp.InitCompiler();
            bool result = comp.Compilation(app_name, Globals.TablePath + "Script.cs");
            output = comp.output;

            return result;
        }
        else
        {
            output = "Script.cs was not found in Table Folder";
            Utils.U3DP_Debug(DebugType.Log, output, 1);

            return false;
        }
    }

    // Enable or disable a camera GameObject and all its components
    public static void SetCamStatus(GameObject cam, bool state)
    {
        {
            // GetComponentsInChildren includes the object itself but skips inactive children.
            // Camera and Light are not MonoBehaviours, so each gets its own pass. Only the
            // components are toggled; the GameObjects stay active.
            MonoBehaviour[] components = cam.GetComponentsInChildren<MonoBehaviour>();
            foreach (MonoBehaviour component in components)
                component.enabled = state;
        }
        {
            Camera[] components = cam.GetComponentsInChildren<Camera>();
            foreach (Camera component in components)
                component.enabled = state;
        }
        {
            Light[] components = cam.GetComponentsInChildren<Light>();
            foreach (Light component in components)
                component.enabled = state;
        }
    }

    // Activate selected camera and disable all the others
    public static void ActivateCamera(string cam)
    {
        GameObject[] cams;

        // Every object tagged "Camera" is enabled only if its name equals cam exactly; all others
        // are disabled.
        cams = GameObject.FindGameObjectsWithTag("Camera");
        foreach (GameObject camobj in cams)
        {
            SetCamStatus(camobj, camobj.name == cam);
        }

        // This runs after the loop, so CameraTRANS is not switched off again by it.
        if (cam.Equals("CameraCAB"))
        {
            // the CameraTrans holds screen related rendering infos and must be activated for the CabCamera to work
            SetCamStatus(GameObject.Find("CameraTRANS").gameObject, true);
        }
    }

    /// <summary>
    /// The main user camera is checked first. For the cabinet camera the HELPERS/Head transform is
    /// returned instead of the camera's own. Null when neither is enabled.
    /// </summary>
    public static Transform GetActiveCameraTransform()
    {
        if (GameObject.Find("CAMERAS/UserCams/Camera").camera.enabled == true)
            return GameObject.Find("CAMERAS/UserCams/Camera").transform;

        if (GameObject.Find("CAMERAS/UserCams/CameraCAB").camera.enabled == true)
            return GameObject.Find("CAMERAS/HELPERS/Head").transform;
        return null;
    }

    /// <summary>
    /// Same order as GetActiveCameraTransform, but returns the Camera component itself.
    /// </summary>
    public static Camera GetActiveCamera()
    {
        if (GameObject.Find("CAMERAS/UserCams/Camera").camera.enabled == true)
            return GameObject.Find("CAMERAS/UserCams/Camera").camera;

        if (GameObject.Find("CAMERAS/UserCams/CameraCAB").camera.enabled == true)
            return GameObject.Find("CAMERAS/UserCams/CameraCAB").camera;
        return null;
    }

    /// <summary>
    /// Replacement implementation of bounds.Encapsulate(...), which ignores
    /// meshes positioned relative to their parent rather than relative to the
    /// world origin.
    /// </summary>
    public static Bounds RecursiveBoundsCompute(GameObject o)
    {
        // An object without a renderer contributes a zero-size box at the world origin, which
        // Encapsulate then includes, so the result then always spans the origin.
        Bounds cur;
        if ((bool)o.renderer)
        {
            cur = o.renderer.bounds;
        }
        else
        {
            cur = new Bounds(new Vector3(0, 0, 0), new Vector3(0, 0, 0));
        }
        for (int i = 0; i < o.transform.childCount; i++)
        {
            Bounds b = RecursiveBoundsCompute(o.transform.GetChild(i).gameObject);
            cur.Encapsulate(b);
        }
        return cur;
    }

    /// <summary>
    /// Indicates how static a game object is.  To unknown reason, the enum
    /// UnityEngine.StaticOptimizationFlags is incomplete.  This one includes
    /// everything in that enum.
    /// </summary>
    public enum StaticFlags
    {
        LightmapStatic = 1 << 0,
        OccluderStatic = 1 << 1,
        OccludeeStatic = 1 << 2,
        BatchingStatic = 1 << 3,
        NavigationStatic = 1 << 4,
        OffMeshLinkGeneration = 1 << 5,
        Batching = BatchingStatic,
        /// <summary>
        /// 63 sets all six flag bits, 1 through 32.
        /// </summary>
        All = 63
    }

    public static void SetStaticFlags(GameObject o, StaticFlags f = StaticFlags.All)
    {
    }

    // Move the transform so that the world space point p is at the coordinate system origin.
    public static void CenterPivot(GameObject o, Vector3 p)
    {
        // dp is taken from localPosition, and p is assigned to localPosition, so p is in the
        // parent's space. Vertices and child positions shift by −dp while the object moves by +dp,
        // which keeps the geometry in place when o has no rotation and unit scale. Example:
        // localPosition (0,0,0) and p (1,0,0) move a vertex at (1,0,0) to (0,0,0) and the object
        // to (1,0,0). Objects without a MeshFilter are left untouched.
        MeshFilter[] a = o.GetComponents<MeshFilter>();
        if (a.Length == 0)
        {
            return;
        }
        Vector3 dp = p - o.transform.localPosition;
        foreach (MeshFilter mf in a)
        {
            Vector3[] v = mf.mesh.vertices;
            for (int i = 0; i < v.Length; i++)
            {
                v[i] -= dp;
            }
            mf.mesh.vertices = v;
            mf.mesh.RecalculateBounds();
        }
        for (int i = 0; i < o.transform.childCount; i++)
        {
            o.transform.GetChild(i).localPosition = o.transform.GetChild(i).localPosition - dp;
        }
        o.transform.localPosition = p;
    }

    /// <summary>
    /// Averages every vertex of the MeshFilters on o itself (not its children), counting shared
    /// positions once per occurrence, and logs the mean at verbosity 10. A marker child
    /// "&lt;name&gt;_pivot" is placed at the mean. The other overload shifts it with the other
    /// children, so it ends at local zero, the new pivot.
    /// </summary>
    public static void CenterPivot(GameObject o)
    {
        MeshFilter[] a = o.GetComponents<MeshFilter>();
        if (a.Length == 0)
        {
            return;
        }
        Vector3 mean = new Vector3(0, 0, 0);
        float n = 0;
        for (int j = 0; j < a.Length; j++)
        {
            foreach (Vector3 v in a[j].mesh.vertices)
            {
                mean = mean + v;
                n = n + 1;
            }
        }
        mean = mean / n;
        Utils.U3DP_Debug(DebugType.Log, "Mean" + mean, 10);
        GameObject go = new GameObject();
        go.transform.parent = o.transform;
        go.name = o.name + "_pivot";
        go.transform.localPosition = mean;

        Utils.CenterPivot(o, o.transform.localPosition + mean);
    }

    public static void RepositionMS3D(Transform t, MeshFilter mf, SkinnedMeshRenderer skmr)
    {
        if (skmr == null)
        {
            // Centre minus half the height is the mesh's lowest y, so the transform moves along
            // local y by bounds.min.y. Example: bounds spanning y −3 to 5 move it by −3. With a
            // skinned mesh, the union of both meshes' bounds is used.
            t.Translate(new Vector3(0, -mf.mesh.bounds.size.y / 2 + mf.mesh.bounds.center.y, 0));
        }
        else
        {
            Bounds b = mf.mesh.bounds;
            b.Encapsulate(skmr.sharedMesh.bounds);
            t.Translate(new Vector3(0, -b.extents.y + b.center.y, 0));
        }
    }

    /// <summary>
    /// Clones the shop display ball and gives it its own material with the Managed_TexRefl shader
    /// and copied properties. The clone starts kinematic with its collider off, so physics ignores
    /// it until other code enables it. The reflection component is added only when g_ballReflection
    /// is set.
    /// </summary>
    public static GameObject CreateBall()
    {
        // Instantiate a new ball from the shop display one
        GameObject ball = (GameObject)UnityEngine.Object.Instantiate(GameObject.Find("Shop/ball"));
        ball.tag = "Ball";
        ball.transform.parent = null;
        ball.rigidbody.isKinematic = true;
        ball.collider.enabled = false;
        ball.AddComponent("BxBall");

        // Set up its material like the shop display one.
        ball.renderer.material = new Material(Resources.Load("Shaders/Managed_TexRefl") as Shader);
        ball.renderer.material.CopyPropertiesFromMaterial(GameObject.Find("Shop/ball").renderer.material);
        ball.renderer.material.renderQueue = 1000;

        // Add reflections.
        if (PlayerOptions.g_ballReflection)
        {
            ball.AddComponent<ReflectionCM>();
        }
        // Change the ball texture
        PlayerOptions.SetBallTexture(PlayerOptions.g_ballTextureActive);

        return ball;
    }

    /// <summary>
    /// The ball is moved while still kinematic, and only then made dynamic, so it appears at pos
    /// without physics acting on the jump. Its tag is replaced with CaptiveBall.
    /// </summary>
    public static GameObject CreateCaptiveBall(Vector3 pos)
    {
        GameObject ball = Utils.CreateBall();
        ball.tag = "CaptiveBall";
        ball.GetComponent<SphereCollider>().enabled = true;
        ball.GetComponent<Rigidbody>().isKinematic = true;
        ball.transform.position = pos;
        ball.GetComponent<Rigidbody>().isKinematic = false;
        return ball;
    }

    /// <summary>
    /// A message is written only when its verbosity is at most Globals.s_verbosity, so lower
    /// numbers are more important. Example: with s_verbosity 5, a message at 10 is dropped and one
    /// at 1 is shown. The prefixes are padded to the same width.
    /// </summary>
    public static void U3DP_Debug(DebugType type, string message, int verbosity = 1)
    {
        switch (type)
        {
            case DebugType.Log:
                if (verbosity <= Globals.s_verbosity)
                {
                    UnityEngine.Debug.Log("Log    : " + message);
                }
                break;

            case DebugType.Warning:
                if (verbosity <= Globals.s_verbosity)
                {
                    UnityEngine.Debug.LogWarning("Warning: " + message);
                }
                break;

            case DebugType.Error:
                if (verbosity <= Globals.s_verbosity)
                {
                    UnityEngine.Debug.LogError("Error  : " + message);
                }
                break;

            default:
                break;
        }
    }

    /// <summary>
    /// Same as the verbosity form at the default verbosity, with the module named in front.
    /// </summary>
    public static void U3DP_Debug(DebugType type, string message, DebugModuleType module)
    {
        // Uses the default verbosity 1 and prefixes the module name, e.g. "[SinglePlayer] …".
        U3DP_Debug(type, "[" + module + "] " + message);
    }

    /// <summary>
    /// Immediate-mode selector for use inside OnGUI layout. The current value is found by first
    /// match; a value not in items shows and starts from index 0. "&lt;" and "&gt;" wrap around the
    /// ends. The label shows the old value this frame, and the returned value appears on the next
    /// frame. An empty items array throws.
    /// </summary>
    public static string ComboBox(string[] items, string wasS)
    {
        int wasI = 0;

        for (int i = 0; i < items.Length; i++)
        {
            if (items[i].Equals(wasS))
            {
                wasI = i;
                break;
            }
        }

        int isI = wasI;

        GUILayout.BeginHorizontal();
        if (GUILayout.Button("<", GUILayout.Width(20)))
        {
            isI = (wasI == 0 ? items.Length - 1 : wasI - 1);
        }
        GUILayout.Label(items[wasI], GUILayout.ExpandWidth(true));
        if (GUILayout.Button(">", GUILayout.Width(20)))
        {
            isI = (wasI == items.Length - 1 ? 0 : wasI + 1);
        }
        GUILayout.EndHorizontal();

        return items[isI];
    }

    /// <summary>
    /// Gets the recursive inverse scale of all the parents of the GameObject.
    /// </summary>
    public static Vector3 GetParentScale(GameObject o)
    {
        // Multiplies, axis by axis, the reciprocal of each ancestor's localScale; rotation is
        // ignored. Example: parent scale 2 under a grandparent of scale 4 gives 1/8. Any zero
        // scale gives infinity.
        Vector3 scale = Vector3.one;
        Transform parentTransform = null;

        if (o.transform && o.transform.parent)
        {
            parentTransform = o.transform.parent;
        }

        while (parentTransform != null)
        {
            scale.x *= 1.0f / parentTransform.localScale.x;
            scale.y *= 1.0f / parentTransform.localScale.y;
            scale.z *= 1.0f / parentTransform.localScale.z;

            if (parentTransform.parent)
            {
                parentTransform = parentTransform.parent;
            }
            else
            {
                parentTransform = null;
            }
        }

        return scale;
    }

    /// <summary>
    /// Example: for a world scale of 1 under ancestors with scales 2 and 4, localScale becomes 1/8.
    /// Any exception is swallowed and the scale is left unchanged.
    /// </summary>
    public static void SetGlobalScale(GameObject o, Vector3 globalScale)
    {
        try
        {
            Vector3 parentScale = GetParentScale(o);
            o.transform.localScale = new Vector3(globalScale.x * parentScale.x, globalScale.y * parentScale.y, globalScale.z * parentScale.z);
        }
        catch { }
    }

    // Save culling masks on all cameras under CAMERAS/UserCams and set them to 0
    // (which enables nothing) so that nothing renders while selecting meshes.
    public static void DisableRendering()
    {
        // A mask is stored only on the first call for each camera, so a repeated call does not
        // replace the saved value with 0.
        foreach (Camera camera in GameObject.Find("CAMERAS/UserCams").GetComponentsInChildren<Camera>())
        {
            if (!s_cullMasks.ContainsKey(camera))
            {
                s_cullMasks.Add(camera, camera.cullingMask);
            }
            camera.cullingMask = 0;
        }
    }

    // Restore culling masks saved by DisableRendering()
    public static void EnableRendering()
    {
        // Cameras without a saved mask are left as they are. Saved entries stay in the dictionary,
        // so a mask changed after the first DisableRendering is replaced by the older saved value
        // on every later EnableRendering.
        foreach (Camera camera in GameObject.Find("CAMERAS/UserCams").GetComponentsInChildren<Camera>())
        {
            if (s_cullMasks.ContainsKey(camera))
            {
                camera.cullingMask = s_cullMasks[camera];
            }
        }
    }

    // Set visibility (enable or disable its renderers)
    // for all the gameobjects in the scene with a given tag.
    public static void SetTaggedObjectsVisibility(string tag, bool b)
    {
        // Only renderers on the tagged objects themselves are changed, not those on their
        // children. FindGameObjectsWithTag throws for a tag that is not defined.
        foreach (GameObject o in GameObject.FindGameObjectsWithTag(tag))
        {
            foreach (Renderer r in o.GetComponents<Renderer>())
            {
                r.enabled = b;
            }
        }
    }

    public static void QuitApplication()
    {
        // Starts a process only when a table is loaded, minimal launcher mode is above zero, and
        // command-line arguments exist. The first argument is the program, and each further
        // argument is passed wrapped in quotes after a space. Example: ["app", "a b", "c"] gives
        // parameters " \"a b\" \"c\"". The application quits in every case.
        if (Globals.table_loaded && Globals.g_minimalLauncherMode > 0 && Globals.g_commandLineArguments.Length > 0)
        {
            // launch the first command line argument with all the other command line parameters
            string application = Globals.g_commandLineArguments[0];
            string parameters = string.Empty;
            for (int i = 1; i < Globals.g_commandLineArguments.Length; i++)
            {
                parameters += " \"" + Globals.g_commandLineArguments[i] + "\"";
            }
            System.Diagnostics.Process.Start(application, parameters);
        }
        Application.Quit();
    }

    public static string GetXmlElementValue(string file, string xPath)
    {
        XmlDocument x = new XmlDocument();
        // With no resolver, external DTDs and entities referenced by the file are not fetched.
        x.XmlResolver = null;
        x.Load(file);
        XmlNode objNode = x.SelectSingleNode(xPath);

        // The first node matching the XPath; its InnerText joins all descendant text. No match
        // gives an empty string, while a missing or malformed file throws from Load.
        return objNode == null ? String.Empty : objNode.InnerText;
    }

    /// <summary>
    /// Uses the outline as the outer polygon and each Kicker's hol points as a hole, then
    /// triangulates with Poly2Tri. Every triangle gets three vertices of its own, with index k
    /// pointing to vertex k, so no vertex is shared and RecalculateNormals gives one normal per
    /// face. All vertices lie at z 0.
    /// </summary>
    public static Mesh CutHolesInShape(Vector2[] surface_points, List<Kicker> holes)
    {
        List<PolygonPoint> outterPoints = new List<PolygonPoint>();
        for (int index = 0; index < surface_points.Length; index++)
        {
            outterPoints.Add(new PolygonPoint(surface_points[index].x, surface_points[index].y));
        }
        Polygon poly = new Polygon(outterPoints);

        for (int i = 0; i < holes.Count; i++)
        {
            List<PolygonPoint> insidePoints = new List<PolygonPoint>();
            for (int index=0; index < holes[i].hol.Count; index++)
            {
                insidePoints.Add(new PolygonPoint(holes[i].hol[index].x, holes[i].hol[index].y));
            }
            Polygon hole = new Polygon(insidePoints);
            poly.AddHole(hole);
        }

        P2T.Triangulate(poly);
        Vector3[] newVertices = new Vector3[poly.Triangles.Count * 3];
        int[] newIndex = new int[poly.Triangles.Count * 3];
        int count = 0;
        for (int i = 0; i < poly.Triangles.Count; i++)
        {
            for (int j = 0; j < 3; j++)
            {
                TriangulationPoint p = poly.Triangles[i].Points[j];
                int e = poly.Points.IndexOf(poly.Triangles[i].Points[j]);
                newVertices[count] = new Vector3((float)p.X, (float)p.Y, 0);
                newIndex[count] = count;
                count++;
            }
        }
        Mesh mesh = new Mesh();
        mesh.vertices = newVertices;
        mesh.triangles = newIndex;
        mesh.RecalculateBounds();
        mesh.RecalculateNormals();
        return mesh;
    }

    public static bool DisableSurfaceBottomRenderer(string surfaceName)
    {
        try
        {
            Material[] mats = GameObject.Find(surfaceName).renderer.materials;
            // Keeps the first two materials of the object at path surfaceName, dropping any
            // others, and pads with null if it had fewer. Any exception, such as a missing object
            // or renderer, returns false.
            Array.Resize<Material>(ref mats, 2);
            GameObject.Find(surfaceName).renderer.materials = mats;
        }
        catch
        {
            return false;
        }
        return true;
    }
}
