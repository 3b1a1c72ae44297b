/*
 * Parses an electro-mechanical reel block and builds a face plate that holds one reel, mask and
 * box per reel. Three templates are generated from width, height and a radius derived from height.
 * They are cloned for each reel under the face plate and then destroyed. The whole object is
 * placed either on the translite or on a playfield surface. An FP_EMreel controller then receives
 * the colours, blink settings, reel count, spin speed and sound.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;

public class EMreel : pos_element
{
    public AudioSource spin_sound;

    public int style;

    public bool render_face_plate;

    public bool onTranslite;

    public Color face_color;

    public Color lit_color;

    public Color unlit_color;

    public int nbreels;

    public int spacing;

    public int face_spacing;

    public int height;

    public int width;

    public int spin_speed;

    public int state;

    public int blink_interval;

    public string sound_str;

    public string blink_pattern;

    /// <summary>
    /// The radius of the reel drum, derived from height in read.
    /// </summary>
    public float radius;

    public EMreel()
    {
    }

    /// <summary>
    /// Builds one reel drum segment: a 2D outline of arc points is triangulated in the y-z plane
    /// and extruded w units along negative x.
    /// </summary>
    private GameObject Generate(float rad, float w, int styl, Color color)
    {
        GameObject reel = new GameObject();
        MeshRenderer meshRenderer = reel.AddComponent<MeshRenderer>();
        MeshFilter meshFilter = reel.AddComponent<MeshFilter>();
        meshRenderer.material = new Material(Resources.Load("Shaders/Managed_TexBack") as Shader);
        meshRenderer.material.renderQueue = 1000;
        // The texture is chosen by style, so number_style 2 loads BITMAP/reel2.
        meshRenderer.material.mainTexture = Resources.Load("BITMAP/reel" + styl) as Texture2D;
        meshRenderer.material.color = color;
        meshRenderer.material.SetFloat("_BackLightingStrength", 2f);
        meshRenderer.material.SetFloat("_Shininess", 1f);
        // A scale of 0.2 with an offset of 0.9 shows a fifth of the texture height, starting at v
        // 0.9.
        meshRenderer.material.mainTextureScale = new Vector2(1f, 0.2f);
        meshRenderer.material.mainTextureOffset = new Vector2(0f, 0.9f);
        Mesh outline = null;
        Mesh extruded = null;
        System.Collections.Generic.List<Vector2> vector2s = new System.Collections.Generic.List<Vector2>();
        Vector2 centre = Vector2.zero;
        Vector2 point = Vector2.zero;
        // The arc runs from 288 toward 333 degrees in 9 degree steps, and the loop stops below
        // 333, so the arc points lie at 288, 297, 306, 315 and 324.
        int startAngle = 288;
        int endAngle = startAngle + 45;
        // The first and last outline points repeat the arc ends shifted by +0.5 in x and -0.5 in
        // y, which gives seven points in all.
        point.x = centre.x + rad * Mathf.Sin(Mathf.Deg2Rad * (float)startAngle) + 0.5f;
        point.y = centre.y + rad * Mathf.Cos(Mathf.Deg2Rad * (float)startAngle) - 0.5f;
        vector2s.Add(point);
        for (int i = startAngle; i < endAngle; i += 9)
        {
            point.x = centre.x + rad * Mathf.Sin(Mathf.Deg2Rad * (float)i);
            point.y = centre.y + rad * Mathf.Cos(Mathf.Deg2Rad * (float)i);
            vector2s.Add(point);
        }
        point.x = centre.x + rad * Mathf.Sin(Mathf.Deg2Rad * (float)(endAngle - 9)) + 0.5f;
        point.y = centre.y + rad * Mathf.Cos(Mathf.Deg2Rad * (float)(endAngle - 9)) - 0.5f;
        vector2s.Add(point);
        Vector2[] vector2Array = new Vector2[vector2s.Count];
        Vector3[] vector3Array = new Vector3[vector2s.Count];
        for (int j = 0; j < vector2s.Count; j++)
        {
            vector2Array[j].x = vector2s[j].x;
            vector2Array[j].y = vector2s[j].y;
            // The 2D x becomes z and x is fixed at 0, so the outline lies in the y-z plane before
            // extrusion.
            vector3Array[j].z = vector2Array[j].x;
            vector3Array[j].y = vector2Array[j].y;
            vector3Array[j].x = 0f;
        }
        outline = new Mesh();
        extruded = new Mesh();
        Triangulator triangulator = new Triangulator(vector2Array);
        outline.vertices = vector3Array;
        outline.triangles = triangulator.Triangulate();
        Utils.doUVtex(outline);
        Matrix4x4[] matrix4x4Array = new Matrix4x4[2];
        Quaternion quaternion = Quaternion.LookRotation(new Vector3(0f, 0f, 1f), Vector3.up);
        // A new GameObject starts at the origin with no rotation, and LookRotation along +z with
        // up +y is the identity. So the two sections sit at x 0 and x -w.
        Matrix4x4 matrix4x4 = reel.transform.worldToLocalMatrix;
        matrix4x4Array[0] = matrix4x4 * Matrix4x4.TRS(new Vector3(0f, 0f, 0f), quaternion, Vector3.one);
        matrix4x4Array[1] = matrix4x4 * Matrix4x4.TRS(new Vector3(-w, 0f, 0f), quaternion, Vector3.one);
        MeshExtrusion.ExtrudeMesh2(outline, extruded, matrix4x4Array, false, "reel", false, false, true, true);
        Utils.rotateUV(extruded, 270f);
        MeshExtrusion.smooth(extruded);
        meshFilter.mesh = extruded;
        return reel;
    }

    /// <summary>
    /// Builds a w by h plane and extrudes it 10 units along negative z, writing the result back
    /// into the same mesh.
    /// </summary>
    private GameObject GenerateBox(float w, float h)
    {
        GameObject box = new GameObject();
        MeshRenderer meshRenderer = box.AddComponent<MeshRenderer>();
        MeshFilter meshFilter = box.AddComponent<MeshFilter>();
        meshFilter.mesh = Utils.create_plane((int)w, (int)h, false);
        meshRenderer.material = new Material(Resources.Load("Shaders/Managed_TexBack") as Shader);
        meshRenderer.material.renderQueue = 1000;
        Matrix4x4[] matrix4x4Array = new Matrix4x4[2];
        Matrix4x4 matrix4x4 = box.transform.worldToLocalMatrix;
        Quaternion quaternion = Quaternion.LookRotation(new Vector3(0f, 0f, 1f), Vector3.up);
        matrix4x4Array[0] = matrix4x4 * Matrix4x4.TRS(new Vector3(0f, 0f, 0f), quaternion, Vector3.one);
        matrix4x4Array[1] = matrix4x4 * Matrix4x4.TRS(new Vector3(0f, 0f, -10f), quaternion, Vector3.one);
        MeshExtrusion.ExtrudeMesh2(meshFilter.mesh, meshFilter.mesh, matrix4x4Array, true, "box", false, true, true, true);
        return box;
    }

    /// <summary>
    /// Builds a flat coloured plane for the face plate, drawn in render queue 3000, after the
    /// reels' queue of 1000.
    /// </summary>
    private GameObject GenerateFacePlate(float w, float h, Color color)
    {
        GameObject plate = new GameObject();
        MeshRenderer meshRenderer = plate.AddComponent<MeshRenderer>();
        MeshFilter meshFilter = plate.AddComponent<MeshFilter>();
        meshFilter.mesh = Utils.create_plane((int)w, (int)h, false);
        meshRenderer.material = new Material(Resources.Load("Shaders/Managed_TexBack") as Shader);
        meshRenderer.material.renderQueue = 3000;
        meshRenderer.material.color = color;
        return plate;
    }

    /// <summary>
    /// Builds a w by h plane with the ColorMask0 shader, which is cloned for each reel at the same
    /// spot as that reel's box.
    /// </summary>
    private GameObject GenerateMask(float w, float h)
    {
        GameObject mask = new GameObject();
        MeshRenderer meshRenderer = mask.AddComponent<MeshRenderer>();
        MeshFilter meshFilter = mask.AddComponent<MeshFilter>();
        meshFilter.mesh = Utils.create_plane((int)w, (int)h, false);
        meshRenderer.material = new Material(Resources.Load("Shaders/ColorMask0") as Shader);
        return mask;
    }

    private void Start()
    {
    }
    /// <summary>
    /// Reads lines until one containing "tag end", then builds and places the reels.
    /// object_appers_on 1 puts them on the playfield and 2 puts them on the translite; with
    /// neither, onTranslite stays false.
    /// </summary>
    public void read(StreamReader reader)
    {
        string s;
        while (true)
        {
            s = reader.ReadLine();
            if (s.Contains("tag end"))
            {
                break;
            }
            if (s.Contains("wstring name="))
            {
                base.name = m_importerParams.Parse(elem_params.get_string(s, "wstring name="));
            }
            if (s.Contains("string surface="))
            {
                surface = elem_params.get_string(s, "string surface=");
            }
            if (s.Contains("vector2d position= ["))
            {
                pos = elem_params.get_position(s, "vector2d position= [");
            }
            if (s.Contains("int number_style="))
            {
                style = elem_params.get_int(s, "int number_style=");
            }
            if (s.Contains("int render_face_plate="))
            {
                render_face_plate = elem_params.get_boolean(s, "int render_face_plate=");
            }
            if (s.Contains("color face_color=0x00"))
            {
                face_color = elem_params.get_color(s, "color face_color=0x00");
            }
            if (s.Contains("int reels="))
            {
                nbreels = elem_params.get_int(s, "int reels=");
            }
            if (s.Contains("int spacing="))
            {
                spacing = elem_params.get_int(s, "int spacing=");
            }
            if (s.Contains("int face_spacing="))
            {
                face_spacing = elem_params.get_int(s, "int face_spacing=");
            }
            if (s.Contains("int width="))
            {
                width = elem_params.get_int(s, "int width=");
            }
            if (s.Contains("int height="))
            {
                height = elem_params.get_int(s, "int height=");
            }
            if (s.Contains("int spin_speed="))
            {
                spin_speed = elem_params.get_int(s, "int spin_speed=");
            }
            if (s.Contains("string spin_sound="))
            {
                sound_str = elem_params.get_string(s, "string spin_sound=");
            }
            if (s.Contains("color lit_color=0x00"))
            {
                lit_color = elem_params.get_color(s, "color lit_color=0x00");
            }
            if (s.Contains("color unlit_color=0x00"))
            {
                unlit_color = elem_params.get_color(s, "color unlit_color=0x00");
            }
            if (s.Contains("int state="))
            {
                state = elem_params.get_int(s, "int state=");
            }
            if (s.Contains("int blink_interval="))
            {
                blink_interval = elem_params.get_int(s, "int blink_interval=");
            }
            if (s.Contains("string blink_pattern="))
            {
                blink_pattern = elem_params.get_string(s, "string blink_pattern=");
            }
            if (s.Contains("int object_appers_on=1"))
            {
                onTranslite = false;
            }
            if (s.Contains("int object_appers_on=2"))
            {
                onTranslite = true;
            }
        }
        // (√5 − 1)/2 is about 0.618, so the radius is about 1.618 times the height, and a height
        // of 40 gives a radius of about 64.7.
        radius = (float)height / ((Mathf.Sqrt(5f) - 1f) / 2f);
        GameObject boxTemplate = GenerateBox((float)width, (float)height);
        GameObject reelTemplate = Generate(radius, (float)width, style, unlit_color);
        GameObject maskTemplate = GenerateMask((float)width, (float)height);
        // For example, 4 reels 30 wide with spacing 2 and face_spacing 5 give a plate 4*30 + 10 +
        // 3*2 = 136 wide, and a height of 40 gives a plate 50 high.
        int plateWidth = nbreels * width + face_spacing * 2 + spacing * (nbreels - 1);
        int plateHeight = height + face_spacing * 2;
        GameObject facePlate = GenerateFacePlate((float)plateWidth, (float)height + (float)face_spacing * 2f, face_color);
        facePlate.name = "faceplate";
        facePlate.transform.parent = base.transform;
        // The plate is shifted by its full width and height in negative x and y.
        facePlate.transform.localPosition = new Vector3((float)(-plateWidth), (float)(-plateHeight), 0.2f);
        for (int i = 0; i < nbreels; i++)
        {
            GameObject reel = (GameObject)UnityEngine.Object.Instantiate(reelTemplate);
            reel.transform.parent = facePlate.transform;
            // Each reel starts at face_spacing plus i times (width + spacing), so with the numbers
            // above the reels sit at x 5, 37, 69 and 101. Each reel is centred on the window
            // height, placed radius + 5 in negative z and named by its index.
            reel.transform.localPosition = new Vector3((float)(face_spacing + i * width + i * spacing), (float)face_spacing + (float)height / 2f, -radius - 5f);
            reel.transform.Rotate(new Vector3(324f, 180f, 0f));
            reel.name = i.ToString();
            GameObject mask = (GameObject)UnityEngine.Object.Instantiate(maskTemplate);
            mask.transform.parent = facePlate.transform;
            // The mask and box share the reel's x, sit at the window's bottom edge, and use z 1
            // instead of the reel's negative z.
            mask.transform.localPosition = new Vector3((float)(face_spacing + i * width + i * spacing), (float)face_spacing, 1f);
            mask.name = "mask" + string.Concat(i);
            GameObject box = (GameObject)UnityEngine.Object.Instantiate(boxTemplate);
            box.transform.parent = facePlate.transform;
            box.transform.localPosition = new Vector3((float)(face_spacing + i * width + i * spacing), (float)face_spacing, 1f);
            box.name = "box" + string.Concat(i);
        }
        // The templates are destroyed only after every clone has been made, and Destroy takes
        // effect at the end of the frame.
        UnityEngine.Object.Destroy(reelTemplate);
        UnityEngine.Object.Destroy(maskTemplate);
        UnityEngine.Object.Destroy(boxTemplate);
        if (onTranslite)
        {
            transform.parent = GameObject.Find("TABLE/TRANSLITE/EMreels").transform;
            transform.localRotation = Quaternion.identity;
            // On the translite, the position is measured from the translite width and height, less
            // pos and Globals.tr_wood_size.
            transform.localPosition = new Vector3(Globals.twidth - pos.x, Globals.theight - pos.y - Globals.tr_wood_size, 0.2f);
        }
        else
        {
            transform.localEulerAngles = new Vector3(270f, 0f, 0f);
            // Called before surftop is read on the next line, which lifts the reels 0.5 above it.
            get_surf_or_wall(surface);
            transform.localPosition = new Vector3(-pos.x, 0.5f + surftop, pos.y);
        }
        // If the named sound is not under SOUNDS, Find returns null and GetComponent throws. The
        // catch then leaves spin_sound unchanged.
        try
        {
            if (sound_str != String.Empty)
            {
                spin_sound = (AudioSource)GameObject.Find("SOUNDS/" + sound_str).GetComponent("AudioSource");
            }
        }
        catch
        {
        }
        // The controller gets the parsed state as its blink_state.
        FP_EMreel controller = base.gameObject.AddComponent<FP_EMreel>();
        controller.blink_interval = blink_interval;
        controller.blink_pattern = blink_pattern;
        controller.blink_state = state;
        controller.lit = lit_color;
        controller.unlit = unlit_color;
        controller.nb_reels = nbreels;
        controller.spin_sound = spin_sound;
        controller.spin_speed = spin_speed;
        // With machine_type 4, a translite reel is destroyed after being fully built, and the
        // destruction happens at the end of the frame, after read returns.
        if (Globals.machine_type == 4 && onTranslite)
        {
            UnityEngine.Object.Destroy(base.gameObject);
        }
    }
}
