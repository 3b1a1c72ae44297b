// The start (Player.exe): does the engine's part and nothing more. It registers the levels that the scenes
// held, loads level 0, runs the engine loop until Application.Quit, and reads the host commands on stdin
// between frames (see the README). Its arguments go on to the Player script.
using System;
using System.IO;
using System.Runtime.InteropServices;
using UnityEngine;

namespace Start
{
	static class Program
	{
		// The same library that the scripts' DllImport("user32.dll") loads, beside their assembly.
		[DllImport("Player_Data/Managed/libuser32.so")]
		static extern void SetKeyState(int virtKey, int down);

		static int Main(string[] args)
		{
			string app = AppDomain.CurrentDomain.BaseDirectory;
			// The Windows player runs in its own folder: the code starts extractor.exe by that relative name.
			Directory.SetCurrentDirectory(app);
			Levels.Register();
			Host.Start(app, args);
			string line;
			while ((line = Console.ReadLine()) != null)
			{
				if (!Command(line.Trim()))
					return 0;
			}
			// No more commands: the engine just runs.
			while (Host.Step()) { }
			return 0;
		}

		/// <summary>
		/// Runs one host command; false once the player has quit.
		/// </summary>
		static bool Command(string line)
		{
			string[] w = line.Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
			if (w.Length == 0)
				return true;
			string rest = line.Substring(w[0].Length).Trim();
			switch (w[0])
			{
				case "wait":
					for (int i = w.Length > 1 ? int.Parse(w[1]) : 1; i > 0; i--)
						if (!Host.Step())
							return false;
					break;
				case "key":
					KeyCode key = (KeyCode)Enum.Parse(typeof(KeyCode), w[1]);
					bool down = w.Length < 3 || w[2] == "down";
					Host.Key(key, down);
					int vk = VirtualKey(key);
					if (vk != 0)
						SetKeyState(vk, down ? 1 : 0);
					break;
				case "mouse":
					string[] m = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
					Host.Mouse(int.Parse(m[1]), int.Parse(m[2]), m.Length > 3 ? int.Parse(m[3]) : -1, m.Length < 5 || m[4] == "down");
					break;
				case "click":
					HostGUI.Click(rest);
					break;
				case "set":
					HostGUI.Set(int.Parse(w[1]), w.Length > 2 ? w[2] : string.Empty);
					break;
				case "touch":
					Console.WriteLine(HostContact.Touch(rest));
					break;
				case "screen":
					Console.WriteLine("--- screen\n" + HostGUI.Screen().TrimEnd('\n') + "\n---");
					break;
				case "tree":
					Console.WriteLine("--- tree\n" + Host.Tree(rest.Length > 0 ? rest : null).TrimEnd('\n') + "\n---");
					break;
				case "quit":
					// As when the window is closed: the engine quits at the end of the frame, which calls
					// OnApplicationQuit and writes the PlayerPrefs.
					Application.Quit();
					while (Host.Step()) { }
					return false;
				default:
					Console.WriteLine("unknown command: " + line);
					break;
			}
			return true;
		}

		/// <summary>
		/// The Windows virtual-key codes that the scripts read through user32's GetKeyState.
		/// </summary>
		static int VirtualKey(KeyCode key)
		{
			switch (key)
			{
				case KeyCode.LeftShift: return 0xA0;
				case KeyCode.RightShift: return 0xA1;
				case KeyCode.LeftControl: return 0xA2;
				case KeyCode.RightControl: return 0xA3;
				case KeyCode.LeftAlt: return 0xA4;
				case KeyCode.RightAlt: return 0xA5;
			}
			return 0;
		}
	}
}
