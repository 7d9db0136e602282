/*
 * Holds a world divided into square sectors, each owning a grid of SectorSize × SectorSize tiles
 * plus any extra tiles appended later. Sectors and tiles draw IDs from one counter. A sector's ID
 * goes into a set of valid IDs when the sector is created. GetTile reads the grid by coordinates
 * or the extras by a zero-based index, and returns null for a sector that is not loaded.
 */
using System;
using System.Collections.Generic;

namespace Dormouse.Syrilio.World
{
    /// <summary>
    /// Represents an instance of a World.
    /// </summary>
    public class WorldInstance
    {
        /// <summary>
        /// Size must be positive, at least the sector size and an exact multiple of it.
        /// </summary>
        public int Size
        {
            get { return mSize; }
            private set
            {
                if (value <= 0)
                    throw new SyrilioException<ArgumentOutOfRangeException>("Syrilio.World.WorldInstance.Size", "Size must be greater than zero; got {0} (world size: {1}).", value, mSize);
                if (value < mSectorSize)
                    throw new SyrilioException<ArgumentOutOfRangeException>("Syrilio.World.WorldInstance.Size", "Size must not be less than sector size; got {0} (world size: {1}, sector size: {2}).", value, mSize, mSectorSize);
                if (value % mSectorSize != 0)
                    throw new SyrilioException<ArgumentOutOfRangeException>("Syrilio.World.WorldInstance.Size", "Size must be a multiple of sector size; got {0} (world size: {1}, sector size: {2}).", value, mSize, mSectorSize);
                mSize = value;
            }
        }

        /// <summary>
        /// SectorSize must be positive, no larger than Size and divide it evenly.
        /// </summary>
        public int SectorSize
        {
            get { return mSectorSize; }
            private set
            {
                if (value <= 0)
                    throw new SyrilioException<ArgumentOutOfRangeException>("Syrilio.World.WorldInstance.SectorSize", "Sector size must be greater than zero; got {0} (sector size: {1}).", value, mSectorSize);
                if (value > mSize)
                    throw new SyrilioException<ArgumentOutOfRangeException>("Syrilio.World.WorldInstance.SectorSize", "Sector size must not be greater than world size; got {0} (sector size: {1}, world size: {2}).", value, mSectorSize, mSize);
                if (mSize % value != 0)
                    throw new SyrilioException<ArgumentOutOfRangeException>("Syrilio.World.WorldInstance.SectorSize", "Sector size must be a factor of world size; got {0} (sector size: {1}, world size: {2}).", value, mSectorSize, mSize);
                mSectorSize = value;
            }
        }

        /// <summary>
        /// Both start at 1, so the constructor can set Size first: any positive size is a multiple
        /// of 1. SectorSize is then checked against it. For example, (64, 16) passes because 64 %
        /// 16 is 0, while (64, 10) throws.
        /// </summary>
        private int mSize = 1;
        private int mSectorSize = 1;
        /// <summary>
        /// Each list holds the grid tiles in row-major order first, followed by extra tiles in
        /// creation order.
        /// </summary>
        private Dictionary<Sector, List<WorldTile>> mSectors = new Dictionary<Sector, List<WorldTile>>();
        private HashSet<int> mValidSectors = new HashSet<int>();

        private int mCurrentID = 0;
        /// <summary>
        /// The first ID issued is 1, and sectors and tiles share the sequence. A new world with
        /// sector size 2 gives its first sector ID 1 and the sector's tiles IDs 2 to 5.
        /// </summary>
        private int NextID() { return ++mCurrentID; }

        public WorldInstance(int size, int sectorSize)
        {
            Size = size;
            SectorSize = sectorSize;
        }

