// Stand-in for the engine (UnityEngine.dll): the class hierarchy of the engine types that the player's
// scripts use. Each class is partial: its members live in the file of its area (Core, Math, Graphics,
// Physics, Audio, GUI). Nothing is drawn, simulated or played; see the README.
namespace UnityEngine
{
	public partial class Object { }
	public sealed partial class GameObject : Object { }
	public partial class Component : Object { }
	public partial class Transform : Component, System.Collections.IEnumerable { }
	public partial class Behaviour : Component { }
	public partial class MonoBehaviour : Behaviour { }
	public partial class ScriptableObject : Object { }

	// Graphics
	public partial class Renderer : Component { }
	public partial class MeshRenderer : Renderer { }
	public partial class SkinnedMeshRenderer : Renderer { }
	public partial class TrailRenderer : Renderer { }
	public partial class MeshFilter : Component { }
	public partial class Camera : Behaviour { }
	public partial class Light : Behaviour { }
	public partial class Animation : Behaviour, System.Collections.IEnumerable { }
	public partial class AnimationState { }
	public partial class AnimationClip : Object { }
	public partial class AnimationCurve { }
	public partial class GUIElement : Behaviour { }
	public partial class GUITexture : GUIElement { }
	public partial class Mesh : Object { }
	public partial class Material : Object { }
	public partial class Shader : Object { }
	public partial class Texture : Object { }
	public partial class Texture2D : Texture { }
	public partial class Cubemap : Texture { }
	public partial class RenderTexture : Texture { }
	public partial class TextAsset : Object { }
	public partial class AssetBundle : Object { }

	// Physics
	public partial class Rigidbody : Component { }
	public partial class Collider : Component { }
	public partial class BoxCollider : Collider { }
	public partial class SphereCollider : Collider { }
	public partial class CapsuleCollider : Collider { }
	public partial class MeshCollider : Collider { }
	public partial class Joint : Component { }
	public partial class HingeJoint : Joint { }
	public partial class ConfigurableJoint : Joint { }
	public partial class PhysicMaterial : Object { }
	public partial class Collision { }

	// Audio
	public partial class AudioSource : Behaviour { }
	public partial class AudioListener : Behaviour { }
	public partial class AudioClip : Object { }

	// GUI
	public partial class GUISkin : ScriptableObject { }
	public partial class GUIStyle { }
	public partial class GUIStyleState { }
	public partial class GUIContent { }
	public partial class GUILayoutOption { }
	public partial class RectOffset { }
	public partial class Event { }

	// Coroutines and loading
	public partial class YieldInstruction { }
	public sealed partial class Coroutine : YieldInstruction { }
	public sealed partial class WaitForSeconds : YieldInstruction { }
	public sealed partial class WaitForEndOfFrame : YieldInstruction { }
	public sealed partial class WaitForFixedUpdate : YieldInstruction { }
	public partial class AsyncOperation : YieldInstruction { }
	public sealed partial class WWW : System.IDisposable { }
}
