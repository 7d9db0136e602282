/*
 * Base for meshes that supply position-colour vertices and 32-bit indices. The first Draw uploads
 * them to GPU buffers, which are reused until Invalidate or Dispose releases them; the next Draw
 * then uploads again. CopyTo writes a shape's geometry, transformed, into larger arrays, and
 * ShapeStream uses it to merge shapes.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;

namespace Dormouse.Syrilio.Graphics.Shapes
{
    public abstract class Shape : IDisposable
    {
        private VertexBuffer mVertexBuffer;
        private IndexBuffer mIndexBuffer;
        public abstract VertexPositionColor[] Vertices { get; }
        public abstract uint[] Indices { get; }

        public virtual int VertexCount
        {
            get
            {
                if (Vertices == null)
                {
                    return 0;
                }
                else return Vertices.Length;
            }
        }
        public virtual int IndexCount
        {
            get
            {
                if (Indices == null)
                {
                    return 0;
                }
                else return Indices.Length;
            }
        }

        public void Draw(GraphicsDevice graphicsDevice)
        {
            // Nothing is drawn while vertices or indices are null or empty. A vertex buffer
            // already created in that case is kept for the next call.
            if (mVertexBuffer == null)
            {
                if (Vertices == null || Vertices.Length == 0)
                {
                    return;
                }

                mVertexBuffer = new VertexBuffer(
                    graphicsDevice,
                    typeof(VertexPositionColor),
                    Vertices.Length,
                    BufferUsage.WriteOnly
                );
                mVertexBuffer.SetData(Vertices);
            }

            if (mIndexBuffer == null)
            {
                if (Indices == null || Indices.Length == 0)
                {
                    return;
                }

                // ThirtyTwoBits matches the uint index arrays that subclasses return.
                mIndexBuffer = new IndexBuffer(
                    graphicsDevice,
                    IndexElementSize.ThirtyTwoBits,
                    Indices.Length,
                    BufferUsage.WriteOnly
                );
                mIndexBuffer.SetData(Indices);
            }

            graphicsDevice.SetVertexBuffer(mVertexBuffer);

            graphicsDevice.Indices = mIndexBuffer;
            // The indices are read as separate triangles, so the primitive count is the index
            // count / 3; 6 indices draw 2 triangles.
            graphicsDevice.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, mIndexBuffer.IndexCount / 3);
        }

        /// <summary>
        /// Subclasses call this after changing their arrays, because Draw uploads only when a
        /// buffer is missing.
        /// </summary>
        protected void Invalidate()
        {
            if (mVertexBuffer != null)
            {
                mVertexBuffer.Dispose();
                mVertexBuffer = null;
            }

            if (mIndexBuffer != null)
            {
                mIndexBuffer.Dispose();
                mIndexBuffer = null;
            }
        }

        public void Dispose()
        {
            Invalidate();
        }

        public void CopyTo(VertexPositionColor[] vertices, Matrix transform, int vertexOffset, uint[] indices, uint baseVertex, int indexOffset)
        {
            if (Vertices == null || Indices == null)
            {
                return;
            }

            for (int i = 0; i < Vertices.Length; i++)
            {
                // Only positions are transformed; colours are copied unchanged.
                vertices[vertexOffset + i].Position = Vector3.Transform(Vertices[i].Position, transform);
                vertices[vertexOffset + i].Color = Vertices[i].Color;
            }

            for (int i = 0; i < Indices.Length; i++)
            {
                // Indices are shifted by baseVertex so they point where the vertices landed; {0,
                // 1, 2} with baseVertex 4 becomes {4, 5, 6}. The caller must size both arrays to
                // fit.
                indices[indexOffset + i] = baseVertex + Indices[i];
            }
        }
    }
}
