/*
 * Builds a one-colour box mesh once, in the constructor, and exposes it through the Vertices and
 * Indices overrides. Each face is a block of four corners, and two triangles are listed in the
 * index array for it. The arrays are never changed after the constructor, so every read returns
 * the same mesh. Both getters return the stored arrays themselves rather than copies.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Dormouse.Syrilio.Graphics.Shapes
{
    /// <summary>
    /// Axis-aligned box centred on the origin, drawn in a single colour.
    /// </summary>
    public class Box : Shape
    {
        /// <summary>
        /// 24 entries in six blocks of four: front (+Z), back (-Z), left (-X), right (+X), top (+Y)
        /// and bottom (-Y). The blocks start at 0, 4, 8, 12, 16 and 20, and the index array below
        /// refers to them by those offsets.
        /// </summary>
        private VertexPositionColor[] mVertices;
        /// <summary>
        /// Six indices per face, read as triples, each triple one triangle; every value lies
        /// between 0 and 23, inside mVertices.
        /// </summary>
        private uint[] mIndices;

        /// <summary>
        /// Returns the array built in the constructor, so each call gives the same reference.
        /// </summary>
        public override VertexPositionColor[] Vertices
        {
            get { return mVertices; }
        }

        /// <summary>
        /// Returns the array built in the constructor; its length is always 36.
        /// </summary>
        public override uint[] Indices
        {
            get { return mIndices; }
        }

        /// <summary>
        /// Each face has its own four vertices, so corners are not shared: 24 vertices in all.
        /// </summary>
        public Box(Vector3 size, Color color)
        {
            // Example: size (2, 4, 6) puts the corners at plus or minus (1, 2, 3).
            Vector3 halfSize = size / 2.0f;
            // Each vertex takes the same colour, so the whole box is one flat colour whatever the
            // face. A zero size component puts both faces on that axis on the same plane, and a
            // negative one swaps which face lies on which side.
            mVertices = new VertexPositionColor[]
            {
                // front
                new VertexPositionColor{
                    // In every block the four corners run around the face's edge, so the first and
                    // third corner are always opposite. Each face's two triangles split it along
                    // that diagonal: 0-2, 4-6, 8-10, 12-14, 16-18 and 20-22.
                    Position = new Vector3(-halfSize.X, -halfSize.Y, halfSize.Z),
                    Color = color
                },
                new VertexPositionColor{
                    Position = new Vector3(halfSize.X, -halfSize.Y, halfSize.Z),
                    Color = color
                },
                new VertexPositionColor{
                    Position = new Vector3(halfSize.X, halfSize.Y, halfSize.Z),
                    Color = color
                },
                new VertexPositionColor{
                    Position = new Vector3(-halfSize.X, halfSize.Y, halfSize.Z),
                    Color = color
                },

                // back
                new VertexPositionColor{
                    Position = new Vector3(-halfSize.X, -halfSize.Y, -halfSize.Z),
                    Color = color
                },
                new VertexPositionColor{
                    Position = new Vector3(halfSize.X, -halfSize.Y, -halfSize.Z),
                    Color = color
                },
                new VertexPositionColor{
                    Position = new Vector3(halfSize.X, halfSize.Y, -halfSize.Z),
                    Color = color
                },
                new VertexPositionColor{
                    Position = new Vector3(-halfSize.X, halfSize.Y, -halfSize.Z),
                    Color = color
                },

                // left
                new VertexPositionColor{
                    Position = new Vector3(-halfSize.X, -halfSize.Y, -halfSize.Z),
                    Color = color
                },
                new VertexPositionColor{
                    Position = new Vector3(-halfSize.X, halfSize.Y, -halfSize.Z),
                    Color = color
                },
                new VertexPositionColor{
                    Position = new Vector3(-halfSize.X, halfSize.Y, halfSize.Z),
                    Color = color
                },
                new VertexPositionColor{
                    Position = new Vector3(-halfSize.X, -halfSize.Y, halfSize.Z),
                    Color = color
                },

                // right
                new VertexPositionColor{
                    Position = new Vector3(halfSize.X, -halfSize.Y, -halfSize.Z),
                    Color = color
                },
                new VertexPositionColor{
                    Position = new Vector3(halfSize.X, halfSize.Y, -halfSize.Z),
                    Color = color
                },
                new VertexPositionColor{
                    Position = new Vector3(halfSize.X, halfSize.Y, halfSize.Z),
                    Color = color
                },
                new VertexPositionColor{
                    Position = new Vector3(halfSize.X, -halfSize.Y, halfSize.Z),
                    Color = color
                },

                // top
                new VertexPositionColor{
                    Position = new Vector3(-halfSize.X, halfSize.Y, -halfSize.Z),
                    Color = color
                },
                new VertexPositionColor{
                    Position = new Vector3(halfSize.X, halfSize.Y, -halfSize.Z),
                    Color = color
                },
                new VertexPositionColor{
                    Position = new Vector3(halfSize.X, halfSize.Y, halfSize.Z),
                    Color = color
                },
                new VertexPositionColor{
                    Position = new Vector3(-halfSize.X, halfSize.Y, halfSize.Z),
                    Color = color
                },

                // bottom
                new VertexPositionColor{
                    Position = new Vector3(-halfSize.X, -halfSize.Y, -halfSize.Z),
                    Color = color
                },
                new VertexPositionColor{
                    Position = new Vector3(halfSize.X, -halfSize.Y, -halfSize.Z),
                    Color = color
                },
                new VertexPositionColor{
                    Position = new Vector3(halfSize.X, -halfSize.Y, halfSize.Z),
                    Color = color
                },
                new VertexPositionColor{
                    Position = new Vector3(-halfSize.X, -halfSize.Y, halfSize.Z),
                    Color = color
                }
            };

            // Two triangles per face, 36 indices in all; the index order differs per face because
            // each face lists its corners in a different order.
            mIndices = new uint[]
            {
                // front
                0, 1, 2,
                0, 2, 3,

                // back
                4, 6, 5,
                4, 7, 6,

                // left
                8, 10, 9,
                10, 8, 11,

                // right
                12, 13, 14,
                12, 14, 15,

                // top
                16, 18, 17,
                16, 19, 18,

                // bottom
                20, 21, 22,
                20, 22, 23,
            };
        }
    }
}
