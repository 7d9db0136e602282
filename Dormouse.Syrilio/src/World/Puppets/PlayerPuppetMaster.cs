/*
 * Drives a player-controlled puppet from a two-axis stick, which defaults to the arrow keys.
 * Attach must run before Update, because Update reads the MovementComponent that Attach adds. Each
 * Update turns the stick direction into movement, and switches the skeleton between the "idle" and
 * "walking" looping animations only when the moving state flips.
 */
using Dormouse.Syrilio.Input;
using Dormouse.Syrilio.World.Components;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace Dormouse.Syrilio.World.Puppets
{
    public class PlayerPuppetMaster
        : IPuppetMaster
    {
        public IStick MovementStick
        {
            // A null assignment falls back to the built-in keyboard stick.
            get { return mMovementStick ?? mDefaultMovementStick; }
            set { mMovementStick = value; }
        }
        private IStick mMovementStick;
        private IStick mDefaultMovementStick = new KeyboardStick(Keys.Left, Keys.Right, Keys.Up, Keys.Down)
        {
            InvertedY = true
        };

        /// <summary>
        /// Sets acceleration to 512 and top speed to 128 on the new movement component. It also
        /// adds the rotation, transform and bounds components.
        /// </summary>
        public void Attach(Puppet puppet)
        {
            MovementComponent movementComponent = puppet.AddComponent<MovementComponent>();
            movementComponent.Acceleration = 512.0f;
            movementComponent.MaxSpeed = 128.0f;
            puppet.AddComponent<DirectionRotationComponent>();
            puppet.AddComponent<TransformComponent>();
            puppet.AddComponent<BoundsComponent>();
        }

        public void Update(Puppet puppet, GameTime time)
        {
            // This call updates the built-in keyboard stick.
            mDefaultMovementStick.Update(time);
            float dt = time.ElapsedGameTime.Milliseconds / 1000.0f;

            SkeletonComponent skeletonComponent = null;
            if (puppet.HasComponent<SkeletonComponent>()) skeletonComponent = puppet.GetComponent<SkeletonComponent>();

            MovementComponent movementComponent = puppet.GetComponent<MovementComponent>();
            Vector2 direction = MovementStick.Direction;
            // IsMoving is read before it is overwritten, so an animation is set only on the frame
            // the state changes, on track 0 and looping. A puppet without a skeleton or animation
            // state still moves.
            if (direction.Length() == 0.0f)
            {
                if (movementComponent.IsMoving && skeletonComponent != null && skeletonComponent.AnimationState != null)
                    skeletonComponent.AnimationState.SetAnimation(0, "idle", true);
                movementComponent.IsMoving = false;
            }
            else
            {
                if (!movementComponent.IsMoving && skeletonComponent != null && skeletonComponent.AnimationState != null)
                    skeletonComponent.AnimationState.SetAnimation(0, "walking", true);

                // The stick's 2D direction maps to the X and Z axes with no vertical part.
                movementComponent.UpdateDirection(MovementStick.Direction.X, 0.0f, MovementStick.Direction.Y);
                movementComponent.IsMoving = true;
            }
        }
    }
}
