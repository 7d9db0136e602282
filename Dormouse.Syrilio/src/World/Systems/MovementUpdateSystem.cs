/*
 * Moves puppets that have movement, transform and bounds components, and separates them through
 * the scene's collision manager. Each frame it first drops the shapes of puppets that left the
 * stage, then runs Steps substeps. In each substep, every puppet speeds up or slows down, probes
 * the ground ahead, and moves its cylinder there if the height change fits its step height. Then
 * the manager reports contacts, Collide pushes shapes apart, and Resolve copies shape positions
 * into transforms.
 */
using Dormouse.Syrilio.Terrain;
using Dormouse.Syrilio.World.Components;
using Microsoft.Xna.Framework;
using System;
using System.Collections.Generic;

namespace Dormouse.Syrilio.World.Systems
{
    public class MovementUpdateSystem : ComponentSystem
    {
        private Scene mScene;

        /// <summary>
        /// Each substep gets an equal slice of the frame time, so 4 steps of a 16 ms frame take 4
        /// ms each. Steps must be positive because it divides that time.
        /// </summary>
        private int mSteps = 4;
        public int Steps
        {
            get { return mSteps; }
            set
            {
                if (value <= 0)
                    throw new SyrilioException<ArgumentOutOfRangeException>("Syrilio.World.Systems.MovementUpdateSystem", "Steps (current: {1}) must be greater than zero, got {0}.", value, mSteps);
                mSteps = value;
            }
        }
        private float mGravity = 4f;
        public float Gravity
        {
            get { return mGravity; }
            set { mGravity = value; }
        }

        /// <summary>
        /// Holds one cylinder per puppet, created the first time the puppet is seen. Each shape is
        /// tagged with its puppet so Collide can map it back.
        /// </summary>
        private Dictionary<Puppet, CollisionShape> mShapes = new Dictionary<Puppet, CollisionShape>();

        public MovementUpdateSystem(Scene scene)
        {
            mScene = scene;
            Filter.Add<MovementComponent>();
            Filter.Add<TransformComponent>();
            Filter.Add<BoundsComponent>();
        }

        public override void Update(Stage stage, GameTime gameTime)
        {
            // Removal is done on a copy while the old dictionary is enumerated, because removing
            // from a Dictionary during its own enumeration throws.
            Dictionary<Puppet, CollisionShape> oldShapes = mShapes;
            mShapes = new Dictionary<Puppet, CollisionShape>(mShapes);

            // Remove the shapes of puppets that are no longer on the stage before they collide
            foreach (KeyValuePair<Puppet, CollisionShape> pair in oldShapes)
            {
                if (!stage.Contains(pair.Key))
                {
                    pair.Value.Disconnect();
                    mShapes.Remove(pair.Key);
                }
            }

            for (int n = 0; n < mSteps; ++n)
            {
                base.Update(stage, gameTime);
                Resolve();
            }
        }

        /// <summary>
        /// Handles a puppet shape against an object that is not a shape, and also two puppet
        /// shapes. Pairs with no shape, and shapes without a Puppet tag, are ignored.
        /// </summary>
        private void Collide(object a, object b, Vector3 aPoint, Vector3 bPoint, Vector3 normal, float delta)
        {
            if (!(a is CollisionShape) || !(b is CollisionShape))
            {
                CollisionShape shape;
                Vector3 shapePoint;

                // Test to see if one of the objects is a collision shape
                if (a is CollisionShape)
                {
                    shape = a as CollisionShape;
                    shapePoint = aPoint;
                }
                else if (b is CollisionShape)
                {
                    shape = b as CollisionShape;
                    shapePoint = bPoint;
                }
                else
                {
                    return;
                }

                // If the collision shape has a puppet tag, resolve the collision
                if (!(shape.Tag is Puppet))
                    return;

                Puppet puppet = shape.Tag as Puppet;
                TransformComponent transform = puppet.GetComponent<TransformComponent>();

                // The push-back along the normal is scaled by the distance from the shape's
                // PreviousPosition to the transform's translation. For example, with
                // PreviousPosition at the origin, Translation (3,0,4), normal (1,0,0) and delta
                // 0.2, the distance is 5 and the translation becomes (-1,0,0). The shape is set to
                // match so that Resolve keeps the result.
                Vector3 n = shape.PreviousPosition - transform.Translation;
                transform.Translation = shape.PreviousPosition - normal * delta * n.Length();
                shape.Position = transform.Translation;
            }
            else
            {
                // Two puppets?
                CollisionShape shapeA = a as CollisionShape;
                CollisionShape shapeB = b as CollisionShape;

                Puppet puppetA = shapeA.Tag as Puppet;
                Puppet puppetB = shapeB.Tag as Puppet;

                // If they don't have the right filter values, there's nothing to do.
                if (puppetA == null || !puppetA.Match(Filter) ||
                    puppetB == null || !puppetB.Match(Filter))
                {
                    return;
                }

                MovementComponent moveA = puppetA.GetComponent<MovementComponent>();
                MovementComponent moveB = puppetB.GetComponent<MovementComponent>();

                // With Force 1 for A and 3 for B, the ratios are 0.25 and 0.75. A then moves
                // 0.75·delta against the normal and B moves 0.25·delta along it.
                float forcesSum = moveA.Force + moveB.Force;
                float forceRatioA = moveA.Force / forcesSum;
                float forceRatioB = moveB.Force / forcesSum;

                // The normal points from a to b. Each shape moves from where it stands after this
                // substep's move by the other's share of the penetration, so the stronger one
                // moves less; Resolve carries the shapes to the transforms.
                shapeA.Position -= normal * delta * forceRatioB;
                shapeB.Position += normal * delta * forceRatioA;
            }
        }

