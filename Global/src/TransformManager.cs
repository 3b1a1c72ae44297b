/*
 * Keeps per-object transform overrides keyed by a scene path string, writes them to an XML file
 * and reads them back. Each read entry is applied to the scene object found under that path.
 * SetModifiedTransform records entries, and SaveModified writes either this map or one passed in.
 * Load, which Start runs once with the default file name in the table folder, fills the map and
 * pushes values into the scene as each transform element closes. Rotations are stored w first, and
 * numbers always use the invariant culture.
 */
using System.IO;
using System.Xml;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public class TransformManager : MonoBehaviour
{
    /// <summary>
    /// Holds world position and rotation but local scale, matching how Load writes them back to an
    /// object.
    /// </summary>
    public class Trafo
    {
        public Vector3 position = Vector3.zero;
        public Quaternion rotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;
    }

    /// <summary>
    /// Keyed by the string from Utils.GetGameObjectPath; Load hands the same keys to
    /// GameObject.Find, so both must name objects the same way.
    /// </summary>
    public Dictionary<string, Trafo> m_modifiedTrafos = new Dictionary<string, Trafo>();

    /// <summary>
    /// Creates the entry on first use and overwrites all three values on later calls. The values
    /// come from t, which does not have to be o's own transform.
    /// </summary>
    public void SetModifiedTransform(GameObject o, Transform t)
    {
        string path = Utils.GetGameObjectPath(o);
        if (!m_modifiedTrafos.ContainsKey(path))
        {
            m_modifiedTrafos.Add(path, new Trafo());
        }
        m_modifiedTrafos[path].position = t.position;
        m_modifiedTrafos[path].rotation = t.rotation;
        m_modifiedTrafos[path].localScale = t.localScale;
    }

    public void SaveModified(string fileName = "modified_trafos.xml", Dictionary<string, Trafo> mats = null)
    {
        if (mats == null)
        {
            mats = m_modifiedTrafos;
        }

        // A name containing '/' is used as given; any other name is placed in the table folder.
        // Load has no such check and always looks in the table folder.
        string path = fileName.Contains("/") ? fileName : Global.Paths.TablePath() + "/" + fileName;
        XmlWriterSettings settings = new XmlWriterSettings();
        settings.Indent = true;

        using (XmlWriter writer = XmlWriter.Create(path, settings))
        {
            writer.WriteStartDocument();
            writer.WriteStartElement("Transforms");

            foreach (KeyValuePair<string, Trafo> entry in mats)
            {
                // Each entry becomes a transform element with a path attribute and three
                // comma-separated child values. InvariantCulture keeps '.' as the decimal point,
                // so commas only separate numbers. Rotation is written w,x,y,z, so the identity
                // becomes 1,0,0,0.
                writer.WriteStartElement("transform");
                writer.WriteAttributeString("path", entry.Key);
                writer.WriteElementString("position", string.Empty + entry.Value.position.x.ToString(CultureInfo.InvariantCulture) + "," + entry.Value.position.y.ToString(CultureInfo.InvariantCulture) + "," + entry.Value.position.z.ToString(CultureInfo.InvariantCulture));
                writer.WriteElementString("rotation", string.Empty + entry.Value.rotation.w.ToString(CultureInfo.InvariantCulture) + "," + entry.Value.rotation.x.ToString(CultureInfo.InvariantCulture) + "," + entry.Value.rotation.y.ToString(CultureInfo.InvariantCulture) + "," + entry.Value.rotation.z.ToString(CultureInfo.InvariantCulture));
                writer.WriteElementString("localScale", string.Empty + entry.Value.localScale.x.ToString(CultureInfo.InvariantCulture) + "," + entry.Value.localScale.y.ToString(CultureInfo.InvariantCulture) + "," + entry.Value.localScale.z.ToString(CultureInfo.InvariantCulture));
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
            writer.Close();
        }
    }

    /// <summary>
    /// Returns false only when the file is missing; parse errors are logged and skipped, and the
    /// method still returns true.
    /// </summary>
    public bool Load(string fileName = "modified_trafos.xml", bool reload = true)
    {
        string path = Global.Paths.TablePath() + "/" + fileName;
        if (!File.Exists(path))
        {
            Utils.U3DP_Debug(Utils.DebugType.Warning, "Unable to find additionnal transform file " + path, 5);
            return false;
        }

        // With reload false, the file's entries merge into the map, replacing entries with the
        // same path and keeping the rest.
        if (reload)
        {
            m_modifiedTrafos.Clear();
        }

        // trafo and path_name carry the current transform element from its start tag, through its
        // child values, to its end tag.
        Trafo trafo = null;
        string path_name = string.Empty;

        Utils.U3DP_Debug(Utils.DebugType.Log, "loading additionnal transform from " + path, 10);
          
        using (XmlReader reader = XmlReader.Create(path))
        {
            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.Element)
                {
                    if (reader.Name == "transform")
                    {
                        path_name = reader.GetAttribute("path");
                        if (!m_modifiedTrafos.ContainsKey(path_name))
                        {
                            m_modifiedTrafos.Add(path_name, new Trafo());
                        }
                        trafo = m_modifiedTrafos[path_name];
                    }
                    else if (reader.Name == "position")
                    {
                        try
                        {
                            // On a parse failure the component keeps its previous value, which is
                            // Trafo's default for a new entry. A value element before any
                            // transform element finds trafo null; that is also caught and logged.
                            string[] temp = reader.ReadElementString().Split(',');
                            trafo.position.Set(float.Parse(temp[0], CultureInfo.InvariantCulture), float.Parse(temp[1], CultureInfo.InvariantCulture), float.Parse(temp[2], CultureInfo.InvariantCulture));
                        }
                        catch
                        {
                            Utils.U3DP_Debug(Utils.DebugType.Error, "Unable to parse transform's position.", 1);
                        }
                    }
                    else if (reader.Name == "rotation")
                    {
                        try
                        {
                            string[] temp = reader.ReadElementString().Split(',');
                            // Quaternion.Set takes x, y, z, w, so the w stored first in the file
                            // is passed last.
                            trafo.rotation.Set(float.Parse(temp[1], CultureInfo.InvariantCulture), float.Parse(temp[2], CultureInfo.InvariantCulture), float.Parse(temp[3], CultureInfo.InvariantCulture), float.Parse(temp[0], CultureInfo.InvariantCulture));
                        }
                        catch
                        {
                            Utils.U3DP_Debug(Utils.DebugType.Error, "Unable to parse transform's rotation.", 1);
                        }
                    }
                    else if (reader.Name == "localScale")
                    {
                        try
                        {
                            string[] temp = reader.ReadElementString().Split(',');
                            trafo.localScale.Set(float.Parse(temp[0], CultureInfo.InvariantCulture), float.Parse(temp[1], CultureInfo.InvariantCulture), float.Parse(temp[2], CultureInfo.InvariantCulture));
                        }
                        catch
                        {
                            Utils.U3DP_Debug(Utils.DebugType.Error, "Unable to parse transform's local scale.", 1);
                        }
                    }
                }
                else if (reader.NodeType == XmlNodeType.EndElement)
                {
                    // At the end of each transform element, its values are applied to the object
                    // found under the path. GameObject.Find skips inactive objects, so those only
                    // log a warning while their entry stays in the map.
                    if (reader.Name == "transform")
                    {
                        if (trafo != null)
                        {
                            try
                            {
                                GameObject obj = GameObject.Find(path_name);
                                if (obj == null)
                                {
                                    Utils.U3DP_Debug(Utils.DebugType.Warning, "Object not found while looking for transform: " + path_name, 5);
                                }
                                else
                                {
                                    obj.transform.position = trafo.position;
                                    obj.transform.rotation = trafo.rotation;
                                    obj.transform.localScale = trafo.localScale;
                                }
                            }
                            catch
                            {
                                Utils.U3DP_Debug(Utils.DebugType.Error, "Unable to reaffect transform for object " + path_name, 1);
                            }
                        }
                    }

                }
            }
            reader.Close();
        }
        return true;
    }
    /// <summary>
    /// Loads and applies the default file once when the component starts.
    /// </summary>
    void Start()
    {
        this.Load();
    }
}
