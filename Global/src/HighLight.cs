using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// On the Table Explorer's highlight camera, which sees only layer 27: for each of its own renders,
/// the objects of m_highlighted are moved to that layer and drawn in their flat colour into
/// m_texture, then given back their layers and materials. HighLightBlit lays that texture over the
/// view.
/// </summary>
[RequireComponent(typeof(Camera))]
public class HighLight : MonoBehaviour
{
	private const int c_layer = 27;

	public Dictionary<GameObject, Color> m_highlighted = new Dictionary<GameObject, Color>();
	public RenderTexture m_texture = null;

	private Dictionary<Color, Material> m_materials = new Dictionary<Color, Material>();
	private List<Renderer> m_renderers = new List<Renderer>();
	private List<int> m_layers = new List<int>();
	private List<Material[]> m_savedMaterials = new List<Material[]>();

	void OnPreCull()
	{
		if (m_texture == null || m_texture.width != Screen.width || m_texture.height != Screen.height)
		{
			if (m_texture != null)
			{
				m_texture.Release();
				Destroy(m_texture);
			}
			m_texture = new RenderTexture(Screen.width, Screen.height, 16);
		}
		camera.targetTexture = m_texture;
		camera.clearFlags = CameraClearFlags.SolidColor;
		camera.backgroundColor = Color.clear;

		foreach (KeyValuePair<GameObject, Color> h in m_highlighted)
		{
			if (h.Key == null)
			{
				continue;
			}
			Material mat = GetMaterial(h.Value);
			foreach (Renderer r in h.Key.GetComponentsInChildren<Renderer>())
			{
				m_renderers.Add(r);
				m_layers.Add(r.gameObject.layer);
				m_savedMaterials.Add(r.sharedMaterials);
				r.gameObject.layer = c_layer;
				Material[] flat = new Material[r.sharedMaterials.Length];
				for (int i = 0; i < flat.Length; i++)
				{
					flat[i] = mat;
				}
				r.sharedMaterials = flat;
			}
		}
	}

	void OnPostRender()
	{
		// Restored in reverse, so an object listed twice gets its first saved state back.
		for (int i = m_renderers.Count - 1; i >= 0; i--)
		{
			if (m_renderers[i] != null)
			{
				m_renderers[i].gameObject.layer = m_layers[i];
				m_renderers[i].sharedMaterials = m_savedMaterials[i];
			}
		}
		m_renderers.Clear();
		m_layers.Clear();
		m_savedMaterials.Clear();
	}

	private Material GetMaterial(Color c)
	{
		Material m;
		if (!m_materials.TryGetValue(c, out m))
		{
			m = new Material(Shader.Find("Self-Illumin/Diffuse"));
			m.color = c;
			m.hideFlags = HideFlags.HideAndDontSave;
			m_materials.Add(c, m);
		}
		return m;
	}

	void OnDestroy()
	{
		foreach (Material m in m_materials.Values)
		{
			Destroy(m);
		}
		if (m_texture != null)
		{
			m_texture.Release();
			Destroy(m_texture);
		}
	}
}
