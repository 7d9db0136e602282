/*
 * Tests how a puppet given a player master gains movement, direction-rotation, transform and
 * bounds components, and how the movement-direction update system turns only the puppets that
 * carry them. TestStick lets a test set the stick direction directly. CountingMaster passes each
 * call on to a real PlayerPuppetMaster and counts the updates it receives.
 */
using System;
using Dormouse.Syrilio.Input;
using Dormouse.Syrilio.World;
using Dormouse.Syrilio.World.Components;
using Dormouse.Syrilio.World.Puppets;
using Microsoft.Xna.Framework;
using Xunit;

namespace Dormouse.Syrilio.Tests.World
{
	/// <summary>
	/// A stick that the test pushes.
	/// </summary>
	public class TestStick : IStick
	{
		public Vector2 Direction { get; set; }

		public void Update(GameTime gameTime)
		{
		}
	}

	public class PuppetTests
	{
		/// <summary>
		/// A 100 ms elapsed frame, also used by TerrainTests.
		/// </summary>
		public static readonly GameTime Frame = new GameTime(TimeSpan.Zero, TimeSpan.FromMilliseconds(100));

		/// <summary>
		/// Counts the times the scene updates the puppet, while movement still comes from the
		/// wrapped player master's stick.
		/// </summary>
		private class CountingMaster : IPuppetMaster
		{
			public PlayerPuppetMaster Player = new PlayerPuppetMaster();
			public int Updates;

			public void Attach(Puppet puppet)
			{
				Player.Attach(puppet);
			}

			public void Update(Puppet puppet, GameTime time)
			{
				Updates++;
				Player.Update(puppet, time);
			}
		}

		[Fact]
		public void SystemsUpdateTheStagePuppetsThatMatchTheirFilter()
		{
			Gpu.Run(game =>
			{
				var scene = new Scene(new WorldInstance(8, 8), game);
				var master = new CountingMaster();
				var stick = new TestStick { Direction = -Vector2.UnitX };
				// The stick points along −X, so the player should move and face left.
				master.Player.MovementStick = stick;
				var player = new Puppet(master);
				// This puppet carries only a TransformComponent, so it fails the system's filter
				// and its rotation stays at identity.
				var plain = new Puppet();
				plain.AddComponent<TransformComponent>();
				scene.Stage.Add(player);
				scene.Stage.Add(plain);
				var system = new MovementDirectionUpdateSystem();
				scene.AddUpdateSystem(system);

				Assert.True(player.HasComponent<MovementComponent>() && player.HasComponent<DirectionRotationComponent>());
				Assert.True(player.HasComponent<TransformComponent>() && player.HasComponent<BoundsComponent>());
				Assert.False(plain.HasComponent<MovementComponent>());
				Assert.Null(plain.GetComponent<MovementComponent>());

				// Four scene updates should reach the master exactly four times, one per update.
				for (int i = 0; i < 4; ++i)
				{
					scene.Update(Frame);
				}

				Assert.Equal(4, master.Updates);
				var movement = player.GetComponent<MovementComponent>();
				Assert.True(movement.IsMoving);
				Assert.Equal(-Vector3.UnitX, movement.Direction);
				// Facing left: half a turn about Y.
				var facing = Vector3.Transform(Vector3.UnitX, player.GetComponent<TransformComponent>().Rotation);
				Assert.Equal(-1f, facing.X, 3);
				Assert.Equal(Quaternion.Identity, plain.GetComponent<TransformComponent>().Rotation);
				// TryUpdate reports whether the puppet matched the filter: false for the plain
				// puppet, true for the player.
				Assert.False(system.TryUpdate(plain, Frame));
				Assert.True(system.TryUpdate(player, Frame));

				// With the stick released, the next scene update clears IsMoving.
				stick.Direction = Vector2.Zero;
				scene.Update(Frame);
				Assert.False(movement.IsMoving);
				// A puppet already on the stage cannot be added again, and the ArgumentException
				// comes wrapped in a SyrilioException.
				Assert.Throws<SyrilioException<ArgumentException>>(() => scene.Stage.Add(plain));
			});
		}

		[Fact]
		public void TurningBackTakesAsLongAsTheTurnHadRun()
		{
			var puppet = new Puppet(new PlayerPuppetMaster());
			var movement = puppet.GetComponent<MovementComponent>();
			var rotation = puppet.GetComponent<DirectionRotationComponent>();
			var system = new MovementDirectionUpdateSystem();
			// No master update runs here, so IsMoving is set by hand before the system is called
			// directly.
			movement.IsMoving = true;

			// Moving right along +Z tilts the puppet away from facing straight right.
			movement.UpdateDirection(1, 0, 1);
			system.TryUpdate(puppet, Frame);
			Assert.Equal(1, rotation.Facing);
			Assert.NotEqual(Quaternion.Identity, puppet.GetComponent<TransformComponent>().Rotation);

			movement.UpdateDirection(-1, 0, 0);
			// With zero elapsed time the turn does not advance, yet Facing flips to −1 at once.
			system.TryUpdate(puppet, new GameTime(TimeSpan.Zero, TimeSpan.Zero));
			Assert.Equal(-1, rotation.Facing);
			// The turn is set to have run 0.3; reversing it should leave 1 − 0.3 = 0.7, so turning
			// back takes as long as the turn had run.
			rotation.Delta = 0.3f;
			movement.UpdateDirection(1, 0, 0);
			system.TryUpdate(puppet, new GameTime(TimeSpan.Zero, TimeSpan.Zero));
			Assert.Equal(0.7f, rotation.Delta, 3);
			Assert.Equal(1, rotation.Facing);
		}
	}
}
