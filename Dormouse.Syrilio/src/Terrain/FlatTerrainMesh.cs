using Microsoft.Xna.Framework;

namespace Dormouse.Syrilio.Terrain
{
    /// <summary>
    /// A flat grid of square cells in the XZ plane at height 0, from the origin towards +X and +Z.
    /// Its triangles face up.
    /// </summary>
    public class FlatTerrainMesh : ITerrainMesh
    {
        private Vector3[] mPositions;
        private uint[] mIndices;

        public FlatTerrainMesh(int cellsX, int cellsZ, float cellSize)
        {
            int width = cellsX + 1;
            mPositions = new Vector3[width * (cellsZ + 1)];
            for (int z = 0; z <= cellsZ; ++z)
                for (int x = 0; x <= cellsX; ++x)
                    mPositions[z * width + x] = new Vector3(x * cellSize, 0, z * cellSize);

            mIndices = new uint[cellsX * cellsZ * 6];
            int i = 0;
            for (int z = 0; z < cellsZ; ++z)
            {
                for (int x = 0; x < cellsX; ++x)
                {
                    uint a = (uint)(z * width + x);
                    uint c = a + (uint)width;
                    // Counter-clockwise seen from above, so the faces survive CullClockwise.
                    mIndices[i++] = a;
                    mIndices[i++] = c;
                    mIndices[i++] = a + 1;
                    mIndices[i++] = a + 1;
                    mIndices[i++] = c;
                    mIndices[i++] = c + 1;
                }
            }
        }

        public int VertexCount { get { return mPositions.Length; } }

        public Vector3 this[int index] { get { return mPositions[index]; } }

        public void CopyPositions(Vector3[] vertices)
        {
            mPositions.CopyTo(vertices, 0);
        }

        /// <summary>
        /// The texture repeats every textureWidth units along X and textureHeight units along Z.
        /// </summary>
        public void GenerateTextureCoordinates(Vector2[] uvs, int textureWidth, int textureHeight)
        {
            for (int i = 0; i < mPositions.Length; ++i)
                uvs[i] = new Vector2(mPositions[i].X / textureWidth, mPositions[i].Z / textureHeight);
        }

        public int IndexCount { get { return mIndices.Length; } }

        public uint[] Indices { get { return mIndices; } }
    }
}
