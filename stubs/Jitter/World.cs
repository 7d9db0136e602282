// Stand-in for the Jitter physics library (v1): the world, holding only what Dormouse.Syrilio's
// CollisionManager calls. It runs no dynamics; it keeps the bodies added through it in its
// collision system, which hands the geometry on to Jitter2.

using System.Collections.Generic;
using Jitter.Collision;
using Jitter.Dynamics;

namespace Jitter
{
    /// <summary>
    /// Bodies added to a collision system through the world. Clear removes only those, not bodies
    /// added to the collision system directly.
    /// </summary>
    public class World
    {
        private CollisionSystem mCollisionSystem;
        private List<RigidBody> mBodies = new List<RigidBody>();

        public World(CollisionSystem collisionSystem)
        {
            mCollisionSystem = collisionSystem;
        }

        public void AddBody(RigidBody body)
        {
            mBodies.Add(body);
            mCollisionSystem.AddBody(body);
        }

        public void Clear()
        {
            foreach (RigidBody body in mBodies)
            {
                mCollisionSystem.RemoveBody(body);
            }
            mBodies.Clear();
        }
    }
}
