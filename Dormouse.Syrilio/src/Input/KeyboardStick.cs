/*
 * Turns four keyboard keys into a digital stick. Each Update reads the keys, sums a signed
 * contribution for each axis, and stores either a unit-length direction or zero. Each axis can be
 * inverted on its own.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using System;

namespace Dormouse.Syrilio.Input
{
    public class KeyboardStick : IStick
    {
        Keys mLeft;
        Keys mRight;
        Keys mUp;
        Keys mDown;

        public Keys Left
        {
            get { return mLeft; }
        }
        public Keys Right
        {
            get { return mRight; }
        }
        public Keys Up
        {
            get { return mUp; }
        }
        public Keys Down
        {
            get { return mDown; }
        }

        private bool mInvertedX = false;
        public bool InvertedX { get { return mInvertedX; } set { mInvertedX = value; } }
        private bool mInvertedY = false;
        public bool InvertedY { get { return mInvertedY; } set { mInvertedY = value; } }

        private Vector2 mDirection;
        public Vector2 Direction
        {
            get { return mDirection; }
        }

        public KeyboardStick(Keys left, Keys right, Keys up, Keys down)
        {
            mLeft = left;
            mRight = right;
            mUp = up;
            mDown = down;
        }

        public void Update(GameTime gameTime)
        {
            KeyboardState state = Keyboard.GetState();
            // Opposite keys cancel, so holding Left and Right gives dirX = 0. InvertedX swaps
            // which key pushes the value negative.
            float dirX = 0;
            if (state.IsKeyDown(Left))
                dirX += mInvertedX ? 1.0f : -1.0f;
            if (state.IsKeyDown(Right))
                dirX += mInvertedX ? -1.0f : 1.0f;
            float dirY = 0;
            // Up counts as positive Y and Down as negative, unless InvertedY is set.
            if (state.IsKeyDown(Up))
                dirY += mInvertedY ? -1.0f : 1.0f;
            if (state.IsKeyDown(Down))
                dirY += mInvertedY ? 1.0f : -1.0f;
            
            // The idle case is set directly because normalizing a zero vector would divide by
            // zero. Diagonals are scaled to length one: Right+Up gives (1,1), which becomes about
            // (0.707, 0.707).
            if (dirX != 0 || dirY != 0)
            {
                mDirection = Vector2.Normalize(new Vector2(dirX, dirY));   
            }
            else
            {
                mDirection = Vector2.Zero;
            }
        }
    }
}
