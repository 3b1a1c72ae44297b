// Runs Player.exe under Mono in a fresh copy of the app folder, feeds it host commands and returns what it printed.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

namespace Tests
{
	public sealed class PlayerRun : IDisposable
	{
		static readonly string s_app = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../app"));

		public readonly string App;

		/// <summary>The locale that Player.exe runs in (LC_ALL, which sets Mono's culture); the test process's when null.</summary>
		public string Locale;

		public PlayerRun()
		{
			App = Path.Combine(Path.GetTempPath(), "player-" + Guid.NewGuid().ToString("N"));
			Copy(s_app, App);
		}

		static void Copy(string from, string to)
		{
			Directory.CreateDirectory(to);
			foreach (string f in Directory.GetFiles(from))
				File.Copy(f, Path.Combine(to, Path.GetFileName(f)), true);
			foreach (string d in Directory.GetDirectories(from))
				Copy(d, Path.Combine(to, Path.GetFileName(d)));
		}

		public string AppPath(string relative) => Path.Combine(App, relative);

		public void Write(string relative, string text)
		{
			Directory.CreateDirectory(Path.GetDirectoryName(AppPath(relative)));
			File.WriteAllText(AppPath(relative), text);
		}

		/// <summary>
		/// Starts Player.exe with the arguments, writes the commands to its stdin and returns its output once it ends.
		/// </summary>
		public string Run(string args, params string[] commands)
		{
			var psi = new ProcessStartInfo("mono", "\"" + AppPath("Player.exe") + "\" " + args)
			{
				UseShellExecute = false,
				RedirectStandardInput = true,
				RedirectStandardOutput = true,
				RedirectStandardError = true,
				WorkingDirectory = App,
			};
			psi.EnvironmentVariables["MONO_IOMAP"] = "all";
			if (Locale != null)
				psi.EnvironmentVariables["LC_ALL"] = Locale;
			using (Process p = Process.Start(psi))
			{
				var err = p.StandardError.ReadToEndAsync();
				var output = p.StandardOutput.ReadToEndAsync();
				foreach (string c in commands)
					p.StandardInput.WriteLine(c);
				p.StandardInput.Close();
				if (!p.WaitForExit(120000))
				{
					p.Kill();
					throw new TimeoutException("Player.exe did not end:\n" + output.Result + err.Result);
				}
				return output.Result + err.Result;
			}
		}

		/// <summary>
		/// Copies the table dump tests/data/NAME into the copy: its tmp/ into the app's tmp/, its table/ folder to
		/// tables/NAME/. Returns the full path of tables/NAME/NAME.fpt, for the command line.
		/// </summary>
		public string InstallTable(string name)
		{
			string data = Path.Combine(s_app, "../tests/data", name);
			Copy(Path.Combine(data, "tmp"), AppPath("tmp"));
			string table = AppPath(Path.Combine("tables", name));
			Copy(Path.Combine(data, "table"), table);
			return Path.Combine(table, name + ".fpt");
		}

		/// <summary>InstallTable(name), with the table script as tables/NAME/Script.cs.</summary>
		public string InstallTable(string name, string script)
		{
			string fpt = InstallTable(name);
			Write("tables/" + name + "/Script.cs", script);
			return fpt;
		}

		/// <summary>The commands, strings or arrays of them, in one list.</summary>
		public static string[] Commands(params object[] parts)
		{
			var list = new List<string>();
			foreach (object p in parts)
			{
				if (p is string[] a)
					list.AddRange(a);
				else
					list.Add((string)p);
			}
			return list.ToArray();
		}

		/// <summary>The wait for a table's import (40 frames), the commands, then quit.</summary>
		public static string[] AfterImport(params object[] parts) => Commands("wait 40", Commands(parts), "quit");

		/// <summary>Presses a key for the frames, releases it and waits 2 frames.</summary>
		public static string[] Key(string key, int frames = 2)
		{
			return new[] { "key " + key + " down", "wait " + frames, "key " + key + " up", "wait 2" };
		}

		/// <summary>The blocks that the `screen` commands printed, in order.</summary>
		public static List<string> Screens(string output)
		{
			var screens = new List<string>();
			int at = 0;
			while ((at = output.IndexOf("--- screen\n", at, StringComparison.Ordinal)) >= 0)
			{
				int end = output.IndexOf("\n---\n", at + 11, StringComparison.Ordinal);
				screens.Add(output.Substring(at + 11, (end < 0 ? output.Length : end) - at - 11));
				at += 11;
			}
			return screens;
		}

		public void Dispose()
		{
			try { Directory.Delete(App, true); } catch (IOException) { }
		}
	}
}
