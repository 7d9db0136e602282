/*
 * Starts a new subpath at its anchor, reserving and emitting only that point. Fill opens a new
 * builder at every Move except the first, so the anchor becomes the first point of a new contour.
 */
using Microsoft.Xna.Framework;

namespace Dormouse.Syrilio.Bubblegum
{
    public class MoveSegment : PathSegment
    {
        public override PathSegmentType Type { get { return PathSegmentType.Move; } }
        public Vector2 Anchor { get { return this[0]; } set { this[0] = value; } }

        public MoveSegment() : base(1) { }
        public MoveSegment(Vector2 anchor) : base(1)
        {
            Anchor = anchor;
        }

        public override void Prepare(int steps, MeshBuilder builder)
        {
            builder.Reserve(1);
        }
        public override void Materialize(Vector2 previous, int steps, MeshBuilder meshBuilder)
        {
            meshBuilder.Add(Anchor);
        }
    }
}
