/*
 * Builds a tube mesh along a polyline. Each point gets a ring of vertices, with radius equal to
 * the thickness, around the local direction of the line. Consecutive rings are joined by quads of
 * two triangles each. Each ring has steps + 4 vertices, so steps 0 gives a square cross-section.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Linq;

namespace Dormouse.Syrilio.Graphics.Shapes
{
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

        public Line(Vector3[] points, float thickness, Color color, int steps = 0)
        {
            if (steps < 0)
            {
                throw new ArgumentOutOfRangeException("Must be greater than or equal to zero", "steps");
            }
            // Rings have at least four sides; the default of 4 in the two-point constructor gives
            // eight.
            steps += 4;

            mVertices = new VertexPositionColor[points.Length * steps];
            // For example, 3 points with 4 sides give 12 vertices and 2 × 4 × 6 = 48 indices.
            // Math.Max keeps the index array at size 0 when there are no points.
            mIndices = new uint[Math.Max(points.Length - 1, 0) * steps * 6];

            uint vi = 0;
            for (int i = 0; i < points.Length; i++)
            {
                Vector3 p1 = points[i];
                // Neighbours are clamped at the ends, so end rings face along their one adjacent
                // segment and inner rings face along the chord between their two neighbours.
                Vector3 p2 = points[Math.Min(i + 1, points.Length - 1)];
                Vector3 p0 = points[Math.Max(i - 1, 0)];
                
                // The ring lies across the line's direction at this point, spanned by two unit
                // axes perpendicular to it and to each other.
                Vector3 direction = Vector3.Normalize(p2 - p0);
                // The helper axis switches to X when the direction is nearly vertical, so the
                // cross product does not shrink toward zero.
                Vector3 normal1 = Vector3.Normalize(Vector3.Cross(direction, Math.Abs(direction.Y) < 0.9f ? Vector3.UnitY : Vector3.UnitX));
                Vector3 normal2 = Vector3.Cross(direction, normal1);
                for (int j = 0; j < steps; j++)
                {
                    float theta = MathHelper.TwoPi * j / steps;
                    float c = (float)Math.Cos(theta);
                    float s = (float)Math.Sin(theta);

                    mVertices[vi].Color = color;
                    mVertices[vi++].Position = p1 + (c * normal1 + s * normal2) * thickness;
                }
            }

            int ii = 0;
            for (int i = 0; i < points.Length - 1; i++)
            {
                uint start = (uint)(i * steps);
                for (uint j = 0; j < steps; j++)
                {
                    // k wraps the last side back to vertex 0 of the ring, closing the tube. Each
                    // pair of triangles spans ring i and ring i + 1, whose vertices start steps
                    // entries later.
                    uint k = (j + 1) % (uint)steps;

                    mIndices[ii + 0] = start + j;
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
