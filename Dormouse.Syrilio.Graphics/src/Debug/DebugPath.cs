/*
 * Turns a sequence of 2D points into a thick line made of triangles and draws it with the XNA
 * Framework. The constructor builds each segment between consecutive points as two triangles in a
 * CPU-side vertex list. The first Draw copies that list into a vertex buffer and creates the
 * effect, because only Draw receives a GraphicsDevice. Dispose releases whichever of those GPU
 * objects Draw created.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Dormouse.Syrilio.Bubblegum;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Dormouse.Syrilio.Graphics.Debug
{
    public class DebugPath : IDisposable
    {
        private BasicEffect mBasicEffect;
        private VertexBuffer mVertexBuffer;
        private List<VertexPositionColor> mVertices
            = new List<VertexPositionColor>();

        public DebugPath(IEnumerable<Vector2> path, float thickness,
                         Color color, bool closed = false)
        {
            // A null path leaves the vertex list empty, so Draw later returns without creating any
            // GPU resources.
            if (path == null)
            {
                return;
            }

            var halfThickness = thickness / 2;
            var isFirstPoint = true;
            var firstPoint = Vector2.Zero;
            var previousPoint = Vector2.Zero;
            foreach (var i in path)
            {
                // Every point after the first closes a segment with the point before it, so n
                // points give n-1 segments of six vertices each.
                if (!isFirstPoint)
                {
                    AddVertex(previousPoint, i, halfThickness, color);
                }
                else
                {
                    firstPoint = i;
                    isFirstPoint = false;
                }

                previousPoint = i;
            }

            // The closing segment runs from the last point back to the first.
            if (closed)
            {
                AddVertex(previousPoint, firstPoint, halfThickness, color);
            }
        }

        private void AddVertex(Vector2 i, Vector2 j, float halfThickness,
                               Color color)
        {
            var iVec = new Vector3(i, 0);
            var jVec = new Vector3(j, 0);
            // The direction from j to i, rotated a quarter turn, is a unit perpendicular;
            // offsetting both ends by plus and minus half the thickness gives the four corners.
            // For example, i=(0,0), j=(10,0) and thickness 4 give yPara=(0,1) and corners (0,±2)
            // and (10,±2).
            var normalizedVec = Vector3.Normalize(iVec - jVec);
            var yPara = new Vector3(normalizedVec.Y, -normalizedVec.X, 0);
            var vertex0 = new VertexPositionColor(iVec - yPara * halfThickness,
                                                  color);
            var vertex1 = new VertexPositionColor(iVec + yPara * halfThickness,
                                                  color);
            var vertex2 = new VertexPositionColor(jVec - yPara * halfThickness,
                                                  color);
            var vertex3 = new VertexPositionColor(jVec + yPara * halfThickness,
                                                  color);

            // Triangles (1,0,2) and (3,1,2) together cover the rectangle.
            mVertices.Add(vertex1);
            mVertices.Add(vertex0);
            mVertices.Add(vertex2);

            mVertices.Add(vertex3);
            mVertices.Add(vertex1);
            mVertices.Add(vertex2);
        }

        public void Draw(GraphicsDevice graphicsDevice)
        {
            if (mVertexBuffer == null)
            {
                // Returning here avoids creating a zero-length vertex buffer.
                if (mVertices.Count == 0)
                {
                    return;
                }

                mVertexBuffer = new VertexBuffer(
                    graphicsDevice,
                    typeof(VertexPositionColor),
                    mVertices.Count,
                    BufferUsage.WriteOnly);
                mVertexBuffer.SetData(mVertices.ToArray());
            }

            if (mBasicEffect == null)
            {
                mBasicEffect = new BasicEffect(graphicsDevice)
                    {
                        VertexColorEnabled = true
                    };
            }

            mBasicEffect.World = Matrix.Identity;
            mBasicEffect.View = Matrix.Identity;
            // Bottom 0 and top height put the origin at the lower-left of the back buffer with
            // units in pixels. The projection is rebuilt on every call, so it follows back-buffer
            // resizes.
            mBasicEffect.Projection = Matrix.CreateOrthographicOffCenter(0, 
                graphicsDevice.PresentationParameters.BackBufferWidth, 
                0, 
                graphicsDevice.PresentationParameters.BackBufferHeight, 
                -1, 1);

            if (mVertexBuffer.VertexCount > 0)
            {
                graphicsDevice.SetVertexBuffer(mVertexBuffer);

                foreach (var pass in mBasicEffect.CurrentTechnique.Passes)
                {
                    pass.Apply();
                    // Each triangle uses three vertices, so a segment's six vertices draw as two
                    // triangles.
                    graphicsDevice.DrawPrimitives(PrimitiveType.TriangleList, 
                        0, mVertexBuffer.VertexCount/3);
                }
            }
        }

        public void Dispose()
        {
            // Either object is still null if Draw never ran or returned early.
            if (mBasicEffect != null)
            {
                mBasicEffect.Dispose();
            }

            if (mVertexBuffer != null)
            {
                mVertexBuffer.Dispose();
            }
        }
    }
}
