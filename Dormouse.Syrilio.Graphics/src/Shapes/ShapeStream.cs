/*
 * Shape that merges other shapes into one vertex set and one index set, so they draw with a single
 * Draw call.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.Generic;

namespace Dormouse.Syrilio.Graphics.Shapes
{
    public class ShapeStream : Shape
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

        public void Add(Shape shape, Matrix transform)
        {
            VertexPositionColor[] newVertices = new VertexPositionColor[VertexCount + shape.VertexCount];
            uint[] newIndices = new uint[IndexCount + shape.IndexCount];

            if (mVertices != null)
            {
                mVertices.CopyTo(newVertices, 0);
            }
            if (mIndices != null)
            {
                mIndices.CopyTo(newIndices, 0);
            }

            // VertexCount and IndexCount still describe the old arrays at this point, so the added
            // shape lands right after them; 4 existing vertices shift its indices by 4.
            shape.CopyTo(newVertices, transform, VertexCount, newIndices, (uint)VertexCount, IndexCount);

            mVertices = newVertices;
            mIndices = newIndices;

            // Dropping the uploaded buffers makes the next Draw send the merged arrays.
            Invalidate();
        }
    }
}
