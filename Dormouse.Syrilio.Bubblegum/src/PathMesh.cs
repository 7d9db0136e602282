/*
 * Fixed-size vertex and index arrays for one triangulated fill. The counts are the array lengths,
 * and the contents are filled through the returned arrays by MeshBuilder.Triangulate, Path.Fill or
 * PathMeshReader.
 */
using Microsoft.Xna.Framework.Graphics;

namespace Dormouse.Syrilio.Bubblegum
{
    public class PathMesh
    {
        VertexPositionColor[] mVertices;
        uint[] mIndices;

        public int VertexCount { get { return mVertices.Length; } }
        public VertexPositionColor[] Vertices { get { return mVertices; } }
        public int IndexCount { get { return mIndices.Length; } }
        public uint[] Indices { get { return mIndices; } }

        public PathMesh(int numVertices, int numIndices) {
            mVertices = new VertexPositionColor[numVertices];
            mIndices = new uint[numIndices];
        }
    }
}
