/*
 * Builds a surface from its element block: property lines up to the shape point chunk, then each
 * point's position and smooth flag. The points pass through Splines.CompileSurf, and the resulting
 * outline is triangulated into a flat top mesh from which MeshExtrusion derives the side and
 * bottom meshes. Ordinary surfaces are merged into this object's own mesh with at most one
 * collider. Playfield surfaces keep three child objects, each with its own collider, and up to
 * three are recorded in Globals.refl_pfs. An FP_Surface finally receives the parsed flags.
 */
using System;
using System.IO;
using UnityEngine;
using System.Collections.Generic;
using Table_Outliner_3D;

public class Surface : pos_element
{
    public GameObject s_top;
    public GameObject s_side;
    public GameObject s_bottom;
    protected string pf = string.Empty;
	public int pmtype = 2;
    public GameObject sfph;
    public float topheight;
    public float bottomheight;

    public string tc;
    public string tt;

    public string sc;
    public string st;

    protected string r;
    protected string g;
    protected string b;

    protected string sr;
    protected string sg;
    protected string sb;

    public bool render;
    public bool cookie;
    public bool smtt;
    public bool smst;
	public int transparency;
	public bool pactive;
    public List<Vector2> listpts;
    public List<Kicker> holes;
    private bool reflected;
	public Color topcolor;
	public Color sidecolor;
	public bool isplayfield;
	public CombineMeshes co;
	public bool generate;

