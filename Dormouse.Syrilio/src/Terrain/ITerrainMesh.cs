/*
 * Contract for terrain geometry: indexed vertex positions, copies into caller arrays, texture
 * coordinates for a given texture size, and uint indices.
 */
using Microsoft.Xna.Framework;

namespace Dormouse.Syrilio.Terrain
{
    public interface ITerrainMesh
    {
        int VertexCount { get; }

        Vector3 this[int index] { get; }

        void CopyPositions(Vector3[] vertices);

        void GenerateTextureCoordinates(Vector2[] uvs, int textureWidth, int textureHeight);

        int IndexCount { get; }

        uint[] Indices { get; }
    }
}