        public WorldTile GetTile(Sector sector, int x, int y)
        {
            if (x < 0 || x >= mSectorSize)
                throw new SyrilioException<ArgumentOutOfRangeException>("Syrilio.World.WorldInstance.GetTile", "X is out-of-bounds; expected positive value less than sector size ({0}), got {1}.", mSectorSize, x);
            if (y < 0 || y >= mSectorSize)
                throw new SyrilioException<ArgumentOutOfRangeException>("Syrilio.World.WorldInstance.GetTile", "Y is out-of-bounds; expected positive value less than sector size ({0}), got {1}.", mSectorSize, y);

            List<WorldTile> tiles;
            if (mSectors.ContainsKey(sector))
            {
                tiles = mSectors[sector];
                // Row-major lookup: with a sector size of 16, (3, 2) reads list index 35.
                return tiles[y * mSectorSize + x];
            }
            return null;
        }

        public WorldTile GetTile(Sector sector, int index)
        {
            if (mSectors.ContainsKey(sector))
            {
                List<WorldTile> tiles = mSectors[sector];
                // The index counts extra tiles from zero, so it is shifted past the grid tiles.
                index += mSectorSize * mSectorSize;
                if (index < tiles.Count)
                    return tiles[index];
            }
            return null;
        }

        public int GetExtraTileCount(Sector sector)
        {
            if (mSectors.ContainsKey(sector))
            {
                List<WorldTile> tiles = mSectors[sector];
                // Gives the number of tiles past the grid, or 0 when the sector is not loaded.
                return tiles.Count - mSectorSize * mSectorSize;
            }
            return 0;
        }

        public WorldTile CreateTile(Sector sector)
        {
            if (mSectors.ContainsKey(sector))
            {
                List<WorldTile> tiles = mSectors[sector];

                // Extra tiles are built without coordinates, so their X and Y stay 0.
                WorldTile tile = new WorldTile(NextID(), sector);
                tiles.Add(tile);

                return tile;
            }
            return null;
        }

        public Sector CreateSector()
        {
            int id = NextID();
            Sector sector = new Sector(id, this);

            List<WorldTile> tiles = new List<WorldTile>();

            for (int r = 0; r < mSectorSize; ++r)
                for (int c = 0; c < mSectorSize; ++c)
                    tiles.Add(new WorldTile(NextID(), sector, c, r));

            mSectors.Add(sector, tiles);
            mValidSectors.Add(id);

            return sector;
        }

        /// <summary>
        /// Drops a loaded sector with the same coordinates before creating the new one. Stopping at
        /// the first match is needed because removing from a dictionary while enumerating it makes
        /// the enumerator fail. The dropped sector's ID stays in the valid set.
        /// </summary>
        public Sector CreateSector(int x, int y)
        {
            foreach (var entry in mSectors)
            {
                if (entry.Key.X == x && entry.Key.Y == y)
                {
                    mSectors.Remove(entry.Key);
                    break;
                }
            }

            int id = NextID();
            Sector sector = new Sector(id, x, y, this);

            List<WorldTile> tiles = new List<WorldTile>();

            for (int r = 0; r < mSectorSize; ++r)
                for (int c = 0; c < mSectorSize; ++c)
                    tiles.Add(new WorldTile(NextID(), sector, c, r));

            mSectors.Add(sector, tiles);
            mValidSectors.Add(id);

            return sector;
        }

        public void UnloadSector(Sector sector)
        {
            UnloadSector(sector, false);
        }

        private void UnloadSector(Sector sector, bool removed)
        {
            // Only the private overload, called with removed true, also drops the ID from the
            // valid set. The public Unload keeps it.
            mSectors.Remove(sector);
            if (removed)
                mValidSectors.Remove(sector.ID);
        }
    }

    /// <summary>
    /// Tiles are identified by ID and owning sector. Grid tiles also carry their column and row
    /// inside the sector.
    /// </summary>
    public class WorldTile
    {
        public int ID { get; private set; }
        public Sector Sector { get; private set; }
        public int X { get; private set; }
        public int Y { get; private set; }

        public WorldTile(int id, Sector sector)
        {
            ID = id;
            Sector = sector;
        }

        public WorldTile(int id, Sector sector, int x, int y)
        {
            ID = id;
            Sector = sector;
            X = x;
            Y = y;
        }
    }
}
