// Stand-in for the Jitter physics library (v1): the rigid body, holding only what
// Dormouse.Syrilio's CollisionManager and CollisionShape call. Bodies here never move by
// themselves; they only carry a shape, a position and a tag for the collision system, which hands
// the geometry on to Jitter2.

using Jitter.Collision.Shapes;
using Jitter.LinearMath;

namespace Jitter.Dynamics
{
    /// <summary>
    /// A shape placed at a position (no rotation). Static bodies are never tested against each
    /// other.
    /// </summary>
    public class RigidBody
    {
        public RigidBody(Shape shape)
        {
            Shape = shape;
        }

        public Shape Shape { get; }

        public bool IsStatic { get; set; }

        public JVector Position { get; set; }

        public object Tag { get; set; }
    }
}
