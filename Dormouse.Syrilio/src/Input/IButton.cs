/*
 * Contract for a digital input polled once per frame, exposing its current state and its state at
 * the previous poll.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace Dormouse.Syrilio.Input
{
    public interface IButton
    {
        bool IsPressed
        {
            get;
        }

        bool WasPressed
        {
            get;
        }

        void Update(GameTime gameTime);
    }
}
