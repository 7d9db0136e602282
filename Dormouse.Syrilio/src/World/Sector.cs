/*
 * Identifies a sector of a WorldInstance by ID and grid position, and forwards tile lookups and
 * the extra-tile count to that world. The ID-only constructor sets X and Y to -1, which is what
 * IsExtra detects. The positioned constructor requires both coordinates to lie from 0 to Size /
 * SectorSize - 1.
 */
using System;

namespace Dormouse.Syrilio.World
{
	public class Sector
	{
		public WorldInstance World { get; private set; }

		public int ID { get; private set; }

		public int X { get; private set; }

		public int Y { get; private set; }

		public bool IsExtra
		{
			// X and Y are set only in the constructors, and the positioned one rejects negatives,
			// so this is true exactly for sectors made with the ID-only constructor.
			get { return (X < 0 || Y < 0); }
		}

		public int ExtraCount
		{
			get { return (World.GetExtraTileCount(this)); }
		}

		public WorldTile this[int index]
		{
			get { return World.GetTile(this, index); }
		}

		public WorldTile this[int x, int y]
		{
			get { return World.GetTile(this, x, y); }
		}

		public Sector(int id, WorldInstance world)
		{
			if (world == null)
			{
				throw new SyrilioException<ArgumentNullException>("Syrilio.World.WorldInstance.Sector", "World cannot be null.");
			}

			ID = id;
			World = world;
			X = -1;
			Y = -1;
		}

		public Sector(int id, int x, int y, WorldInstance world)
		{
			if (world == null)
			{
				throw new SyrilioException<ArgumentNullException>("Syrilio.World.WorldInstance.Sector", "World cannot be null.");
			}

			// The sector count per axis uses integer division: Size 512 with SectorSize 64 allows
			// 0 to 7, and Size 500 allows 0 to 6.
			if (x < 0 || x >= (world.Size / world.SectorSize))
			{
				throw new SyrilioException<ArgumentOutOfRangeException>("Syrilio.World.WorldInstance.Sector", "X is out-of-bounds; expected positive value less than sector count ({0}); got {1}.", world.Size / world.SectorSize, x);
			}

			if (y < 0 || y >= (world.Size / world.SectorSize))
			{
				throw new SyrilioException<ArgumentOutOfRangeException>("Syrilio.World.WorldInstance.Sector", "Y is out-of-bounds; expected positive value less than sector count ({0}); got {1}.", world.Size / world.SectorSize, y);
			}

			ID = id;
			X = x;
			Y = y;
			World = world;
		}
	}
}
