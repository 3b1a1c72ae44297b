// Stand-in for the DirectOutput cabinet-toy library: its log file, where the stand-in writes everything it receives.
using System;
using System.IO;

namespace DirectOutput
{
	public static class Log
	{
		private static readonly object s_lock = new object();
		private static StreamWriter s_writer = null;

		/// <summary>
		/// The file Init opens; set it before Init.
		/// </summary>
		public static string Filename = "DirectOutput.log";

		/// <summary>
		/// Starts a new log, replacing the file's previous content.
		/// </summary>
		public static void Init()
		{
			lock (s_lock)
			{
				if (s_writer != null)
				{
					s_writer.Close();
				}
				s_writer = new StreamWriter(Filename, false);
				s_writer.AutoFlush = true;
			}
			Write("Log started");
		}

		/// <summary>
		/// Lines written before Init or after Finish are dropped.
		/// </summary>
		public static void Write(string message)
		{
			lock (s_lock)
			{
				if (s_writer != null)
				{
					s_writer.WriteLine(DateTime.Now.ToString("HH:mm:ss.fff") + "\t" + message);
				}
			}
		}

		public static void Finish()
		{
			Write("Log finished");
			lock (s_lock)
			{
				if (s_writer != null)
				{
					s_writer.Close();
					s_writer = null;
				}
			}
		}
	}
}
