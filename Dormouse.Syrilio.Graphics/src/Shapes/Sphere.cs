/*
 * Builds a sphere mesh of the given radius and colour in the constructor, filling fixed-size
 * vertex and index arrays once. Each pass of the outer loop writes one band: a lower and upper
 * vertex per longitude step, interleaved. It then lays strip-style triangles over that run, with
 * idx marking where the band's vertices begin.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;

namespace Dormouse.Syrilio.Graphics.Shapes
{
    /// <summary>
    /// Sphere built as latitude bands, two vertices per longitude step in each band.
    /// </summary>
    public class Sphere : Shape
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
        /// <summary>
        /// Each of the steps + 1 passes writes 2 * steps triangles, one before the inner index loop
        /// and 2 * steps - 1 inside it, which is where icount comes from.
        /// </summary>
        public Sphere(float radius, Color color, int steps = 8)
        {
            // Example: steps 8 give 9 * 9 * 2 = 162 vertices and 8 * 9 * 6 = 432 indices.
            int vcount = (steps + 1) * (steps + 1) * 2;
            int icount = steps * (steps + 1) * 6;
            
            mVertices = new VertexPositionColor[vcount];
            mIndices = new uint[icount];

            // vindex and iindex are write positions in the two arrays; idx is the vertex number
            // the current band's triangles are built from.
            uint vindex = 0, iindex = 0, idx = 0;
            for (int i = 0; i <= steps; i++)
            {
                // theta is the lower edge of the band and theta2 the upper one.
                float theta = MathHelper.Pi * (-0.5f + (float)(i - 1) / steps);
                float sintheta = (float)Math.Sin(theta);
                float costheta = (float)Math.Cos(theta);
                
                float theta2 = MathHelper.Pi * (-0.5f + (float)(i) / steps);
                float sintheta2 = (float)Math.Sin(theta2);
                float costheta2 = (float)Math.Cos(theta2);

                for (int j = 0; j <= steps; j++)
                {
                    // psi is the longitude angle, stepping around the full circle.
                    float psi = MathHelper.TwoPi * ((j - 1f) / steps);
                    float cospsi = (float)Math.Cos(psi);
                    float sinpsi = (float)Math.Sin(psi);

                    mVertices[vindex].Color = color;
                    // x and z are scaled by the cosine of the latitude, so rings shrink toward the
                    // poles while y follows its sine.
                    mVertices[vindex++].Position = new Vector3(cospsi * costheta, sintheta, sinpsi * costheta) * radius;

                    mVertices[vindex].Color = color;
                    mVertices[vindex++].Position = new Vector3(cospsi * costheta2, sintheta2, sinpsi * costheta2) * radius;
                }

                // Alternating the first two indices by parity keeps the strip triangles wound the
                // same way.
                if (idx % 2 == 1)
                {
                    mIndices[iindex++] = idx + 1;
                    mIndices[iindex++] = idx;
                    mIndices[iindex++] = idx + 2;
                }
                else
                {
                    mIndices[iindex++] = idx;
                    mIndices[iindex++] = idx + 1;
                    mIndices[iindex++] = idx + 2;
                    
                }
                // After the first triangle idx sits three vertices further on; the inner loop then
                // reaches back two from each new vertex.
                idx += 3;
                for (uint j = 0; j <= (steps - 1) * 2; j++)
                {
                    // Flipping the first two indices on alternate triangles keeps neighbours
                    // sharing an edge wound the same way.
                    if (j % 2 == idx % 2)
                    {
                        mIndices[iindex++] = idx + j - 2;
                        mIndices[iindex++] = idx + j - 1;
                        mIndices[iindex++] = idx + j;
                    }
                    else
                    {
                        mIndices[iindex++] = idx + j - 1;
                        mIndices[iindex++] = idx + j - 2;
                        mIndices[iindex++] = idx + j;
                    }
                }
                // Together with the earlier 3, idx advances 2 * steps + 2 per band, the vertices a
                // band writes; with steps 8 that is 3 + 15 = 18.
                idx += (uint)(steps * 2 - 1);
            }
        }
    }
}
