// Stand-in for the Jitter physics library (v1): the collision system, holding only what
// Dormouse.Syrilio's CollisionManager and CollisionShape call. It tests every pair of bodies in a
// plain loop (no sweep and prune) and hands the geometry on to Jitter2: NarrowPhase.MprEpa finds
// contacts between convex parts, NarrowPhase.RayCast finds ray hits.
//
// Contacts: when only one body of a pair is static, it is body2. point1 lies on body1 and point2
// on body2; the normal is a unit vector pointing from body1 into body2, the way body2 moves to
// separate, so body1 separates along -normal; penetration is the depth along the normal. A moving
// shape touching terrain is therefore body1, and pushing it along -normal lifts it out.
// UseTriangleMeshNormal: a contact between a mesh triangle and a solid takes the triangle's
// front-face normal instead of the one Jitter2 estimates (normal = -face normal when the mesh is
// body2), and the penetration is how far the solid reaches behind the triangle's plane; the
// contact points stay those Jitter2 found.

using System.Collections.Generic;
using Jitter.Collision.Shapes;
using Jitter.Dynamics;
using Jitter.LinearMath;
using Jitter2.Collision;
using J2 = Jitter2.LinearMath;
using RigidBodyShape = Jitter2.Collision.Shapes.RigidBodyShape;

namespace Jitter.Collision
{
    /// <summary>
    /// Raised for each contact Detect finds.
    /// </summary>
    public delegate void CollisionDetectedHandler(RigidBody body1, RigidBody body2, JVector point1, JVector point2, JVector normal, float penetration);

    /// <summary>
    /// Given each body a ray hits, with the hit normal and fraction; returns whether the hit counts.
    /// </summary>
    public delegate bool RaycastCallback(RigidBody body, JVector normal, float fraction);

    /// <summary>
    /// Bodies to test against each other and against rays.
    /// </summary>
    public abstract class CollisionSystem
    {
        private List<RigidBody> mBodies = new List<RigidBody>();

        public bool UseTriangleMeshNormal { get; set; }

        public event CollisionDetectedHandler CollisionDetected;

        public void AddBody(RigidBody body)
        {
            mBodies.Add(body);
        }

        public bool RemoveBody(RigidBody body)
        {
            return mBodies.Remove(body);
        }

        /// <summary>
        /// Tests every pair of bodies but static pairs. Detection always runs on the calling
        /// thread, whatever multiThreaded says.
        /// </summary>
        public void Detect(bool multiThreaded)
        {
            RigidBody[] bodies = mBodies.ToArray();
            for (int i = 0; i < bodies.Length; ++i)
            {
                for (int j = i + 1; j < bodies.Length; ++j)
                {
                    if (bodies[i].IsStatic && bodies[j].IsStatic)
                    {
                        continue;
                    }

                    if (bodies[i].IsStatic)
                    {
                        Detect(bodies[j], bodies[i]);
                    }
                    else
                    {
                        Detect(bodies[i], bodies[j]);
                    }
                }
            }
        }

        private void Detect(RigidBody body1, RigidBody body2)
        {
            Shape shape1 = body1.Shape;
            Shape shape2 = body2.Shape;
            J2.JQuaternion orientation = J2.JQuaternion.Identity;

            for (int i = 0; i < shape1.Parts.Length; ++i)
            {
                for (int j = 0; j < shape2.Parts.Length; ++j)
                {
                    // Positions are read per part, since a handler may move a body between contacts.
                    J2.JVector position1 = body1.Position.ToJitter2();
                    J2.JVector position2 = body2.Position.ToJitter2();
                    RigidBodyShape part1 = shape1.Parts[i];
                    RigidBodyShape part2 = shape2.Parts[j];

                    if (J2.JBoundingBox.Disjoint(shape1.PartBox(i, position1), shape2.PartBox(j, position2)) ||
                        !NarrowPhase.MprEpa(part1, part2, orientation, orientation, position1, position2,
                            out J2.JVector point1, out J2.JVector point2, out J2.JVector normal, out float penetration))
                    {
                        continue;
                    }

                    // MprEpa's normal is the way part2 moves to separate, so it runs from body1 into body2.
                    if (UseTriangleMeshNormal && (shape1.FaceNormals == null) != (shape2.FaceNormals == null))
                    {
                        // MprEpa's point on a triangle lies in its plane; the depth is how far the
                        // solid's deepest point lies behind that plane.
                        if (shape2.FaceNormals != null)
                        {
                            normal = -shape2.FaceNormals[j];
                            penetration = J2.JVector.Dot(normal, Support(part1, position1, normal) - point2);
                        }
                        else
                        {
                            normal = shape1.FaceNormals[i];
                            penetration = J2.JVector.Dot(normal, point1 - Support(part2, position2, -normal));
                        }
                    }

                    CollisionDetected?.Invoke(body1, body2, JVector.FromJitter2(point1), JVector.FromJitter2(point2),
                        JVector.FromJitter2(normal), penetration);
                }
            }
        }

        private static J2.JVector Support(RigidBodyShape part, J2.JVector position, J2.JVector direction)
        {
            part.SupportMap(direction, out J2.JVector point);
            return point + position;
        }

        /// <summary>
        /// Casts a ray from origin to origin + direction. Each body hit is handed to the callback
        /// with its nearest hit (a fraction of direction, from 0 to 1); of the hits the callback
        /// accepts, the nearest is given back. Returns whether the callback accepted any.
        /// </summary>
        public bool Raycast(JVector origin, JVector direction, RaycastCallback callback, out RigidBody body, out JVector normal, out float fraction)
        {
            J2.JVector rayOrigin = origin.ToJitter2();
            J2.JVector rayDirection = direction.ToJitter2();
            J2.JQuaternion orientation = J2.JQuaternion.Identity;
            J2.JVector rayEnd = rayOrigin + rayDirection;
            var rayBox = new J2.JBoundingBox(J2.JVector.Min(rayOrigin, rayEnd), J2.JVector.Max(rayOrigin, rayEnd));
            body = null;
            normal = new JVector();
            fraction = float.MaxValue;

            foreach (RigidBody candidate in mBodies.ToArray())
            {
                J2.JVector position = candidate.Position.ToJitter2();
                float nearest = float.MaxValue;
                J2.JVector nearestNormal = J2.JVector.Zero;
                for (int i = 0; i < candidate.Shape.Parts.Length; ++i)
                {
                    // Parts whose box the ray's segment misses can't be hit.
                    if (!J2.JBoundingBox.Disjoint(rayBox, candidate.Shape.PartBox(i, position)) &&
                        NarrowPhase.RayCast(candidate.Shape.Parts[i], orientation, position, rayOrigin, rayDirection, out float lambda, out J2.JVector hitNormal) &&
                        lambda <= 1.0f && lambda < nearest)
                    {
                        nearest = lambda;
                        nearestNormal = hitNormal;
                    }
                }

                JVector candidateNormal = JVector.FromJitter2(nearestNormal);
                if (nearest <= 1.0f && callback(candidate, candidateNormal, nearest) && nearest < fraction)
                {
                    body = candidate;
                    normal = candidateNormal;
                    fraction = nearest;
                }
            }

            return body != null;
        }
    }

    /// <summary>
    /// The collision system the game creates; it tests pairs the same way as its base.
    /// </summary>
    public class CollisionSystemSAP : CollisionSystem
    {
    }
}
