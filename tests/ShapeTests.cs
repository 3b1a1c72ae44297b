using System.Text.RegularExpressions;
using Xunit;

namespace Tests
{
	/// <summary>
	/// The shapes and models the import builds (Splines, Triangulator, MeshExtrusion, msModel), read back
	/// by the table script of tests/data/shapes (one Player run, shared by the tests) from the built MeshFilters.
	/// Holes through Poly2Tri and the .tga to .png conversion are in ImportTests.
	/// </summary>
	public class ShapeTests : IClassFixture<ShapeTests.Run>
	{
		public sealed class Run
		{
			public readonly string Output;

			public Run()
			{
				using (var r = new PlayerRun())
				{
					string fpt = r.InstallTable("shapes");
					Output = r.Run("\"" + fpt + "\" /verbose 10", "wait 60", "quit");
				}
			}
		}

		readonly string m_out;

		public ShapeTests(Run run)
		{
			m_out = run.Output;
		}

		int Number(string pattern)
		{
			Match m = Regex.Match(m_out, pattern);
			Assert.True(m.Success, pattern + " not found in:\n" + m_out);
			return int.Parse(m.Groups[1].Value);
		}

		[Fact]
		public void RectangularSurfaceTopIsTwoTriangles()
		{
			Assert.Contains("Shapes: surface Top top triangles 2 vertices 4 ", m_out);
		}

		[Fact]
		public void SurfaceOffThePlayfieldIsItsTopBottomAndFourSidesInOneMesh()
		{
			// 2 + 2 cap triangles and a quad per side; each side its own 4 vertices.
			Assert.Contains("Shapes: surface Block triangles 12 vertices 24 ", m_out);
		}

		[Fact]
		public void SmoothedSurfaceOutlineIsClosed()
		{
			// Square 350..450 x 100..200, all points smooth: every edge bows out, the last one (back to the first point) too.
			Match m = Regex.Match(m_out, @"Shapes: surface Pad top x (\d+) to (\d+), y (\d+) to (\d+)");
			Assert.True(m.Success, m_out);
			int[] b = new int[4];
			for (int i = 0; i < 4; i++)
				b[i] = int.Parse(m.Groups[i + 1].Value);
			Assert.True(b[0] < 350 && b[1] > 450 && b[2] < 100 && b[3] > 200, m.Value);
		}

		[Fact]
		public void SmoothedWallHasMorePointsThanTheSameSharpOutline()
		{
			int sharp = Number(@"Shapes: wall Sharp triangles \d+ vertices (\d+)");
			int round = Number(@"Shapes: wall Round triangles \d+ vertices (\d+)");
			Assert.True(round > sharp, "round " + round + ", sharp " + sharp);
		}

		[Fact]
		public void Ms3dOfOneTriangleGivesAMeshOfOneTriangle()
		{
			Assert.Contains("Shapes: peg Peg1 triangles 1 vertices 3 ", m_out);
		}

		[Fact]
		public void JointedModelGetsAnAnimatedChildWithItsBonesAndTheAnimClip()
		{
			// The bumper ring (libs/MODELS/bumperring.ms3d): one joint, one triangle, keys up to 1/30 s.
			Assert.Contains("Shapes: ring_animated bones 1 mesh triangles 1 clip anim length 0.0333", m_out);
		}
	}
}
