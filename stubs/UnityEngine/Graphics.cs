// Stand-in for the engine (UnityEngine.dll): meshes, materials, textures, renderers, cameras, lights and animations; nothing is drawn.
using System.Collections;

namespace UnityEngine
{
	public partial class Animation
	{
		public IEnumerator GetEnumerator() { yield break; }
	}
}
