using System;

using Dormouse.Syrilio.World.Components;

using Microsoft.Xna.Framework;

namespace Dormouse.Syrilio.World
{
    /// <summary>
    /// Provides a generic, polymorphic type through which all ComponentSystems are described.
    /// </summary>
    public abstract class ComponentSystem
        : IDisposable
    {
        /// <summary>
        /// Created here so derived constructors can fill the filter before any update runs.
        /// </summary>
        private ComponentSet mComponentSet = new ComponentSet();
        /// <summary>
        /// Gets the Filter that specifies what Puppets to match against.
        /// This can be modified during derivations or membership mutations.
        /// </summary>
        protected ComponentSet Filter
        {
            get { return mComponentSet; }
        }

        protected ComponentSystem()
        {
        }

        /// <summary>
        /// Updates the specified Puppet matching the specified Filter.
        /// </summary>
        /// <param name="puppet">The Puppet that is guaranteed to match the specified Filter.</param>
        /// <param name="gameTime">The time since the last invokation.</param>
        protected abstract void Update(Puppet puppet, GameTime gameTime);

        /// <summary>
        /// Iterates through each Puppet with the defined filter and updates it.
        /// </summary>
        /// <param name="stage">The stage containing Puppets that are to be filtered and updated.</param>
        /// <param name="gameTime">The time since the last invokation.</param>
        public virtual void Update(Stage stage, GameTime gameTime)
        {
            // Reads stage.Count on every pass, so Puppets added to the stage during an update are
            // also visited in this same pass.
            for (int i = 0; i < stage.Count; ++i)
            {
                Puppet puppet = stage[i];
                // Only Puppets whose components satisfy Filter reach the abstract Update, which is
                // what lets derived systems fetch their required components without checks.
                if (puppet.Match(Filter))
                    Update(puppet, gameTime);
            }
        }

        /// <summary>
        /// Attempts to update a Puppet using this system.
        /// </summary>
        /// <param name="puppet">The Puppet whose compatibility is to be tested.</param>
        /// <param name="gameTime">The time since the last invokation.</param>
        /// <returns>True if the Puppet matched the Filter and was updated, or false if not.</returns>
        public virtual bool TryUpdate(Puppet puppet, GameTime gameTime)
        {
            // Same filter test as the stage loop, for updating a single Puppet outside a full
            // stage pass.
            if (puppet.Match(Filter))
            {
                Update(puppet, gameTime);
                return true;
            }
            return false;
        }

        ///<inheritdoc />
        public virtual void Dispose()
        {
        }
    }
}
