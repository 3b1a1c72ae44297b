// Stand-in for the engine (UnityEngine.dll): objects, components, transforms, the frame loop and the host side.
using System.Collections;

namespace UnityEngine
{
	public partial class Transform
	{
		public IEnumerator GetEnumerator() { yield break; }
	}

	public sealed partial class WWW
	{
		public void Dispose() { }
	}
}
