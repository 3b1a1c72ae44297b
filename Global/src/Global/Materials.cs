using System.Collections.Generic;
using UnityEngine;
using System;

/*
	A static class that allows changes to all VP materials
	To be called by the scripting engine to allow for oft-wanted changes to the material properties
	allows for global changes
*/

namespace Global
{
    public static class Materials
    {
        private static Dictionary<string, Cubemap> s_loadedCubeMaps = new Dictionary<string, Cubemap>();
        public static Cubemap s_GlobalEnvMap = null;

        public static Material AffectMaterial(
			Renderer rend,
			Color color,
			string name = "",
			float tra = 1.0f,
			bool sm = false,
			string tex = "",
			string reflTex = "",
			int shiningType = 0,
			float toph = 0.0f,
			float backlit = 0.0f,
			int renderQueue = -1
            )
        {
            MaterialsManager.MaterialParams mParams = new MaterialsManager.MaterialParams();
            mParams.SetDefault(color, name, tra, sm, tex, reflTex, shiningType, toph, backlit, renderQueue);
            mParams.AffectToRenderer(rend, 0, true, null);
            return rend.material;
        }

		public static float GetShininess(
			int shiningType
			)
		{
			// Types outside -1 to 3 give 0.5, the same as type 1.
			float shine = 0.5f;
			switch(shiningType)
			{
				case -1:
					shine = 0.0f;
					break;
				case 0:
					shine = 0.2f;
					break;
				case 1:
					shine = 0.5f;
					break;
				case 2:
					shine = 0.8f;
					break;
				case 3:
					shine = 1.0f;
					break;
			}
			return shine;
		}

		public static Cubemap GetDefaultCubeMap()
		{
			// Loaded once and then kept for every later call.
			if(s_GlobalEnvMap==null)
			{
				s_GlobalEnvMap = Resources.Load("libraries/fpSphereMaps.fpl.grab/[Chrome-Copper]") as Cubemap;
			}
			return s_GlobalEnvMap;
		}

        public static Cubemap GetSphereMap(string textureName ="")
        {
			// An empty name never creates a map and nothing is cached for it.
			if(textureName.Equals(string.Empty))
				return null;

			if(s_loadedCubeMaps.ContainsKey(textureName))
				return s_loadedCubeMaps[textureName];

			try
			{
				Cubemap cubemap = null;
				Texture2D sourceTexture = null;
				GameObject img = GameObject.Find("IMAGES/" + textureName.ToLower());

				if(img!=null)
				{
					Images images = img.GetComponent<Images>();
					// A cubemap already built for a table image is used as it stands.
					if(images.cubemap)
					{
						s_loadedCubeMaps.Add(textureName, images.cubemap);
						return images.cubemap;
					}
					sourceTexture = images.texture;
				}

				if(sourceTexture==null)
				{
					// Only without a table image is the name tried as a built-in resource.
					Cubemap loaded_cubemap = Resources.Load(textureName) as Cubemap;
					if(loaded_cubemap!=null)
					{
						s_loadedCubeMaps.Add(textureName, loaded_cubemap);
						return loaded_cubemap;
					}
				}

				if(sourceTexture!=null)
				{
					// Wide images are cropped square at their height so a cubemap face can be built.
					if ((sourceTexture.width > sourceTexture.height) && (sourceTexture.width != sourceTexture.height))//spheremap is 32bpp 4096x2048 or less (rarely), so we crop the height to the width to get a window of the equator
					{
                      	Texture2D cropped = new Texture2D(sourceTexture.height, sourceTexture.height, TextureFormat.ARGB32, false);
                      	cropped.SetPixels(sourceTexture.GetPixels((sourceTexture.width - sourceTexture.height) / 2, 0, sourceTexture.height, sourceTexture.height));
                      	sourceTexture = cropped;
					}
					if(!Mathf.IsPowerOfTwo(sourceTexture.width))
					{
						// A width that is not a power of two is resized to the next power of two
						// of the height, such as 1000 to 1024.
						sourceTexture = ScaleTexture(sourceTexture, Mathf.NextPowerOfTwo(sourceTexture.height));
					}
	                cubemap = new Cubemap(sourceTexture.width, TextureFormat.ARGB32, false);
					cubemap.name = textureName;
					cubemap.SetPixels(sourceTexture.GetPixels(), CubemapFace.PositiveX);//spheremaps are just a curved rect, so it's fine to just map them to all faces or it'll ultimately end up doing the same thing...
					cubemap.SetPixels(sourceTexture.GetPixels(), CubemapFace.NegativeX);
					cubemap.SetPixels(sourceTexture.GetPixels(), CubemapFace.PositiveY);
					cubemap.SetPixels(sourceTexture.GetPixels(), CubemapFace.NegativeY);
					cubemap.SetPixels(sourceTexture.GetPixels(), CubemapFace.PositiveZ);
					cubemap.SetPixels(sourceTexture.GetPixels(), CubemapFace.NegativeZ);
					cubemap.Apply();
					s_loadedCubeMaps.Add(textureName, cubemap);
					return cubemap;
				}
				Utils.U3DP_Debug(Utils.DebugType.Warning, "pbm text spheremap:" + textureName, 5);
				return null;
			}
			catch
			{
				// A failure is logged and null returned; nothing is cached, so the next call tries
				// again.
				Utils.U3DP_Debug(Utils.DebugType.Warning, "pbm text spheremap:" + textureName, 5);
				return null;
			}
		}

		private static Texture2D ScaleTexture(Texture2D src, int size)
		{
			Texture2D dst = new Texture2D(size, size, TextureFormat.ARGB32, false);
			Color[] pixels = new Color[size * size];
			for (int y = 0; y < size; y++)
				for (int x = 0; x < size; x++)
					pixels[y * size + x] = src.GetPixelBilinear((x + 0.5f) / size, (y + 0.5f) / size);
			dst.SetPixels(pixels);
			return dst;
		}
	}
}
