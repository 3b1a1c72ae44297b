/*
 * Reads a segment display element line by line until its tag end line, then builds a black
 * faceplate sized to the digit count. One digit plane is placed per digit, and each digit gets
 * eighteen hidden glyph planes named 0 to 17. The display goes either into the translite group or
 * onto the playfield above its surface, depending on onTranslite, which stays false unless the
 * object_appers_on key reads 2. The parsed display settings are then copied into an FP_Segment
 * component.
 */
using System.IO;
using UnityEngine;

public class Segment : pos_element
{
    public bool onTranslite;
    public Color lit_color;
    public int style;
    public int nbdigits;
    public int spacing;
    public int face_spacing;
    public int height;
    public int width;
    public int update_interval;
    public int alignment;
    public int slow_blink_speed;
    public int fast_blink_speed;
    public int boredom_delay;

    
    private void Start()
    {
    }
    
    public void read(StreamReader reader)
    {
        // Reads until a line containing 'tag end'; if input runs out, str becomes null and
        // Contains throws.
        for (string str = reader.ReadLine(); !str.Contains("tag end"); str = reader.ReadLine())
        {
            if (str.Contains("wstring name="))
                this.name = m_importerParams.Parse(elem_params.get_string(str, "wstring name="));

            if (str.Contains("string surface="))
                this.surface = elem_params.get_string(str, "string surface=");

            if (str.Contains("vector2d position= ["))
                this.pos = elem_params.get_position(str, "vector2d position= [");

            if (str.Contains("int segment_style="))
                this.style = elem_params.get_int(str, "int segment_style=");

            if (str.Contains("int digits="))
                this.nbdigits = elem_params.get_int(str, "int digits=");

            if (str.Contains("int spacing="))
                this.spacing = elem_params.get_int(str, "int spacing=");

            if (str.Contains("int face_spacing="))
                this.face_spacing = elem_params.get_int(str, "int face_spacing=");

            if (str.Contains("int size="))
            {
                this.width = elem_params.get_int(str, "int size=");
                // Height keeps a fixed 214 to 128 ratio to width in integer arithmetic; for
                // example, size 20 gives 4280 / 128 = 33.
                this.height = this.width * 214 / 128;
            }

            if (str.Contains("int alignment="))
                this.alignment = elem_params.get_int(str, "int alignment=");

            if (str.Contains("int update_interval="))
                this.update_interval = elem_params.get_int(str, "int update_interval=");

            if (str.Contains("int slow_blink_speed="))
                this.slow_blink_speed = elem_params.get_int(str, "int slow_blink_speed=");

            if (str.Contains("int fast_blink_speed="))
                this.fast_blink_speed = elem_params.get_int(str, "int fast_blink_speed=");

            if (str.Contains("int boredom_delay="))
                this.boredom_delay = elem_params.get_int(str, "int boredom_delay=");

            if (str.Contains("color lit_color=0x00"))
                this.lit_color = elem_params.get_color(str, "color lit_color=0x00");

            if (str.Contains("int object_appers_on=1"))
                this.onTranslite = false;

            if (str.Contains("int object_appers_on=2"))
                this.onTranslite = true;
        }

        GameObject digitTemplate = this.GenerateDigit((float)this.width, (float)this.height);
        // With 4 digits of width 20, face_spacing 5 and spacing 2, the faceplate is 80 + 10 + 6 =
        // 96 wide and 33 + 10 = 43 high; with one digit, no spacing term is added.
        int w = this.nbdigits * this.width + this.face_spacing * 2 + this.spacing * (this.nbdigits - 1);
        int h = this.height + this.face_spacing * 2;
        GameObject facePlate = this.GenerateFacePlate(w, h, Color.black);
        facePlate.name = "faceplate";
        facePlate.transform.parent = this.transform;
        // The faceplate is offset by minus its own size in local x and y, at z 0.2, while the
        // digits sit at local z 0.5 inside it.
        facePlate.transform.localPosition = new Vector3((float)-w, (float)-h, 0.2f);

        for (int index = 0; index < this.nbdigits; ++index)
        {
            GameObject digit = (GameObject)UnityEngine.Object.Instantiate(digitTemplate);
            digit.transform.parent = facePlate.transform;
            // Digits are laid out from the right, so index 0 gets the largest x. With the numbers
            // above, digit 0 sits at 5 + 3*22 + 20 = 91 and digit 3 at 25, each step being width
            // plus spacing.
            digit.transform.localPosition = new Vector3((float)(this.face_spacing + (this.nbdigits - index - 1) * this.width + (this.nbdigits - index - 1) * this.spacing + this.width), (float)this.face_spacing, 0.5f);
            digit.transform.Rotate(new Vector3(0.0f, 180f, 0.0f));
            digit.name = index.ToString();

            // Eighteen copies per digit, named 0 to 17 from number - 2, sit exactly on the digit,
            // each starting with its renderer off.
            for (int number = 2; number < 20; ++number)
            {
                GameObject glyph = (GameObject)UnityEngine.Object.Instantiate(digitTemplate);
                glyph.name = (number - 2).ToString();
                glyph.transform.parent = digit.transform;
                glyph.transform.localPosition = Vector3.zero;
                glyph.transform.localRotation = Quaternion.identity;
                glyph.renderer.enabled = false;
            }
        }

        // The template only serves as the source for the copies and is removed once all digits
        // exist.
        UnityEngine.Object.Destroy(digitTemplate);

        if (this.onTranslite)
        {
            this.transform.parent = GameObject.Find("TABLE/TRANSLITE/Segments").transform;
            this.transform.localRotation = Quaternion.identity;
            // On the translite, x and y are measured back from the translite width and height, and
            // y is also reduced by tr_wood_size.
            this.transform.localPosition = new Vector3((float)Globals.twidth - this.pos.x, (float)Globals.theight - this.pos.y - (float)Globals.tr_wood_size, 0.2f);
        }
        else
        {
            this.transform.localEulerAngles = new Vector3(270f, 0.0f, 0.0f);
            // get_surf_or_wall runs before surftop is read on the next line, and the display is
            // lifted 0.5 above that value. After the 270 degree x turn, the file's y goes to local
            // z.
            this.get_surf_or_wall(this.surface);
            this.transform.localPosition = new Vector3(-this.pos.x, this.surftop + 0.5f, this.pos.y);
        }

        FP_Segment fp = this.gameObject.AddComponent<FP_Segment>();
        fp.alignment = this.alignment;
        fp.boredom_delay = this.boredom_delay;
        fp.fast_blink_speed = this.fast_blink_speed;
        fp.lit_color = this.lit_color;
        fp.nbdigits = this.nbdigits;
        fp.slow_blink_speed = this.slow_blink_speed;
        fp.style = this.style;
        fp.update_interval = this.update_interval;

        // FP_Segment has already been added at this point; Destroy takes effect at the end of the
        // frame and removes the whole object when machine_type is 4 and it sits on the translite.
        if (Globals.machine_type == 4 && this.onTranslite)
            UnityEngine.Object.Destroy(this.gameObject);
    }

