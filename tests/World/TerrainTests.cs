/*
 * Tests that a flat terrain mesh is a level grid with repeating texture coordinates, and that
 * terrain added to a scene answers collision ray tests and is drawn.
 */
using Dormouse.Syrilio.Terrain;
using Dormouse.Syrilio.World;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Xunit;

namespace Dormouse.Syrilio.Tests.World
{
	public class TerrainTests
	{
		[Fact]
		public void FlatTerrainIsAGridWithRepeatingTexture()
		{
			// 4 by 4 cells give 5 × 5 = 25 vertices and 16 cells × 2 triangles × 3 = 96 indices.
			var mesh = new FlatTerrainMesh(4, 4, 8);
			Assert.Equal(25, mesh.VertexCount);
			Assert.Equal(96, mesh.IndexCount);
			var positions = new Vector3[mesh.VertexCount];
			mesh.CopyPositions(positions);
			Assert.All(positions, p => Assert.Equal(0f, p.Y));
			var uvs = new Vector2[mesh.VertexCount];
			mesh.GenerateTextureCoordinates(uvs, 16, 8);
			Assert.Equal(Vector2.Zero, uvs[0]);
			// The last vertex gets (2, 4), which matches a 32-unit side divided by 16 and by 8.
			Assert.Equal(new Vector2(2, 4), uvs[24]);
		}

		[Fact]
		public void TerrainAddedToASceneIsHitByRaysAndDrawn()
		{
			Gpu.Run(game =>
			{
				var scene = new Scene(new WorldInstance(8, 8), game);
				var texture = new Texture2D(game.GraphicsDevice, 2, 2);
				texture.SetData(new[] { Color.Lime, Color.Lime, Color.Lime, Color.Lime });
				// Offset by −16, the terrain spans −16 to 16 on X and Z. A ray at x = 12 hits it
				// and one at x = 20 misses.
				scene.AddTerrain(new FlatTerrainMesh(4, 4, 8), new Vector3(-16, 0, -16), texture);

				Vector3? hit = scene.CollisionManager.Test(new Ray(new Vector3(12, 5, 12), -Vector3.UnitY), 10);
				Assert.True(hit.HasValue);
				Assert.Equal(0f, hit.Value.Y, 3);
				Assert.Null(scene.CollisionManager.Test(new Ray(new Vector3(20, 5, 0), -Vector3.UnitY), 10));

				// Looking down onto the terrain, its upper face shows.
				scene.Camera.VerticalRotation = -1.4f;
				scene.Camera.Distance = 20;
				scene.Update(PuppetTests.Frame);
				// The centre pixel of a 32 × 32 render should show the lime texture.
				Assert.Equal(Color.Lime, Gpu.Render(game, 32, 32, () => scene.Draw(PuppetTests.Frame))[16, 16]);
			});
		}
	}
}
