/*
 * Quadratic Bézier from the previous point through Anchor to Point, found by two nested linear
 * interpolations at t = k / (steps + 2) for k from 1 to steps + 2. The point at t = 0 is skipped
 * because the previous segment already emitted it. With steps = 2, the samples are at 0.25, 0.5,
 * 0.75 and 1, and the last one equals Point.
 */
using Microsoft.Xna.Framework;

namespace Dormouse.Syrilio.Bubblegum
{
    public class QuadraticSegment : PathSegment
    {
        public override PathSegmentType Type { get { return PathSegmentType.Quadratic; } }
        public Vector2 Anchor { get { return this[0]; } set { this[0] = value; } }
        public Vector2 Point { get { return this[1]; } set { this[1] = value; } }

        public QuadraticSegment() : base(2) { }
        public QuadraticSegment(Vector2 anchor, Vector2 point) : base(2)
        {
            Anchor = anchor;
            Point = point;
        }

        public override void Prepare(int steps, MeshBuilder builder)
        {
            builder.Reserve(steps + 2);
        }
        public override void Materialize(Vector2 previous, int steps, MeshBuilder builder)
        {
            for (int k = 1; k <= steps + 2; k++)
            {
                float t = (float)k / (steps + 2);
                var va = (Anchor - previous) * t + previous;
                var vb = (Point - Anchor) * t + Anchor;
                builder.Add((vb - va) * t + va);
            }
        }
    }
}
