/*
 * Checks that a canvas and an array of path meshes are read back correctly from content built in
 * memory. Xnb.Load is given a reader type and a callback that writes the bytes, and the asserts
 * compare the loaded result with the values written.
 */
using System.IO;
using Dormouse.Syrilio.Bubblegum;
using Microsoft.Xna.Framework;
using Xunit;

namespace Dormouse.Syrilio.Tests.Bubblegum
{
	public class ContentReaderTests
	{
		/// <summary>
		/// Writes a vertex as x, y, a zero z and the colour's packed value, so the positions read
		/// back have zero Z.
		/// </summary>
		private static void WriteVertex(BinaryWriter writer, float x, float y, Color color)
		{
			writer.Write(x);
			writer.Write(y);
			writer.Write(0f);
			writer.Write(color.PackedValue);
		}

		[Fact]
		public void CanvasesAndPathMeshesLoadFromContent()
		{
			Gpu.Run(game =>
			{
				Canvas canvas = Xnb.Load<Canvas>(game.Services, typeof(CanvasReader), writer =>
				{
					// Vertex and index counts, both 3, checked against VertexCount and IndexCount
					// below.
					writer.Write(3);
					writer.Write(3);
					WriteVertex(writer, 0, 0, Color.Red);
					// The float after each vertex comes back as that vertex's Group, so vertex 2
					// reads as group 1.
					writer.Write(0f);
					WriteVertex(writer, 1, 0, Color.Red);
					writer.Write(1f);
					WriteVertex(writer, 0, 1, Color.Red);
					writer.Write(1f);
					writer.Write(0u);
					writer.Write(1u);
					writer.Write(2u);
					// Two groups, read back as group 0 named root and group 1 unnamed with parent
					// 0.
					writer.Write(2);
					writer.Write(false);
					writer.Write(true);
					writer.Write("root");
					writer.Write(true);
					writer.Write(0);
					writer.Write(false);
				});
				Assert.Equal(3, canvas.VertexCount);
				Assert.Equal(3, canvas.IndexCount);
				Assert.Equal(new Vector3(1, 0, 0), canvas.Vertices[1].Position);
				Assert.Equal(Color.Red, canvas.Vertices[1].Color);
				Assert.Equal(1f, canvas.Vertices[2].Group);
				Assert.Equal(2u, canvas.Indices[2]);
				Assert.Equal(2, canvas.GroupCount);
				Assert.Equal(0, canvas.GetGroupIndex("root"));
				Assert.Equal(0, canvas.GetGroupParent(1));
				Assert.Null(canvas.GetGroupName(1));

				PathMesh[] meshes = Xnb.Load<PathMesh[]>(game.Services, typeof(PathMeshReader), writer =>
				{
					// Two meshes, the first holding the blue vertex at (5, 6), the second three
					// indices.
					writer.Write(2);
					writer.Write(1);
					writer.Write(0);
					WriteVertex(writer, 5, 6, Color.Blue);
					writer.Write(0);
					writer.Write(3);
					writer.Write(0u);
					writer.Write(0u);
					writer.Write(0u);
				});
				Assert.Equal(2, meshes.Length);
				Assert.Equal(new Vector3(5, 6, 0), meshes[0].Vertices[0].Position);
				Assert.Equal(Color.Blue, meshes[0].Vertices[0].Color);
				Assert.Equal(3, meshes[1].IndexCount);
			});
		}
	}
}
