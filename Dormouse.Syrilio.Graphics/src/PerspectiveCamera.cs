/*
 * Orbit camera: it looks at Position from Distance units away, along a direction set by a
 * horizontal and a vertical rotation angle, and builds its view and projection matrices from these
 * values on each read. The rotation setters wrap the horizontal angle into [0, 2π) and pull a
 * vertical angle past straight up or down back inside that limit. The near and far planes are also
 * written into the viewport's depth range. Project and Unproject map points between world space
 * and that viewport using the current matrices.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Dormouse.Syrilio.Graphics
{
    public class PerspectiveCamera
    {
        /// <summary>
        /// Default 1×1 viewport, so the aspect ratio in Projection is 1 until Width, Height or
        /// Viewport is set.
        /// </summary>
        private Viewport mViewport = new Viewport(0, 0, 1, 1, 0.1f, 1000);
        private float mFieldOfView = MathHelper.PiOver2;
        private float mNearPlane = 0.1f;
        private float mFarPlane = 1000;

        private float mVerticalRotation = 0;
        private float mHorizontalRotation = 0;
        private float mDistance = 100;
        private Vector3 mUp = Vector3.UnitY;
        private Vector3 mPosition;


        public Viewport Viewport
        {
            get { return mViewport; }
            set
            {
                // The incoming viewport's depth range is replaced by the camera's near and far
                // planes, so the two stay in step.
                mViewport = value;
                mViewport.MinDepth = mNearPlane;
                mViewport.MaxDepth = mFarPlane;
            }
        }
        public int Width
        {
            get { return mViewport.Width; }
            set { mViewport.Width = value; }
        }
        public int Height
        {
            get { return mViewport.Height; }
            set { mViewport.Height = value; }
        }

        public float FieldOfView
        {
            get { return mFieldOfView; }
            set
            {
                // Limits are in radians: 0 to π, the 180 degrees named in the message.
                if (value < 0 || value > Math.PI)
                {
                    throw new ArgumentOutOfRangeException("Field of view must be between 0 degrees and 180 degrees inclusive.");
                }
                mFieldOfView = value;
            }
        }
        public float NearPlane
        {
            get { return mNearPlane; }
            set
            {
                if (value <= 0)
                {
                    throw new ArgumentOutOfRangeException("Near plane must be greater than zero.");
                }
                mNearPlane = value;
                mViewport.MinDepth = value;
            }
        }
        public float FarPlane
        {
            get { return mFarPlane; }
            set
            {
                // This is checked only against the near plane as it is when FarPlane is set.
                if (value <= mNearPlane)
                {
                    throw new ArgumentOutOfRangeException("Farplane must be greater than near plane.");
                }
                mFarPlane = value;
                mViewport.MaxDepth = value;
            }
        }

        public float VerticalRotation
        {
            get { return mVerticalRotation; }
            set
            {
                float rot = value;
                // A value past ±π/2 becomes ±(π/2 − π/128), about ±88.6°, which keeps cos(vrot)
                // above zero so StrafeForward still has a horizontal part to normalize.
                if (rot > MathHelper.PiOver2)
                {
                    rot = MathHelper.PiOver2 - MathHelper.Pi / 128;
                }
                if (rot < -MathHelper.PiOver2)
                {
                    rot = -MathHelper.PiOver2 + MathHelper.Pi / 128;
                }
                mVerticalRotation = rot;
            }
        }
        public float HorizontalRotation
        {
            get { return mHorizontalRotation; }
            set
            {
                float rot = value;
                // Wraps by whole turns: 7 becomes about 0.717 and −1 becomes about 5.283.
                while (rot >= MathHelper.TwoPi)
                {
                    rot -= MathHelper.TwoPi;
                }
                while (rot < 0)
                {
                    rot += MathHelper.TwoPi;
                }
                mHorizontalRotation = rot;
            }
        }
        public float Distance
        {
            get { return mDistance; }
            set
            {
                if (value < 0)
                {
                    throw new ArgumentOutOfRangeException("Distance must be greater than or equal to zero.");
                }
                mDistance = value;
            }
        }

        public Vector3 Forward
        {
            get
            {
                float hrot = mHorizontalRotation;
                float vrot = mVerticalRotation;
                
                // Spherical direction with the horizontal angle measured around the Y axis in the
                // XZ plane and the vertical angle as elevation. Both angles at zero give (1, 0,
                // 0).
                return Vector3.Normalize(new Vector3
                {
                    X = (float)(Math.Cos(vrot) * Math.Cos(hrot)),
                    Y = (float)(Math.Sin(vrot)),
                    Z = (float)(Math.Cos(vrot) * Math.Sin(hrot))
                });
            }
        }
        public Vector3 StrafeForward
        {
            get
            {
                float hrot = mHorizontalRotation;
                float vrot = mVerticalRotation;

                // Forward with its vertical part dropped and rescaled to unit length; StrafeLeft
                // is built from it.
                return Vector3.Normalize(new Vector3
                {
                    X = (float)(Math.Cos(vrot) * Math.Cos(hrot)),
                    Y = 0.0f,
                    Z = (float)(Math.Cos(vrot) * Math.Sin(hrot))
                });
            }
        }
        public Vector3 Left
        {
            // With Up = Y and Forward = (1, 0, 0) this gives (0, 0, −1). The result is not
            // normalized, so with Up = Y its length is the cosine of the vertical rotation.
            get { return Vector3.Cross(mUp, Forward); }
        }
        public Vector3 StrafeLeft
        {
            get { return Vector3.Cross(mUp, StrafeForward); }
        }
        public Vector3 Eye
        {
            // Steps back from Position against Forward by Distance, so Eye circles Position and
            // View looks from Eye toward it.
            get { return -mDistance * Forward + mPosition; }
        }
        public Vector3 Up
        {
            get { return mUp; }
            set { mUp = Vector3.Normalize(value); }
        }

        public Vector3 Position
        {
            get { return mPosition; }
            set { mPosition = value; }
        }

        public Matrix Projection
        {
            get
            {
                // The aspect ratio is the viewport's Width / Height; for example, 1280 × 720 gives
                // about 1.78.
                return Matrix.CreatePerspectiveFieldOfView(mFieldOfView, (float)Viewport.Width / Viewport.Height, mNearPlane, mFarPlane);
            }
        }
        public Matrix View
        {
            get
            {
                return Matrix.CreateLookAt(Eye, mPosition, mUp);
            }
        }

        public Vector3 Project(Vector3 point)
        {
            // The world matrix is identity, so the point is taken in world coordinates. The Z of
            // the result lies in the viewport's depth range.
            return mViewport.Project(point, Projection, View, Matrix.Identity);
        }

        public Vector3 Unproject(Vector3 point)
        {
            return mViewport.Unproject(point, Projection, View, Matrix.Identity);
        }
    }
}
