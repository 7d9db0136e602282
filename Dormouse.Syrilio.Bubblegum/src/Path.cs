using Microsoft.Xna.Framework;
using System;
using System.Collections.Generic;

namespace Dormouse.Syrilio.Bubblegum
{
    /// <summary>
    /// The fill rule LibTessDotNet uses to decide which regions between overlapping contours are
    /// filled.
    /// </summary>
    public enum Winding
    {
        NonZero,
        EvenOdd
    }

    public class Path
    {
        List<PathSegment> mSegments = new List<PathSegment>();

        public Path() { }

        public void MoveTo(Vector2 anchor) 
        { 
            mSegments.Add(new MoveSegment(anchor));
        }
        public void LineTo(Vector2 point) 
        { 
            mSegments.Add(new LineSegment(point));
        }

        public void QuadraticTo(Vector2 anchor, Vector2 point)
        {
            mSegments.Add(new QuadraticSegment(anchor, point));
        }

        public void CubicTo(Vector2 anchor1, Vector2 anchor2, Vector2 point)
        {
            mSegments.Add(new CubicSegment(anchor1, anchor2, point));
        }

        /// <summary>
        /// Adds a line back to the start of the current contour. It does nothing on an empty path.
        /// </summary>
        public void Close()
        {
            if (mSegments.Count == 0)
            {
                return;
            }

            // Find the previous move segment or the first point
            PathSegment last = null;
            // The loop stops above index 0, so a Move in the first slot is found by the fallback
            // below instead.
            for (int i = mSegments.Count - 1; i > 0; i--)
            {
                if (mSegments[i].Type == PathSegmentType.Move)
                {
                    last = mSegments[i];
                    break;
                }
            }
            if (last == null)
            {
                // If the path did not begin with a Move, this falls back to the first point of the
                // first segment.
                last = mSegments[0];
            }

            LineTo(last[0]);
        }

        /// <summary>
        /// Runs in two passes: the first reserves counts for each contour, the second fills them.
        /// Both passes must split builders at the same Move segments, or the points would land in
        /// the wrong contour.
        /// </summary>
        public PathMesh Fill(Winding winding, Color color, int steps)
        {
            // By default, the vertex builder acts on the first of the builders
            var builders = new List<MeshBuilder>();
            builders.Add(new MeshBuilder());
            var builder = builders[0];

            // Reserve the appropriate number of vertices in the builders.
            // Because there are multiple separate move commands, there may be several builders.
            // Prepare breaks off new builders at these move points and distributes the reserved points.
            for (int i = 0; i < mSegments.Count; i++)
            {
                // Create a new builder on a move, except the first time.
                if (mSegments[i].Type == PathSegmentType.Move)
                {
                    if (i != 0)
                    {
                        builder = new MeshBuilder();
                        builders.Add(builder);
                    }
                }
                mSegments[i].Prepare(steps, builder);
            }

            // Reset the builder to point to the first one
            builder = builders[0];

            // Create and add coordinates to each builder
            builder.Materialize();
            int nextBuilderIndex = 1;
            // A path that starts with a curve uses the origin as its start point.
            var last = Vector2.Zero;
            for (int i = 0; i < mSegments.Count; i++)
            {
                if (mSegments[i].Type == PathSegmentType.Move)
                {
                    if (i != 0)
                    {
                        builder = builders[nextBuilderIndex];
                        builder.Materialize();
                        nextBuilderIndex++;
                    }
                }
                mSegments[i].Materialize(last, steps, builder);
                last = mSegments[i].Last;
            }

            // Triangulate vertices in each builder
            var mesh = MeshBuilder.Triangulate(winding, builders);
            for (int i = 0; i < mesh.VertexCount; i++)
            {
                mesh.Vertices[i].Color = color;
            }

            return mesh;
        }
    }
}
