/*
 * Collects one contour's points in two phases: Prepare calls Reserve to add up capacity,
 * Materialize allocates an array of exactly that size, and Add fills it. Triangulate passes every
 * builder's array to LibTessDotNet as a contour, tessellates with the chosen winding rule into
 * triangles, and copies the result into a PathMesh with z and color left at their defaults.
 */
using LibTessDotNet;
using Microsoft.Xna.Framework;
using System;
using System.Collections.Generic;

namespace Dormouse.Syrilio.Bubblegum
{
    public class MeshBuilder
    {
        int mCapacity = 0;
        int mCount = 0;
        ContourVertex[] mPoints;

        public int Count { get { return mCount; } }
        public int Capacity { get { return mCapacity; } }

        public MeshBuilder() { }

        public void Reserve(int count)
        {
            if (!(count > 0))
            {
                throw new ArgumentOutOfRangeException("count must be greater than 0");
            }
            mCapacity += count;
        }

        /// <summary>
        /// Must come after every Reserve for this builder and before any Add.
        /// </summary>
        public void Materialize()
        {
            mPoints = new ContourVertex[mCapacity];
        }

        public void Add(Vector2 value)
        {
            // Adding more points than were reserved throws.
            if (!(mCount < mCapacity))
            {
                throw new IndexOutOfRangeException("Path vertex overflow");
            }
            mPoints[mCount].Position.X = value.X;
            mPoints[mCount].Position.Y = value.Y;
            mCount++;
        }

        public static PathMesh Triangulate(Winding winding, IEnumerable<MeshBuilder> builders)
        {
            var tess = new Tess();
          
            foreach (var builder in builders)
            {
                tess.AddContour(builder.mPoints, ContourOrientation.CounterClockwise);
            }

            if (winding == Winding.NonZero)
            {
                // A polygon size of 3 makes every element a triangle, so each element takes three
                // entries in Elements.
                tess.Tessellate(WindingRule.NonZero, ElementType.Polygons, 3);
            }
            else if (winding == Winding.EvenOdd)
            {
                tess.Tessellate(WindingRule.EvenOdd, ElementType.Polygons, 3);
            }
            else
            {
                throw new ArgumentException("Expected valid winding enumeration");
            }

            // Four triangles, for example, give 12 indices.
            var mesh = new PathMesh(tess.VertexCount, tess.ElementCount * 3);

            for (int i = 0; i < tess.VertexCount; i++)
            {
                mesh.Vertices[i].Position.X = tess.Vertices[i].Position.X;
                mesh.Vertices[i].Position.Y = tess.Vertices[i].Position.Y;
            }

            for (int i = 0; i < tess.ElementCount * 3; i++)
            {
                mesh.Indices[i] = (uint)tess.Elements[i];
            }

            return mesh;
        }
    }
}
