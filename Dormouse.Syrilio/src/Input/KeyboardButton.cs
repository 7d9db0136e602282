/*
 * Treats one keyboard key as a button. Each Update polls the keyboard once and keeps the result of
 * the poll before it, so callers can detect when a press starts.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace Dormouse.Syrilio.Input
{
    public class KeyboardButton : IButton
    {
        private Keys mKey;

        private bool mIsPressed = false;
        public bool IsPressed
        {
            get
            {
                return mIsPressed;
            }
        }

        private bool mWasPressed = false;
        public bool WasPressed
        {
            get
            {
                return mWasPressed;
            }
        }

        public Keys Key
        {
            get
            {
                return mKey;
            }
        }

        public KeyboardButton(Keys key)
        {
            mKey = key;
        }

        public void Update(GameTime gameTime)
        {
            KeyboardState state = Keyboard.GetState();
            // WasPressed is copied before the new read so that it holds the previous Update's
            // value. IsPressed && !WasPressed is then true on the first Update after a press.
            // Calling Update more than once per frame would make the two values match.
            mWasPressed = mIsPressed;
            mIsPressed = state.IsKeyDown(mKey);
        }
    }
}
