/*
 * Holds the size of a puppet's cylinder, with radius 24 and height 48 by default. Both setters
 * reject negative values with a SyrilioException.
 */
using System;

namespace Dormouse.Syrilio.World.Components
{
    public class BoundsComponent : Component
    {
        /// <summary>
        /// MovementUpdateSystem reads Radius and Height only when it first creates the puppet's
        /// collision cylinder. Changing them later does not resize a shape that already exists.
        /// </summary>
        private float mRadius = 24f;
        public float Radius
        {
            get { return mRadius; }
            set
            {
                if (value < 0) throw new SyrilioException<ArgumentOutOfRangeException>("Syrilio.World.Components.Radius", "Radius (current: {1}) must be at least zero, got {0}.", value, mRadius);
                mRadius = value;
            }
        }

        private float mHeight = 48f;
        public float Height
        {
            get { return mHeight; }
            set
            {
                if (value < 0) throw new SyrilioException<ArgumentOutOfRangeException>("Syrilio.World.Components.Radius", "Height (current: {1}) must be at least zero, got {0}.", value, mHeight);
                mHeight = value;
            }
        }
    }
}