    /// <summary>
    /// The name is taken from the very first line read, without checking for its key, and
    /// everything after it is matched by substring.
    /// </summary>
    public void read(StreamReader reader)
    {
        holes = new List<Kicker>();
        string buffer;

        // Top and side are parented right away, but bottom joins the hierarchy only after
        // extrusion.
        s_top = new GameObject();
        s_side = new GameObject();
        s_bottom = new GameObject();

        name = m_importerParams.Parse(reader.ReadLine().Replace("wstring name=", string.Empty).Trim());
        s_side.name = name;
        s_top.name = name + "_TOP";
        s_bottom.name = name + "_BOTTOM";
        s_top.transform.parent = transform;
        s_side.transform.parent = transform;

        MeshFilter mf_s = s_side.AddComponent<MeshFilter>();
        MeshRenderer mr_s = s_side.AddComponent<MeshRenderer>();
        MeshFilter mf_t = s_top.AddComponent<MeshFilter>();
        MeshRenderer mr_t = s_top.AddComponent<MeshRenderer>();
        MeshFilter mf_b = s_bottom.AddComponent<MeshFilter>();
        MeshRenderer mr_b = s_bottom.AddComponent<MeshRenderer>();

        mf_s.mesh = new Mesh();
        mf_s.mesh.name = s_side.name;
        mf_s.mesh.Clear();
        mf_t.mesh = new Mesh();
        mf_t.mesh.name = s_top.name;
        mf_t.mesh.Clear();
        mf_b.mesh = new Mesh();
        mf_b.mesh.name = s_bottom.name;
        mf_b.mesh.Clear();
		
        buffer = reader.ReadLine();
        listpts = new List<Vector2>();

        tc = string.Empty;
        tt = string.Empty;
        r = string.Empty;
        g = string.Empty;
        b = string.Empty;

        st = string.Empty;
        sr = string.Empty;
        sg = string.Empty;
        sb = string.Empty;
        pactive = false;

        // Runs until the shape point chunk header, so any property written after that header is
        // never read.
        while (!buffer.Contains("chunklist shape_point"))
        {
			if (buffer.Contains("color top_color=0x00"))
				topcolor = elem_params.get_color(buffer, "color top_color=0x00");

			if (buffer.Contains("string top_texture="))
				tt = elem_params.get_string(buffer, "		string top_texture=");

			if (buffer.Contains("int cookie_cut="))
				cookie = elem_params.get_boolean(buffer, "int cookie_cut=");

			if (buffer.Contains("int sphere_map_the_top="))
				smtt = elem_params.get_boolean(buffer, "int sphere_map_the_top=");

			if (buffer.Contains("int reflects_off_playfield="))
				reflected = elem_params.get_boolean(buffer, "int reflects_off_playfield=");

			if (buffer.Contains("int surface_is_a_playfield="))
				isplayfield = elem_params.get_boolean(buffer, "int surface_is_a_playfield=");

			if (buffer.Contains("color side_color=0x00"))
				sidecolor = elem_params.get_color(buffer, "color side_color=0x00");

			if (buffer.Contains("string side_texture="))
				st = elem_params.get_string(buffer, "		string side_texture=");

			if (buffer.Contains("int sphere_map_the_side="))
				smst = elem_params.get_boolean(buffer, "int sphere_map_the_side=");

			if (buffer.Contains("int transparency="))
				transparency = elem_params.get_int(buffer, "int transparency=");

			if (buffer.Contains("int render_object="))
				render = elem_params.get_boolean(buffer, "int render_object=");

			if (buffer.Contains("float top_height="))
				topheight = elem_params.get_float(buffer, "float top_height=");

			if (buffer.Contains("float bottom_height="))
				bottomheight = elem_params.get_float(buffer, "float bottom_height=");
			
			if (buffer.Contains("string playfield="))
				pf = elem_params.get_string(buffer, "string playfield=");
			
			if (buffer.Contains("valuelist material_type="))
				pmtype = elem_params.get_int(buffer, "valuelist material_type=");

			if (buffer.Contains("int collidable="))
				pactive = elem_params.get_boolean(buffer, "int collidable=");
			
			// Only the exact texts "=0" and "=1" change generate, and any other value leaves it as
			// it was.
			if (buffer.Contains("int generate_hit_event=0"))
				generate = false;
			
			if (buffer.Contains("int generate_hit_event=1"))
				generate = true;

            buffer = reader.ReadLine();
        }

        List<bool> smooths = new List<bool>();

        // The inner loop consumes each point's own "tag end" line, and the read at the bottom of
        // this loop moves past it before the head checks for "end" again.
        while (!buffer.Contains("end"))
        {
            buffer = reader.ReadLine();
            if (buffer.Contains("vector2d position= ["))
            {
                buffer = buffer.Replace("vector2d position= [", string.Empty);
                buffer = buffer.Replace("]", string.Empty);
                buffer.Trim();
                string posx = string.Empty;
                string posy = string.Empty;
                // Starts at index 1, so the first character after the prefix is skipped.
                // Everything up to the comma becomes x and the rest becomes y. Example: " 12.5,
                // 30" gives "12.5" and " 30", which the invariant-culture parse turns into 12.5
                // and 30 whatever the machine's decimal separator.
                int u = 1;
                while (buffer.ToCharArray()[u] != ',')
                {
                    posx += buffer.ToCharArray()[u];
                    u++;
                }
                u++;
                while (u < buffer.Length)
                {
                    posy += buffer.ToCharArray()[u];
                    u++;
                }

                posx.Trim();
                posy.Trim();

                float x = float.Parse(posx, System.Globalization.CultureInfo.InvariantCulture);
                float y = float.Parse(posy, System.Globalization.CultureInfo.InvariantCulture);
                float z = 0;

                listpts.Add(new Vector3(x, y, z));
                buffer = reader.ReadLine();
                // The line after a position holds the smooth flag, and smooths is indexed in step
                // with listpts below, one entry per point.
                if (buffer.Contains("int smooth=0"))
                    smooths.Add(false);
                if (buffer.Contains("int smooth=1"))
                    smooths.Add(true);
                while (!buffer.Contains("tag end"))
                    buffer = reader.ReadLine();
            }
            buffer = reader.ReadLine();
        }
        List<Dragpoint> dragSurf = new List<Dragpoint>();

        for (int i = 0; i < listpts.Count; i++)
            dragSurf.Add(new Dragpoint(false, listpts[i].x, listpts[i].y, 0, smooths[i], false, false, false, false, false, 0));

        // From here on listpts holds the curve returned by CompileSurf, not the points read from
        // the file.
        dragSurf = Splines.CompileSurf(dragSurf);
        listpts = new List<Vector2>();
        for (int i = 0; i < dragSurf.Count; i++)
            listpts.Add(new Vector2(dragSurf[i].xPosition, dragSurf[i].yPosition));
        Vector3[] points = new Vector3[listpts.Count];

        for (int i = 0; i < listpts.Count; i++)
            points[i] = new Vector3(listpts[i].x, listpts[i].y, 0);

        Triangulator tri2 = new Triangulator(listpts.ToArray());
        mf_t.mesh.vertices = points;
        mf_t.mesh.triangles = tri2.Triangulate();
        mf_t.mesh.RecalculateBounds();
        mf_t.mesh.RecalculateNormals();
		Texture2D tx_tt = Utils.set_texture(tt);
		Texture2D tx_st = Utils.set_texture(st);
        // Cookie-cut surfaces map both meshes by table size. Otherwise a mesh with its own texture
        // gets texture-based UVs, and one without falls back to the table mapping.
        if (cookie)
        {
            Utils.doUV(mf_s.mesh, Globals.table_width, Globals.table_height);
            Utils.doUV(mf_t.mesh, Globals.table_width, Globals.table_height);
        }
        else
        {
			if (tt != string.Empty) Utils.doUVtex(mf_t.mesh);
			else Utils.doUV(mf_t.mesh, Globals.table_width, Globals.table_height);
			if (st != string.Empty) Utils.doUVtex(mf_s.mesh);
			else Utils.doUV(mf_s.mesh, Globals.table_width, Globals.table_height);
        }
        // Two extrusion frames are used, one at the origin and one shifted by bottomheight -
        // topheight on Z. Example: top 50 and bottom 0 give -50, and after the later translate by
        // topheight the shape spans Z 50 down to 0.
        Matrix4x4[] matrixes = new Matrix4x4[2];
        Matrix4x4 parentOrientation = transform.worldToLocalMatrix;
        Quaternion orientation2 =  Quaternion.LookRotation(new Vector3(0, 0, 1),Vector3.up);
        matrixes[0] = parentOrientation * Matrix4x4.TRS(new Vector3(0, 0, 0), orientation2 , Vector3.one);
        matrixes[1] = parentOrientation * Matrix4x4.TRS(new Vector3(0, 0, bottomheight - topheight), orientation2, Vector3.one);
        // Every call reads mf_t.mesh, and the one that writes back into mf_t.mesh comes last.
        MeshExtrusion.ExtrudeMesh2(mf_t.mesh, mf_s.mesh, matrixes, true, gameObject.name + "_side", false, false, true, true);
        MeshExtrusion.ExtrudeMesh2(mf_t.mesh, mf_b.mesh, matrixes, true, gameObject.name + "_bottom", false, true, false, true);
        MeshExtrusion.ExtrudeMesh2(mf_t.mesh, mf_t.mesh, matrixes, true, gameObject.name + "_top", true, false, false, true);
        MeshExtrusion.smooth(mf_s.mesh);
        Utils.rotateUV(mf_s.mesh, 180);
        TangentSolver.Solve(mf_s.mesh);
        TangentSolver.Solve(mf_t.mesh);
        TangentSolver.Solve(mf_b.mesh);
        // All three parts are raised by topheight so that the extruded shape lies between the two
        // heights.
        s_bottom.transform.parent = transform;
        s_top.transform.Translate(0, 0, topheight);
        s_side.transform.Translate(0, 0, topheight);
        s_bottom.transform.Translate(0, 0, topheight);
        // The bottom reuses the top colour and sphere-map flag but never gets a texture.
        appliqueShader(mr_t, topcolor, tt, smtt, transparency);
        appliqueShader(mr_b, topcolor, string.Empty, smtt, transparency);
        appliqueShader(mr_s, sidecolor, st, smst, transparency);

        // The three parts are merged into this object and destroyed at once, so code after this
        // must use gameObject rather than s_top, s_side or s_bottom. mf_s is then repointed to the
        // merged MeshFilter.
        if (!isplayfield)
        {
            co = gameObject.AddComponent<CombineMeshes>();
            co.Objects = new GameObject[3];
            co.Objects[0] = s_top;
            co.Objects[1] = s_side;
            co.Objects[2] = s_bottom;
            co.Combine(false);
            GameObject.DestroyImmediate(s_top);
            GameObject.DestroyImmediate(s_side);
            GameObject.DestroyImmediate(s_bottom);
            mf_s = (MeshFilter)gameObject.GetComponent("MeshFilter");
            mf_s.mesh.name = gameObject.name;
        }
		else if (Globals.current_pf < 3)
		{
			// Playfields fill slots 0, 1 and 2 in read order. A fourth only logs the message
			// below, is left unregistered, and still keeps its separate parts.
			Globals.refl_pfs[Globals.current_pf] = gameObject;

			Globals.current_pf++;
		}
		else
			Utils.U3DP_Debug(Utils.DebugType.Log, "maximum playfields allowed number is 3 - " + gameObject.name + " can not be treated as a playfield");
		
        // Collidable playfields get a collider on each child, with the bottom's layer computed
        // using a false second flag. Ordinary surfaces get a single collider on the merged object.
        if (pactive)
        {
			if (isplayfield)
			{
				MeshCollider mc_s = s_side.AddComponent<MeshCollider>();
				MeshCollider mc_t = s_top.AddComponent<MeshCollider>();
				MeshCollider mc_b = s_bottom.AddComponent<MeshCollider>();
				// set physical parameters
				Utils.AppliquePhysique(mc_t, pmtype);
				s_top.layer = Utils.assign_layer(pf, true, false, reflected);

				// set physical parameters
				Utils.AppliquePhysique(mc_s, pmtype);
				s_side.layer = Utils.assign_layer(pf, true, false, reflected);

				// set physical parameters
				Utils.AppliquePhysique(mc_b, pmtype);
				s_bottom.layer = Utils.assign_layer(pf, false, false, reflected);
			}
			else
			{
				MeshCollider mc = gameObject.AddComponent<MeshCollider>();
				// set physical parameters
				Utils.AppliquePhysique(mc, pmtype);
				gameObject.layer = Utils.assign_layer(pf, true, false, reflected);
			}
        }
        // For playfields the three renderers are toggled; a merged surface toggles its own
        // renderer and is marked static only when shown.
        if (render)
		{
			if (isplayfield)
			{
				mr_b.renderer.enabled = true;
				mr_t.renderer.enabled = true;
				mr_s.renderer.enabled = true;
			}
			else
			{
				gameObject.renderer.enabled = true;
				Utils.SetStaticFlags(gameObject, Utils.StaticFlags.All);
			}
		}
        else
		{
			if (isplayfield)
			{
				mr_b.renderer.enabled = false;
				mr_t.renderer.enabled = false;
				mr_s.renderer.enabled = false;
			}
			else
				gameObject.renderer.enabled = false;
		}

		// collider is this object's own, and in the code here only the non-playfield collidable
		// branch adds one. Playfields and non-collidable surfaces therefore never become speed
		// zones, whatever SpeedZoneLimit is.
		float nSpeedLimit = m_importerParams.GetFloat( "SpeedZoneLimit", -1.0f );
		if( nSpeedLimit>0.0f && collider != null ) {
			BxSpeedLimitZone zone = gameObject.AddComponent<BxSpeedLimitZone>(	);
			zone.SpeedLimit = nSpeedLimit;
			collider.isTrigger = true;
			
			//attempt to delete the renderer
			try {
				GameObject.Destroy( gameObject.GetComponent<Renderer>() );
			}
			catch {}
		}
		
		FP_Surface fp = gameObject.AddComponent<FP_Surface>();
		fp.Collidable = pactive;
		fp.GenerateHitEvent = generate;
		fp.MaterialType = pmtype;
		fp.SurfaceIsPlayfield = isplayfield;

		// The CombineMeshes helper is removed after its Combine has run; for playfields co stays
		// unassigned here.
		if (co != null)
			GameObject.Destroy(co);
    }

	/// <summary>
	/// Alpha is transparency / 10, so 7 gives 0.7. With sphere mapping the texture name goes into
	/// the second texture slot and the first is left empty; without it, the reverse.
	/// </summary>
	protected void appliqueShader(MeshRenderer m, Color color, string nomt, bool spherem, int tra)
	{
		Material mat = null;
		Color mycolor = new Color(color.r, color.g, color.b, float.Parse(tra.ToString()) / 10f);
		Global.Materials.AffectMaterial(m, mycolor, nomt, tra / 10f, spherem, spherem ? string.Empty : nomt, spherem ? nomt : string.Empty, pmtype, topheight, 0.7f, -1);
	}
}
