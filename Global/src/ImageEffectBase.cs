using UnityEngine;

[AddComponentMenu("")]
[RequireComponent(typeof(Camera))]
public class ImageEffectBase : MonoBehaviour {
  /// Provides a shader property that is set in the inspector
  /// and a material instantiated from the shader.
  public Shader shader;
  private Material m_Material;

  // Called when the script is running.
  protected virtual void Start() {
    // Disable the script if it's not supported.
    if (!SystemInfo.supportsImageEffects) {
      enabled = false;
      return;
    }

    // Disabling here keeps the material getter from building a material from a missing shader.
    if (!shader || !shader.isSupported) {
      enabled = false;
      return;
    }
  }

  protected Material material {
    get {
      // Created lazily on first use.
      if (m_Material == null) {
        m_Material = new Material(shader);
        // A hidden, unsaved material is not cleaned up with the scene, so OnDisable destroys it.
        m_Material.hideFlags = HideFlags.HideAndDontSave;
      }
      return m_Material;
    }
  }

  protected virtual void OnDisable() {
    if (m_Material) {
      DestroyImmediate(m_Material);
    }
  }
}
