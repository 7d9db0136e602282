/*
 * Reads a mesh count, and then for each mesh its vertex and index counts, each vertex as a
 * position and a color, and each index as a 32-bit value. Arrays are allocated from the counts, so
 * the stream must match them exactly.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Dormouse.Syrilio.Bubblegum
{
    public class PathMeshReader : ContentTypeReader<PathMesh[]>
    {
        protected override PathMesh[] Read(ContentReader input, PathMesh[] existingInstance)
        {
            int numMeshes = input.ReadInt32();
            var meshes = new PathMesh[numMeshes];
            for (int i = 0; i < meshes.Length; i++)
            {
                int numVertices = input.ReadInt32();
                int numIndices = input.ReadInt32();
                var mesh = new PathMesh(numVertices, numIndices);
                for (int j = 0; j < mesh.VertexCount; j++)
                {
                    mesh.Vertices[j].Position = input.ReadVector3();
                    mesh.Vertices[j].Color = input.ReadColor();
                }
                for (int j = 0; j < mesh.IndexCount; j++)
                {
                    // These indices are local to the mesh; Canvas.AddPath shifts them when it
                    // merges meshes.
                    mesh.Indices[j] = input.ReadUInt32();
                }
                meshes[i] = mesh;
            }
            return meshes;
        }
    }
}
