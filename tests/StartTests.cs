using System.IO;
using Xunit;

namespace Tests
{
	/// <summary>
	/// Issue 6: Player.exe runs the player from scene 0.
	/// </summary>
	public class StartTests
	{
		[Fact]
		public void NoTableRunsTheExtractorAndOpensTheSelectedFpt()
		{
			using (var run = new PlayerRun())
			{
				run.Write("tables/t/t.fpt", "");
				run.Write("tmp/selected.txt", run.Path2("tables/t/t.fpt") + "\n");
				string output = run.Run("", "wait 5", "tree", "quit");
				Assert.Contains("extractor stand-in: -select", output);
				Assert.Contains("SelectedFile:", output);
				Assert.Contains("WindowsManager", output);
				Assert.Contains("BxWindowsManager", output);
			}
		}

		[Fact]
		public void NoSelectionQuits()
		{
			using (var run = new PlayerRun())
			{
				string output = run.Run("", "wait 20");
				Assert.Contains("extractor stand-in: -select", output);
				Assert.Contains("Extractor exception:", output);
			}
		}
	}
}
