/*
 * Builds a single-colour rectangle of the given size, centred on the origin in the XY plane at Z =
 * 0, as four vertices and two triangles.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Dormouse.Syrilio.Graphics.Shapes
{
    public class Quad : Shape
    {
        private VertexPositionColor[] mVertices;
        private uint[] mIndices;

        public override VertexPositionColor[] Vertices
        {
            get { return mVertices; }
        }

        public override uint[] Indices
        {
            get { return mIndices; }
        }

        public Quad(Vector2 size, Color color)
        {
            // For example, size (2, 4) puts the corners at ±1 on X and ±2 on Y.
            Vector2 halfSize = size / 2.0f;

            mVertices = new VertexPositionColor[]
            {
                new VertexPositionColor{
                    Position = new Vector3(-halfSize.X, -halfSize.Y, 0),
                    Color = color
                },
                new VertexPositionColor{
                    Position = new Vector3(halfSize.X, -halfSize.Y, 0),
                    Color = color
                },
                new VertexPositionColor{
                    Position = new Vector3(halfSize.X, halfSize.Y, 0),
                    Color = color
                },
                new VertexPositionColor{
                    Position = new Vector3(-halfSize.X, halfSize.Y, 0),
                    Color = color
                }
            };

            // Both triangles share the diagonal from vertex 0 to vertex 2 and are wound
            // counter-clockwise as seen from +Z.
            mIndices = new uint[] { 0, 1, 2, 0, 2, 3 };
        }
    }
}
