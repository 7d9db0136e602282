using Dormouse.Syrilio.Bubblegum;
using Microsoft.Xna.Framework;
using System;
using Xunit;

namespace Dormouse.Syrilio.Tests.Bubblegum
{
	/// <summary>
	/// Path.Fill turns move, line, quadratic, cubic and close segments into a triangle mesh under a
	/// winding rule. Triangles must wind counter-clockwise, as the canvas culls clockwise ones.
	/// </summary>
	public class PathFillTests
	{
		/// <summary>
		/// Adds a rectangle from (x0, y0) to (x1, y1) to the path as a contour of its own.
		/// </summary>
		internal static Path Square(Path path, float x0, float y0, float x1, float y1)
		{
			path.MoveTo(new Vector2(x0, y0));
			path.LineTo(new Vector2(x1, y0));
			path.LineTo(new Vector2(x1, y1));
			path.LineTo(new Vector2(x0, y1));
			path.Close();
			return path;
		}

		/// <summary>
		/// Twice the signed area of each triangle; positive when it winds counter-clockwise.
		/// </summary>
		static float Cross(PathMesh mesh, int triangle)
		{
			var a = mesh.Vertices[mesh.Indices[triangle * 3]].Position;
			var b = mesh.Vertices[mesh.Indices[triangle * 3 + 1]].Position;
			var c = mesh.Vertices[mesh.Indices[triangle * 3 + 2]].Position;
			return (b.X - a.X) * (c.Y - a.Y) - (b.Y - a.Y) * (c.X - a.X);
		}

		static float Area(PathMesh mesh)
		{
			Assert.Equal(0, mesh.IndexCount % 3);
			float area = 0;
			for (int t = 0; t < mesh.IndexCount / 3; t++)
			{
				Assert.True(Cross(mesh, t) > 0, "triangle " + t + " is not counter-clockwise");
				area += Cross(mesh, t) / 2;
			}
			return area;
		}

		static bool Covers(PathMesh mesh, Vector2 p)
		{
			for (int t = 0; t < mesh.IndexCount / 3; t++)
			{
				var inside = true;
				for (int k = 0; k < 3; k++)
				{
					var a = mesh.Vertices[mesh.Indices[t * 3 + k]].Position;
					var b = mesh.Vertices[mesh.Indices[t * 3 + (k + 1) % 3]].Position;
					inside &= (b.X - a.X) * (p.Y - a.Y) - (b.Y - a.Y) * (p.X - a.X) > 0;
				}
				if (inside)
				{
					return true;
				}
			}
			return false;
		}

		[Fact]
		public void FillsSquareWithCounterClockwiseTrianglesInFillColour()
		{
			var mesh = Square(new Path(), 0, 0, 10, 10).Fill(Winding.NonZero, Color.Orange, 8);

			Assert.Equal(100, Area(mesh), 3);
			Assert.All(mesh.Vertices, v => Assert.Equal(Color.Orange, v.Color));
		}

		[Fact]
		public void WindingRuleDecidesHolesAndOverlaps()
		{
			// The inner square runs clockwise; each contour is made counter-clockwise first, so it
			// still adds to the winding number under NonZero.
			var framed = Square(new Path(), 0, 0, 10, 10);
			Square(framed, 3, 7, 7, 3);
			var star = new Path();
			star.MoveTo(new Vector2(0, 10));
			foreach (var k in new[] { 2, 4, 1, 3, 0 })
			{
				var angle = MathHelper.PiOver2 + k * MathHelper.TwoPi / 5;
				star.LineTo(new Vector2(10 * MathF.Cos(angle), 10 * MathF.Sin(angle)));
			}

			Assert.Equal(84, Area(framed.Fill(Winding.EvenOdd, Color.White, 8)), 3);
			Assert.Equal(100, Area(framed.Fill(Winding.NonZero, Color.White, 8)), 3);
			Assert.True(Covers(star.Fill(Winding.NonZero, Color.White, 8), Vector2.Zero));
			Assert.False(Covers(star.Fill(Winding.EvenOdd, Color.White, 8), Vector2.Zero));
		}

		[Fact]
		public void FillsCurvesAtEveryStepCount()
		{
			var path = new Path();
			path.MoveTo(Vector2.Zero);
			path.QuadraticTo(new Vector2(5, -5), new Vector2(10, 0));
			path.CubicTo(new Vector2(15, 5), new Vector2(5, 15), new Vector2(0, 10));
			path.Close();

			for (int steps = 0; steps <= 32; steps++)
			{
				Assert.True(Area(path.Fill(Winding.NonZero, Color.White, steps)) > 50, "steps " + steps);
			}
		}
	}
}
