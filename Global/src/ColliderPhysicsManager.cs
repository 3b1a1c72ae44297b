/*
 * Keeps copies of edited PhysicMaterials keyed by scene object path, or by the ball key, and saves
 * them to XML or reloads them onto scene colliders. Start calls Load, so saved edits are applied
 * when the scene starts. Load fills its map with new materials built from the file and copies each
 * entry's values onto the live collider material as soon as that entry's element closes.
 */
using UnityEngine;
using System;
using System.Xml;
using System.Collections.Generic;
using System.IO;

public class ColliderPhysicsManager : MonoBehaviour
{
	
	public void SetModifiedmat(GameObject o,PhysicMaterial p,bool ball = false)
	{
		// The ball is stored under a fixed key because it has its own shared material and not one
		// object's collider.
		string path = ball?"*BALL*":Utils.GetGameObjectPath(o);
		if(!m_modifiedMats.ContainsKey(path))
		{
			m_modifiedMats.Add(path,Instantiate(p) as PhysicMaterial);
		}
		else
		{
			// The previous copy is destroyed before it is replaced, so repeated edits leave only
			// one stored copy per key.
			Destroy(m_modifiedMats[path]);
			m_modifiedMats[path] = Instantiate(p) as PhysicMaterial;
		}
	}
	
	public Dictionary<string,PhysicMaterial> m_modifiedMats = new Dictionary<string, PhysicMaterial>();
	public void SaveModified(string fileName = "modified_physics.xml",Dictionary<string,PhysicMaterial> mats = null)
	{
		// default is modified only
		if(mats == null)
			mats = m_modifiedMats;
		// A name containing "/" is used as a full path; otherwise it goes under the table path.
		// SaveModified() writes to modified_physics.xml there.
		string path = fileName.Contains("/")?fileName:Global.Paths.TablePath() + "/" + fileName;
		
		var xmlWriterSettings = new XmlWriterSettings();
		xmlWriterSettings.Indent = true;
		
		using(XmlWriter writer = XmlWriter.Create(path,xmlWriterSettings))
		{
			writer.WriteStartDocument();
			writer.WriteStartElement("PhysicMaterials");
			
			foreach(KeyValuePair<string,PhysicMaterial> p in mats)
			{
				writer.WriteStartElement("physicMaterial");
				writer.WriteAttributeString("path",p.Key);
				// Floats are written through string concatenation, and Load reads them back with
				// float.Parse.
				writer.WriteElementString("name",p.Value.name+"");
				writer.WriteElementString("bounciness",p.Value.bounciness+"");
				writer.WriteElementString("bounceCombine",p.Value.bounceCombine.ToString());
				writer.WriteElementString("dynamicFriction",p.Value.dynamicFriction+"");
				writer.WriteElementString("staticFriction",p.Value.staticFriction+"");
				writer.WriteElementString("frictionCombine",p.Value.frictionCombine.ToString());
				writer.WriteEndElement();
			}
			writer.WriteEndElement();	
			writer.Close();
		}
	}
	
	public bool Load(string fileName = "modified_physics.xml",bool reload = true)
	{
		string path =Global.Paths.TablePath() + "/" + fileName;
		if(!File.Exists(path))
		{
			Utils.U3DP_Debug(Utils.DebugType.Warning,"Unable to find materials definition file " + path,5);
			return false;	
		}
		// With reload false, existing entries are kept and any path found in the file overwrites
		// their fields.
		if(reload) m_modifiedMats.Clear();
		
		PhysicMaterial readingMat = null;
		string readedPath = string.Empty;
		
		// parsing XML file
		Utils.U3DP_Debug(Utils.DebugType.Log,"loading physics definitions from " + path,10);
		using(XmlReader reader = XmlReader.Create(path))
		{
			while(reader.Read())
			{
				if(reader.NodeType == XmlNodeType.Element)
				{
					if(reader.Name == "physicMaterial")
					{
						// Each physicMaterial start tag selects or creates the entry that the
						// following child elements fill.
						readedPath = reader.GetAttribute("path");
						if(!m_modifiedMats.ContainsKey(readedPath))
						{
							m_modifiedMats.Add(readedPath,new PhysicMaterial());
						}
						readingMat = m_modifiedMats[readedPath];
					}
					else if(reader.Name == "name")
						readingMat.name = reader.ReadElementString();
					else if(reader.Name == "bounciness")
						readingMat.bounciness = float.Parse(reader.ReadElementString());
					else if(reader.Name == "bounceCombine")
						readingMat.bounceCombine = (PhysicMaterialCombine) Enum.Parse(typeof(PhysicMaterialCombine),reader.ReadElementString());
					else if(reader.Name == "dynamicFriction")
						readingMat.dynamicFriction = float.Parse(reader.ReadElementString());
					else if(reader.Name == "staticFriction")
						readingMat.staticFriction = float.Parse(reader.ReadElementString());
					else if(reader.Name == "frictionCombine")
						readingMat.frictionCombine = (PhysicMaterialCombine) Enum.Parse(typeof(PhysicMaterialCombine),reader.ReadElementString());
				}
				else if(reader.NodeType == XmlNodeType.EndElement)
				{
					// Values are applied only when the element closes, so all of its fields have
					// been read by then.
					if(reader.Name == "physicMaterial")
					{
						// find objects, re-affect modified material
						if(readingMat != null)
						{
							try{
								if(readedPath.Equals("*BALL*"))
								{
									if(BxBall.g_ballPhysicMaterial == null)
										BxBall.g_ballPhysicMaterial = GameObject.Find("Shop/ball").collider.material;
									BxBall.g_ballPhysicMaterial.name = readingMat.name;
									BxBall.g_ballPhysicMaterial.bounciness = readingMat.bounciness;
									BxBall.g_ballPhysicMaterial.bounceCombine = readingMat.bounceCombine;
									BxBall.g_ballPhysicMaterial.dynamicFriction = readingMat.dynamicFriction;
									BxBall.g_ballPhysicMaterial.staticFriction = readingMat.staticFriction;
									BxBall.g_ballPhysicMaterial.frictionCombine = readingMat.frictionCombine;
								}
								else
								{
									GameObject o = GameObject.Find(readedPath);
									if(o == null || o.collider == null)
										Utils.U3DP_Debug(Utils.DebugType.Warning,"Object not found while looking for collider: " + readedPath,5);
									else
									{
										o.collider.material.name = readingMat.name;
										o.collider.material.bounciness = readingMat.bounciness;
										o.collider.material.bounceCombine = readingMat.bounceCombine;
										o.collider.material.dynamicFriction = readingMat.dynamicFriction;
										o.collider.material.staticFriction = readingMat.staticFriction;
										o.collider.material.frictionCombine = readingMat.frictionCombine;
									}
								}
							}catch
							{
								// Any exception while applying to the scene is logged per entry,
								// and parsing continues with the next element.
								Utils.U3DP_Debug(Utils.DebugType.Error,"Unable to reaffect material for object " + readedPath,1);
							}
						}
					}
				}
			}
			reader.Close();
		}
		return true;
	}

	// Use this for initialization
	void Start ()
	{
		Load();
	}
}
