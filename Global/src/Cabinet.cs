/*
 * Builds a pinball cabinet in the Unity scene from the sizes and settings held in Globals. Init
 * picks per-type dimensions, loads part meshes (lock bar, rails, coin door, leg, flipper button)
 * and sets their materials, keyed on Globals.machine_type 0 to 4. position_points then creates the
 * marker objects a, b, c and d under TABLE, and set_cab_points copies a and d into cab_rear_point
 * and cab_front_point. The create_*_shape methods turn those points into 2D outlines, which
 * create_cab extrudes into panels before hanging the loaded parts on the markers.
 * create_trans_woods builds the backbox frame; each step reads state written by the steps before
 * it, so the calls must run in this order.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
public class Cabinet : MonoBehaviour
{
    /// <summary>
    /// Offset used to drop the lock bar, the rails and the glass below their marker, so the glass
    /// sits one thickness under the bar.
    /// </summary>
    public float glass_tickness = 2.0f;
    /// <summary>
    /// Set per machine type by Init and stays 0 until then; every panel outline uses -cab_height as
    /// its bottom edge.
    /// </summary>
    public float cab_height = 000.0f;
    public float cab_depth = 000.0f;
    public float trans_side_width = 000.0f;
    public float trans_side_height = 000.0f;
    public float trans_top_depth = 000.0f;
    /// <summary>
    /// Depth of the step between points A and B of the side outlines and the depth of the backbox
    /// boards. It is 250 for types 0 to 3 and one wood size for type 4.
    /// </summary>
    public float cab_top_depth = 000.0f;
    /// <summary>
    /// Width of the backbox foot board. Init leaves it unset for type 4, and create_trans_woods
    /// builds no foot for that type.
    /// </summary>
    public float trans_foot_width = 000.0f;

    /// <summary>
    /// Reference markers placed by position_points. a is the rear top, b the front top, c sits
    /// cab_top_depth behind a and d sits in front of b.
    /// </summary>
    public GameObject a;
    public GameObject b;
    public GameObject c;
    public GameObject d;
    /// <summary>
    /// World-space snapshots of markers a and d taken by set_cab_points. The side outlines use
    /// their z as the horizontal coordinate and y as the vertical one, and the front outlines use
    /// x.
    /// </summary>
    public Vector3 cab_rear_point = new Vector3();
    public Vector3 cab_front_point = new Vector3();

    /// <summary>
    /// Loaded in Init and positioned in create_cab. lockdownbar2 exists only for machine type 4.
    /// </summary>
    public GameObject lockdownbar;
    public GameObject lockdownbar2;
    public GameObject railleft;
    public GameObject railright;
    public GameObject coindoor;
    public GameObject leg1;
    public GameObject leg2;
    public GameObject leg3;
    public GameObject leg4;
    public GameObject rear_inside;
    public GameObject buttonL;
    public GameObject buttonR;
    /// <summary>
    /// Kept so later methods can read mesh bounds: position_points and create_cab read mflock, and
    /// create_cab reads mflegs and mfbtn.
    /// </summary>
    public MeshFilter mflock;
    public MeshFilter mfrleft;
    public MeshFilter mfrright;
    public MeshFilter mfcd;
    public MeshFilter mflegs;
    public MeshFilter mfbtn;
    public MeshFilter mfpc;
    /// <summary>
    /// Base folder for the model files, one level above Application.dataPath. Set in Init.
    /// </summary>
    public string modelspath;
    // Use this for initialization
    void Start()
    {
    }
    /// <summary>
    /// Must run before position_points, because that method reads mflock. Each part follows the
    /// same pattern: create a tagged GameObject, choose a model path by machine type, load it
    /// through an msModel component, move its mesh into a MeshFilter, drop the loader, add a
    /// renderer and choose a material.
    /// </summary>
    public void Init()
    {
        // cab_depth is the table height plus fgh.
        cab_depth = Globals.table_height + Globals.fgh;

        // Only values 0 to 4 are handled. Any other value leaves cab_height, cab_top_depth and
        // trans_foot_width at their current values.
        switch (Globals.machine_type)
        {
            case 0://em
                cab_height = 550.0f;
                cab_top_depth = 250.0f;
                // The foot spans the table plus one wood thickness on each side, e.g. table_width
                // 500 and tr_wood_size 20 give 540.
                trans_foot_width = Globals.table_width + Globals.tr_wood_size * 2;
                break;
            case 1://modern
                cab_height = 550.0f;
                cab_top_depth = 250.0f;
                // Type 1 makes the foot narrower than the table, e.g. 500 - 80 = 420.
                trans_foot_width = Globals.table_width - 80;
                break;
            case 2://ss
                cab_height = 450.0f;
                cab_top_depth = 250.0f;
                // Type 2 makes the foot a fixed 12 units wider than the table, e.g. 512.
                trans_foot_width = Globals.table_width + 12;
                break;
            case 3://wedge
                cab_height = 500.0f;
                cab_top_depth = 250.0f;
                trans_foot_width = Globals.table_width + Globals.tr_wood_size * 2;
                break;
            case 4://ballyhoo
                cab_height = 450.0f;
                cab_top_depth = Globals.tr_wood_size;
                // Type 4 hides the translite, and create_trans_woods builds no backbox frame
                // around it.
                Globals.translite.renderer.enabled = false;
                break;
        }
        // Model paths below are relative to this folder and name a file inside a .fpm.grab
        // directory.
        modelspath = Application.dataPath + "/../libs/MODELS/";

        //lock bar

        lockdownbar = new GameObject("lockdownbar");
        lockdownbar.tag = "Cabinet";
        // Types 2 and 4 use the wood lock bar and the others the metal one. Any other type leaves
        // the path empty.
        string model = String.Empty;
        switch (Globals.machine_type)
        {
            case 0://em
                model = "lockdownbar.fpm.grab/lockdownbar.ms3d";
                break;
            case 1://modern
                model = "lockdownbar.fpm.grab/lockdownbar.ms3d";
                break;
            case 2://ss
                model = "lockdownbarwood.fpm.grab/lockdownbarwood.ms3d";
                break;
            case 3://wedge
                model = "lockdownbar.fpm.grab/lockdownbar.ms3d";
                break;
            case 4://ballyhoo
                model = "lockdownbarwood.fpm.grab/lockdownbarwood.ms3d";
                break;
        }

        // The loader fills its mesh during creation. The mesh is handed to a MeshFilter, and the
        // loader component is destroyed because it is only needed for loading.
        msModel modelLoader = lockdownbar.AddComponent<msModel>();
        modelLoader.creation(modelspath + model, "lockdownbar", lockdownbar);
        mflock = lockdownbar.AddComponent<MeshFilter>();
        mflock.mesh = modelLoader.mesh;
        UnityEngine.Object.Destroy(modelLoader);
        lockdownbar.AddComponent<MeshRenderer>();
        // The material is set before type 4 clones the bar, so the clone at the rear already
        // carries the wood rail material.
        switch (Globals.machine_type)
        {
            case 0://em
                lockdownbar.renderer.material = Resources.Load("Materials/MetalCab") as Material;
                break;
            case 1://modern
                lockdownbar.renderer.material = Resources.Load("Materials/MetalCab") as Material;
                break;
            case 2://ss
                lockdownbar.renderer.material = Resources.Load("Materials/WoodCab_rail") as Material;
                break;
            case 3://wedge
                lockdownbar.renderer.material = Resources.Load("Materials/MetalCab") as Material;
                break;
            case 4://ballyhoo
                lockdownbar.renderer.material = Resources.Load("Materials/WoodCab_rail") as Material;
                // Second lock bar for type 4 only. create_cab parents it to marker a and turns it
                // to face the other way.
                lockdownbar2 = (GameObject)Instantiate(lockdownbar);
                lockdownbar2.tag = "Cabinet";
                break;
        }

        //rails

        railleft = new GameObject("railleft");
        railright = new GameObject("railright");
        railleft.tag = "Cabinet";
        railright.tag = "Cabinet";
        model = String.Empty;
        string model1 = String.Empty;
        switch (Globals.machine_type)
        {
            case 0://em
                model = "rail-left.fpm.grab/rail-left.ms3d";
                model1 = "rail-right.fpm.grab/rail-right.ms3d";
                break;
            case 1://modern
                model = "rail-left.fpm.grab/rail-left.ms3d";
                model1 = "rail-right.fpm.grab/rail-right.ms3d";
                break;
            case 2://ss
                model = "rail-left-wood.fpm.grab/rail-left-wood.ms3d";
                model1 = "rail-right-wood.fpm.grab/rail-right-wood.ms3d";
                break;
            case 3://wedge
                model = "rail-left.fpm.grab/rail-left.ms3d";
                model1 = "rail-right.fpm.grab/rail-right.ms3d";
                break;
            case 4://ballyhoo
                model = "rail-left-wood.fpm.grab/rail-left-wood.ms3d";
                model1 = "rail-right-wood.fpm.grab/rail-right-wood.ms3d";
                break;
        }

        // Both rails need their own loader because left and right come from separate model files.
        modelLoader = railleft.AddComponent<msModel>();
        msModel rrm = railright.AddComponent<msModel>();
        modelLoader.creation(modelspath + model, "railleft", railleft);
        rrm.creation(modelspath + model1, "railright", railright);
        mfrleft = railleft.AddComponent<MeshFilter>();
        mfrright = railright.AddComponent<MeshFilter>();
        // Meshes go in through sharedMesh here, while the lock bar and coin door use mesh.
        mfrleft.sharedMesh = modelLoader.mesh;
        UnityEngine.Object.Destroy(modelLoader);
        mfrright.sharedMesh = rrm.mesh;
        UnityEngine.Object.Destroy(rrm);

        railleft.AddComponent<MeshRenderer>();
        railright.AddComponent<MeshRenderer>();
        switch (Globals.machine_type)
        {
            case 0://em
                railleft.renderer.material = Resources.Load("Materials/MetalCab") as Material;
                railright.renderer.material = Resources.Load("Materials/MetalCab") as Material;
                break;
            case 1://modern
                railleft.renderer.material = Resources.Load("Materials/MetalCab") as Material;
                railright.renderer.material = Resources.Load("Materials/MetalCab") as Material;
                break;
            case 2://ss
                railleft.renderer.material = Resources.Load("Materials/WoodCab_rail") as Material;
                railright.renderer.material = Resources.Load("Materials/WoodCab_rail") as Material;
                break;
            case 3://wedge
                railleft.renderer.material = Resources.Load("Materials/MetalCab") as Material;
                railright.renderer.material = Resources.Load("Materials/MetalCab") as Material;
                break;
            case 4://ballyhoo
                railleft.renderer.material = Resources.Load("Materials/WoodCab_rail") as Material;
                railright.renderer.material = Resources.Load("Materials/WoodCab_rail") as Material;
                break;
        }
        // Added after the mesh and renderer are in place, so Unity sizes each box to the rail
        // mesh.
        railleft.AddComponent<BoxCollider>();
        railright.AddComponent<BoxCollider>();

        //coindoor door

        coindoor = new GameObject("coindoor");
        coindoor.tag = "Cabinet";
        // Only type 1 uses the modern coin door model. Every other type uses the em model.
        switch (Globals.machine_type)
        {
            case 0://em
                model = "coindoor-em.fpm.grab/coindoor-em.ms3d";
                break;
            case 1://modern
                model = "coindoor-modern.fpm.grab/coindoor-modern.ms3d";
                break;
            case 2://ss
                model = "coindoor-em.fpm.grab/coindoor-em.ms3d";
                break;
            case 3://wedge
                model = "coindoor-em.fpm.grab/coindoor-em.ms3d";
                break;
            case 4://ballyhoo
                model = "coindoor-em.fpm.grab/coindoor-em.ms3d";
                break;
        }

        msModel cdm = coindoor.AddComponent<msModel>();
        cdm.creation(modelspath + model, "coindoor", coindoor);

        mfcd = coindoor.AddComponent<MeshFilter>();
        mfcd.mesh = cdm.mesh;
        UnityEngine.Object.Destroy(cdm);
        coindoor.AddComponent<MeshRenderer>();

        // Type 1 passes a different theme value from every other type to AffectMaterial for the
        // coin door.
        String gibtheme = String.Empty;
        switch (Globals.machine_type)
        {
            case 0://em
                gibtheme = "447";
                break;
            case 1://modern
                gibtheme = "339";
                break;
            case 2://ss
                gibtheme = "447";
                break;
            case 3://wedge
                gibtheme = "447";
                break;
            case 4://ballyhoo
                gibtheme = "447";
                break;
        }
        Global.Materials.AffectMaterial(coindoor.renderer, Color.white, "Coindoor", 1f, false, gibtheme, "", 2, 0, 0);

        //leg 1

        leg1 = new GameObject("leg1");
        leg1.tag = "Cabinet";
        switch (Globals.machine_type)
        {
            case 0://em
                model = "cabinetleg.fpm.grab/cabinetleg.ms3d";
                break;
            case 1://modern
                model = "cabinetleg.fpm.grab/cabinetleg.ms3d";
                break;
            case 2://ss
                model = "cabinetlegwood.fpm.grab/cabinetlegwood.ms3d";
                break;
            case 3://wedge
                model = "cabinetleg.fpm.grab/cabinetleg.ms3d";
                break;
            case 4://ballyhoo
                model = "cabinetlegwood.fpm.grab/cabinetlegwood.ms3d";
                break;
        }

        modelLoader = leg1.AddComponent<msModel>();
        modelLoader.creation(modelspath + model, "leg1", leg1);

        mflegs = leg1.AddComponent<MeshFilter>();
        mflegs.sharedMesh = modelLoader.mesh;
        UnityEngine.Object.Destroy(modelLoader);
        leg1.AddComponent<MeshRenderer>();
        // The wood types 2 and 4 use the leg variant of the wood material, not the rail one.
        switch (Globals.machine_type)
        {
            case 0://em
                leg1.renderer.material = Resources.Load("Materials/MetalCab") as Material;
                break;
            case 1://modern
                leg1.renderer.material = Resources.Load("Materials/MetalCab") as Material;
                break;
            case 2://ss
                leg1.renderer.material = Resources.Load("Materials/WoodCab_leg") as Material;
                break;
            case 3://wedge
                leg1.renderer.material = Resources.Load("Materials/MetalCab") as Material;
                break;
            case 4://ballyhoo
                leg1.renderer.material = Resources.Load("Materials/WoodCab_leg") as Material;
                break;
        }

        // buttons

        buttonL = new GameObject("buttonL");
        buttonL.tag = "Cabinet";
        model = "flipperbutton.fpm.grab/flipperbutton.ms3d";


        modelLoader = buttonL.AddComponent<msModel>();
        modelLoader.creation(modelspath + model, "buttonL", buttonL);

        mfbtn = buttonL.AddComponent<MeshFilter>();
        mfbtn.sharedMesh = modelLoader.mesh;
        UnityEngine.Object.Destroy(modelLoader);
        buttonL.AddComponent<MeshRenderer>();

        // Colour comes from Globals.buttoncolor, so a clone of buttonL carries the same look.
        Global.Materials.AffectMaterial(buttonL.renderer, Globals.buttoncolor, "buttonL", 1f, false, String.Empty, String.Empty, 2,0, 0);

    }
    /// <summary>
    /// Needs Init to have run, since d is placed using the lock bar mesh depth. Positions are set
    /// in world space before each parent is assigned, so parenting keeps them.
    /// </summary>
    public void position_points()
    {
        /*
         *      a
         *     / \
         *    /   b
         *   |   |
         *   c   |
         *   |   d
         *   |   |
         *   |   |
         *   |   |
         *   ....
         */

        //a
        a = new GameObject("a");
        // a sits at rear glass height rgh on the origin plane z = 0.
        a.transform.position = new Vector3(0, Globals.rgh, 0);

        //b
        b = new GameObject("b");
        // b sits at front glass height fgh, one table_height forward of a.
        b.transform.position = new Vector3(0, Globals.fgh, Globals.table_height);
        b.transform.parent = a.transform;

        //c
        c = new GameObject("c");
        c.transform.position = new Vector3(0, Globals.rgh, 0);
        c.transform.parent = a.transform;
        // a is attached to TABLE only after b and c are its children, so the whole group keeps its
        // world positions and then follows TABLE.
        a.transform.parent = GameObject.Find("TABLE").transform;
        // Moves c back along its own z by the top step depth, e.g. 250 for types 0 to 3.
        c.transform.Translate(new Vector3(0, 0, -cab_top_depth));

        //d
        d = new GameObject("d");
        d.transform.position = new Vector3(0, Globals.fgh, Globals.table_height);
        d.transform.parent = b.transform;
        // Pushes d forward past b by the lock bar depth less half a wood size, e.g. mesh depth 60
        // and tr_wood_size 20 give 50. d is therefore the front edge of the lock bar.
        d.transform.Translate(new Vector3(0, 0, mflock.mesh.bounds.size.z - Globals.tr_wood_size / 2));


    }
    /// <summary>
    /// Call after position_points. The values are copies, so moving a or d later does not change
    /// the outlines built from them.
    /// </summary>
    public void set_cab_points()
    {
        cab_rear_point = a.transform.position;
        cab_front_point = d.transform.position;
    }
    /// <summary>
    /// Five-point side outline in the (z, y) plane. Example with rear point (z 0, y 400),
    /// cab_top_depth 250, cab_height 550 and front point (z 1200, y 300): (0,400), (-250,400),
    /// (-250,-550), (1200,-550), (1200,300).
    /// </summary>
    public List<Vector2> create_cab_side_shape()
    {
        /*
         *      A
         *     / \
         *    B   |
         *    |   |
         *    |   E
         *    |   |
         *    |   |
         *    |   |
         *    |   |
         *    |____|
         *    C    D
         */
        List<Vector2> shape = new List<Vector2>();
        shape.Add(new Vector2((cab_rear_point).z, (cab_rear_point).y)); //A
        // B keeps A's height and steps back by cab_top_depth, forming the flat top behind the
        // backglass.
        shape.Add(new Vector2((cab_rear_point - (new Vector3(0, 0, cab_top_depth))).z, (cab_rear_point).y)); //B
        shape.Add(new Vector2((cab_rear_point - (new Vector3(0, 0, cab_top_depth))).z, -cab_height));//C
        shape.Add(new Vector2((cab_front_point).z, -cab_height));//D
        shape.Add(new Vector2((cab_front_point).z, (cab_front_point).y));//E
        return shape;
    }
    /// <summary>
    /// Type 4 variant with no top step: the rear edge drops straight from A, so only four points.
    /// Using the example above: (0,400), (0,-550), (1200,-550), (1200,300).
    /// </summary>
    public List<Vector2> create_cab_side_ballyhoo_shape()
    {
        /*
         *      A
         *      |
         *      |
         *      B
         *      |
         *      |
         *      |
         *      |
         *      |____
         *      C    D
         */
        List<Vector2> shape = new List<Vector2>();
        shape.Add(new Vector2((cab_rear_point).z, (cab_rear_point).y)); //A
        shape.Add(new Vector2((cab_rear_point).z, -cab_height));
        shape.Add(new Vector2((cab_front_point).z, -cab_height));//D
        shape.Add(new Vector2((cab_front_point).z, (cab_front_point).y));//E
        return shape;
    }
    /// <summary>
    /// Like the side outline but with an extra point back under A, so the bottom runs from C
    /// forward to the rear point and then on to the front, giving six points.
    /// </summary>
    public List<Vector2> create_cab_inside_shape()
    {
        /*
         *     A
         *     |\
         *     | B
         *     | |
         *     | E
         *     | |
         *     | |
         *     | |
         *     | |
         *     | |_
         *     C   D
         */
        List<Vector2> shape = new List<Vector2>();
        shape.Add(new Vector2((cab_rear_point).z, (cab_rear_point).y)); //A
        shape.Add(new Vector2((cab_rear_point - (new Vector3(0, 0, cab_top_depth))).z, (cab_rear_point).y)); //B
        shape.Add(new Vector2((cab_rear_point - (new Vector3(0, 0, cab_top_depth))).z, -cab_height));//C
        // Lies on the bottom line between C and the front corner, e.g. (0,-550) in the side
        // example.
        shape.Add(new Vector2((cab_rear_point).z, -cab_height));//D
        shape.Add(new Vector2((cab_front_point).z, -cab_height));//D
        shape.Add(new Vector2((cab_front_point).z, (cab_front_point).y));//E
        return shape;
    }
    /// <summary>
    /// Front panel outline across the cabinet width in (x, y). It spans one wood size past each
    /// table edge, from the front top height down to -cab_height. Example: x 0, table_width 500,
    /// tr_wood_size 20 gives x from -20 to 520.
    /// </summary>
    public List<Vector2> create_cab_front_shape()
    {
        /*
         *    
         *    A-------B
         *    |       |
         *    |       |
         *    |       |
         *    |       |
         *    |       |
         *    |       |
         *    |       |
         *    |_______|
         *    D       C
         */
        List<Vector2> shape = new List<Vector2>();
        shape.Add(new Vector2(cab_front_point.x - Globals.tr_wood_size, (cab_front_point).y));///A
        shape.Add(new Vector2(cab_front_point.x - Globals.tr_wood_size, -cab_height));//D
        shape.Add(new Vector2(cab_front_point.x + Globals.table_width + Globals.tr_wood_size, -cab_height));//C
        shape.Add(new Vector2(cab_front_point.x + Globals.table_width + Globals.tr_wood_size, (cab_front_point).y));//B
        return shape;
    }
    /// <summary>
    /// Same width as the front panel but only the upper half of the cabinet height, from 0 down to
    /// -cab_height/2. Example: 550 gives -275.
    /// </summary>
    public List<Vector2> create_cab_front_inside_shape()
    {
        /*
         *    
         *    
         *    _________
         *    A       B
         *    |       |
         *    |       |
         *    |       |
         *    |_______|
         *    D       C
         */
        List<Vector2> shape = new List<Vector2>();
        shape.Add(new Vector2(cab_front_point.x - Globals.tr_wood_size, 0));///A
        shape.Add(new Vector2(cab_front_point.x - Globals.tr_wood_size, -cab_height / 2));//D
        shape.Add(new Vector2(cab_front_point.x + Globals.table_width + Globals.tr_wood_size, -cab_height / 2));//C
        shape.Add(new Vector2(cab_front_point.x + Globals.table_width + Globals.tr_wood_size, 0));//B
        return shape;
    }
    /// <summary>
    /// Rear inner panel, as wide as the front panel and running from y 0 up to the rear glass
    /// height rgh.
    /// </summary>
    public List<Vector2> create_cab_rear_inside_shape()
    {
        /*
         *  A________B
         *  |        |
         *  |        |
         *  |        |
         *  |        |
         *  |        |
         *  |        |
         *  |        |
         *  |        |
         *  |________|
         *  D        C
         */
        List<Vector2> shape = new List<Vector2>();
        shape.Add(new Vector2(cab_front_point.x - Globals.tr_wood_size, Globals.rgh));///A
        shape.Add(new Vector2(cab_front_point.x - Globals.tr_wood_size, 0));//D
        shape.Add(new Vector2(cab_front_point.x + Globals.table_width + Globals.tr_wood_size, 0));//C
        shape.Add(new Vector2(cab_front_point.x + Globals.table_width + Globals.tr_wood_size, Globals.rgh));//B
        return shape;
    }
    /// <summary>
    /// Glass rectangle centred on x 0, half-width w, and as long as the straight distance from
    /// marker a to marker b. Example: table_width 500 and tr_wood_size 20 give w 260; a (0,400,0)
    /// and b (0,300,1000) give a length of about 1005.
    /// </summary>
    public List<Vector2> create_front_glass_shape()
    {
        /*
         *    
         *    
         *    ____A____B_
         *    |        |
         *    |        |
         *    |        |
         *    |        |
         *    |        |
         *    |        |
         *    |________|
         *    D        C
         */
        List<Vector2> shape = new List<Vector2>();
        float dist = Vector3.Distance(a.transform.position, b.transform.position);
        float w = (Globals.table_width + Globals.tr_wood_size) * 0.5f;
        shape.Add(new Vector2(-w, 0));//A
        shape.Add(new Vector2(-w, dist));//D
        shape.Add(new Vector2(w, dist));//C
        shape.Add(new Vector2(w, 0));//B
        return shape;
    }
    /// <summary>
    /// One UV per point of create_front_glass_shape, in that list order. (-w,0) maps to (1,1),
    /// (-w,dist) to (1,0), (w,dist) to (0,0) and (w,0) to (0,1), so the texture is flipped on both
    /// axes relative to the outline.
    /// </summary>
    public List<Vector2> create_front_glass_uvs()
    {
        List<Vector2> uvs = new List<Vector2>();
        uvs.Add(new Vector2(1, 1));//A
        uvs.Add(new Vector2(1, 0)); //B
        uvs.Add(new Vector2(0, 0)); //C
        uvs.Add(new Vector2(0, 1)); //D
        return uvs;
    }
    /// <summary>
    /// Backbox side outline: a vertical back edge of theight less one wood size, a bottom as deep
    /// as cab_top_depth, and a top six wood sizes deeper. Example: theight 600, wood 20, depth 250
    /// give (0,580), (0,0), (250,0), (370,580).
    /// </summary>
    public List<Vector2> create_trans_side_shape()
    {
        /*
         *    A_________B
         *    |         \
         *    |          \
         *    |           \
         *    |            \
         *    |            |
         *    |            |
         *    |            |
         *    |_____________
         *    D             C
         */
        List<Vector2> shape = new List<Vector2>();
        shape.Add(new Vector2(0, Globals.theight - Globals.tr_wood_size)); //A
        shape.Add(new Vector2(0, 0));//D
        shape.Add(new Vector2(cab_top_depth, 0)); //C
        shape.Add(new Vector2(cab_top_depth + Globals.tr_wood_size * 6, Globals.theight - Globals.tr_wood_size)); //B
        return shape;
    }

    /// <summary>
    /// Needs Init, position_points and set_cab_points first. Side and front panels hang under this
    /// transform, inner front and rear panels under b and a, and the loaded parts under d, b and
    /// the front panel. The four side panels stack along z: left side at -tr_wood_size, left inside
    /// at 0, right inside at table_width, and right side at table_width + tr_wood_size.
    /// </summary>
    public void create_cab()
    {
        //left side

        //inside
        GameObject left_inside = new GameObject("left_inside");
        MeshFilter left_inside_mesh_filter = left_inside.AddComponent<MeshFilter>();
        // Type 4 uses the ballyhoo outline for the inner panels too. Other types use the inside
        // outline with its extra bottom point.
        left_inside_mesh_filter.mesh = (Globals.machine_type == 4) ? Utils.CreateMesh2Extrude(create_cab_side_ballyhoo_shape().ToArray(), true, false) : Utils.CreateMesh2Extrude(create_cab_inside_shape().ToArray(), true, false);
        Utils.doUV(left_inside_mesh_filter.mesh, 1, 1);
        // The left inner panel is the only inner side whose winding and normals are flipped, so it
        // faces the opposite way from the right inner panel built from the same outline.
        Utils.invert_winding(left_inside_mesh_filter.mesh);
        Utils.InvertNormals(left_inside_mesh_filter.mesh);
        left_inside.AddComponent<MeshRenderer>();
        left_inside.renderer.material = Globals.cab_material;
        left_inside.layer = Utils.assign_layer(String.Empty, true, false, true);
        left_inside.AddComponent<BoxCollider>();
        left_inside.transform.parent = this.transform;


        //side
        GameObject left_side = new GameObject("left_side");
        left_side.tag = "Cabinet";
        MeshFilter lfm = left_side.AddComponent<MeshFilter>();
        lfm.mesh = (Globals.machine_type == 4) ? Utils.CreateMesh2Extrude(create_cab_side_ballyhoo_shape().ToArray(), true, false) : Utils.CreateMesh2Extrude(create_cab_side_shape().ToArray(), true, false);

        left_side.AddComponent<MeshRenderer>();
        left_side.renderer.material = Globals.cab_material;

        // With a cabinet texture, each side shows one horizontal band of the image: scale y 0.34
        // with offset 0.333 selects the middle third for the left, and offset 0.666 the top third
        // for the right. Without a texture, plain UVs and cabcolor are used.
        if (Globals.cabinet_tex != String.Empty)
        {
            Utils.doUVtex(lfm.mesh);
            Utils.rotateUV2(lfm.mesh, 180);
            left_side.renderer.material.mainTexture = (Texture)Utils.set_texture(Globals.cabinet_tex);
            left_side.renderer.material.color = Globals.cabcolor;
            left_side.renderer.material.mainTextureScale = new Vector2(1,0.34f);
            left_side.renderer.material.mainTextureOffset = new Vector2(0, 0.333f);
        }
        else
        {
            Utils.doUV(lfm.mesh, 1, 1);
            left_side.renderer.material.color = Globals.cabcolor;
        }

        // The outer side sits one wood thickness outside the inner panel, e.g. at z -20 for
        // tr_wood_size 20.
        left_side.transform.Translate(new Vector3(0, 0, -Globals.tr_wood_size));
        left_side.transform.parent = this.transform;

        //right side

        //inside
        GameObject right_inside = new GameObject("right_inside");
        MeshFilter right_inside_mesh_filter = right_inside.AddComponent<MeshFilter>();
        right_inside_mesh_filter.mesh = (Globals.machine_type == 4) ? Utils.CreateMesh2Extrude(create_cab_side_ballyhoo_shape().ToArray(), true, false) : Utils.CreateMesh2Extrude(create_cab_inside_shape().ToArray(), true, false);
        Utils.doUV(right_inside_mesh_filter.mesh, 1, 1);
        right_inside.AddComponent<MeshRenderer>();
        right_inside.renderer.material = Globals.cab_material;
        // Moved by the table width so it faces the left inner panel across the playfield, e.g. z
        // 500.
        right_inside.transform.Translate(new Vector3(0, 0, Globals.table_width));
        right_inside.AddComponent<BoxCollider>();
        right_inside.transform.parent = this.transform;
        right_inside.layer = Utils.assign_layer(String.Empty, true, false, true);

        //side

        GameObject right_side = new GameObject("right_side");
        right_side.tag = "Cabinet";
        MeshFilter rfm = right_side.AddComponent<MeshFilter>();
        rfm.mesh = (Globals.machine_type == 4) ? Utils.CreateMesh2Extrude(create_cab_side_ballyhoo_shape().ToArray(), true, false) : Utils.CreateMesh2Extrude(create_cab_side_shape().ToArray(), true, false);
        // Flipped so the right outer face points the opposite way from the left one.
        Utils.invert_winding(rfm.mesh);
        Utils.InvertNormals(rfm.mesh);
        right_side.AddComponent<MeshRenderer>();
        right_side.renderer.material = Globals.cab_material;

        if (Globals.cabinet_tex != String.Empty)
        {
            Utils.doUVtex(rfm.mesh);
            Utils.rotateUV(rfm.mesh, 180);
            right_side.renderer.material.mainTexture = (Texture)Utils.set_texture(Globals.cabinet_tex);
            right_side.renderer.material.color = Globals.cabcolor;
            right_side.renderer.material.mainTextureScale = new Vector2(1, 0.34f);
            right_side.renderer.material.mainTextureOffset = new Vector2(0, 0.666f);
        }
        else
        {
            Utils.doUV(rfm.mesh, 1, 1);
            right_side.renderer.material.color = Globals.cabcolor;
        }

        right_side.transform.Translate(new Vector3(0, 0, Globals.table_width + Globals.tr_wood_size));
        right_side.transform.parent = this.transform;

        //front

        GameObject front = new GameObject("front");
        front.tag = "Cabinet";
        MeshFilter frm = front.AddComponent<MeshFilter>();
        frm.mesh = Utils.CreateMesh2Extrude(create_cab_front_shape().ToArray(), true, false);

        Utils.invert_winding(frm.mesh);
        Utils.InvertNormals(frm.mesh);
        front.AddComponent<MeshRenderer>();
        front.renderer.material = Globals.cab_material;
        // The front takes the right half of the bottom third of the cabinet texture (scale 0.5 by
        // 0.333, offset 0.5 and 0) and is tinted white instead of cabcolor.
        if (Globals.cabinet_tex != String.Empty)
        {
            Utils.doUVtex(frm.mesh);
            Utils.rotateUV(frm.mesh, 180);
            front.renderer.material.mainTexture = (Texture)Utils.set_texture(Globals.cabinet_tex);
            front.renderer.material.color =Color.white;
            front.renderer.material.mainTextureScale = new Vector2(0.5f, 0.333f);
            front.renderer.material.mainTextureOffset = new Vector2(0.5f,0);
        }
        else
        {
            Utils.doUV(frm.mesh, 1, 1);
            front.renderer.material.color = Globals.cabcolor;
        }

        front.transform.parent = this.transform;
        // Placed at the front marker's z and the table width, then turned 90 degrees so its
        // x-based outline runs across the cabinet front.
        front.transform.localPosition = new Vector3((cab_front_point).z, 0, Globals.table_width);
        front.transform.Rotate(new Vector3(0, 90, 0));


        //front inside
        GameObject front_inside = new GameObject("front_inside");
        MeshFilter front_inside_mesh_filter = front_inside.AddComponent<MeshFilter>();
        front_inside_mesh_filter.mesh = Utils.CreateMesh2Extrude(create_cab_front_inside_shape().ToArray(), true, false);
        Utils.doUV(front_inside_mesh_filter.mesh, 1, 1);
        front_inside.AddComponent<MeshRenderer>();
        front_inside.renderer.material = Globals.cab_material;
        // Follows marker b, shifted back by the table width and raised 5 units, with no rotation
        // of its own.
        front_inside.transform.parent = b.transform;
        front_inside.transform.localPosition = new Vector3(-Globals.table_width, 5, 0);
        front_inside.transform.localRotation = Quaternion.identity;
        front_inside.AddComponent<BoxCollider>();
        front_inside.layer = Utils.assign_layer(String.Empty, true, false, true);

        //rear inside
        rear_inside = new GameObject("rear_inside");
        MeshFilter rear_inside_mesh_filter = rear_inside.AddComponent<MeshFilter>();
        rear_inside_mesh_filter.mesh = Utils.CreateMesh2Extrude(create_cab_rear_inside_shape().ToArray(), true, false);
        Utils.doUV(rear_inside_mesh_filter.mesh, 1, 1);
        Utils.invert_winding(rear_inside_mesh_filter.mesh);
        Utils.InvertNormals(rear_inside_mesh_filter.mesh);
        rear_inside.AddComponent<MeshRenderer>();
        rear_inside.renderer.material = Globals.cab_material;
        // Hangs under marker a, so it moves with the rear top point. Its world rotation is reset
        // to identity.
        rear_inside.transform.parent = a.transform;
        rear_inside.transform.localPosition = new Vector3(-Globals.table_width, 0, 0);
        rear_inside.transform.rotation = Quaternion.identity;
        rear_inside.AddComponent<BoxCollider>();
        rear_inside.layer = Utils.assign_layer(String.Empty, true, false, true);

        //glass, part of lockbar

        GameObject front_glass = new GameObject("front_glass");
        MeshFilter fg = front_glass.AddComponent<MeshFilter>();
        // Built from the glass outline with explicit UVs, passing different flags from the solid
        // panels.
        fg.mesh = Utils.CreateMesh2Extrude(create_front_glass_shape().ToArray(), false, true, create_front_glass_uvs().ToArray());
        front_glass.AddComponent<MeshRenderer>();
        
        TangentSolver.Solve(fg.mesh);

        front_glass.renderer.material = Resources.Load("Materials/Reflection") as Material;
        Reflection r = (Reflection)front_glass.AddComponent("Reflection");
        // Mask holds bit 0 plus bits 8 to 19, i.e. 1 + (2^20 - 2^8) = 1048321. The & 31 keeps each
        // shift inside 0 to 31. The glass itself goes on layer 21, which is outside this mask.
        r.m_ReflectLayers = 1;
        for (int i = 8; i <= 19; i++)
        {
            r.m_ReflectLayers |= (1 << (i & 31));
        }

        // Attached to the lock bar so it moves with it. It is flipped 180 degrees about x, then
        // pushed down by glass_tickness and back along its flipped z. Example distance: a–b 1005,
        // lock bar depth 60 and wood 20 give -1045.
        front_glass.transform.parent = lockdownbar.transform;

        front_glass.transform.localEulerAngles = new Vector3(180, 0, 0);
        front_glass.transform.Translate(new Vector3(0, -glass_tickness, -Vector3.Distance(a.transform.position, b.transform.position) - mflock.mesh.bounds.size.z + Globals.tr_wood_size));
        front_glass.AddComponent<BoxCollider>();
        front_glass.layer = 21;


        // The lock bar's x scale stretches the mesh to 1.02 times the table width plus two wood
        // sizes, e.g. (510 + 40) / 100 = 5.5 for a mesh 100 wide. It is centred at -table_width/2
        // under d.
        lockdownbar.transform.parent = d.transform;
        lockdownbar.transform.localScale = new Vector3((Globals.table_width * 1.02f + Globals.tr_wood_size * 2) / mflock.mesh.bounds.size.x, 1, 1);
        lockdownbar.transform.localPosition = new Vector3(-Globals.table_width / 2, -glass_tickness, 0);
        // Tilted about x by the angle between the d-to-a direction and its forward axis, so it
        // lies along the slope. Vector3.Angle returns 0 to 180, with no sign.
        lockdownbar.transform.Rotate(new Vector3(-Vector3.Angle(a.transform.position - d.transform.position, lockdownbar.transform.forward), 0, 0));


        if (Globals.machine_type == 4)//ballyhoo
        {
            lockdownbar2.transform.parent = a.transform;
            lockdownbar2.name = "lockdownbar2";
            lockdownbar2.transform.localPosition = new Vector3(-Globals.table_width / 2, -glass_tickness, 0);
            // The rear bar for type 4 uses 180 minus the same angle and a 180 degree roll, so it
            // mirrors the front bar at marker a.
            lockdownbar2.transform.Rotate(new Vector3(180 - Vector3.Angle(a.transform.position - d.transform.position, lockdownbar2.transform.forward), 0, 180));

        }

        // Runs after the lock bar's x stretch because the glass inherits it as a child, while its
        // outline already has full width from table_width.
        Utils.SetGlobalScale(front_glass, Vector3.one);


        //rails

        MeshFilter railFilter = (MeshFilter)railleft.GetComponent("MeshFilter");

        railleft.transform.parent = d.transform;
        // Each rail is scaled along z so its mesh length equals the a-to-d distance, e.g. 1100 /
        // 200 gives 5.5. The rails are placed one unit outside the wood border on their side of
        // the table.
        railleft.transform.localScale = new Vector3(1, 1, Vector3.Distance(a.transform.position, d.transform.position) / railFilter.mesh.bounds.size.z);
        railleft.transform.localPosition = new Vector3(Globals.tr_wood_size + 1, -glass_tickness, 0);
        railleft.transform.Rotate(new Vector3(-Vector3.Angle(a.transform.position - d.transform.position, railleft.transform.forward), 0, 0));
        railFilter = (MeshFilter)railright.GetComponent("MeshFilter");
        railright.transform.parent = d.transform;
        railright.transform.localScale = new Vector3(1, 1, Vector3.Distance(a.transform.position, d.transform.position) / railFilter.mesh.bounds.size.z);
        railright.transform.localPosition = new Vector3(-Globals.table_width - Globals.tr_wood_size - 1, -glass_tickness, 0);
        railright.transform.Rotate(new Vector3(-Vector3.Angle(a.transform.position - d.transform.position, railright.transform.forward), 0, 0));

        MeshFilter coindoorf = (MeshFilter)coindoor.GetComponent("MeshFilter");
        coindoor.transform.parent = front.transform;
        // The coin door is centred across the front and halfway down the front face. Example:
        // cab_height 550 and front y 300 give (-550 + 300) / 2 = -125. It is pushed out by half
        // its depth.
        coindoor.transform.localPosition = new Vector3(Globals.table_width / 2, (-cab_height + (cab_front_point).y) / 2, coindoorf.mesh.bounds.size.z / 2);
        coindoor.transform.localEulerAngles = new Vector3(180, 0, 0);

        leg1.transform.parent = front.transform;
        // The leg drops half its height below the cabinet bottom and is raised 150. Example:
        // cab_height 550 and leg height 400 give -550 - 200 + 150 = -600.
        leg1.transform.localPosition = new Vector3(Globals.table_width + Globals.tr_wood_size, -cab_height - mflegs.mesh.bounds.size.y / 2 + 150, 0);
        leg1.transform.localEulerAngles = new Vector3(180, 0, 0);
        // Clones are made after leg1 is placed so they copy its material and rotation. Each rear
        // leg is a child of the front leg on its side and is offset by the cabinet depth.
        GameObject leg2 = (GameObject)Instantiate(leg1);
        leg2.name = "leg2";
        leg2.transform.parent = front.transform;
        leg2.transform.localPosition = new Vector3(-Globals.tr_wood_size, -cab_height - mflegs.mesh.bounds.size.y / 2 + 150, 0);
        leg2.transform.localEulerAngles = new Vector3(180, -90, 0);
        GameObject leg3 = (GameObject)Instantiate(leg2);
        leg3.name = "leg3";
        leg3.transform.parent = leg2.transform;
        // For types other than 4 the depth is the c-to-d distance less half the leg depth. Type 4
        // has no top step and uses the full a-to-d distance.
        leg3.transform.localPosition = Globals.machine_type != 4 ? new Vector3(-Vector3.Distance(c.transform.position, d.transform.position) + (mflegs.mesh.bounds.size.z / 2), 0, 0) : new Vector3(-Vector3.Distance(a.transform.position, d.transform.position), 0, 0);
        GameObject leg4 = (GameObject)Instantiate(leg1);
        leg4.name = "leg4";
        leg4.transform.parent = leg1.transform;
        leg4.transform.localPosition = Globals.machine_type != 4 ? new Vector3(0, 0, Vector3.Distance(c.transform.position, d.transform.position) - (mflegs.mesh.bounds.size.z / 2)) : new Vector3(0, 0, Vector3.Distance(a.transform.position, d.transform.position));
        // Turned 180 degrees so the rear leg faces the opposite way from leg1.
        leg4.transform.Rotate(new Vector3(0, 180, 0));
      
        buttonL.transform.parent = b.transform;
        // The left button sits just outside the left wood border under b, overlapping by 4 units,
        // and drops by its own height and depth.
        buttonL.transform.localPosition = new Vector3(Globals.tr_wood_size + mfbtn.mesh.bounds.size.x - 4, -mfbtn.mesh.bounds.size.y, -mfbtn.mesh.bounds.size.z);
        buttonR = (GameObject)Instantiate(buttonL);
        buttonR.name = "buttonR";
        buttonR.transform.parent = b.transform;
        // The right button is a 180-degree turned clone, mirrored past the table width and the
        // right wood border.
        buttonR.transform.Rotate(new Vector3(0, 180, 0));
        buttonR.transform.localPosition = new Vector3(-Globals.table_width - Globals.tr_wood_size - mfbtn.mesh.bounds.size.x + 4, -mfbtn.mesh.bounds.size.y, -mfbtn.mesh.bounds.size.z);
    }

    /// <summary>
    /// Needs marker a from position_points. All boards hang under one pivot at rear height rgh that
    /// is finally attached to TABLE. For type 4 every part is skipped, the cap is destroyed, and
    /// the pivot keeps no parent.
    /// </summary>
    public void create_trans_woods()
    {
        //translite trams

        GameObject wood_pivot = new GameObject("trans_pivot");
        // Pivot x is one wood size and z is a's z, so the boards' local offsets are measured from
        // the rear top of the cabinet.
        wood_pivot.transform.position = new Vector3(Globals.tr_wood_size, Globals.rgh, a.transform.position.z);

        //cabinet top cap
        GameObject cab_top_cap = GameObject.CreatePrimitive(PrimitiveType.Cube); cab_top_cap.tag = "Cabinet";
        // A primitive cube is 1 unit on each side, so localScale gives the size directly: e.g. 540
        // wide, 4 tall and 250 deep for table 500 and wood 20.
        if (Globals.machine_type != 4)
        {
            cab_top_cap.name = "cab_top_cap";
            cab_top_cap.transform.parent = wood_pivot.transform;
            cab_top_cap.transform.localScale = new Vector3((Globals.table_width + Globals.tr_wood_size * 2), 4, cab_top_depth);
            cab_top_cap.transform.localPosition = new Vector3(-(Globals.table_width / 2) - Globals.tr_wood_size, -4 / 2, -cab_top_depth / 2 - Globals.tr_wood_size);
            cab_top_cap.renderer.material = Globals.cab_material;
            // The collider created with the primitive is removed. The same is done for each
            // backbox cube below.
            Destroy(cab_top_cap.GetComponent("BoxCollider"));
        }
        else
        {
            Destroy(cab_top_cap);
        }

        //trans foot
        GameObject trans_foot = null;
        if (Globals.machine_type != 4)
        {
            trans_foot = GameObject.CreatePrimitive(PrimitiveType.Cube); trans_foot.tag = "Cabinet";
            trans_foot.name = "trans_foot";
            trans_foot.transform.parent = wood_pivot.transform;
            // The foot is two thirds of the top depth, e.g. 250 / 3 * 2 ≈ 166.7, and one wood size
            // tall, with its centre at half a wood size.
            trans_foot.transform.localScale = new Vector3(trans_foot_width, Globals.tr_wood_size, cab_top_depth / 3 * 2);
            trans_foot.transform.localPosition = new Vector3(-(Globals.table_width / 2) - Globals.tr_wood_size, Globals.tr_wood_size / 2, -cab_top_depth / 2);
            trans_foot.renderer.material = Globals.cab_material;
            Destroy(trans_foot.GetComponent("BoxCollider"));
        }
        GameObject trans_bottom = null;
        if (Globals.machine_type != 4)
        {
            //trans bottom
            trans_bottom = GameObject.CreatePrimitive(PrimitiveType.Cube); trans_bottom.tag = "Cabinet";
            trans_bottom.name = "trans_bottom";
            trans_bottom.transform.parent = wood_pivot.transform;
            // Sized from the translite width twidth, not the table width.
            trans_bottom.transform.localScale = new Vector3(Globals.twidth + Globals.tr_wood_size * 2, Globals.tr_wood_size, cab_top_depth);
            // The centre at 1.5 wood sizes puts this board on top of the foot, whose top is at one
            // wood size. The board's own top is at two wood sizes.
            trans_bottom.transform.localPosition = new Vector3(-(Globals.table_width / 2) - Globals.tr_wood_size, (Globals.tr_wood_size * 3) / 2, -cab_top_depth / 2);
            trans_bottom.renderer.material = Globals.cab_material;
            Destroy(trans_bottom.GetComponent("BoxCollider"));
        }
        if (Globals.machine_type != 4)
        {
            //trans top
            GameObject trans_top = GameObject.CreatePrimitive(PrimitiveType.Cube); trans_top.tag = "Cabinet";
        
            trans_top.name = "trans_top"; trans_top.transform.parent = wood_pivot.transform;


            // Type 3 makes the top six wood sizes wider. The depth of cab_top_depth plus six wood
            // sizes matches the long top edge of the side outline.
            trans_top.transform.localScale = new Vector3((Globals.machine_type == 3) ? Globals.twidth + Globals.tr_wood_size * 8 : Globals.twidth + Globals.tr_wood_size * 2, Globals.tr_wood_size, cab_top_depth + Globals.tr_wood_size * 6);

            // Raised by theight above the bottom board and shifted three wood sizes, half the
            // extra depth, to centre it over the slanted sides.
            trans_top.transform.localPosition = new Vector3(-(Globals.table_width / 2) - Globals.tr_wood_size, (Globals.tr_wood_size * 3) / 2 + Globals.theight, -cab_top_depth / 2 + Globals.tr_wood_size * 3);
            trans_top.renderer.material = Globals.cab_material;
            Destroy(trans_top.GetComponent("BoxCollider"));
        }
        GameObject trans_left_side = null;
        if(Globals.machine_type != 4){
        //left side
        trans_left_side = new GameObject("trans_left_side");
        trans_left_side.tag = "Cabinet";
        MeshFilter lfm = trans_left_side.AddComponent<MeshFilter>();
        lfm.mesh = Utils.CreateMesh2Extrude(create_trans_side_shape().ToArray(), true, false);

        trans_left_side.AddComponent<MeshRenderer>();
        trans_left_side.renderer.material = Globals.cab_material;

        if (Globals.cabinet_tex != String.Empty)
        {
            Utils.doUVtex(lfm.mesh);
            // Both UV rotations are applied in turn to turn the texture for this side. It uses
            // half the width and 0.18 of the height of the cabinet texture.
            Utils.rotateUV2(lfm.mesh, 180);
            Utils.rotateUV(lfm.mesh, -90);
            trans_left_side.renderer.material.mainTexture = (Texture)Utils.set_texture(Globals.cabinet_tex);
            trans_left_side.renderer.material.color = Color.white;
            trans_left_side.renderer.material.mainTextureScale = new Vector2(0.5f, 0.18f);
        }
        else
        {
            trans_left_side.renderer.material = Globals.cab_material;
        }




		trans_left_side.transform.parent = wood_pivot.transform;
		// Offset by half the difference between translite and table width, e.g. (560 - 500) / 2 =
		// 30. Set at two wood sizes high to rest on the bottom board.
		trans_left_side.transform.localPosition = new Vector3(((Globals.twidth - Globals.table_width) / 2), Globals.tr_wood_size * 2, -cab_top_depth);
		trans_left_side.transform.Rotate(new Vector3(0, 270, 0));

        // For type 3 the mesh is reshaped after placement by shifting two vertices by three wood
        // sizes.
        if (Globals.machine_type == 3)
                   lfm.mesh = move_vertex_wedge_side(lfm.mesh, -Globals.tr_wood_size * 3, false);
         }


        //left inside
        GameObject trans_left_inside=null;
        // Declared outside the block because the border code below reads lfm1 as its extrusion
        // source.
        MeshFilter lfm1=null;

        if (Globals.machine_type != 4){
         trans_left_inside = new GameObject("trans_left_inside");
        trans_left_inside.tag = "Cabinet";
        lfm1 = trans_left_inside.AddComponent<MeshFilter>();
        lfm1.mesh = Utils.CreateMesh2Extrude(create_trans_side_shape().ToArray(), true, false);
        // Flipped winding faces this copy the other way. It hangs under the side panel, one wood
        // size plus 1 unit away.
        Utils.invert_winding(lfm1.mesh); 

        trans_left_inside.AddComponent<MeshRenderer>();
        trans_left_inside.renderer.material = Globals.cab_material;

        trans_left_inside.transform.parent = trans_left_side.transform;
        trans_left_inside.transform.localPosition = new Vector3(0, 0, Globals.tr_wood_size + 1);
        trans_left_inside.transform.Rotate(new Vector3(0, 270, 0));
         }



        GameObject trans_left_side_border=null;
        if (Globals.machine_type != 4)
        {
            trans_left_side_border = new GameObject("trans_left_side_border");
            trans_left_side_border.tag = "Cabinet";

            MeshFilter trans_left_side_border_mesh_filter = trans_left_side_border.AddComponent<MeshFilter>();
            trans_left_side_border_mesh_filter.mesh = Utils.CreateMesh2Extrude(create_trans_side_shape().ToArray(), true, false);
            // The UVs are applied to lfm1, the source mesh for the extrusion, not to the border's
            // own mesh.
            Utils.doUV(lfm1.mesh, 1, 1);

            Matrix4x4[] matrix_array = new Matrix4x4[2];
            Matrix4x4 world_to_local = this.transform.worldToLocalMatrix;

            // LookRotation toward +z with up +y is the identity rotation, so each matrix is only a
            // translation combined with this object's world-to-local transform.
            Quaternion rot = Quaternion.LookRotation(new Vector3(0, 0, 1), Vector3.up);

            matrix_array[0] = world_to_local * Matrix4x4.TRS(new Vector3(0, 0, 0), rot, Vector3.one);
            // The two matrices differ by one wood size plus 1 along z, the same gap that separates
            // the side from its inner panel, so the extruded border spans that gap.
            matrix_array[1] = world_to_local * Matrix4x4.TRS(new Vector3(0, 0, Globals.tr_wood_size + 1), rot, Vector3.one);


            // Overwrites the border's mesh with lfm1's mesh extruded between the two matrices.
            MeshExtrusion.ExtrudeMesh(lfm1.mesh, trans_left_side_border_mesh_filter.mesh, matrix_array, true, false, -1, gameObject.name);
            trans_left_side_border.AddComponent<MeshRenderer>();
            trans_left_side_border.renderer.material = Globals.cab_material;

            trans_left_side_border.transform.parent = trans_left_side.transform;
            trans_left_side_border.transform.localPosition = new Vector3(0, 0, 0);
            trans_left_side_border.transform.Rotate(new Vector3(0, 270, 0));
            // The border gets the same type 3 vertex shift as the side panel it belongs to.
            if (Globals.machine_type == 3)
                 trans_left_side_border_mesh_filter.mesh = move_vertex_wedge_side(trans_left_side_border_mesh_filter.mesh, -Globals.tr_wood_size * 3, false);
        
        }


        //right side
        GameObject trans_right_side=null;
        if (Globals.machine_type != 4)
        {
            trans_right_side = new GameObject("trans_right_side");
            trans_right_side.tag = "Cabinet";
            MeshFilter rfm = trans_right_side.AddComponent<MeshFilter>();
            rfm.mesh = Utils.CreateMesh2Extrude(create_trans_side_shape().ToArray(), true, false);
            Utils.invert_winding(rfm.mesh);
            trans_right_side.AddComponent<MeshRenderer>();
            trans_right_side.renderer.material = Globals.cab_material;

            if (Globals.cabinet_tex != String.Empty)
            {
                Utils.doUVtex(rfm.mesh);
                Utils.rotateUV(rfm.mesh, 90);

                trans_right_side.renderer.material.mainTexture = (Texture)Utils.set_texture(Globals.cabinet_tex);
                trans_right_side.renderer.material.color = Color.white;

                trans_right_side.renderer.material.mainTextureScale = new Vector2(0.5f, 0.18f);
                trans_right_side.renderer.material.mainTextureOffset = new Vector2(0, 0.32f);
            }
            else
            {
                trans_right_side.renderer.material = Globals.cab_material;
            }

            trans_right_side.transform.parent = wood_pivot.transform;
            // Placed so the two sides are twidth plus two wood sizes apart. Example: twidth 560,
            // table 500, wood 20 give -560 + 30 - 40 = -570 against the left side's 30.
            trans_right_side.transform.localPosition = new Vector3(-Globals.twidth + ((Globals.twidth - Globals.table_width) / 2) - Globals.tr_wood_size * 2f, Globals.tr_wood_size * 2, -cab_top_depth);
            trans_right_side.transform.Rotate(new Vector3(0, 270, 0));
            
            if (Globals.machine_type == 3)
                    rfm.mesh = move_vertex_wedge_side(rfm.mesh, Globals.tr_wood_size * 3, true);

        }
            GameObject trans_right_inside=null;
            MeshFilter rfm1=null;
            if (Globals.machine_type != 4){
            trans_right_inside = new GameObject("trans_right_inside");
            trans_right_inside.tag = "Cabinet";
            rfm1 = trans_right_inside.AddComponent<MeshFilter>();
            rfm1.mesh = Utils.CreateMesh2Extrude(create_trans_side_shape().ToArray(), true, false);
            // Unlike the left inner panel, this copy keeps its original winding and gets plain
            // UVs.
            Utils.doUV(rfm1.mesh, 1, 1);

            trans_right_inside.AddComponent<MeshRenderer>();
            trans_right_inside.renderer.material = Globals.cab_material;

            trans_right_inside.transform.parent = trans_right_side.transform;
            // Offset to the opposite side of its panel from the left inner panel's +wood+1.
            trans_right_inside.transform.localPosition = new Vector3(0, 0, -Globals.tr_wood_size - 1);
            trans_right_inside.transform.Rotate(new Vector3(0, 270, 0));


            }


        GameObject trans_right_side_border=null;
        if (Globals.machine_type != 4)
        {
            trans_right_side_border = new GameObject("trans_right_side_border");
            trans_right_side_border.tag = "Cabinet";

            MeshFilter trans_right_side_border_mesh_filter = trans_right_side_border.AddComponent<MeshFilter>();
            trans_right_side_border_mesh_filter.mesh = Utils.CreateMesh2Extrude(create_trans_side_shape().ToArray(), true, false);
            Utils.doUV(lfm1.mesh, 1, 1);

            Matrix4x4[] matrix_array = new Matrix4x4[2];
            Matrix4x4 world_to_local = this.transform.worldToLocalMatrix;

            Quaternion rot = Quaternion.LookRotation(new Vector3(0, 0, 1), Vector3.up);

            matrix_array[0] = world_to_local * Matrix4x4.TRS(new Vector3(0, 0, 0), rot, Vector3.one);
            // Same two-step extrusion path as the left border, one wood size plus 1 apart along z.
            matrix_array[1] = world_to_local * Matrix4x4.TRS(new Vector3(0, 0, Globals.tr_wood_size + 1), rot, Vector3.one);

            // This border's source mesh is also lfm1.
            MeshExtrusion.ExtrudeMesh(lfm1.mesh, trans_right_side_border_mesh_filter.mesh, matrix_array, true, false, -1, gameObject.name);
            trans_right_side_border.AddComponent<MeshRenderer>();
            trans_right_side_border.renderer.material = Globals.cab_material;

            trans_right_side_border.transform.parent = trans_right_side.transform;
            trans_right_side_border.transform.localPosition = new Vector3(0, 0, -Globals.tr_wood_size - 1);
            trans_right_side_border.transform.Rotate(new Vector3(0, 270, 0));
            if (Globals.machine_type == 3)
                 trans_right_side_border_mesh_filter.mesh = move_vertex_wedge_side(trans_right_side_border_mesh_filter.mesh, Globals.tr_wood_size * 3, true);



            //lets move backbox location according translite height
            wood_pivot.transform.Translate(new Vector3(0, 0, Globals.tr_wood_size));
            wood_pivot.transform.parent = GameObject.Find("TABLE").transform;
        }
    }//function
    /// <summary>
    /// Builds a cubemap by copying every pixel of one Resources texture onto all six faces. The
    /// cube size is taken from the texture width, and Apply uploads the pixels once all faces are
    /// set.
    /// </summary>
    public Cubemap create_glass_cubemap()
    {

        Cubemap curcub = null;

        String bitmapref = "BITMAP/vitre";

        Texture2D curTex = Resources.Load(bitmapref) as Texture2D;
        curcub = new Cubemap(curTex.width, TextureFormat.ARGB32, false);

        curcub.SetPixels(curTex.GetPixels(), CubemapFace.NegativeX);
        curcub.SetPixels(curTex.GetPixels(), CubemapFace.PositiveX);
        curcub.SetPixels(curTex.GetPixels(), CubemapFace.NegativeY);
        curcub.SetPixels(curTex.GetPixels(), CubemapFace.PositiveY);
        curcub.SetPixels(curTex.GetPixels(), CubemapFace.NegativeZ);
        curcub.SetPixels(curTex.GetPixels(), CubemapFace.PositiveZ);
        curcub.Apply();
        return curcub;
    }

    /// <summary>
    /// Shifts the z of two vertices by x and returns the same mesh object. Meshes with more than
    /// four vertices shift indices 11 and 12 for the right border or 3 and 4 otherwise; smaller
    /// meshes shift 0 and 3 whatever right_border is. Example: x = -60 moves a z of 370 to 310.
    /// </summary>
    public Mesh move_vertex_wedge_side(Mesh mesh, float x, bool right_border)
    {
        Vector3[] vertices = mesh.vertices;
        if (vertices.Length > 4)
        {
            if (right_border)
            {
                vertices[11].z = vertices[11].z + x;
                vertices[12].z = vertices[12].z + x;
            }
            else
            {
                vertices[4].z = vertices[4].z + x;
                vertices[3].z = vertices[3].z + x;
            }

        }
        else
        {
            vertices[0].z = vertices[0].z + x;
            vertices[3].z = vertices[3].z + x;
        }
        // mesh.vertices returns a copy, so the edited array must be assigned back. Bounds and
        // normals are then recomputed to match the moved vertices.
        mesh.vertices = vertices;
        mesh.RecalculateBounds();
        mesh.RecalculateNormals();
        return mesh;
    }

}
