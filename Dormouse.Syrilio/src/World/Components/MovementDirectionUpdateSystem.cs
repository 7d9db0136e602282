/*
 * Each frame, turns a moving puppet's heading into a facing. The sign of Direction.X picks left or
 * right, and the sign of Direction.Z adds a small lean about Y. The system then advances the turn
 * and writes CurrentRotation times the lean into the transform. The lean is identity when the
 * puppet is not moving.
 */
using Dormouse.Syrilio.Terrain;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using System;

namespace Dormouse.Syrilio.World.Components
{
    public class MovementDirectionUpdateSystem : ComponentSystem
    {
        public MovementDirectionUpdateSystem()
        {
            Filter.Add<TransformComponent>();
            Filter.Add<DirectionRotationComponent>();
            Filter.Add<MovementComponent>();
        }

        protected override void Update(Puppet puppet, GameTime gameTime)
        {
            MovementComponent movement = puppet.GetComponent<MovementComponent>();
            DirectionRotationComponent rotation = puppet.GetComponent<DirectionRotationComponent>();
            TransformComponent transform = puppet.GetComponent<TransformComponent>();

            Quaternion tilt = Quaternion.Identity;

            if (movement.IsMoving)
            {
                int prevSignX = Math.Sign(movement.PreviousDirection.X);
                int signX = Math.Sign(movement.Direction.X);
                int signZ = Math.Sign(movement.Direction.Z);
                
                float offset = 0;
                if (signZ < 0)
                    offset = -rotation.Tilt;
                else if (signZ > 0)
                    offset = rotation.Tilt;
                else
                    offset = 0;
                
                Quaternion targetRotation;
                
                // When X is zero, the existing Facing decides the target. A Facing of 0 falls
                // through to identity.
                if (signX > 0 || signX == 0 && rotation.Facing > 0)
                {
                    targetRotation = Quaternion.CreateFromAxisAngle(Vector3.UnitY, 0);
                    // The lean's sign is mirrored between the two facings so that the model's X
                    // axis swings toward the Z direction of travel. For example, facing right and
                    // moving +Z gives an angle of -Tilt, which maps +X to (cos t, 0, sin t).
                    tilt = Quaternion.CreateFromAxisAngle(Vector3.UnitY, -offset);
                }
                else if (signX < 0 || signX == 0 && rotation.Facing < 0)
                {
                    targetRotation = Quaternion.CreateFromAxisAngle(Vector3.UnitY, MathHelper.Pi);
                    tilt = Quaternion.CreateFromAxisAngle(Vector3.UnitY, +offset);
                }
                else
                {
                    targetRotation = Quaternion.Identity;
                }

                // The target is applied only when there is movement along X. If the sign of X
                // differs from the previous direction, including a change from 0, Flip restarts
                // the turn. Otherwise the target is replaced in the middle of the turn.
                if (signX != 0)
                {
                    
                    if (prevSignX != signX)
                    {
                        rotation.Flip(targetRotation);
                    }
                    else
                    {
                        rotation.TargetRotation = targetRotation;
                    }
                    rotation.Facing = signX;
                }
            }

            // This runs every frame, moving or not. A 16 ms frame at RotationSpeed 4 adds 0.064 to
            // Delta, which stops at 1.
            float delta = (float)gameTime.ElapsedGameTime.TotalMilliseconds / 1000.0f;
            rotation.Delta += delta * rotation.RotationSpeed;
            transform.Rotation = rotation.CurrentRotation * tilt;
        }
    }
}
