// Stand-in for LibTessDotNet's tessellator (Tess), holding only the members that
// Dormouse.Syrilio.Bubblegum's MeshBuilder calls. It hands the work on to Clipper2: Clipper.Union
// resolves overlaps, self-intersections and holes under the winding rule, and Clipper.Triangulate
// cuts the result into triangles.

using Clipper2Lib;
using System;
using System.Collections.Generic;

namespace LibTessDotNet
{
    /// <summary>
    /// Collects contours, then fills them under a winding rule into triangles that wind
    /// counter-clockwise (x right, y up). Vertices that coincide are shared between triangles.
    /// </summary>
    public class Tess
    {
        /// <summary>
        /// Decimal places Clipper2 keeps when it rounds coordinates to its integer grid.
        /// </summary>
        const int Decimals = 4;

        PathsD mContours = new PathsD();
        ContourVertex[] mVertices = new ContourVertex[0];
        int[] mElements = new int[0];
        int mElementCount = 0;

        public ContourVertex[] Vertices { get { return mVertices; } }
        public int VertexCount { get { return mVertices.Length; } }
        public int[] Elements { get { return mElements; } }
        public int ElementCount { get { return mElementCount; } }

        /// <summary>
        /// Adds one contour. A null contour, or one of fewer than three points, encloses nothing
        /// and is ignored.
        /// </summary>
        public void AddContour(ContourVertex[] vertices, ContourOrientation orientation)
        {
            if (vertices == null || vertices.Length < 3)
            {
                return;
            }

            var path = new PathD(vertices.Length);
            foreach (var vertex in vertices)
            {
                path.Add(new PointD(vertex.Position.X, vertex.Position.Y));
            }
            if (orientation == ContourOrientation.CounterClockwise && !Clipper.IsPositive(path))
            {
                path.Reverse();
            }
            mContours.Add(path);
        }

        /// <summary>
        /// Fills the contours added so far. Only triangles are made, so polySize must be 3. Input
        /// that encloses no area gives zero elements.
        /// </summary>
        public void Tessellate(WindingRule windingRule, ElementType elementType, int polySize)
        {
            if (elementType != ElementType.Polygons || polySize != 3)
            {
                throw new NotSupportedException("Only triangles (polygons of size 3) are supported");
            }

            var fillRule = windingRule == WindingRule.NonZero ? FillRule.NonZero : FillRule.EvenOdd;
            var regions = Clipper.Union(mContours, null, fillRule, Decimals);
            var result = Clipper.Triangulate(regions, Decimals, out PathsD triangles, true);
            if (result == TriangulateResult.noPolygons)
            {
                triangles = new PathsD();
            }
            else if (result != TriangulateResult.success)
            {
                throw new InvalidOperationException("Triangulation failed: " + result);
            }

            var vertices = new List<ContourVertex>();
            var indices = new Dictionary<(double, double), int>();
            mElements = new int[triangles.Count * 3];
            mElementCount = triangles.Count;
            for (int i = 0; i < triangles.Count; i++)
            {
                var triangle = triangles[i];
                if (!Clipper.IsPositive(triangle))
                {
                    triangle.Reverse();
                }
                for (int k = 0; k < 3; k++)
                {
                    var key = (triangle[k].x, triangle[k].y);
                    if (!indices.TryGetValue(key, out int index))
                    {
                        index = vertices.Count;
                        indices.Add(key, index);
                        var vertex = new ContourVertex();
                        vertex.Position.X = (float)triangle[k].x;
                        vertex.Position.Y = (float)triangle[k].y;
                        vertices.Add(vertex);
                    }
                    mElements[i * 3 + k] = index;
                }
            }
            mVertices = vertices.ToArray();
        }
    }
}
