using Microsoft.Xna.Framework;

namespace Dormouse.Syrilio.Bubblegum
{
    /// <summary>
    /// A cubic Bézier curve from the previous end point through two control anchors to Point.
    /// </summary>
    public class CubicSegment : PathSegment
    {
        public override PathSegmentType Type { get { return PathSegmentType.Cubic; } }
        public Vector2 Anchor1 { get { return this[0]; } set { this[0] = value; } }
        public Vector2 Anchor2 { get { return this[1]; } set { this[1] = value; } }
        public Vector2 Point { get { return this[2]; } set { this[2] = value; } }

        public CubicSegment() : base(3) { }
        public CubicSegment(Vector2 anchor1, Vector2 anchor2, Vector2 point) : base(3)
        {
            Anchor1 = anchor1;
            Anchor2 = anchor2;
            Point = point;
        }

        public override void Prepare(int steps, MeshBuilder builder)
        {
            // Reserves steps + 3 points, one per sample the loop below emits, with the last sample
            // at exactly t = 1.
            builder.Reserve(steps + 3);
        }
        public override void Materialize(Vector2 previous, int steps, MeshBuilder builder)
        {
            // For example, with steps = 1, the samples are at t = 0.25, 0.5, 0.75 and 1.
            for (int k = 1; k <= steps + 3; k++)
            {
                float t = (float)k / (steps + 3);
                float u = 1.0f - t;

                // Create cubic Bézier function
                float f0 = u * u * u;
                float f1 = 3 * t * (u * u);
                float f2 = 3 * (t * t) * u;
                float f3 = t * t * t;
                var av = f0 * previous + f1 * Anchor1 + f2 * Anchor2 + f3 * Point;
                builder.Add(av);
            }
        }
    }
}
