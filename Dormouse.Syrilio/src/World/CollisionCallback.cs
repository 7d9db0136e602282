/*
 * Handler signature that receives both colliding objects, their contact points, a normal and a
 * delta.
 */
using Microsoft.Xna.Framework;

namespace Dormouse.Syrilio.World
{
    public delegate void CollisionCallback(object a, object b, Vector3 aPoint, Vector3 bPoint, Vector3 normal, float delta);
}
