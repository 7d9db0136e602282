/*
 * Tests sector and tile bookkeeping in WorldInstance: grid tiles looked up by coordinate, extra
 * tiles by index, and unloading. It also checks that bad arguments throw SyrilioException wrapping
 * the inner exception, and how SConnectionStrategy builds its path.
 */
using System;
using Dormouse.Syrilio.World;
using Dormouse.Syrilio.World.Generator;
using Microsoft.Xna.Framework;
using Xunit;

namespace Dormouse.Syrilio.Tests.World
{
	public class WorldGridTests
	{
		[Fact]
		public void SectorsServeTheirTilesUntilUnloaded()
		{
			var world = new WorldInstance(64, 8);
			Sector sector = world.CreateSector(1, 2);
			// A sector created without coordinates is an extra sector.
			Sector other = world.CreateSector();

			WorldTile tile = sector[3, 2];
			Assert.Equal(3, tile.X);
			Assert.Equal(2, tile.Y);
			Assert.Same(sector, tile.Sector);
			Assert.True(other.IsExtra);

			// CreateTile appends an extra tile, reached by index 0, with an ID distinct from the
			// grid tile's.
			WorldTile extra = world.CreateTile(sector);
			Assert.Same(extra, sector[0]);
			Assert.Equal(1, sector.ExtraCount);
			Assert.NotEqual(tile.ID, extra.ID);

			// After unloading, lookups by coordinate and by index both return null, and the other
			// sector is unaffected.
			world.UnloadSector(sector);
			Assert.Null(world.GetTile(sector, 0, 0));
			Assert.Null(sector[0]);
			Assert.NotNull(other[0, 0]);
		}

		[Fact]
		public void GridRulesAreEnforced()
		{
			// A second argument of 6 is rejected where 8 is accepted.
			Assert.Throws<SyrilioException<ArgumentOutOfRangeException>>(() => new WorldInstance(64, 6));
			var world = new WorldInstance(64, 8);
			Assert.Throws<SyrilioException<ArgumentOutOfRangeException>>(() => world.CreateSector(8, 0));
			// The wrapper copies the inner exception's message and sets Source to the throwing
			// method's path.
			var fault = Assert.Throws<SyrilioException<ArgumentOutOfRangeException>>(() => world.GetTile(world.CreateSector(), 0, -1));
			Assert.IsType<ArgumentOutOfRangeException>(fault.InnerException);
			Assert.Equal(fault.Message, fault.InnerException.Message);
			Assert.Equal("Syrilio.World.WorldInstance.GetTile", fault.Source);
		}

		[Fact]
		public void SConnectionGeneratesStepsThroughEachAnchor()
		{
			var strategy = new SConnectionStrategy(Vector2.Zero, new Vector2(100, 0), new[] { new Vector2(30, 40), new Vector2(70, -40) });
			Assert.Equal(25f, strategy.MaxRadius);

			var path = strategy.Generate(new GeneratorContext());

			// The path holds two points per step.
			Assert.Equal(2 * strategy.StepCount, path.Count);
			// (d, d) turned to the first leg's direction, d being the distance to the second anchor.
			float d = new Vector2(70, -40).Length();
			// d = |(70, −40)| ≈ 80.62, so the first point is about (16.12, −112.87).
			Assert.Equal(0.2f * d, path[0].X, 3);
			Assert.Equal(-1.4f * d, path[0].Y, 3);
			Assert.False(path.GetFlag(0));
			// Step counts of 0 and 1 are rejected.
			Assert.Throws<SyrilioException<ArgumentOutOfRangeException>>(() => strategy.StepCount = 0);
			Assert.Throws<SyrilioException<ArgumentOutOfRangeException>>(() => strategy.StepCount = 1);
			Assert.Throws<SyrilioException<ArgumentOutOfRangeException>>(() => strategy.Radius = 25f);
		}
	}
}
