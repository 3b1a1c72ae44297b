/*
 * Keeps material settings for the renderers under the "TABLE" GameObject and moves them between
 * Unity materials and XML files. MaterialParams holds one material's values: it can be filled from
 * defaults, from an existing Material or from XML, and it pushes them into a renderer's material
 * slot with a shader chosen from the features in use. On Start the component loads "materials.xml"
 * into m_mats and then "modified_materials.xml" into m_modifiedMats; Load and Save key both
 * dictionaries by object path plus "_" and the material index. Loaded shaders are cached in a
 * static dictionary shared by every instance.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.IO;
using System.Globalization;
using UnityEngine;

public class MaterialsManager : MonoBehaviour
{
    /// <summary>
    /// All known material params; Save and Load key them as "objectPath_index", e.g.
    /// "TABLE/Body_1", while Register uses whatever key its caller passes.
    /// </summary>
    public Dictionary<string, MaterialParams> m_mats = new Dictionary<string, MaterialParams>();
    /// <summary>
    /// Entries also in m_mats that were marked changed, or that were read from the modified file;
    /// SaveModified writes only these.
    /// </summary>
    public Dictionary<string, MaterialParams> m_modifiedMats = new Dictionary<string, MaterialParams>();

    /// <summary>
    /// One material slot's settings, kept apart from the Unity Material so they can be written to
    /// XML and re-applied with a possibly different shader.
    /// </summary>
    public class MaterialParams
    {
        public string name = string.Empty;
        public Color color;
        public Color specularColor;
        /// <summary>
        /// Default used until SetDefault, GetFromMaterial or Load replaces it.
        /// </summary>
        public float shininess = 0.5f;

        public string textureName = string.Empty;
        public Vector2 textureOffset = Vector2.zero;
        public Vector2 textureScale = Vector2.one;

        public string reflectionTextureName = string.Empty;
        public Color reflectionColor;

        public float backlighting;

        /// <summary>
        /// Defaults to 3000, Unity's transparent queue value, until SetDefault, GetFromMaterial or
        /// Load sets it.
        /// </summary>
        public int renderQueue = 3000;

        public float emission;

        /// <summary>
        /// When true, AffectToRenderer pushes every parameter into the material's shader
        /// properties; when false only the name and render queue are applied.
        /// </summary>
        public bool managed;
        public string shaderName = string.Empty;

        /// <summary>
        /// Renderer and slot index recorded by the last AffectToRenderer call, so
        /// UpdateRendererMaterial can re-apply to the same slot without arguments.
        /// </summary>
        private Renderer m_affectedRenderer;
        private int m_affectedNumber;

        public MaterialParams()
        {
        }

        private static Texture2D s_whiteTexture = null;
        /// <summary>
        /// Created lazily on first access as a 1x1 RGBA32 texture and reused by every
        /// MaterialParams afterwards.
        /// </summary>
        public static Texture2D WhiteTexture
        {
            get
            {
                if (s_whiteTexture == null)
                {
                    s_whiteTexture = new Texture2D(1, 1, TextureFormat.RGBA32, false);
                    s_whiteTexture.SetPixel(1, 1, new Color(1.0f, 1.0f, 1.0f, 1.0f));
                    // Apply uploads the pixel change to the GPU; without it the texture's GPU copy
                    // would not reflect SetPixel.
                    s_whiteTexture.Apply();
                }
                return s_whiteTexture;
            }
        }

        /// <summary>
        /// Register the material params for a renderer in the MaterialParamsManager
        /// </summary>
        /// <param name="objectPath">path of the object</param>
        public void Register(string objectPath)
        {
            // The manager lives on the "TABLE" object; if that object has no MaterialsManager yet,
            // one is added so registration always has a target.
            MaterialsManager mp = GameObject.Find("TABLE").GetComponent<MaterialsManager>();
            if (mp == null)
            {
                mp = GameObject.Find("TABLE").AddComponent<MaterialsManager>();
            }
            // A second registration under the same key replaces the earlier params, with a warning
            // logged.
            if (!mp.m_mats.ContainsKey(objectPath))
            {
                mp.m_mats.Add(objectPath, this);
            }
            else
            {
                Utils.U3DP_Debug(Utils.DebugType.Warning, "Multiple registering of material for object " + objectPath, 5);
                mp.m_mats[objectPath] = this;
            }
        }

        /// <summary>
        /// Select the proper shader for a material params
        /// </summary>
        /// <returns>the Unity shader to use</returns>
        public Shader SelectShader()
        {
            // A feature counts only when it is also visible: a texture name with zero base alpha,
            // or a reflection map with zero reflection alpha, does not select the textured or
            // reflective variant.
            bool texture = ((textureName != string.Empty) && (color.a > 0f));
            bool reflection = ((reflectionTextureName != string.Empty) && (reflectionColor.a > 0f));
            bool backlight = ((backlighting > 0f));

            // Feature suffixes are appended in a fixed order, e.g. a texture plus backlighting
            // with color alpha 0.5 gives "TexBackTrans", so the resource is
            // "Shaders/Managed_TexBackTrans"; with no feature and alpha 1 it is
            // "Managed_Standard".
            string name = string.Empty;
            if (texture)
                name += "Tex";
            if (reflection)
                name += "Refl";
            if (backlight)
                name += "Back";
            if (!texture && !reflection && !backlight)
                name += "Standard";
            if (color.a < 1f)
                name += "Trans";

            string shaderPath = "Shaders/Managed_" + name;
            // Resources.Load runs once per path; the result is cached even when it is null, so a
            // missing shader is not searched for again, and the warning below is logged on each
            // call.
            if (!MaterialsManager.s_loadedShaders.ContainsKey(shaderPath))
                MaterialsManager.s_loadedShaders.Add(shaderPath, Resources.Load(shaderPath) as Shader);

            Shader shader = MaterialsManager.s_loadedShaders[shaderPath];
            if (shader == null)
                Utils.U3DP_Debug(Utils.DebugType.Warning, "Shader not found: " + shaderPath, 5);
            return shader;
        }

        /// <summary>
        /// Set a default material params
        /// </summary>
        public void SetDefault(Color color, string name = "", float tra = 1f, bool sm = false, string tex = "", string reflTex = "", int shiningType = 0, float toph = 0f, float backlit = 0f, int rQueue = -1)
        {
            // The color parameter hides the field, so this.color is the field and plain color
            // below is the argument.
            this.name = name;
            // The base color takes its alpha from tra, not from the passed color.
            this.color = new Color(color.r, color.g, color.b, tra);
            specularColor = new Color(1f, 1f, 1f, 0.2f);
            shininess = Global.Materials.GetShininess(shiningType);
            textureName = tex;
            reflectionTextureName = reflTex;

            // With sm set, the texture is dropped, the base color becomes black and the given
            // color moves into the reflection at a fifth of the transparency, e.g. red with tra 1
            // gives reflectionColor (1,0,0,0.2).
            if (sm)
            {
                textureName = string.Empty;
                this.color = new Color(0f, 0f, 0f, tra);
                reflectionColor = new Color(color.r, color.g, color.b, tra * 0.2f);
            }
            else
            {
                reflectionColor = new Color(0f, 0f, 0f, 0f);
            }

            backlighting = backlit;

            // An explicit rQueue wins. Otherwise an opaque material (tra 1) gets 2000 when toph is
            // positive and 1000 when not; a transparent one gets 3000 plus the integer part of
            // toph, e.g. toph 2.7 gives 3002, or 1000 when toph is 0 or less.
            if (rQueue != -1)
                renderQueue = rQueue;
            else
                if (tra == 1f)
                    renderQueue = (toph > 0) ? 2000 : 1000; // opaque, with or without crepuscule
                else
                    renderQueue = (toph > 0) ? 3000 + (int)toph : 1000;

            emission = 0f;
        }

        /// <summary>
        /// Update the material of the renderer associated to this material params
        /// </summary>
        /// <returns>the generated material for the renderer</returns>
        public Material UpdateRendererMaterial()
        {
            // Slot 0 is read through renderer.material and other slots through the materials
            // array.
            Material curMat = (m_affectedRenderer == null) ? null : m_affectedNumber == 0 ? m_affectedRenderer.material : m_affectedRenderer.materials[m_affectedNumber];
            // A new material is built only when the slot is empty or its shader no longer matches
            // the one SelectShader picks now; otherwise the existing instance is updated in place.
            bool create = (curMat == null || curMat.shader != SelectShader());
            return AffectToRenderer(m_affectedRenderer, m_affectedNumber, create, SelectShader());
        }

        /// <summary>
        /// Affect a material to a given renderer, from the material params
        /// </summary>
        /// <param name="renderer">the renderer to store the material in</param>
        /// <param name="num">the number of the sub-material</param>
        /// <param name="create">true if the material should be created</param>
        /// <param name="shader">shader to use for this material</param>
        /// <returns>the material generated for the renderer</returns>
        public Material AffectToRenderer(Renderer renderer, int num = 0, bool create = true, Shader shader = null)
        {
            // Unity's renderer.materials returns a copy of the array, so the modified array must
            // be assigned back at the end for the change to reach the renderer.
            Material[] rendMats = renderer.materials;
            Material mat = rendMats[num];

            // Creating replaces the slot's material with a fresh one on the chosen shader; the old
            // instance is destroyed at once so it is not left behind, and the params become
            // managed.
            if (create)
            {
                if (mat != null)
                {
                    UnityEngine.Object.DestroyImmediate(mat);
                    System.GC.Collect();
                }
                mat = new Material((shader != null) ? shader : SelectShader());
                shaderName = mat.shader.name;
                managed = true;
            }

            // Remembered for later UpdateRendererMaterial calls.
            m_affectedRenderer = renderer;
            m_affectedNumber = num;

            mat.name = name;
            if (managed)
            {
                // Each property is set only if the shader declares it, so one params object works
                // with every Managed_ shader variant.
                if (mat.HasProperty("_Color")) mat.SetColor("_Color", color);
                if (mat.HasProperty("_SpecColor")) mat.SetColor("_SpecColor", specularColor);
                if (mat.HasProperty("_Shininess")) mat.SetFloat("_Shininess", shininess);
                // The main texture is replaced only when a texture is found for textureName and
                // the shader has _MainTex; otherwise the material keeps its current texture, while
                // offset and scale are still applied.
                Texture2D tex = Utils.set_texture(textureName);
                if (tex != null && mat.HasProperty("_MainTex")) mat.mainTexture = (tex != null) ? tex : WhiteTexture;
                mat.mainTextureOffset = textureOffset;
                mat.mainTextureScale = textureScale;
                if (mat.HasProperty("_Cube")) mat.SetTexture("_Cube", Global.Materials.GetSphereMap(reflectionTextureName));
                if (mat.HasProperty("_ReflectColor")) mat.SetColor("_ReflectColor", reflectionColor);
                if (mat.HasProperty("_BackLightingStrength")) mat.SetFloat("_BackLightingStrength", backlighting);
                if (mat.HasProperty("_Emission")) mat.SetFloat("_Emission", emission);
            }
            // The render queue and name are applied even to unmanaged materials.
            mat.renderQueue = renderQueue;

            rendMats[num] = mat;
            renderer.materials = rendMats;
            return mat;
        }

        /// <summary>
        /// Find the texture name from the textures loaded from images.prop
        /// </summary>
        /// <param name="tex">the texture to identify</param>
        /// <returns>the name of the image holding the texture, or the texture's own name</returns>
        private static string FindTextureName(Texture tex)
        {
            if (tex == null)
                return string.Empty;
            Images[] images = GameObject.Find("IMAGES").GetComponentsInChildren<Images>(true);
            foreach (Images image in images)
            {
                if (image.texture == tex || image.cubemap == tex)
                    return image.gameObject.name;
            }
            return tex.name;
        }

        /// <summary>
        /// Get the material to work with from an existing material
        /// </summary>
        /// <param name="mat">the material</param>
        public void GetFromMaterial(Material mat)
        {
            shaderName = mat.shader.name;
            name = mat.name;
            renderQueue = mat.renderQueue;

            if (mat.HasProperty("_Color"))
            {
                try
                {
                    color = mat.GetColor("_Color");
                }
                catch
                { }
            }
            if (mat.HasProperty("_SpecColor"))
            {
                try
                {
                    specularColor = mat.GetColor("_SpecColor");
                }
                catch
                { }
            }
            if (mat.HasProperty("_Shininess"))
            {
                try
                {
                    shininess = mat.GetFloat("_Shininess");
                }
                catch
                { }
            }
            if (mat.HasProperty("_MainTex"))
            {
                try
                {
                    // Texture references are stored as names via FindTextureName so they can be
                    // written to XML and resolved again on apply.
                    textureName = FindTextureName(mat.mainTexture);
                    textureOffset = mat.mainTextureOffset;
                    textureScale = mat.mainTextureScale;
                }
                catch
                { }
            }
            if (mat.HasProperty("_Cube"))
            {
                try
                {
                    reflectionTextureName = FindTextureName(mat.GetTexture("_Cube"));
                }
                catch
                { }
            }
            if (mat.HasProperty("_ReflectColor"))
            {
                try
                {
                    reflectionColor = mat.GetColor("_ReflectColor");
                }
                catch
                { }
            }
            if (mat.HasProperty("_BackLightingStrength"))
            {
                try
                {
                    backlighting = mat.GetFloat("_BackLightingStrength");
                }
                catch
                { }
            }
        }

        /// <summary>
        /// Write the material to the xml stream
        /// </summary>
        /// <param name="writer">the xml writer</param>
        /// <param name="objectPath">the path of the object</param>
        /// <param name="num">the number of the material</param>
        public void Write(XmlWriter writer, string objectPath, int num = 0)
        {
            writer.WriteStartElement("material");
            writer.WriteAttributeString("objectPath", objectPath);
            writer.WriteAttributeString("materialNumber", string.Empty + num);
            // Concatenating a bool gives "True" or "False"; Load compares the attribute with
            // "True".
            writer.WriteAttributeString("managed", string.Empty + managed);
            writer.WriteElementString("name", name);
            writer.WriteElementString("shaderName", shaderName);
            writer.WriteElementString("color", string.Empty + color.r.ToString(CultureInfo.InvariantCulture) + "," + color.g.ToString(CultureInfo.InvariantCulture) + "," + color.b.ToString(CultureInfo.InvariantCulture) + "," + color.a.ToString(CultureInfo.InvariantCulture));
            writer.WriteElementString("specularColor", string.Empty + specularColor.r.ToString(CultureInfo.InvariantCulture) + "," + specularColor.g.ToString(CultureInfo.InvariantCulture) + "," + specularColor.b.ToString(CultureInfo.InvariantCulture) + "," + specularColor.a.ToString(CultureInfo.InvariantCulture));
            writer.WriteElementString("shininess", string.Empty + shininess.ToString(CultureInfo.InvariantCulture));
            writer.WriteElementString("textureName", textureName);
            writer.WriteElementString("textureOffset", string.Empty + textureOffset.x.ToString(CultureInfo.InvariantCulture) + "," + textureOffset.y.ToString(CultureInfo.InvariantCulture));
            writer.WriteElementString("textureScale", string.Empty + textureScale.x.ToString(CultureInfo.InvariantCulture) + "," + textureScale.y.ToString(CultureInfo.InvariantCulture));
            writer.WriteElementString("reflectionTextureName", reflectionTextureName);
            writer.WriteElementString("reflectionColor", string.Empty + reflectionColor.r.ToString(CultureInfo.InvariantCulture) + "," + reflectionColor.g.ToString(CultureInfo.InvariantCulture) + "," + reflectionColor.b.ToString(CultureInfo.InvariantCulture) + "," + reflectionColor.a.ToString(CultureInfo.InvariantCulture));
            writer.WriteElementString("backlighting", string.Empty + backlighting.ToString(CultureInfo.InvariantCulture));
            writer.WriteElementString("renderQueue", string.Empty + renderQueue);
            writer.WriteElementString("emission", string.Empty + emission.ToString(CultureInfo.InvariantCulture));
            writer.WriteEndElement();
        }

        /// <summary>
        /// Copy material parameters to another params
        /// </summary>
        /// <param name="b">the material to copy</param>
        public void CopyTo(MaterialParams b)
        {
            b.color = color;
            b.specularColor = specularColor;
            b.shininess = shininess;
            b.textureName = textureName;
            b.textureOffset = textureOffset;
            b.textureScale = textureScale;
            b.reflectionTextureName = reflectionTextureName;
            b.reflectionColor = reflectionColor;
            b.backlighting = backlighting;
            b.emission = emission;
            b.renderQueue = renderQueue;
            b.managed = managed;
            b.shaderName = shaderName;
        }
    }
    /// <summary>
    /// Shared shader cache keyed by resource path, filled by SelectShader.
    /// </summary>
    public static Dictionary<string, Shader> s_loadedShaders = new Dictionary<string, Shader>();

    /// <summary>
    /// Save all materials and the associated renderer to an xml definition file
    /// </summary>
    /// <param name="fileName">the name (or path) of the xml file to save to</param>
    public void Save(string fileName = "materials.xml")
    {
        string filePath = (fileName.Contains("/")) ? fileName : Global.Paths.TablePath() + "/" + fileName;
        m_mats.Clear();
        XmlWriterSettings settings = new XmlWriterSettings();
        settings.Indent = true;
        using (XmlWriter writer = XmlWriter.Create(filePath, settings))
        {
            writer.WriteStartDocument();
            writer.WriteStartElement("Materials");
            Renderer[] rends = GameObject.Find("TABLE").GetComponentsInChildren<Renderer>();
            foreach (Renderer rend in rends)
            {
                for (int num = 0; num < rend.materials.Length; num++)
                {
                    MaterialsManager.MaterialParams mp = new MaterialsManager.MaterialParams();
                    mp.GetFromMaterial(rend.materials[num]);
                    // Here a material counts as managed if its shader name contains "PU3D/Managed"
                    // or "Shader Forge".
                    mp.managed = (rend.materials[num].shader.name.Contains("PU3D/Managed") || rend.materials[num].shader.name.Contains("Shader Forge"));
                    mp.Write(writer, Utils.GetGameObjectPath(rend.gameObject), num);
                    // Key is the object path, "_" and the slot index, matching what Load and
                    // RawSave expect.
                    string curItem = Utils.GetGameObjectPath(rend.renderer.gameObject) + "_" + num;

                    if (!m_mats.ContainsKey(curItem))
                        m_mats.Add(curItem, mp);
                    m_mats[curItem] = mp;
                }
            }
            writer.WriteEndElement();
            writer.Close();
        }
    }

    /// <summary>
    /// Mark a registered material as modified
    /// </summary>
    /// <param name="m">the modified material</param>
    public void SetAsModified(MaterialsManager.MaterialParams m)
    {
        if (!m_mats.ContainsValue(m) || m_modifiedMats.ContainsValue(m))
            return;

        string curItem = string.Empty;
        foreach (KeyValuePair<string, MaterialParams> item in m_mats)
        {
            if (item.Value == m)
            {
                curItem = item.Key;
                break;
            }
        }
        if (curItem == string.Empty)
        {
            Utils.U3DP_Debug(Utils.DebugType.Error, "Material Not Found !!!", 1);
            return;
        }

        // The same instance is stored under the same key in both dictionaries, so later edits show
        // in both.
        m_modifiedMats[curItem] = m;
    }

    /// <summary>
    /// Save modified materials to an xml definition file
    /// </summary>
    /// <param name="fileName">the name (or path) of the xml file to save to</param>
    public void SaveModified(string fileName = "modified_materials.xml")
    {
        RawSave(fileName, m_modifiedMats);
    }

    /// <summary>
    /// Save materials to an xml definition file
    /// </summary>
    /// <param name="fileName">the name (or path) of the xml file to save to</param>
    /// <param name="mats">a material dictionary to save</param>
    public void RawSave(string fileName = "modified_materials.xml", Dictionary<string, MaterialsManager.MaterialParams> mats = null)
    {
        if (mats == null)
            mats = m_mats;

        string filePath = (fileName.Contains("/")) ? fileName : Global.Paths.TablePath() + "/" + fileName;
        XmlWriterSettings settings = new XmlWriterSettings();
        settings.Indent = true;
        using (XmlWriter writer = XmlWriter.Create(filePath, settings))
        {
            writer.WriteStartDocument();
            writer.WriteStartElement("Materials");
            foreach (KeyValuePair<string, MaterialsManager.MaterialParams> item in mats)
            {
                // Each key must end in "_" and a number: the last underscore splits it, so
                // "TABLE/Glass_Top_2" gives slot 2 and path "TABLE/Glass_Top"; a key without a
                // numeric suffix makes int.Parse throw.
                int matNum = int.Parse(item.Key.Substring(item.Key.LastIndexOf("_") + 1));
                string objPath = item.Key.Remove(item.Key.LastIndexOf("_"));
                // Unlike Save, only shader names containing "PU3D/Managed" count as managed here,
                // and the flag is written back into the params.
                item.Value.managed = item.Value.shaderName.Contains("PU3D/Managed");
                item.Value.Write(writer, objPath, matNum);
            }
            writer.WriteEndElement();
            writer.Close();
        }
    }

    /// <summary>
    /// Load an xml definition file for materials and affect it to the renderers
    /// </summary>
    /// <param name="fileName">the name of the xml file to load</param>
    /// <param name="mats">the material dictionary to fill</param>
    /// <param name="reload">true to clear the dictionary before loading</param>
    /// <returns>true if load is ok, false if not</returns>
    public bool Load(string fileName = "materials.xml", Dictionary<string, MaterialParams> mats = null, bool reload = true)
    {
        // Unlike the save methods, fileName is always taken relative to the table folder.
        string filePath = Global.Paths.TablePath() + "/" + fileName;
        if (!File.Exists(filePath))
        {
            Utils.U3DP_Debug(Utils.DebugType.Warning, "Unable to find materials definition file " + filePath, 5);
            return false;
        }
        if (mats == null)
            mats = m_mats;
        if (reload)
            mats.Clear();

        MaterialsManager.MaterialParams curMat = null;
        string objPath = string.Empty;
        int matNum = 0;
        Utils.U3DP_Debug(Utils.DebugType.Log, "loading materials definitions from " + filePath, 10);
        using (XmlReader reader = XmlReader.Create(filePath))
        {
            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.Element)
                {
                    if (reader.Name == "material")
                    {
                        objPath = reader.GetAttribute("objectPath");
                        // A missing or invalid materialNumber leaves matNum at 0, as TryParse sets
                        // its result to 0 on failure.
                        int.TryParse(reader.GetAttribute("materialNumber"), out matNum);
                        // When loading the modified file, an entry already in m_mats is reused
                        // rather than copied, so the modified values overwrite the registered
                        // params and both dictionaries hold the same object; this is why Start
                        // loads materials.xml first.
                        if (mats == m_modifiedMats && m_mats.ContainsKey(objPath + "_" + matNum))
                            curMat = m_mats[objPath + "_" + matNum];
                        else
                            curMat = new MaterialsManager.MaterialParams();
                        curMat.managed = (reader.GetAttribute("managed") == "True");
                    }
                    else if (reader.Name == "name")
                    {
                        curMat.name = reader.ReadElementString();
                    }
                    else if (reader.Name == "shaderName")
                    {
                        curMat.shaderName = reader.ReadElementString();
                    }
                    else if (reader.Name == "color")
                    {
                        // On a malformed value the color falls back to white and an error is
                        // logged.
                        Color co = Color.white;
                        try
                        {
                            string[] c = reader.ReadElementString().Split(',');
                            co = new Color(float.Parse(c[0], CultureInfo.InvariantCulture), float.Parse(c[1], CultureInfo.InvariantCulture), float.Parse(c[2], CultureInfo.InvariantCulture), float.Parse(c[3], CultureInfo.InvariantCulture));
                        }
                        catch
                        {
                            Utils.U3DP_Debug(Utils.DebugType.Error, "Error reading material's color. Need to be R,G,B,A.", 1);
                        }
                        curMat.color = new Color(co.r, co.g, co.b, co.a);
                    }
                    else if (reader.Name == "specularColor")
                    {
                        Color co = Color.white;
                        try
                        {
                            string[] c = reader.ReadElementString().Split(',');
                            co = new Color(float.Parse(c[0], CultureInfo.InvariantCulture), float.Parse(c[1], CultureInfo.InvariantCulture), float.Parse(c[2], CultureInfo.InvariantCulture), float.Parse(c[3], CultureInfo.InvariantCulture));
                        }
                        catch
                        {
                            Utils.U3DP_Debug(Utils.DebugType.Error, "Error reading material's color. Need to be R,G,B,A.", 1);
                        }
                        curMat.specularColor = new Color(co.r, co.g, co.b, co.a);
                    }
                    else if (reader.Name == "shininess")
                    {
                        // TryParse writes straight into the field and sets it to 0 when the text
                        // does not parse.
                        float.TryParse(reader.ReadElementString(), NumberStyles.Float, CultureInfo.InvariantCulture, out curMat.shininess);
                    }
                    else if (reader.Name == "textureName")
                    {
                        curMat.textureName = reader.ReadElementString();
                    }
                    else if (reader.Name == "textureOffset")
                    {
                        // On a malformed value the vector falls back to zero; for textureScale
                        // that means a scale of (0,0).
                        Vector2 v = Vector2.zero;
                        try
                        {
                            string[] c = reader.ReadElementString().Split(',');
                            v.Set(float.Parse(c[0], CultureInfo.InvariantCulture), float.Parse(c[1], CultureInfo.InvariantCulture));
                        }
                        catch
                        {
                            Utils.U3DP_Debug(Utils.DebugType.Error, "Error reading texture's offset. Need to be X,Y.", 1);
                        }
                        curMat.textureOffset = v;
                    }
                    else if (reader.Name == "textureScale")
                    {
                        Vector2 v = Vector2.zero;
                        try
                        {
                            string[] c = reader.ReadElementString().Split(',');
                            v.Set(float.Parse(c[0], CultureInfo.InvariantCulture), float.Parse(c[1], CultureInfo.InvariantCulture));
                        }
                        catch
                        {
                            Utils.U3DP_Debug(Utils.DebugType.Error, "Error reading texture's scale. Need to be X,Y.", 1);
                        }
                        curMat.textureScale = v;
                    }
                    else if (reader.Name == "reflectionTextureName")
                    {
                        curMat.reflectionTextureName = reader.ReadElementString();
                    }
                    else if (reader.Name == "reflectionColor")
                    {
                        Color co = Color.white;
                        try
                        {
                            string[] c = reader.ReadElementString().Split(',');
                            co = new Color(float.Parse(c[0], CultureInfo.InvariantCulture), float.Parse(c[1], CultureInfo.InvariantCulture), float.Parse(c[2], CultureInfo.InvariantCulture), float.Parse(c[3], CultureInfo.InvariantCulture));
                        }
                        catch
                        {
                            Utils.U3DP_Debug(Utils.DebugType.Error, "Error reading material's color. Need to be R,G,B,A.", 1);
                        }
                        curMat.reflectionColor = new Color(co.r, co.g, co.b, co.a);
                    }
                    else if (reader.Name == "backlighting")
                    {
                        float.TryParse(reader.ReadElementString(), NumberStyles.Float, CultureInfo.InvariantCulture, out curMat.backlighting);
                    }
                    else if (reader.Name == "renderQueue")
                    {
                        int.TryParse(reader.ReadElementString(), out curMat.renderQueue);
                    }
                    else if (reader.Name == "emission")
                    {
                        float.TryParse(reader.ReadElementString(), NumberStyles.Float, CultureInfo.InvariantCulture, out curMat.emission);
                    }
                    else if (reader.Name == "managed")
                    {
                        bool.TryParse(reader.ReadElementString(), out curMat.managed);
                    }
                }
                else if (reader.NodeType == XmlNodeType.EndElement)
                {
                    // Elements are applied when </material> is reached, after all its child fields
                    // have been read.
                    if (reader.Name == "material" && curMat != null)
                    {
                        try
                        {
                            GameObject go = GameObject.Find(objPath);
                            if (go == null || go.renderer == null)
                            {
                                Utils.U3DP_Debug(Utils.DebugType.Warning, "Object not found while looking for renderer: " + objPath, 5);
                                // Skips to the next XML node, so params for an object not in the
                                // scene are dropped and never added to mats.
                                continue;
                            }
                            // create is false, so the renderer's current material instance is
                            // updated in place; the shader is checked in the pass after the loop.
                            curMat.AffectToRenderer(go.renderer, matNum, false);
                            // Add throws on a key already present, for example when reload is
                            // false; the catch below logs it after the material has already been
                            // applied.
                            mats.Add(Utils.GetGameObjectPath(go.renderer.gameObject) + "_" + matNum, curMat);
                        }
                        catch
                        {
                            Utils.U3DP_Debug(Utils.DebugType.Error, "Unable to reaffect material for object " + objPath, 1);
                        }
                    }
                }
            }
            reader.Close();
        }
        // Managed entries get UpdateRendererMaterial, which builds a new material when the current
        // shader differs from the one the loaded values select, so the shader is brought in line
        // with the loaded values.
        foreach (MaterialParams mp in mats.Values)
        {
            if (mp.managed)
                mp.UpdateRendererMaterial();
        }
        return true;
    }

    void Start()
    {
        // The order matters: m_mats must be filled before the modified file so its entries can be
        // merged into the same params objects.
        Load("materials.xml", this.m_mats);
        Load("modified_materials.xml", this.m_modifiedMats);
    }
}
