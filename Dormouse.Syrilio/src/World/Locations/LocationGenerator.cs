/*
 * Base for generators bound at construction to one world and one sector. Derived classes implement
 * Generate for a single tile, given that tile's neighbours, a Description and a generator context.
 */
using Dormouse.Syrilio.Terrain;
using Dormouse.Syrilio.Grammaton;

namespace Dormouse.Syrilio.World.Locations
{
    abstract class LocationGenerator
    {
        private WorldInstance mWorld;
        private Sector mSector;

        public WorldInstance World { get { return mWorld; } }
        public Sector Sector { get { return mSector; } }

        public LocationGenerator(WorldInstance world, Sector sector)
        {
            mWorld = world;
            mSector = sector;
        }

        protected abstract void Generate(WorldTile tile, WorldTile[] neighbors, Description description, GeneratorContext context);
    }
}
