/*
 * Holds a puppet's turning state: a slerp from PreviousRotation to TargetRotation driven by Delta
 * in [0, 1], plus the side the puppet faces and a small tilt angle. MovementDirectionUpdateSystem
 * advances Delta and calls Flip when the horizontal direction reverses.
 */
using Microsoft.Xna.Framework;
using System;

namespace Dormouse.Syrilio.World.Components
{
    public class DirectionRotationComponent : Component
    {
        private Quaternion mPreviousRotation = Quaternion.Identity;
        public Quaternion PreviousRotation
        {
            get { return mPreviousRotation; }
            set { mPreviousRotation = value; }
        }

        private Quaternion mTargetRotation = Quaternion.Identity;
        public Quaternion TargetRotation
        {
            get { return mTargetRotation; }
            set { mTargetRotation = value; }
        }

        /// <summary>
        /// The direction system sets Facing to +1 or -1 from the sign of movement along X. The
        /// default of 1 counts as facing +X.
        /// </summary>
        private int mFacing = 1;
        public int Facing
        {
            get { return mFacing; }
            set { mFacing = value; }
        }

        public Quaternion CurrentRotation
        {
            get { return Quaternion.Slerp(mPreviousRotation, mTargetRotation, Delta); }
        }

        /// <summary>
        /// Tilt is π/16, about 11.25 degrees.
        /// </summary>
        private float mTilt = MathHelper.PiOver4 / 4;
        public float Tilt
        {
            get { return mTilt; }
        }

        private float mDelta = 0f;
        public float Delta
        {
            get { return mDelta; }
            set { mDelta = MathHelper.Clamp(value, 0f, 1f); }
        }

        /// <summary>
        /// RotationSpeed is the amount of Delta gained per second. At the default of 4, a turn
        /// completes in 0.25 s.
        /// </summary>
        private float mRotationSpeed = 4f;
        public float RotationSpeed
        {
            get { return mRotationSpeed; }
            set
            {
                if (value <= 0) throw new SyrilioException<ArgumentOutOfRangeException>("Syrilio.World.Components.DirectionRotationComponent.RotationSpeed", "Rotation speed (current: {1}) must be greater than zero, got {0}.", value, mRotationSpeed);
                mRotationSpeed = value;
            }
        }

        /// <summary>
        /// Starts the new turn from the current interpolated pose and sets Delta to its complement.
        /// A finished turn (Delta 1) restarts at 0, and a turn that had reached 0.3 restarts at
        /// 0.7.
        /// </summary>
        public void Flip(Quaternion direction)
        {
            mPreviousRotation = CurrentRotation;
            mTargetRotation = direction;
            mDelta = 1.0f - Delta;
        }
    }
}
