using Dormouse.Syrilio.Terrain;
using Dormouse.Syrilio.World;
using Dormouse.Syrilio.World.Components;
using Dormouse.Syrilio.World.Puppets;
using Dormouse.Syrilio.World.Systems;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Xunit;

namespace Dormouse.Syrilio.Tests.World
{
	public class MovementTests
	{
		/// <summary>
		/// A scene over a flat terrain from -128 to 128 on X and Z, moving its puppets.
		/// </summary>
		private static Scene CreateScene(Game game)
		{
			var scene = new Scene(new WorldInstance(8, 8), game);
			scene.AddTerrain(new FlatTerrainMesh(8, 8, 32), new Vector3(-128, 0, -128), new Texture2D(game.GraphicsDevice, 2, 2));
			scene.AddUpdateSystem(new MovementUpdateSystem(scene));
			return scene;
		}

		private static Puppet AddPuppet(Scene scene, Vector3 position, TestStick stick)
		{
			var puppet = new Puppet(new PlayerPuppetMaster { MovementStick = stick });
			puppet.GetComponent<TransformComponent>().Translation = position;
			scene.Stage.Add(puppet);
			return puppet;
		}

		[Fact]
		public void PuppetsWalkOnTheGroundAndStopAtItsEdge()
		{
			Gpu.Run(game =>
			{
				var scene = CreateScene(game);
				var stick = new TestStick { Direction = Vector2.UnitX };
				var transform = AddPuppet(scene, new Vector3(60, 1, 0), stick).GetComponent<TransformComponent>();

				scene.Update(PuppetTests.Frame);
				scene.Update(PuppetTests.Frame);
				Assert.InRange(transform.Translation.X, 61f, 80f);
				Assert.Equal(1f, transform.Translation.Y, 3);

				for (int i = 0; i < 20; ++i)
				{
					scene.Update(PuppetTests.Frame);
				}
				// No ground past the terrain's edge, so the puppet goes no further.
				Assert.InRange(transform.Translation.X, 100f, 128f);
			});
		}

		[Fact]
		public void PuppetsStepUpNoHigherThanTheirStepHeight()
		{
			Gpu.Run(game =>
			{
				// A step 4 up from the ground, then one 8.5 up from that, past the step height of 8.
				var scene = CreateScene(game);
				var texture = new Texture2D(game.GraphicsDevice, 2, 2);
				scene.AddTerrain(new FlatTerrainMesh(1, 1, 32), new Vector3(0, 4, -16), texture);
				scene.AddTerrain(new FlatTerrainMesh(1, 1, 32), new Vector3(32, 12.5f, -16), texture);
				var puppet = AddPuppet(scene, new Vector3(-20, 1, 0), new TestStick { Direction = Vector2.UnitX });
				// A small puppet, so that its shape passes under the steps' edges.
				puppet.GetComponent<BoundsComponent>().Radius = 0.5f;
				puppet.GetComponent<BoundsComponent>().Height = 2f;

				for (int i = 0; i < 8; ++i)
				{
					scene.Update(PuppetTests.Frame);
				}
				Vector3 translation = puppet.GetComponent<TransformComponent>().Translation;
				Assert.InRange(translation.X, 20f, 32f);
				Assert.Equal(5f, translation.Y, 3);
			});
		}

		[Fact]
		public void PuppetsPushEachOtherByTheirForce()
		{
			Gpu.Run(game =>
			{
				var scene = CreateScene(game);
				var still = new TestStick();
				var walk = new TestStick();
				var weak = AddPuppet(scene, new Vector3(0, 1, 0), still).GetComponent<TransformComponent>();
				var strong = AddPuppet(scene, new Vector3(40, 1, 0), walk);
				var strongTransform = strong.GetComponent<TransformComponent>();
				strong.GetComponent<MovementComponent>().Force = 3;

				scene.Update(PuppetTests.Frame);

				// Radii of 24 overlap by 8: the weak one takes three quarters of it.
				Assert.Equal(-6f, weak.Translation.X, 1);
				Assert.Equal(42f, strongTransform.Translation.X, 1);

				// The strong one walks into the weak one and keeps going, pushing it along: it
				// moves from the second frame on, 11.52 units in two, and keeps three quarters.
				walk.Direction = -Vector2.UnitX;
				for (int i = 0; i < 3; ++i)
				{
					scene.Update(PuppetTests.Frame);
				}
				Assert.Equal(33.36f, strongTransform.Translation.X, 1);
				Assert.Equal(strongTransform.Translation.X - 48f, weak.Translation.X, 1);

				// A puppet taken off the stage leaves no shape behind to push the one put in its
				// place.
				Vector3 place = strongTransform.Translation;
				scene.Stage.Remove(strong);
				var newcomer = AddPuppet(scene, place, still);
				scene.Update(PuppetTests.Frame);
				Assert.Equal(place.X, newcomer.GetComponent<TransformComponent>().Translation.X, 1);
			});
		}
	}
}
