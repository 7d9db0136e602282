using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Linq;

namespace Dormouse.Syrilio.Graphics.Shapes
{
    /// <summary>
    /// Tube along a polyline, built from rings of vertices around each point.
    /// </summary>
    public class Line : Shape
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


        public Line(Vector3 a, Vector3 b, float thickness, Color color, int steps = 4)
            : this(new Vector3[] { a, b }, thickness, color, steps)
        {
        }

        /// <summary>
        /// steps adds extra vertices per ring on top of the four minimum; a negative value throws.
        /// </summary>
        public Line(Vector3[] points, float thickness, Color color, int steps = 0)
        {
            if (steps < 0)
            {
                throw new ArgumentOutOfRangeException("Must be greater than or equal to zero", "steps");
            }
            steps += 4;

            mVertices = new VertexPositionColor[points.Length * steps];
            // Example: 3 points with steps 0 give rings of 4 and 2 * 4 * 6 = 48 indices; fewer
            // than two points give none.
            mIndices = new uint[Math.Max(points.Length - 1, 0) * steps * 6];

            uint vi = 0;
            for (int i = 0; i < points.Length - 1; i++)
            {
                Vector3 p1 = points[i];
                Vector3 p2 = points[i + 1];
                
                // The ring's plane comes from the point's direction from the origin and from the
                // segment direction.
                Vector3 normal1 = Vector3.Normalize(p1);
                Vector3 normal2 = Vector3.Cross(Vector3.Normalize(p1 - p2), normal1);
                for (int j = 0; j < steps; j++)
                {
                    float theta = MathHelper.Pi * (-0.5f * (j - 1f) / steps);
                    float c = (float)Math.Cos(theta);
                    float s = (float)Math.Sin(theta);

                    Vector3 displacement = new Vector3(c, 0, s) * thickness;


                    mVertices[vi].Color = color;
                    mVertices[vi++].Position = p1 + displacement * normal1 + displacement * normal2;
                }
            }

            int ii = 0;
            for (int i = 0; i < points.Length - 1; i++)
            {
                uint start = (uint)(i * steps);
                for (uint j = 0; j < steps; j++)
                {
                    // Wraps the last vertex of a ring back to the first, so the tube is closed.
                    uint k = (j + 1) % (uint)steps;

                    mIndices[ii + 0] = start + j;
                    // Adding steps moves to the same slot on the next ring.
                    mIndices[ii + 1] = start + j + (uint)steps;
                    mIndices[ii + 2] = start + k;

                    mIndices[ii + 3] = start + j + (uint)steps;
                    mIndices[ii + 4] = start + k + (uint)steps;
                    mIndices[ii + 5] = start + k;

                    ii += 6;
                }
            }
        }
    }
}
