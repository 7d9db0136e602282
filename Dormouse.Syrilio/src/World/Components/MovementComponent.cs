/*
 * Holds a puppet's heading and movement parameters for the movement and direction systems. These
 * are the current and previous direction, a speed capped by MaxSpeed, acceleration, push force and
 * step height. The numeric setters check their range and throw SyrilioException on bad input.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;

namespace Dormouse.Syrilio.World.Components
{
    public class MovementComponent : Component
    {
        private Vector3 mPreviousDirection = Vector3.UnitX;
        public Vector3 PreviousDirection
        {
            get { return mPreviousDirection; }
        }

        private Vector3 mDirection = Vector3.UnitX;
        public Vector3 Direction
        {
            get { return mDirection; }
            // The setter normalizes the vector but leaves PreviousDirection alone. The
            // UpdateDirection overloads record the previous value but store the new vector exactly
            // as given.
            set { mDirection = Vector3.Normalize(value); }
        }

        private float mSpeed = 0f;
        public float Speed
        {
            get { return mSpeed; }
            // Speed is clamped to [0, MaxSpeed]. With the default MaxSpeed of 0, every assignment
            // gives 0, so MaxSpeed must be raised before a puppet can gain speed.
            set { mSpeed = MathHelper.Clamp(value, 0f, mMaxSpeed); }
        }

        private float mMaxSpeed = 0f;
        public float MaxSpeed
        {
            get { return mMaxSpeed; }
            set
            {
                if (value < 0) throw new SyrilioException<ArgumentOutOfRangeException>("Syrilio.World.Components.MovementComponent.MaxSpeed", "Max speed (current: {1}) cannot be less than zero, got {0}.", value, mMaxSpeed);
                mMaxSpeed = value;
                // Lowering MaxSpeed also pulls the current speed down: a Speed of 10 becomes 6
                // when MaxSpeed is set to 6.
                mSpeed = MathHelper.Min(mSpeed, mMaxSpeed);
            }
        }

        private float mAcceleration = 0f;
        public float Acceleration
        {
            get { return mAcceleration; }
            set
            {
                if (value < 0) throw new SyrilioException<ArgumentOutOfRangeException>("Syrilio.World.Components.MovementComponent.Acceleration", "Acceleration (current: {1}) cannot be less than zero, got {0}.", value, mAcceleration);
                mAcceleration = value;
            }
        }

        /// <summary>
        /// Force must be positive because collision response divides by the sum of two forces. A
        /// puppet with Force 3 pushing against one with Force 1 takes a quarter of the separation.
        /// </summary>
        private float mForce = 1.0f;
        public float Force
        {
            get { return mForce; }
            set
            {
                if (value <= 0) throw new SyrilioException<ArgumentOutOfRangeException>("Syrilio.World.Components.MovementComponent", "Force (current: {1}) must be greater than zero, got {0}.", value, mForce);
                mForce = value;
            }
        }

        private float mStepHeight = 8f;
        public float StepHeight
        {
            get { return mStepHeight; }
            set
            {
                if (value < 0) throw new SyrilioException<ArgumentOutOfRangeException>("Syrilio.World.Components.MovementComponent", "Step height (current: {1}) must be greater than or equal to zero, got {0}.", value, mStepHeight);
                mStepHeight = value;
            }
        }

        private bool mIsMoving = false;
        public bool IsMoving
        {
            get { return mIsMoving; }
            set { mIsMoving = value; }
        }

        /// <summary>
        /// PreviousDirection feeds the sign comparison that decides when the direction system flips
        /// the facing.
        /// </summary>
        public void UpdateDirection(Vector3 direction)
        {
            mPreviousDirection = mDirection;
            mDirection = direction;
        }

        public void UpdateDirection(float x, float y, float z)
        {
            mPreviousDirection = mDirection;
            mDirection.X = x;
            mDirection.Y = y;
            mDirection.Z = z;
        }
    }
}
