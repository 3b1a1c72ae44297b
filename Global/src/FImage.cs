using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;

/// <summary>
/// Image formats of the FreeImage library (FREE_IMAGE_FORMAT), the ones the image loader uses.
/// </summary>
public enum FIF
{
	FIF_UNKNOWN = -1,
	FIF_PNG = 13,
	FIF_TARGA = 17
}

/// <summary>
/// P/Invoke wrapper over the FreeImage library (Debian's libfreeimage3). The bitmaps are handed
/// out as small integer handles that map to the library's pointers, so the int handles the image
/// loader keeps stay valid on 64-bit systems. A handle of 0 means the load failed.
/// </summary>
public static class FImage
{
	private const string LIB = "libfreeimage.so.3";

	private static Dictionary<int, IntPtr> s_bitmaps = new Dictionary<int, IntPtr>();
	private static int s_nextHandle = 1;

	[DllImport(LIB, EntryPoint = "FreeImage_Load")]
	private static extern IntPtr NativeLoad(FIF fif, string filename, int flags);

	[DllImport(LIB, EntryPoint = "FreeImage_Save")]
	private static extern int NativeSave(FIF fif, IntPtr dib, string filename, int flags);

	[DllImport(LIB, EntryPoint = "FreeImage_Unload")]
	private static extern void NativeUnload(IntPtr dib);

	public static int FreeImage_Load(FIF fif, string filename, int flags)
	{
		IntPtr dib = NativeLoad(fif, NativePath(filename), flags);
		if (dib == IntPtr.Zero)
		{
			Utils.U3DP_Debug(Utils.DebugType.Warning, "FreeImage could not load " + filename, 5);
			return 0;
		}
		lock (s_bitmaps)
		{
			int handle = s_nextHandle++;
			s_bitmaps[handle] = dib;
			return handle;
		}
	}

	public static bool FreeImage_Save(FIF fif, int bitmap, string filename, int flags)
	{
		IntPtr dib;
		lock (s_bitmaps)
		{
			if (!s_bitmaps.TryGetValue(bitmap, out dib))
				return false;
		}
		return NativeSave(fif, dib, NativePath(filename), flags) != 0;
	}

	public static void FreeImage_Unload(int bitmap)
	{
		IntPtr dib;
		lock (s_bitmaps)
		{
			if (!s_bitmaps.TryGetValue(bitmap, out dib))
				return;
			s_bitmaps.Remove(bitmap);
		}
		NativeUnload(dib);
	}

	// The library opens the path itself, so Windows separators are turned into the system's.
	private static string NativePath(string path)
	{
		return Path.DirectorySeparatorChar == '/' ? path.Replace('\\', '/') : path;
	}
}
