/*
 * Straight segment to a single point that reserves and emits only that point, ignoring the
 * previous point and steps, because triangulation already joins consecutive contour points with
 * straight edges.
 */
using Microsoft.Xna.Framework;

namespace Dormouse.Syrilio.Bubblegum
{
    public class LineSegment : PathSegment
    {
        public override PathSegmentType Type { get { return PathSegmentType.Line; } }
        public Vector2 Point { get { return this[0]; } set { this[0] = value; } }

        public LineSegment() : base(1) { }
        public LineSegment(Vector2 point) : base(1) {
            Point = point;
        }

        public override void Prepare(int steps, MeshBuilder builder)
        {
            builder.Reserve(1);
        }
        public override void Materialize(Vector2 previous, int steps, MeshBuilder builder)
        {
            builder.Add(Point);
        }
    }
}
