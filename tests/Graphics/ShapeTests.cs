/*
 * Builds box, quad, sphere and line shapes, checks their vertex and index layout, merges two of
 * them into one stream, and draws them on the real device to check colours and depth clipping.
 */
using System;
using System.Linq;
using Dormouse.Syrilio.Graphics.Shapes;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Xunit;

namespace Dormouse.Syrilio.Tests.Graphics
{
	public class ShapeTests
	{
		[Fact]
		public void ShapesMergeIntoOneStreamAndDraw()
		{
			var box = new Box(new Vector3(2, 4, 6), Color.Blue);
			// A box of size (2, 4, 6) is centred on its origin, so a corner lies at the half
			// extents.
			Assert.Equal(new Vector3(1, 2, 3), box.Vertices[2].Position);
			var stream = new ShapeStream();
			stream.Add(box, Matrix.Identity);
			stream.Add(new Quad(new Vector2(2, 2), Color.Red), Matrix.CreateTranslation(5, 0, 0));

			// The box has 24 vertices and 36 indices and the quad 4 and 6, giving 28 and 42.
			Assert.Equal(28, stream.VertexCount);
			Assert.Equal(42, stream.IndexCount);
			// The quad's indices are offset by the 24 vertices already in the stream.
			Assert.Equal(new uint[] { 24, 25, 26, 24, 26, 27 }, stream.Indices.Skip(36));
			// The quad's corner (-1, -1, 0), moved by the translation (5, 0, 0).
			Assert.Equal(new Vector3(4, -1, 0), stream.Vertices[24].Position);
			Assert.Equal(Color.Red, stream.Vertices[27].Color);

			var sphere = new Sphere(1, Color.White);
			Assert.All(sphere.Indices, i => Assert.True(i < sphere.VertexCount));

			Gpu.Run(game =>
			{
				var device = game.GraphicsDevice;
				using (var effect = new BasicEffect(device) { VertexColorEnabled = true })
				{
					Picture picture = Gpu.Render(game, 16, 16, () =>
					{
						device.RasterizerState = RasterizerState.CullClockwise;
						device.DepthStencilState = DepthStencilState.None;
						effect.Projection = Matrix.CreateOrthographicOffCenter(0, 8, 0, 8, -10, 10);
						effect.CurrentTechnique.Passes[0].Apply();
						stream.Draw(device);
					});
					// The quad spans 4 to 6 on X and the box's front up to 1, two pixels a unit.
					Assert.Equal(Color.Red, picture[10, 0]);
					// Pixel 1 is at x = 0.5, on the box's front; pixel 14 is at x = 7, past the
					// quad.
					Assert.Equal(Color.Blue, picture[1, 0]);
					Assert.Equal(Color.Black, picture[14, 0]);

					// From above, with the far plane between the top and the bottom: the top shows.
					picture = Gpu.Render(game, 16, 16, () =>
					{
						device.RasterizerState = RasterizerState.CullClockwise;
						effect.View = Matrix.CreateLookAt(new Vector3(0, 10, 0), Vector3.Zero, -Vector3.UnitZ);
						effect.Projection = Matrix.CreateOrthographicOffCenter(-4, 4, -4, 4, 0, 10);
						effect.CurrentTechnique.Passes[0].Apply();
						box.Draw(device);
					});
					// The box's top at y = 2 lies 8 from the eye and its bottom lies 12 away,
					// beyond the far plane of 10.
					Assert.Equal(Color.Blue, picture[8, 8]);
				}
			});
		}

		[Fact]
		public void LineIsATubeAtItsThicknessAroundBothEnds()
		{
			var line = new Line(new Vector3(0, 0, 0), new Vector3(0, 10, 0), 1, Color.White);

			foreach (var vertex in line.Vertices)
			{
				Assert.Equal(1f, new Vector2(vertex.Position.X, vertex.Position.Z).Length(), 3);
			}
			Assert.Equal(8, line.Vertices.Count(v => v.Position.Y == 0));
			Assert.Equal(8, line.Vertices.Count(v => v.Position.Y == 10));
			// Eight sides, with two triangles a side and three indices a triangle: 48.
			Assert.Equal(48, line.IndexCount);
			Assert.Throws<ArgumentOutOfRangeException>(() => new Line(new[] { Vector3.Zero }, 1, Color.White, -1));
		}
	}
}
