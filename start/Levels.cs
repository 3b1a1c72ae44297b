// The objects that the engine's scene files held, created in code: level 0 (the player) and level 1 (the
// table importer).
using UnityEngine;

namespace Start
{
	static class Levels
	{
		public static void Register()
		{
			Host.RegisterLevel(0, "Player", Player);
		}

		/// <summary>
		/// Scene 0: the Player object with its scripts, and the user cameras that Player.Init needs.
		/// </summary>
		static void Player()
		{
			GameObject cameras = new GameObject("CAMERAS");
			GameObject userCams = Child(cameras, "UserCams");
			GameObject camera = Child(userCams, "Camera");
			camera.AddComponent<Camera>();
			camera.tag = "MainCamera";
			GameObject player = new GameObject("Player");
			player.AddComponent<global::Player>();
			player.AddComponent<DirectJoyWrapper>();
		}

		static GameObject Child(GameObject parent, string name)
		{
			GameObject go = new GameObject(name);
			go.transform.parent = parent.transform;
			return go;
		}
	}
}
