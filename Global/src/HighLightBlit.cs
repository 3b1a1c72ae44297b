using UnityEngine;

/// <summary>
/// Image effect of the view camera: it adds the highlight texture of m_HL (the highlighted objects
/// in flat colours) over the rendered image. The engine stand-in draws nothing, so here this only
/// passes the calls on.
/// </summary>
[RequireComponent(typeof(Camera))]
public class HighLightBlit : MonoBehaviour
{
	public HighLight m_HL;
	private Material m_add = null;

	void OnRenderImage(RenderTexture source, RenderTexture destination)
	{
		Graphics.Blit(source, destination);
		if (m_HL == null || !m_HL.enabled || m_HL.m_texture == null)
		{
			return;
		}
		if (m_add == null)
		{
			m_add = new Material(Shader.Find("Particles/Additive"));
			m_add.hideFlags = HideFlags.HideAndDontSave;
		}
		Graphics.Blit(m_HL.m_texture, destination, m_add);
	}

	void OnDestroy()
	{
		if (m_add != null)
		{
			Destroy(m_add);
		}
	}
}