    private GameObject GenerateDigit(float w, float h)
    {
        GameObject go = new GameObject();
        MeshRenderer meshRenderer = go.AddComponent<MeshRenderer>();
        MeshFilter meshFilter = go.AddComponent<MeshFilter>();
        // The casts truncate w and h to whole units.
        meshFilter.mesh = Utils.create_plane((int)w, (int)h, false);
        // The digit planes get the backing material that BxDigit.Create gives them again, so that
        // no renderer of the table is left without a material when the materials are saved.
        meshRenderer.material = new Material(Resources.Load("Shaders/Managed_TexBack") as Shader);
        return go;
    }

    /// <summary>
    /// Uses the same plane-and-shader setup as GenerateDigit, but also gives the faceplate render
    /// queue 3000 and the passed colour.
    /// </summary>
    private GameObject GenerateFacePlate(float w, float h, Color color)
    {
        GameObject go = new GameObject();
        MeshRenderer meshRenderer = go.AddComponent<MeshRenderer>();
        MeshFilter meshFilter = go.AddComponent<MeshFilter>();
        meshFilter.mesh = Utils.create_plane((int)w, (int)h, false);
        meshRenderer.material = new Material(Resources.Load("Shaders/Managed_TexBack") as Shader);
        meshRenderer.material.renderQueue = 3000;
        meshRenderer.material.color = color;
        return go;
    }
}
