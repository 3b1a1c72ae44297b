/*
 * Configures one segment-display digit by storing its index and character value and locating 18
 * child objects named "0" to "17". Each child gets the shared material, tinted at half alpha, plus
 * its own segment texture. The digit itself gets a back-lit background material. Segments are
 * queued to render after that background.
 */
using UnityEngine;

public class BxDigit : BxBehaviour {
	
	public int index;
	public int ascii_value;
	public GameObject[] batons;
	private int base_render_queue;
	
	
	public void Create(int idx, int val, Color color, Material material, Texture2D[] segment_textures) {
		index = idx;
		ascii_value = val;
		
		batons = new GameObject[ 18 ];
		
		for(int i = 0; i < 18; i++) {
			batons[i] = transform.FindChild(i.ToString()).gameObject;
			
			// In Unity, reading renderer.material gives each child its own material copy, so the
			// tint and texture set below affect only this child.
			batons[i].renderer.material = material;
			batons[i].renderer.material.SetColor("_TintColor", new Color(color.r,color.g,color.b, 0.5f));
			
			// A vertical scale of -1 mirrors the texture upside down.
			batons[i].renderer.material.mainTextureScale = new Vector2(1.0f, -1.0f);
			
			
			// Child i takes texture i+2 and the background takes texture 0, so segment_textures
			// needs at least 20 entries.
			batons[i].renderer.material.mainTexture = segment_textures[i + 2] ;
		}
		
		gameObject.renderer.material = new Material(Resources.Load("Shaders/Managed_TexBack") as Shader) ;
		
		gameObject.renderer.material.color = color;
		gameObject.renderer.material.SetFloat("_BackLightingStrength", 2.0f) ;
		gameObject.renderer.material.mainTextureScale = new Vector2(1.0f, -1.0f);
		gameObject.renderer.material.mainTexture = segment_textures[0] ;
		base_render_queue = gameObject.renderer.material.renderQueue ;
		
		for(int i = 0; i < 18; i++) {
			// Placing the segments 50 above the background's queue draws them after it.
			batons[i].renderer.material.renderQueue = gameObject.renderer.material.renderQueue + 50 ;
		}
	}
	
	
}
