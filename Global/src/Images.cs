/*
 * Loads an element's texture from the tmp folder next to the data folder, choosing a loader by the
 * extension found in the path. A BMP path loads the PNG of the same name, a TGA file is first
 * converted to PNG through FImage, and JPG and PNG files are read directly. When the file is not
 * in tmp, the Resources folder "libraries" is tried, and sphere map paths give a Cubemap instead
 * of a texture. creation must run first, since it sets the type, path and tmp folder that
 * charge_texture reads.
 */
using System;
using System.Linq;
using System.IO;


using UnityEngine;


public class Images : MonoBehaviour {

	public int type;
	public string path;
	public Color t_color;
        public Texture2D texture;
        public Cubemap cubemap;
        public string tempdir;


	// Use this for initialization
	void Start () {
	
	}
	
	public void creation(int type_, string path_, Color t_color_) {

				type = type_;
				path = path_;

		   
				t_color = t_color_;
				tempdir = Application.dataPath+"/../tmp/";

				// The result is stored in texture, while cubemap is set only as a side effect of
				// the Resources fallback.
				texture = charge_texture (name);
	}

        public Texture2D charge_texture(string texture) {
				Texture2D textureport = null;
				string ext = string.Empty;
				// Contains is used rather than an end-of-string test, so an extension anywhere in
				// the path matches, and the checks run in the order bmp, tga, jpg, png.
				if (path.ToLower().Contains(".bmp"))
                {
                    ext = ".bmp";
                    if (System.IO.File.Exists(tempdir + path))
                    {
                        textureport = new Texture2D(4, 4, TextureFormat.ARGB32, false);
                        charge_png(tempdir + path.Replace(".bmp", ".png"), textureport);
                    }
                }
                else if (path.ToLower().Contains(".tga"))
                {
                    ext = ".tga";
                    if (System.IO.File.Exists(tempdir + path))
                    {
                        // The TGA is loaded, saved as a PNG beside it in tmp, read back through
                        // charge_png, and only then unloaded.
                        int bitmap = FImage.FreeImage_Load(FIF.FIF_TARGA, tempdir + path, 0);
						FImage.FreeImage_Save(FIF.FIF_PNG,bitmap,tempdir + path.Replace(".tga", ".png"),0);
						
						textureport = new Texture2D(4, 4, TextureFormat.ARGB32, false);
                        charge_png(tempdir + path.Replace(".tga", ".png"), textureport);
						FImage.FreeImage_Unload(bitmap);
					}						
                }
                else if (path.ToLower().Contains(".jpg"))
                {
                    ext = ".jpg";
                    if (System.IO.File.Exists(tempdir + path))
                    {
                        textureport = new Texture2D(4, 4, TextureFormat.RGBA32, false);
                        charge_jpg(tempdir + path, textureport);
                    }
                }
                else if (path.ToLower().Contains(".png"))
                {
                    ext = ".png";
                    if (System.IO.File.Exists(tempdir + path))
                    {
                        textureport = new Texture2D(4, 4, TextureFormat.ARGB32, false);
                        charge_png(tempdir + path, textureport);
                    }
                }

				// The fallback runs only when an extension was recognized but its file was missing
				// from tmp: for example "wall.png" loads the Resources asset "libraries/wall".
				if (textureport == null && ext!=string.Empty) {
					if (path.Contains("fpSphereMaps.fpl.grab"))
						cubemap = Resources.Load("libraries/"+path.Replace(ext,string.Empty).ToLower()) as Cubemap;							
					else
						textureport = Resources.Load("libraries/"+path.Replace(ext,string.Empty).ToLower()) as Texture2D;
				}

				if(textureport==null && cubemap==null)
                	Utils.U3DP_Debug(Utils.DebugType.Log, "pbm texture:" + path, 10);

				if (textureport != null) {
					// This is a power-of-two test: 256 & 255 is 0 and passes, while 300 & 299 is
					// 296 and logs a warning.
					if((textureport.width & (textureport.width - 1)) != 0 || (textureport.height & (textureport.height - 1)) != 0)
						Utils.U3DP_Debug(Utils.DebugType.Warning, "Non power of two texture:" + path, 5);
				}
			return textureport;
		}
	
		private void charge_png(string source, Texture2D tex) {			

			// Type 1 rewrites .bmp and type 4 rewrites .tga to .png, and paths already rewritten
			// by the caller are left unchanged.
			if (type == 1) {

				source=source.Replace(".bmp",".png");

			}
			if (type == 4) {

				source=source.Replace(".tga",".png");

				
			}
			// The loop spins until isDone, so the call blocks the calling thread and returns with
			// the image already in tex; LoadImageIntoTexture resizes the 4x4 placeholder.
			WWW www = new WWW ("file://" + source); 
			www.threadPriority=ThreadPriority.High;
			while (!www.isDone) { }
			www.LoadImageIntoTexture(tex);    
		
		}
		private void charge_jpg(string source, Texture2D tex) {			
			WWW www = new WWW ("file://" + source); 
			www.threadPriority=ThreadPriority.High;
			while (!www.isDone) { }
			www.LoadImageIntoTexture(tex);    

		}

}
