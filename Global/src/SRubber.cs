/*
 * Builds a rubber ring from a text table description. read parses the element's header keys and
 * its shape points from a StreamReader, compiles the points into a closed path, sweeps a small
 * circle along that path into one mesh, and gives the mesh a collider and a renderer. When a point
 * is flagged as a slingshot, the mesh is skinned to two bones, the hammer model is loaded with its
 * animated child carrying the joint bone, and trigger capsules are hung between the joint and the
 * two neighbouring path points. Single-leaf points each get their own leaf model, and the parsed
 * settings and created objects are finally handed to an FP_SRubber component.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;
using Table_Outliner_3D;

public class SRubber : MonoBehaviour
{
    public GameObject slingshot;
    public string surface;
    protected string r;
    protected string g;
    protected string b;
    public float elasticity;
    public Color color;
    public int strength;
    public int subt;
    public int offset;
    public int elast;
    /// <summary>
    /// Holds the shape points in file order while parsing, then the compiled path from
    /// Splines.CompileSurf. The frame loop indexes it in step with points, so both lists must keep
    /// the same length.
    /// </summary>
    private List<Dragpoint> drag;
    /// <summary>
    /// One entry per vertex of the extruded mesh, filled only when a slingshot exists.
    /// </summary>
    public BoneWeight[] weights;
    /// <summary>
    /// Three path indices around the slingshot: the point before, the point itself and the point
    /// after, wrapping at both ends of the closed path.
    /// </summary>
    public List<int> slingpoints;
    /// <summary>
    /// Radius of the swept circle, which is also doubled for the trigger capsules around the
    /// slingshot.
    /// </summary>
    private float radius;
    /// <summary>
    /// Index of the slingshot point, or -1 until one is read. It first indexes the parsed points
    /// and, after compiling, the compiled path.
    /// </summary>
    private int slingpoint;
    public string slingsoundstr;
    private Mesh circ;
    private bool reflected;
    private bool has_slingshot;
    private Animation ani;
    public AudioSource SlingSound;
    public GameObject before;
    public GameObject after;
    public GameObject beforebase;
    public GameObject afterbase;
    public PhysicMaterial pmat;

    public SRubber()
    {
        this.surface = string.Empty;
        this.b = string.Empty;
        // With radius 3 the ring's cross-section is 6 units wide, and each trigger capsule gets
        // radius 6.
        this.radius = 3.0f;
        this.slingpoint = -1;
        this.slingsoundstr = string.Empty;
    }

    /// <summary>
    /// Expects the reader to sit just before the element's name line, then consumes the header up
    /// to the shape point list and then the points. Keys are matched by substring, so a later line
    /// with the same key overwrites an earlier one.
    /// </summary>
    public void read(StreamReader reader)
    {
        this.slingpoints = new List<int>();
        // The first line read is taken as the name line; only the key prefix is removed and
        // surrounding whitespace trimmed.
        this.name = reader.ReadLine().Replace("wstring name=", string.Empty).Trim();
        this.gameObject.name = this.name;
        this.gameObject.transform.parent = this.transform;
        string line = reader.ReadLine();
        // Header loop that stops on the first line mentioning the shape point list; if input runs
        // out, ReadLine returns null and Contains throws NullReferenceException.
        for (; !line.Contains("chunklist shape_point"); line = reader.ReadLine())
        {
            if (line.Contains("color color=0x00"))
                this.color = elem_params.get_color(line, "color color=0x00");
            if (line.Contains("string surface="))
                this.surface = elem_params.get_string(line, "string surface=");
            if (line.Contains("int strength="))
                this.strength = elem_params.get_int(line, "int strength=");
            if (line.Contains("int reflects_off_playfield="))
                this.reflected = elem_params.get_boolean(line, "int reflects_off_playfield=");
            if (line.Contains("int elasticity="))
            {
                this.elast = elem_params.get_int(line, "int elasticity=");
                // Keeps both the raw file value and the value converted by Utils.set_elasticity;
                // only the converted one later becomes the collider's bounciness.
                this.elasticity = Utils.set_elasticity(this.elast);
            }
            if (line.Contains("int offset="))
                this.offset = elem_params.get_int(line, "int offset=");
            if (line.Contains("string sound_slingshot="))
                this.slingsoundstr = elem_params.get_string(line, "string sound_slingshot=");
        }

        int pointIndex = 0;
        this.drag = new List<Dragpoint>();

        // The loop condition tests line but the body reads into pointLine, so line stays on the
        // chunklist line and only an exception or running out of input ends this loop.
        for (; !line.Contains("end"); line = reader.ReadLine())
        {
            // Each point block is read as a position line, then smooth, slingshot and single_leaf
            // lines in that order, then anything up to its own end line.
            string pointLine = reader.ReadLine();

            if (pointLine.Contains("vector2d position= ["))
            {
                // For a line that is exactly 'vector2d position= [ 12.5,30.25]', coords becomes '
                // 12.5,30.25'. The x loop starts at index 1 to skip the first character and
                // collects '12.5' up to the comma, then the y loop takes '30.25' to the end.
                string coords = pointLine.Replace("vector2d position= [", string.Empty).Replace("]", string.Empty);
                string xPosition_string = string.Empty;
                string yPosition_string = string.Empty;

                int i = 1;
                // If coords holds no comma, this loop runs past the end and throws
                // IndexOutOfRangeException.
                for (; coords.ToCharArray()[i] != ','; ++i)
                    xPosition_string += coords.ToCharArray()[i];

                ++i;

                for (; i < coords.Length; ++i)
                    yPosition_string += coords.ToCharArray()[i];
                
                xPosition_string.Trim();
                yPosition_string.Trim();

                // float.Parse uses the invariant culture, so the file's dot decimal separator is
                // read the same under any locale.
                float xPosition = float.Parse(xPosition_string, CultureInfo.InvariantCulture);
                float yPosition = float.Parse(yPosition_string, CultureInfo.InvariantCulture);

                // Every parsed point starts flat at z 0 with all flags off; the next lines fill in
                // its flags by pointIndex.
                this.drag.Add(new Dragpoint(false, xPosition, yPosition, 0.0f, false, false, false, false, false, false, 0));

                pointLine = reader.ReadLine();

                if (pointLine.Contains("int smooth="))
                    this.drag[pointIndex].smooth = elem_params.get_boolean(pointLine, "int smooth=");

                pointLine = reader.ReadLine();

                // Any slingshot value other than 0 marks the point, and a slingshot point is
                // forced non-smooth. If several points are flagged, the last one sets slingpoint.
                if (pointLine.Contains("int slingshot=0"))
                {
                    this.drag[pointIndex].sligshot = false;
                }
                else
                {
                    this.drag[pointIndex].sligshot = true;
                    this.drag[pointIndex].smooth = false;
                    this.slingpoint = pointIndex;
                }

                pointLine = reader.ReadLine();
                bool isLeaf = false;

                if (pointLine.Contains("int single_leaf="))
                    isLeaf = elem_params.get_boolean(pointLine, "int single_leaf=");

                if (isLeaf)
                {
                    this.drag[pointIndex].isleaf = true;
                    // A leaf point keeps its file index so the leaf can be named after it once
                    // compiling has rebuilt the list; every other point stores -1.
                    this.drag[pointIndex].original_pt_number = pointIndex;
                }
                else
                {
                    this.drag[pointIndex].isleaf = false;
                    this.drag[pointIndex].original_pt_number = -1;
                }

                // Skips any further keys of this point up to its end line.
                for (; !pointLine.Contains("end"); pointLine = reader.ReadLine()) { }

                ++pointIndex;
            }
        }

        this.gameObject.layer = Utils.assign_layer(this.surface, true, false, this.reflected);

        if (this.slingpoint > -1)
        {
            this.has_slingshot = true;

            // Rotates the list by half its count so the slingshot is no longer the first point;
            // for example, 6 points become 3,4,5,0,1,2, and the slingshot moves to index 3.
            if (this.slingpoint == 0)
                this.shift_points(ref this.drag, this.slingpoint);
        }

        // The compiled list replaces drag, so slingpoint and the marker below are taken again from
        // the compiled points' flags rather than from parse indices.
        this.drag = Splines.CompileSurf(this.drag);
        GameObject slingMarker = null;

        for (int index2 = 0; index2 < this.drag.Count; index2++)
        {
            // If several compiled points are flagged, each gets a sphere child, but only the last
            // one is kept in slingMarker and slingpoint.
            if (drag[index2].sligshot)
            {
                this.slingpoint = index2;
                slingMarker = GameObject.CreatePrimitive(PrimitiveType.Sphere);
                slingMarker.transform.position = new Vector3(this.drag[index2].xPosition, this.drag[index2].yPosition, 0.0f);
                slingMarker.transform.parent = this.gameObject.transform;
            }
        }

        if (this.has_slingshot)
        {
            // Neighbours wrap around the closed path: with 10 points, a slingshot at 0 gives
            // 9,0,1, at 9 gives 8,9,0, and at 4 gives 3,4,5.
            if (this.slingpoint == 0)
            {
                this.slingpoints.Add(this.drag.Count - 1);
                this.slingpoints.Add(0);
                this.slingpoints.Add(1);
            }
            else if (this.slingpoint == this.drag.Count - 1)
            {
                this.slingpoints.Add(this.drag.Count - 2);
                this.slingpoints.Add(this.drag.Count - 1);
                this.slingpoints.Add(0);
            }
            else
            {
                this.slingpoints.Add(this.slingpoint - 1);
                this.slingpoints.Add(this.slingpoint);
                this.slingpoints.Add(this.slingpoint + 1);
            }
        }

        List<Vector3> points = new List<Vector3>();
        for (int index2 = 0; index2 < this.drag.Count; index2++)
        {
            points.Add(new Vector3(this.drag[index2].xPosition, this.drag[index2].yPosition, 0.0f));
        }

        List<Vector2> polygon = new List<Vector2>();
        Vector2 center = Vector2.zero;
        Vector2 point = Vector2.zero;
        // Steps through 0, 40, ... 360 degrees, giving ten points at distance radius from the
        // origin. The last point lands back on the first, so the outline closes; with radius 3 the
        // first point is (0,3).
        for (float index2 = 0.0f; index2 < 380.0; index2 += 40f)
        {
            point.x = (float)((double)center.x + (double)this.radius * (double)Mathf.Sin((float)Math.PI / 180f * index2));
            point.y = (float)((double)center.y + (double)this.radius * (double)Mathf.Cos((float)Math.PI / 180f * index2));
            polygon.Add(point);
        }

        // circ is the cross-section that ExtrudeMesh sweeps through every frame built below.
        this.circ = Utils.CreateMesh2Extrude(polygon.ToArray(), false, false, null);
        Utils.doUVtex2(this.circ);

        Mesh mesh = new Mesh();
        Quaternion slingFrameRotation = new Quaternion();
        List<Matrix4x4> frames = new List<Matrix4x4>();
        Quaternion prevRotation = new Quaternion();
        // Frames are built from world positions and multiplied by this transform's world-to-local
        // matrix, so the extruded mesh is expressed in this object's own space.
        Matrix4x4 worldToLocalMatrix1 = this.transform.worldToLocalMatrix;
        Vector3 firstDirection = Vector3.zero;

        for
        (
            int index1 = 0;
            index1 < points.Count;
            ++index1
        )
        {
            Vector3 direction = Vector3.zero;
            Quaternion rotation = Quaternion.identity;

            if (index1 == 0)
            {
                // Needs at least two path points, otherwise points[index1 + 1] is out of range.
                direction = (points[index1] - points[index1 + 1]) + (points[points.Count - 1] - points[index1]);
                // The sum reduces to points[Count-1] - points[1], the chord across point 0, so the
                // first frame faces between its two neighbours. It is kept to orient the closing
                // frame as well.
                firstDirection = direction;
                rotation = Quaternion.LookRotation(direction, Vector3.forward);
                prevRotation = rotation;
                frames.Add(worldToLocalMatrix1 * Matrix4x4.TRS(points[index1], rotation, Vector3.one));
            }
            else if (index1 < points.Count - 1)
            {
                direction = points[index1] - points[index1 + 1];
                rotation = Quaternion.LookRotation(direction, Vector3.forward);
                // Each middle frame lies halfway between the previous frame and the forward
                // segment, which softens turns. prevRotation therefore carries the blended
                // rotation, not the raw one.
                rotation = Quaternion.Slerp(prevRotation, rotation, 0.5f);
                prevRotation = rotation;
                frames.Add(worldToLocalMatrix1 * Matrix4x4.TRS(points[index1], rotation, Vector3.one));
            }
            else
            {
                // The last point has no following point, so it looks back along the segment from
                // its predecessor.
                direction = points[index1 - 1] - points[index1];
                rotation = Quaternion.LookRotation(direction, Vector3.forward);
                frames.Add(worldToLocalMatrix1 * Matrix4x4.TRS(points[index1], rotation, Vector3.one));
                // One extra frame back at the first point, oriented like the first one, closes the
                // extrusion; frames therefore has one entry more than points.
                direction = firstDirection;
                rotation = Quaternion.LookRotation(direction, Vector3.forward);
                frames.Add(worldToLocalMatrix1 * Matrix4x4.TRS(points[0], rotation, Vector3.one));
            }

            // For the last point, rotation already holds the closing frame's orientation taken
            // from firstDirection, and that is what the leaf and slingFrameRotation receive.
            if (this.drag[index1].isleaf)
                this.create_single_leaf(this.drag[index1].original_pt_number, new Vector3(this.drag[index1].xPosition, this.drag[index1].yPosition, this.drag[index1].zPosition), rotation);

            if (index1 == this.slingpoint)
                slingFrameRotation = rotation;
        }

        // Only the first two entries of slingRange are read; vertices strictly between them are
        // bound to the joint bone below.
        int[] slingRange = MeshExtrusion.ExtrudeMesh(this.circ, mesh, frames.ToArray(), false, false, this.slingpoint, this.gameObject.name);
        MeshExtrusion.smooth(mesh);
        TangentSolver.Solve(mesh);

        float height = 0.0f;
        GameObject surfaceObj = null;

        // An empty surface, or a name found in neither group, leaves height at 0. Surfaces is
        // searched before Walls, so a surface wins a name clash.
        if (this.surface != string.Empty)
        {
            surfaceObj = GameObject.Find("TABLE/Surfaces/" + this.surface);

            if (surfaceObj != null)
            {
                // The support's top is its z position plus its topheight; for example, z 10 and
                // topheight 20 give height 30.
                height = surfaceObj.transform.position.z + ((Surface)surfaceObj.GetComponent("Surface")).topheight;
            }
            else
            {
                if (surfaceObj == null)
                    surfaceObj = GameObject.Find("TABLE/Walls/" + this.surface);

                if (surfaceObj != null)
                    height = surfaceObj.transform.position.z + ((Wall)surfaceObj.GetComponent("Wall")).topheight;
            }
        }

        // Object.Instantiate copies the Rubber material, so setting bounciness below does not
        // change the asset loaded through Resources.
        this.pmat = (PhysicMaterial)UnityEngine.Object.Instantiate(Resources.Load("PhysicMaterials/Rubber") as PhysicMaterial);

        MeshCollider meshCollider = this.gameObject.AddComponent<MeshCollider>();
        meshCollider.material = pmat;
        meshCollider.material.bounciness = this.elasticity;
        meshCollider.sharedMesh = mesh;

        if (this.has_slingshot)
        {
            SkinnedMeshRenderer skinnedMeshRenderer = this.gameObject.AddComponent<SkinnedMeshRenderer>();
            skinnedMeshRenderer.material = (Material)Resources.Load("Materials/MetalCab");
            this.weights = new BoneWeight[mesh.vertexCount];

            for (int index = 0; index < mesh.vertexCount; ++index)
            {
                // With slingRange {40, 60}, vertices 41 to 59 follow the joint bone 1 fully, and
                // every other vertex stays on the pivot bone 0.
                if (index > slingRange[0] && index < slingRange[1])
                {
                    this.weights[index].boneIndex0 = 1;
                    this.weights[index].weight0 = 1f;
                }
                else
                {
                    this.weights[index].boneIndex0 = 0;
                    this.weights[index].weight0 = 1f;
                }
            }

            mesh.boneWeights = this.weights;
            Vector2 vector2 = (Vector2)(points[this.slingpoints[0]] - points[this.slingpoints[2]]);
            Vector3 direction = new Vector3(vector2.x, vector2.y, 0.0f);
            Quaternion slingRotation = Quaternion.LookRotation(direction, Vector3.forward);
            Transform[] bones = new Transform[2];
            Matrix4x4[] bindposes = new Matrix4x4[2];
            bones[0] = new GameObject("pivot").transform;
            bones[0].parent = this.transform;
            // Bind poses are taken from each bone's current pose, so each bone must be placed
            // before its bindposes entry is computed. The pivot sits at this object's origin with
            // the slingshot frame's rotation.
            bones[0].localRotation = slingFrameRotation;
            bones[0].localPosition = Vector3.zero;
            bindposes[0] = bones[0].worldToLocalMatrix * this.transform.localToWorldMatrix;
            bones[1] = new GameObject("joint").transform;
            bones[1].parent = this.transform;
            // The joint is placed at the marker sphere, aimed at the following neighbour and
            // turned 90 degrees about its own y axis, the same way the hammer model is placed
            // below.
            bones[1].localPosition = slingMarker.transform.position;
            bones[1].LookAt(points[this.slingpoints[2]], Vector3.back);
            bones[1].Rotate(0.0f, 90f, 0.0f);
            bindposes[1] = bones[1].worldToLocalMatrix * this.transform.localToWorldMatrix;
            mesh.bindposes = bindposes;
            // Unity's Destroy takes effect at the end of the frame, so slingMarker's position is
            // still readable further down.
            UnityEngine.Object.Destroy(slingMarker);
            this.slingshot = new GameObject("slingshot");
            MeshFilter meshFilter = this.slingshot.AddComponent<MeshFilter>();
            MeshRenderer meshRenderer = this.slingshot.AddComponent<MeshRenderer>();
            meshRenderer.material = (Material)Resources.Load("Materials/MetalCab");

            msModel msModel = this.slingshot.AddComponent<msModel>();
            // msModel builds the hammer mesh from the model file; only the mesh is kept, and the
            // loader component is removed right away.
            msModel.creation(Application.dataPath + "/../libs/MODELS/slinghammer.fpm.grab/slinghammer.ms3d", "sling", this.slingshot);

            meshFilter.sharedMesh = msModel.mesh;
            UnityEngine.Object.Destroy(msModel);
            this.slingshot.transform.position = slingMarker.transform.position;
            this.slingshot.transform.LookAt(points[this.slingpoints[2]], Vector3.back);
            this.slingshot.transform.Rotate(0.0f, 90f, 0.0f);
            // Translate works in the hammer's own space after the LookAt and Rotate, so the 6 and
            // 7 offsets follow its orientation.
            this.slingshot.transform.Translate(0.0f, 6f, 7f);
            this.slingshot.layer = Utils.assign_layer(this.surface, true, false, this.reflected);
            this.slingshot.transform.parent = this.gameObject.transform;
            ((SkinnedMeshRenderer)this.slingshot.transform.GetChild(0).gameObject.GetComponent("SkinnedMeshRenderer")).material = meshRenderer.material;
            // Reparenting the joint bone under the hammer's animated grandchild makes the rubber
            // vertices weighted to bone 1 follow the hammer's animation.
            bones[1].parent = this.slingshot.transform.GetChild(0).transform.GetChild(0).transform;
            skinnedMeshRenderer.bones = bones;
            skinnedMeshRenderer.sharedMesh = mesh;

            Global.Materials.AffectMaterial(skinnedMeshRenderer.renderer, this.color, string.Empty, 1.0f, false, string.Empty, string.Empty, 2, height + 1f, 0.3f, -1);

            // before and after mark the neighbours on either side of the slingshot, and each base
            // capsule under the joint runs along its own z axis toward its mark.
            this.before = new GameObject("before");
            this.before.transform.position = points[this.slingpoints[0]];
            this.before.transform.parent = this.gameObject.transform;
            this.beforebase = new GameObject("beforebase");
            this.beforebase.transform.parent = bones[1];
            this.beforebase.transform.localPosition = Vector3.zero;
            CapsuleCollider capsuleCollider1 = this.beforebase.AddComponent<CapsuleCollider>();
            capsuleCollider1.material = pmat;
            capsuleCollider1.isTrigger = true;
            capsuleCollider1.radius = this.radius * 2f;
            capsuleCollider1.direction = 2;
            // Height equals the joint-to-neighbour distance, and the center moves half of it along
            // z, so once LookAt turns z toward the neighbour the capsule spans joint to neighbour;
            // for example, distance 40 gives height 40 and center z 20.
            capsuleCollider1.height = Vector3.Distance(this.before.transform.position, bones[1].transform.position);
            capsuleCollider1.center = new Vector3(0.0f, 0.0f, Vector3.Distance(this.before.transform.position, bones[1].transform.position) / 2f);
            this.beforebase.transform.LookAt(this.before.transform.position);
            this.beforebase.layer = Utils.assign_layer(this.surface, false, false, false);

            this.after = new GameObject("after");
            this.after.transform.position = points[this.slingpoints[2]];
            this.after.transform.parent = this.gameObject.transform;
            this.afterbase = new GameObject("afterbase");
            this.afterbase.transform.parent = bones[1];
            this.afterbase.transform.localPosition = Vector3.zero;
            CapsuleCollider capsuleCollider2 = this.afterbase.AddComponent<CapsuleCollider>();
            capsuleCollider2.material = pmat;
            capsuleCollider2.isTrigger = true;
            capsuleCollider2.radius = this.radius * 2f;
            capsuleCollider2.direction = 2;
            capsuleCollider2.height = Vector3.Distance(this.after.transform.position, bones[1].transform.position);
            capsuleCollider2.center = new Vector3(0.0f, 0.0f, Vector3.Distance(this.after.transform.position, bones[1].transform.position) / 2f);
            this.afterbase.transform.LookAt(this.after.transform.position);
            this.afterbase.layer = Utils.assign_layer(this.surface, false, false, false);

            // A third trigger capsule lies across the joint along its x axis, 16 units long.
            CapsuleCollider capsuleCollider3 = bones[1].gameObject.AddComponent<CapsuleCollider>();
            capsuleCollider3.material = pmat;
            capsuleCollider3.isTrigger = true;
            capsuleCollider3.radius = this.radius * 2f;
            capsuleCollider3.direction = 0;
            capsuleCollider3.height = 16f;
            // Moves the hammer's animated child, two levels above the joint, 5 units along its own
            // negative z.
            bones[1].parent.transform.parent.gameObject.transform.Translate(new Vector3(0.0f, 0.0f, -5f));
            this.sling();
        }
        else
        {
            MeshRenderer meshRenderer = this.gameObject.AddComponent<MeshRenderer>();
            MeshFilter meshFilter = this.gameObject.AddComponent<MeshFilter>();
            meshFilter.mesh = mesh;
            Global.Materials.AffectMaterial(meshRenderer, this.color, string.Empty, 1.0f, false, string.Empty, string.Empty, 2, height + 1f, 0.3f, -1);
        }

        // Lifts the whole rubber to the support top plus 2 plus the file offset; for example,
        // height 30 and offset 5 give a z shift of 37.
        this.transform.Translate(new Vector3(0.0f, 0.0f, (2.0f + height + (float)this.offset)));

        if (this.slingsoundstr != string.Empty)
        {
            // A sound name that is not found under SOUNDS is only logged, and SlingSound is then
            // not assigned here.
            GameObject soundObj = GameObject.Find("SOUNDS/" + this.slingsoundstr);

            if (soundObj != null)
                this.SlingSound = (AudioSource)soundObj.GetComponent("AudioSource");
            else
                Utils.U3DP_Debug(Utils.DebugType.Log, "Sound not found: " + this.slingsoundstr, 10);
        }

        // before, after and their bases are assigned only on the slingshot path, so a plain rubber
        // passes whatever those fields already held.
        FP_SRubber fp = this.gameObject.AddComponent<FP_SRubber>();
        fp.SlingshotSound = this.SlingSound;
        fp.Strength = this.strength;
        fp.before = this.before;
        fp.after = this.after;
        fp.beforebase = this.beforebase;
        fp.afterbase = this.afterbase;
    }

    /// <summary>
    /// Rotates the list left by half its count, rounded down, so 5 points become 2,3,4,0,1. It then
    /// sets slingpoint again from the flagged point's new index.
    /// </summary>
    private void shift_points(ref List<Dragpoint> dragpts, int osp)
    {
        List<Dragpoint> dragpointList = new List<Dragpoint>();
        int index1 = dragpts.Count / 2;

        for (int index2 = index1; index2 < dragpts.Count; ++index2)
            dragpointList.Add(dragpts[index2]);

        for (int index2 = 0; index2 < index1; ++index2)
            dragpointList.Add(dragpts[index2]);

        dragpts = dragpointList;

        for (int index2 = 0; index2 < dragpts.Count; ++index2)
        {
            if (this.drag[index2].sligshot)
                this.slingpoint = index2;
        }
    }

    /// <summary>
    /// Plays the hammer child's anim clip backwards at half speed, starting from its end, so it
    /// runs toward its first frame.
    /// </summary>
    private void sling()
    {
        Animation animation = this.slingshot.transform.GetChild(0).gameObject.animation;
        animation["anim"].speed = -0.5f;
        animation["anim"].time = animation["anim"].length;
        animation.Play("anim");
    }

    /// <summary>
    /// Sets world position and the path frame rotation first, then turns the leaf 90 degrees about
    /// y and 180 about z and moves it 5 along its new z. Parenting comes last and keeps that world
    /// pose; the name uses the file index, so point 0 yields leaf1.
    /// </summary>
    private void create_single_leaf(int numpoint, Vector3 position, Quaternion rotation)
    {
        GameObject leaf = new GameObject("leaf" + (numpoint + 1));
        MeshFilter meshFilter = leaf.AddComponent<MeshFilter>();
        MeshRenderer meshRenderer = leaf.AddComponent<MeshRenderer>();
        leaf.transform.position = position;
        leaf.transform.rotation = rotation;
        leaf.transform.Rotate(new Vector3(0.0f, 90f, 180f));
        leaf.transform.Translate(new Vector3(0.0f, 0.0f, 5f));
        leaf.transform.parent = this.transform;

        msModel msModel = leaf.AddComponent<msModel>();
        msModel.creation(Application.dataPath + "/../libs/MODELS/singleleaf.fpm.grab/singleleaf.ms3d", "sleaf" + (numpoint + 1), leaf);

        meshFilter.sharedMesh = msModel.mesh;
        UnityEngine.Object.Destroy(msModel);

        // Unused Set Pivot object
        SetPivot setPivot = new SetPivot(meshFilter.mesh, 0.0f, -0.5f, 0.0f, false);

        meshRenderer.material = (Material)Resources.Load("Materials/MetalCab");

        // Being a trigger, this box reports overlaps but produces no physical collision response.
        BoxCollider boxCollider = leaf.AddComponent<BoxCollider>();
        boxCollider.isTrigger = true;
        boxCollider.center = new Vector3(1.5f, 9.25f, -5f);
        boxCollider.size = new Vector3(6.5f, 37f, 10f);
    }
}
