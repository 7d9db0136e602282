/*
 * Contract for a two-axis input whose Direction is refreshed on each Update call.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace Dormouse.Syrilio.Input
{
    public interface IStick
    {
        Vector2 Direction
        {
            get;
        }

        void Update(GameTime gameTime);
    }
}
