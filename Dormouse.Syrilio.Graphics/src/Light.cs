/*
 * Holds a point light's position, colour, radius and power as plain settable values. Radius and
 * Power reject negatives, and the constructors that take a radius derive the power from it.
 */
using System;
using Microsoft.Xna.Framework;

namespace Dormouse.Syrilio.Graphics
{
    public class Light
    {
        private Color mColor = Color.White;
        /// <summary>
        /// With the infinite default radius and power, LitCanvasInstanceNode finds every node
        /// closer than Power, so its feather factor never applies.
        /// </summary>
        private float mRadius = float.PositiveInfinity;
        private float mPower = float.PositiveInfinity;
        private Vector3 mPosition;

        public Color Color
        {
            get { return mColor; }
            set { mColor = value; }
        }

        public float Radius
        {
            get { return mRadius; }
            set
            {
                if (value < 0)
                {
                    throw new ArgumentOutOfRangeException("Radius must be greater than or equal to zero.", "value");
                }
                mRadius = value;
            }
        }

        public float Power
        {
            get { return mPower; }
            set
            {
                if (value < 0)
                {
                    throw new ArgumentOutOfRangeException("Power must be greater than or equal to zero.", "value");
                }
                mPower = value;
            }
        }

        public Vector3 Position
        {
            get { return mPosition; }
            set { mPosition = value; }
        }

        public Light()
        {
        }

        public Light(Vector3 position)
        {
            Position = position;
        }

        public Light(Vector3 position, float radius)
        {
            Position = position;
            Radius = radius;
            // Power is three quarters of the radius, so a radius of 100 gives power 75. Setting
            // Radius later leaves Power unchanged.
            Power = (radius * 0.75f);
        }

        public Light(Vector3 position, float radius, Color color)
        {
            Position = position;
            Radius = radius;
            Color = color;
            Power = (radius * 0.75f);
        }
    }
}
