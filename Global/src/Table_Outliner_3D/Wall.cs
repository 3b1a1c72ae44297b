/*
 * Builds a wall's side and top geometry from a block of text lines. read first scans key/value
 * lines until the shape-point list starts, then collects each point's 2D position and smooth flag
 * until the closing tag. The points go through Splines.CompileWalls, each resulting point gets an
 * oriented frame, and the frames become a flat strip of width width that MeshExtrusion lifts to
 * topheight, once as the side mesh and once as the top mesh on a temporary child. The two meshes
 * are merged by CombineMeshes, the child is destroyed, and collider, visibility, layer and an
 * FP_Wall component are set from the parsed flags. Start is empty, so all of this happens inside
 * read.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using System.Xml.Schema;
using Poly2Tri;

namespace Table_Outliner_3D {
    public class Wall : MonoBehaviour {
        /// <summary>
        /// Temporary child that carries the top mesh; read creates it and destroys it once its mesh
        /// has been merged into this object.
        /// </summary>
        public GameObject wallTOP;
        /// <summary>
        /// Extrusion height: the second extrusion frame is placed this far along local z.
        /// </summary>
        public float topheight;
        /// <summary>
        /// Strip width of the outline, filled from the bottom_height line; the strip edges sit at
        /// -width/2 and +width/2 across each frame.
        /// </summary>
        public float width;
        public string surface;
        public string tc;
        public string tt;
        public string sc;
        public string st;
        public int toptype;
        public int sidetype;
        protected string sb = string.Empty;
        protected string r;
        protected string g;
        protected string b;
        protected string sr;
        protected string sg;
        public bool render;
        public bool cookie;
        public bool smtt;
        public bool smst;
        /// <summary>
        /// Raw value from the transparency line; read divides it by ten before handing it to the
        /// materials.
        /// </summary>
        public int transparency;
        /// <summary>
        /// Material type 0 to 3 from the material_type line, passed to both materials, to the
        /// collider physics and to FP_Wall.
        /// </summary>
        public int pmtype;
        public bool showall;
        /// <summary>
        /// Collidable flag; when true read adds a MeshCollider.
        /// </summary>
        public bool pactive;
        public MeshFilter mf;
        public MeshFilter mfTOP;
        public MeshRenderer mr;
        public MeshRenderer mrTOP;
        public Color sidecolor;
        public Color topcolor;
        /// <summary>
        /// Write index into the triangle array, reset before the strip triangles are filled.
        /// </summary>
        int cpt = 0;
        /// <summary>
        /// From reflects_off_playfield; picks the early layers and is passed to Utils.assign_layer.
        /// </summary>
        private bool reflected;
        /// <summary>
        /// Mesh combiner that read adds and removes again at its end.
        /// </summary>
        public CombineMeshes co;
        /// <summary>
        /// From generate_hit_event, copied to FP_Wall.GenerateHitEvent.
        /// </summary>
        public bool generate = false;

        void Start() {

        }
        /// <summary>
        /// Parses one wall block line by line and builds its meshes; walls receives the wall's name
        /// once the header lines are read.
        /// </summary>
        public void read(StreamReader reader, List<String> walls) {

            /* Paramètres par défaut */
            tc = string.Empty;
            tt = string.Empty;
            r = string.Empty;
            g = string.Empty;
            b = string.Empty;
            surface = string.Empty;
            st = string.Empty;
            sr = string.Empty;
            sg = string.Empty;
            sb = string.Empty;
            pactive = false; //Eviter collision physiques inutiles (Sortir les flippers et appuis de flippers !)

            // Every header line is tested against all keys, so one line can set several fields;
            // the loop stops at the first line containing the shape-point chunk marker, and that
            // line stays in key as the start value for the point loop.
            string key = reader.ReadLine();
            while(!key.Contains("chunklist shape_point")) {
                if(key.Contains("wstring name="))
                    this.name = elem_params.get_string(key, "wstring name=");
                if(key.Contains("string surface=")) {
                    this.surface = key.Replace("string surface=", string.Empty).Trim();
                }
                if(key.Contains("color top_color=0x00")) {
                    this.topcolor = elem_params.get_color(key, "color top_color=0x00");
                }
                if(key.Contains("string top_texture=")) {
                    this.tt = key.Replace("string top_texture=", string.Empty);
                    this.tt = this.tt.Replace("\t", string.Empty);
                    this.tt.Trim();
                }
                if(key.Contains("int cookie_cut=0")) {
                    this.cookie = false;
                }
                if(key.Contains("int cookie_cut=1")) {
                    this.cookie = true;
                }
                if(key.Contains("int sphere_map_the_top=0")) {
                    this.smtt = false;
                }
                if(key.Contains("int sphere_map_the_top=1")) {
                    this.smtt = true;
                }
                if(key.Contains("color side_color=0x00")) {
                    this.sidecolor = elem_params.get_color(key, "color side_color=0x00");
                }
                if(key.Contains("string side_texture=")) {
                    this.st = key.Replace("string side_texture=", string.Empty);
                    this.st = this.st.Replace("\t", string.Empty);
                    this.st.Trim();
                }
                if(key.Contains("int sphere_map_the_side=0")) {
                    this.smst = false;
                }
                if(key.Contains("int sphere_map_the_side=1")) {
                    this.smst = true;
                }
                if(key.Contains("int reflects_off_playfield=")) {
                    this.reflected = elem_params.get_boolean(key, "int reflects_off_playfield=");
                }
                if(key.Contains("int transparency=")) {
                    // Reads the digits that follow the key, stopping at the next space or at the
                    // end of the line.
                    key = key.Replace("int transparency=", string.Empty).Trim();
                    string digits = string.Empty;
                    for(int indc = 0; indc < key.Length && key.ToCharArray()[indc] != ' '; indc++) {
                        digits += key.ToCharArray()[indc];
                    }
                    // Example: a line reading int transparency=500 leaves 500 here, which the
                    // material calls receive as 50.
                    transparency = int.Parse(digits.Trim());
                }
                if(key.Contains("int render_object=0")) {
                    this.render = false;
                }
                if(key.Contains("int render_object=1")) {
                    this.render = true;
                }
                // top_height and bottom_height are parsed from the whole remainder of the line
                // with float.Parse, which follows the current culture's number format.
                if(key.Contains("float top_height=")) {
                    this.topheight = float.Parse(key.Replace("float top_height=", string.Empty).Trim());
                }
                if(key.Contains("float bottom_height=")) {
                    this.width = float.Parse(key.Replace("float bottom_height=", string.Empty).Trim());
                }
                // Only values 0 to 3 are recognized; any other material_type line leaves pmtype
                // unchanged.
                if(key.Contains("valuelist material_type=0")) {
                    this.pmtype = 0;
                } else if(key.Contains("valuelist material_type=1")) {
                    this.pmtype = 1;
                } else if(key.Contains("valuelist material_type=2")) {
                    this.pmtype = 2;
                } else if(key.Contains("valuelist material_type=3")) {
                    this.pmtype = 3;
                }
                if(key.Contains("int collidable=1")) {
                    this.pactive = true;
                }
                if(key.Contains("int collidable=0")) {
                    this.pactive = false;
                }
                if(key.Contains("int generate_hit_event=0")) {
                    generate = false;
                }
                if(key.Contains("int generate_hit_event=1")) {
                    generate = true;
                }
                key = reader.ReadLine();
            }
            // A reflected wall goes on layer 10 with its top on layer 9; an unreflected wall goes
            // on layer 9 and the top keeps the default layer. The wall's own layer is replaced
            // near the end by Utils.assign_layer.
            wallTOP = new GameObject();
            if(!reflected) {
                this.gameObject.layer = 9;
            } else {
                this.gameObject.layer = 10;
                this.wallTOP.layer = 9;
            }
            walls.Add(this.name);

            this.wallTOP.name = this.name + "_TOP";
            // Parenting makes the top follow this object's transform until it is merged and
            // destroyed.
            wallTOP.transform.parent = this.transform;
            //récupération des objets
            mf = gameObject.AddComponent<MeshFilter>();
            mr = gameObject.AddComponent<MeshRenderer>();
            mfTOP = wallTOP.AddComponent<MeshFilter>();
            mrTOP = wallTOP.AddComponent<MeshRenderer>();
            mf.mesh = new Mesh();
            mf.mesh.name = name;

            mf.mesh.Clear();
            mfTOP.mesh = new Mesh();
            mfTOP.mesh.name = wallTOP.name;
            mfTOP.mesh.Clear();

            #region boucle
            // Positions are stored as Vector2, so the Vector3 built below loses its zero z in the
            // implicit conversion.
            List<Vector2> myarray_inputs = new List<Vector2>();
            List<bool> smooths = new List<bool>();

            // Each pass reads one line at the top and one at the bottom, and only the line left in
            // key after the bottom read is checked against the end marker.
            while(!key.Contains("tag end")) {
                key = reader.ReadLine();
                if(key.Contains("vector2d position= [")) {
                    key = key.Replace("vector2d position= [", string.Empty);
                    key = key.Replace("]", string.Empty);
                    key.Trim();
                    string x = string.Empty;
                    string y = string.Empty;
                    // x is collected from index 1 up to the first comma and y from after the comma
                    // to the end; float.Parse accepts the whitespace left around them.
                    int ind = 1;
                    for(; key.ToCharArray()[ind] != ','; ind++) {
                        x += key.ToCharArray()[ind];
                    }
                    ind++;
                    for(; ind < key.Length; ind++) {
                        y += key.ToCharArray()[ind];
                    }
                    x.Trim();
                    y.Trim();
                    float xb = float.Parse(x);
                    float yb = float.Parse(y);
                    float zb = 0f;

                    myarray_inputs.Add(new Vector3(xb, yb, zb));

                    // The line right after a position decides smoothing: only int smooth=0 gives
                    // false, any other line gives true; the rest of that point's block is then
                    // skipped up to its own tag end.
                    key = reader.ReadLine();
                    if(key.Contains("int smooth=0")) {
                        smooths.Add(false);
                    } else {
                        smooths.Add(true);
                    }
                    while(!key.Contains("tag end")) {
                        key = reader.ReadLine();

                    }
                }
                key = reader.ReadLine();
            }

            #endregion boucle

            List<Dragpoint> dgp = new List<Dragpoint>();
            // Three or more points are used as they are; otherwise the first two are kept and
            // three evenly spaced unsmoothed points are inserted between them. Example: (0,0) and
            // (100,0) become (0,0), (25,0), (50,0), (75,0), (100,0). With a single point the [1]
            // access throws.
            if(myarray_inputs.Count > 2) {
                for(int n = 0; n < myarray_inputs.Count; n++) {
                    dgp.Add(new Dragpoint(false, myarray_inputs[n].x, myarray_inputs[n].y, 0, smooths[n], false, false, false, false, false, 0));
                }
            } else {
                dgp.Add(new Dragpoint(false, myarray_inputs[0].x, myarray_inputs[0].y, 0, smooths[0], false, false, false, false, false, 0));

                Vector2 middle1 = (myarray_inputs[0] + myarray_inputs[1]) / 2;
                Vector2 corn2 = (myarray_inputs[0] + middle1) / 2;
                Vector2 corn3 = (middle1 + myarray_inputs[1]) / 2;
                dgp.Add(new Dragpoint(false, corn2.x, corn2.y, 0, false, false, false, false, false, false, 0));
                dgp.Add(new Dragpoint(false, middle1.x, middle1.y, 0, false, false, false, false, false, false, 0));
                dgp.Add(new Dragpoint(false, corn3.x, corn3.y, 0, false, false, false, false, false, false, 0));
                dgp.Add(new Dragpoint(false, myarray_inputs[1].x, myarray_inputs[1].y, 0, smooths[1], false, false, false, false, false, 0));
            }


            // The returned list replaces dgp, and only its x and y positions are used below.
            dgp = Table_Outliner_3D.Splines.CompileWalls(dgp);

            myarray_inputs = new List<Vector2>();
            int igg = 0;
            while(igg < dgp.Count) {
                myarray_inputs.Add(new Vector3(dgp[igg].xPosition, dgp[igg].yPosition, 0));
                igg++;
            }
            /* Début code Unity */
            Matrix4x4[] frames = new Matrix4x4[myarray_inputs.Count];

            Quaternion q = new Quaternion();

            for(int i = 0; i < myarray_inputs.Count; i++) {
                Matrix4x4 worldToLocal = transform.worldToLocalMatrix;

                // All frames look backward along the path: point i uses p[i] minus p[i+1], and the
                // last point uses its incoming segment p[i-1] minus p[i], which has the same
                // sense.
                if(i == 0) {

                    Vector3 direction = myarray_inputs[0] - myarray_inputs[1];
                    Quaternion rotation = Quaternion.LookRotation(direction, Vector3.forward);
                    q = rotation;
                    frames[i] = worldToLocal * Matrix4x4.TRS(myarray_inputs[i], rotation, Vector3.one);

                } else if(i != myarray_inputs.Count - 1) {

                    Vector3 direction = myarray_inputs[i] - myarray_inputs[i + 1];
                    Quaternion rotation = Quaternion.LookRotation(direction, Vector3.forward);
                    // A turn sharper than 20 degrees from the previous frame is halved, and q then
                    // holds the blended rotation, so the next comparison starts from it. Example:
                    // a 60 degree corner yields a frame turned 30 degrees.
                    if(Quaternion.Angle(q, rotation) > 20) {
                        rotation = Quaternion.Slerp(q, rotation, 0.5f);
                    }
                    q = rotation;
                    frames[i] = worldToLocal * Matrix4x4.TRS(myarray_inputs[i], rotation, Vector3.one);

                } else {

                    Vector3 direction = myarray_inputs[i - 1] - myarray_inputs[i];
                    Quaternion rotation = Quaternion.LookRotation(direction, Vector3.forward);
                    frames[i] = worldToLocal * Matrix4x4.TRS(myarray_inputs[i], rotation, Vector3.one);

                }
            }
            Mesh mesh = new Mesh();

            // Each frame gives two vertices: the left edge at index i and the right edge at the
            // mirrored index 2n-1-i, so the outline runs down one side and back up the other.
            Vector3[] vertices = new Vector3[frames.Length * 2];
            Vector2[] uv = new Vector2[frames.Length * 2];
            float[] u = new float[frames.Length * 2];
            // Two triangles per segment between consecutive frames: for n = 3 frames the indices
            // are (0,1,5), (1,4,5), (1,2,4) and (2,3,4).
            int[] triangles = new int[(frames.Length - 1) * 2 * 3];

            // Cumulative distance between frame origins, then divided by the total so it runs from
            // 0 to 1. Example: origins 3 and then 4 units apart give 0, 0.43, 1. If all points
            // coincide the total is zero and every entry becomes NaN.
            float[] distance = new float[frames.Length];
            distance[0] = 0;
            for(int i = 1; i < distance.Length; i++) {
                distance[i] = distance[i - 1] + (frames[i].MultiplyPoint(new Vector3(0, 0, 0)) - frames[i - 1].MultiplyPoint(new Vector3(0, 0, 0))).magnitude;
            }
            for(int i = 0; i < distance.Length; i++) {
                distance[i] /= distance[distance.Length - 1];
            }
            for(int i = 0; i < frames.Length; i++) {
                Matrix4x4 c = frames[i];
                float uvcoord = distance[i];
                vertices[i] = c.MultiplyPoint(new Vector3(-width / 2, 0, 0));
                vertices[frames.Length * 2 - 1 - i] = c.MultiplyPoint(new Vector3(width / 2, 0, 0));
                u[i] = uvcoord;
                u[frames.Length * 2 - 1 - i] = uvcoord;
                // Both edge vertices of a frame share the same u, and v is always 0.
                uv[i] = new Vector2(uvcoord, 0);
                uv[frames.Length * 2 - 1 - i] = new Vector2(uvcoord, 0);
            }
            cpt = 0;
            for(int i = 0; i < frames.Length - 1; i++) {
                triangles[cpt++] = i;
                triangles[cpt++] = i + 1;
                triangles[cpt++] = frames.Length * 2 - 1 - i;
                triangles[cpt++] = i + 1;
                triangles[cpt++] = frames.Length * 2 - 2 - i;
                triangles[cpt++] = frames.Length * 2 - 1 - i;
            }

            mesh.vertices = vertices;
            mesh.uv = uv;
            mesh.triangles = triangles;
            mesh.RecalculateBounds();
            mesh.RecalculateNormals();


            // LookRotation of world z with world y as up is the identity, so the two frames differ
            // only by a shift of topheight along z; the strip is extruded between them.
            Matrix4x4[] t_matrices = new Matrix4x4[2];
            Matrix4x4 now2 = transform.worldToLocalMatrix;
            Quaternion rotation2 = Quaternion.LookRotation(new Vector3(0, 0, 1), Vector3.up);
            t_matrices[0] = now2 * Matrix4x4.TRS(new Vector3(0, 0, 0), rotation2, Vector3.one);
            t_matrices[1] = now2 * Matrix4x4.TRS(new Vector3(0, 0, topheight), rotation2, Vector3.one);

            Mesh sideMesh = new Mesh();
            // The side extrusion and the top extrusion below take the same strip and frames and
            // differ only in the boolean flags passed to ExtrudeMesh2.
            MeshExtrusion.ExtrudeMesh2(mesh, sideMesh, t_matrices, false, gameObject.name, false, false, true, false);
            MeshExtrusion.smooth(sideMesh);
            mf.mesh = sideMesh;
            mf.mesh.name = this.name;
            TangentSolver.Solve(mf.mesh);

            // When smst is set the side texture goes into the sphere-map slot and the plain
            // texture slot gets an empty string; otherwise the reverse.
            Global.Materials.AffectMaterial(renderer, sidecolor, st, transparency / 10f, // /10 pour remettre la valeur de transparence a sa valeur originale (VP étend sont echelle de 0% à 1000%)
                smst, smst ? string.Empty : st, smst ? st : string.Empty, pmtype, topheight, 0.5f, -1);

            // The strip's UVs are rewritten here, after the side extrusion and before the top one:
            // cookie-cut walls get UVs scaled to the table size, the others get Utils.doUVtex.
            if(!cookie) {
                Utils.doUVtex(mesh);
            } else {
                Utils.doUV(mesh, Globals.table_width, Globals.table_height);
            }

            MeshExtrusion.ExtrudeMesh2(mesh, mfTOP.mesh, t_matrices, false, gameObject.name, true, true, false, false);

            // The top material takes the same transparency and material type, with the texture
            // slot chosen by smtt and (int)transform.position.y where the side used topheight.
            Global.Materials.AffectMaterial(wallTOP.renderer, topcolor, tt, transparency / 10f, smtt, smtt ? string.Empty : tt, smtt ? tt : string.Empty, pmtype, (int)transform.position.y, 0.5f, -1);

            /* Merge TOP + Side for flippers over walls*/
            co = gameObject.AddComponent<CombineMeshes>();
            // Both objects are listed so the top mesh is merged into this object's mesh; the top
            // object is then destroyed at once, so it is gone before the collider and FP_Wall are
            // set up.
            co.Objects = new GameObject[2];
            co.Objects[0] = gameObject;
            co.Objects[1] = wallTOP;
            co.Combine(false);
            GameObject.DestroyImmediate(wallTOP);
            // Renames whatever mesh the filter holds after the merge to the object's name.
            mf.mesh.name = gameObject.name;

            if(pactive == true) {
                // The collider is added after the merge, so Unity builds it from the mesh the
                // filter holds at this point.
                MeshCollider MC = gameObject.AddComponent<MeshCollider>();
                Utils.AppliquePhysique(MC, pmtype);
            }
            if(render) {
                gameObject.renderer.enabled = true;
            } else {
                gameObject.renderer.enabled = false;
            }
            // This replaces the layer picked right after parsing.
            gameObject.layer = Utils.assign_layer(surface, true, false, reflected);

            // FP_Wall receives the parsed flags; the combiner is then removed with Destroy, which
            // takes effect at the end of the frame.
            FP_Wall wallf = gameObject.AddComponent<FP_Wall>();
            wallf.Collidable = pactive;
            wallf.GenerateHitEvent = generate;
            wallf.MaterialType = pmtype;
            if(co != null) {
                Destroy(co);
            }
        }
    }
}
