/*
 * Contract for a controller that is attached to a puppet and updates it with the game time.
 */
using Microsoft.Xna.Framework;

namespace Dormouse.Syrilio.World
{
    public interface IPuppetMaster
    {
        void Attach(Puppet puppet);

        void Update(Puppet puppet, GameTime time);
    }
}
