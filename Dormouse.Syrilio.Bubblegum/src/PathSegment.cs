/*
 * Base for segment kinds, each storing a fixed number of points. The last point is where the
 * segment ends, and Fill passes it as previous to the next segment. For the same steps, Prepare
 * must reserve exactly as many points as Materialize later adds, or MeshBuilder.Add throws.
 */
using Microsoft.Xna.Framework;
using System;

namespace Dormouse.Syrilio.Bubblegum
{
    public enum PathSegmentType
    {
        Move,
        Line,
        Quadratic,
        Cubic
    }

    public abstract class PathSegment
    {
        Vector2[] mPoints;
        
        public Vector2 this[int index]
        {
            get { return mPoints[index]; }
            protected set { mPoints[index] = value; }
        }
        public int Count { get { return mPoints.Length; } }
        public Vector2 Last { get { return mPoints[Count - 1]; } }

        public abstract PathSegmentType Type { get; }

        public abstract void Prepare(int steps, MeshBuilder builder);
        public abstract void Materialize(Vector2 previous, int steps, MeshBuilder meshBuilder);

        protected PathSegment(int numPoints)
        {
            mPoints = new Vector2[numPoints];
        }
    }
}
