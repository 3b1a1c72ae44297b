/*
 * Draws only this camera's view as wireframe by toggling GL.wireframe around its render.
 */
using UnityEngine;

public class WireFrame : MonoBehaviour {
  private void OnPreRender() {
    GL.wireframe = true;
  }

  private void OnPostRender() {
    GL.wireframe = false;
  }
}