        /// <summary>
        /// Collisions adjust the shapes first. Then every shape's position, moved or not,
        /// overwrites its puppet's translation.
        /// </summary>
        private void Resolve()
        {
            mScene.CollisionManager.Collide(Collide);

            foreach (KeyValuePair<Puppet, CollisionShape> pair in mShapes)
            {
                Puppet puppet = pair.Key;
                CollisionShape shape = pair.Value;
                TransformComponent transform = puppet.GetComponent<TransformComponent>();

                transform.Translation = shape.Position;
            }
        }

        protected override void Update(Puppet puppet, GameTime gameTime)
        {
            TransformComponent transform = puppet.GetComponent<TransformComponent>();
            MovementComponent movement = puppet.GetComponent<MovementComponent>();
            BoundsComponent bounds = puppet.GetComponent<BoundsComponent>();

            float delta = (float)gameTime.ElapsedGameTime.TotalMilliseconds / 1000.0f / mSteps;

            CollisionShape collisionShape;
            if (!mShapes.ContainsKey(puppet))
            {
                // The shape's size is fixed at creation from BoundsComponent, and the shape starts
                // at the transform's current position.
                collisionShape = mScene.CollisionManager.AddCylinder(bounds.Radius, bounds.Height);
                collisionShape.Tag = puppet;
                collisionShape.Position = transform.Translation;
                mShapes.Add(puppet, collisionShape);
            }
            else
            {
                collisionShape = mShapes[puppet];
            }

            if (movement.IsMoving)
            {
                // The Speed setter clamps, so acceleration stops at MaxSpeed and deceleration
                // stops at 0. Only the shape moves here; the transform follows in Resolve.
                movement.Speed += movement.Acceleration * delta;

                Vector3 target = transform.Translation + movement.Direction * movement.Speed * delta;
                // Test to see if there's steppable terrain below this point
                Ray testRay = new Ray(target + Vector3.UnitY * movement.StepHeight, -Vector3.UnitY);
                // The ray starts StepHeight above the target and points down, with twice
                // StepHeight passed to Test. With StepHeight 8 and a target Y of 10, the ray
                // starts at Y 18.
                Vector3? test = mScene.CollisionManager.Test(testRay, movement.StepHeight * 2.0f);
                
                // With the puppet at Y 10 and StepHeight 8, a hit at Y 14 gives a change of 5, so
                // the puppet moves. A hit at Y 20 would mean a change of 11, so it is refused.
                // Without a hit, or when the change is refused, the shape stays put for this
                // substep.
                if (test.HasValue)
                {
                    // The puppet rests one unit above the hit point; it goes there only when
                    // that rises or drops by no more than the step height.
                    if (Math.Abs(test.Value.Y + 1.0f - transform.Translation.Y) <= movement.StepHeight)
                    {
                        target.Y = test.Value.Y + 1.0f;
                        collisionShape.Move(target);
                    }
                }
            }
            else
            {
                movement.Speed -= movement.Acceleration * delta;
            }
        }
    }
}
