// Stand-in for the Jitter physics library (v1): shapes, holding only what Dormouse.Syrilio's
// CollisionManager calls. Each shape hands its geometry on to Jitter2 as convex parts: a capsule is
// one Jitter2 CapsuleShape, a triangle mesh is one Jitter2 TriangleShape per triangle.

using Jitter2.Collision.Shapes;

namespace Jitter.Collision.Shapes
{
    /// <summary>
    /// A shape made of Jitter2 convex parts, in the body's local frame. FaceNormals is null for a
    /// solid, or holds the front-face normal of each part for a triangle mesh.
    /// </summary>
    public abstract class Shape
    {
        internal RigidBodyShape[] Parts { get; set; }

        internal Jitter2.LinearMath.JVector[] FaceNormals { get; set; }

        private Jitter2.LinearMath.JBoundingBox[] mBoxes;

        /// <summary>
        /// The bounding box of a part placed at the given position. Parts are never turned, so
        /// each box is worked out once, at the origin, and moved.
        /// </summary>
        internal Jitter2.LinearMath.JBoundingBox PartBox(int index, Jitter2.LinearMath.JVector position)
        {
            if (mBoxes == null)
            {
                mBoxes = new Jitter2.LinearMath.JBoundingBox[Parts.Length];
                for (int i = 0; i < Parts.Length; ++i)
                {
                    Parts[i].CalculateBoundingBox(Jitter2.LinearMath.JQuaternion.Identity, Jitter2.LinearMath.JVector.Zero, out mBoxes[i]);
                }
            }
            return new Jitter2.LinearMath.JBoundingBox(mBoxes[index].Min + position, mBoxes[index].Max + position);
        }
    }

    /// <summary>
    /// A capsule standing along the local Y axis, centred on the origin; length excludes the two
    /// hemispherical caps.
    /// </summary>
    public class CapsuleShape : Shape
    {
        public CapsuleShape(float length, float radius)
        {
            Parts = new RigidBodyShape[] { new Jitter2.Collision.Shapes.CapsuleShape(radius, length) };
        }
    }

    /// <summary>
    /// The triangles of an octree as a hollow surface.
    /// </summary>
    public class TriangleMeshShape : Shape
    {
        public TriangleMeshShape(Octree octree)
        {
            Parts = octree.Triangles;
            FaceNormals = octree.Normals;
        }
    }
}
