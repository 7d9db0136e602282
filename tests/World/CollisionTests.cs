/*
 * Builds CollisionManager setups with a flat terrain mesh and cylinder shapes, then checks ray
 * tests, the depth and pushback of shape-terrain contacts, shape-shape contacts, and what Clear
 * and Disconnect remove.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dormouse.Syrilio.Terrain;
using Dormouse.Syrilio.World;
using Microsoft.Xna.Framework;
using Xunit;

namespace Dormouse.Syrilio.Tests.World
{
	/// <summary>
	/// CollisionManager as the movement system uses it: ground probes against a terrain mesh,
	/// contacts that push a shape out of the terrain, and contacts between shapes.
	/// </summary>
	public class CollisionTests
	{
		/// <summary>
		/// Gathers the contacts from one Collide pass's callbacks, keeping the two objects, the
		/// normal and the depth but dropping the contact points.
		/// </summary>
		private static List<(object A, object B, Vector3 Normal, float Delta)> Collide(CollisionManager manager)
		{
			var contacts = new List<(object, object, Vector3, float)>();
			manager.Collide((a, b, aPoint, bPoint, normal, delta) => contacts.Add((a, b, normal, delta)));
			return contacts;
		}

		[Fact]
		public void RaysHitTheTerrainAndSayWhetherTheyHit()
		{
			var manager = new CollisionManager();
			var terrain = new FlatTerrainMesh(4, 4, 1);
			manager.AddMesh(terrain, Vector3.Zero);
			var down = new Ray(new Vector3(1, 10, 1), -Vector3.UnitY);
			var miss = new Ray(new Vector3(6, 10, 1), -Vector3.UnitY);

			Vector3? ground = manager.Test(down, 20);
			Assert.True(ground.HasValue);
			// The hit point lies on the ground plane straight below the ray's start.
			Assert.True(Vector3.Distance(new Vector3(1, 0, 1), ground.Value) < 1e-3f);
			Assert.Null(manager.Test(miss, 20));

			// The list may already hold hits; only this ray's hits count.
			var hits = new List<Tuple<Vector3, object>> { Tuple.Create(Vector3.Zero, (object)"earlier") };
			Assert.True(manager.Test(down, 20, hits));
			// The list overload adds after the existing entries, so its last hit names the terrain
			// mesh.
			Assert.Same(terrain, hits.Last().Item2);
			int count = hits.Count;
			Assert.False(manager.Test(miss, 20, hits));
			// A miss returns false and leaves the list as it was.
			Assert.Equal(count, hits.Count);
		}

		[Fact]
		public void TerrainContactsPushASinkingShapeOut()
		{
			var manager = new CollisionManager();
			var terrain = new FlatTerrainMesh(4, 4, 1);
			manager.AddMesh(terrain, Vector3.Zero);
			CollisionShape shape = manager.AddCylinder(1, 4);
			shape.Position = new Vector3(2, 0, 2);
			// The shape moves from (2, 0, 2) to 0.5 below the ground, so the distance moved is
			// 0.5.
			shape.Move(new Vector3(2, -0.5f, 2));

			var contacts = Collide(manager);

			Assert.NotEmpty(contacts);
			foreach (var contact in contacts)
			{
				Assert.True(contact.A == shape && contact.B == terrain || contact.A == terrain && contact.B == shape);
				Assert.Equal(1, contact.Normal.Length(), 3);
				Assert.Equal(0.5f, contact.Delta, 2);
				// MovementUpdateSystem's pushback puts the shape's base back above the ground.
				float moved = Vector3.Distance(shape.PreviousPosition, shape.Position);
				Vector3 pushed = shape.PreviousPosition - contact.Normal * contact.Delta * moved;
				// With a downward normal, moved = 0.5 gives pushed.Y = 0 + 0.5 * 0.5 = 0.25, which
				// is above 0.2.
				Assert.True(pushed.Y > 0.2f, $"pushed to {pushed}");
			}
		}

		[Fact]
		public void OverlappingShapesMeetUntilDisconnected()
		{
			var manager = new CollisionManager();
			manager.AddMesh(new FlatTerrainMesh(4, 4, 1), Vector3.Zero);
			CollisionShape first = manager.AddCylinder(1, 4);
			CollisionShape second = manager.AddCylinder(1, 4);
			first.Position = new Vector3(1, 1, 1);
			// The two centres are 1.5 apart on X.
			second.Position = new Vector3(2.5f, 1, 1);

			// The single contact is between the two shapes; at y = 1, neither shape reports a
			// contact with the terrain.
			var pair = Assert.Single(Collide(manager));
			Assert.True(pair.A == first && pair.B == second || pair.A == second && pair.B == first);

			// Clear drops the terrain only; Disconnect drops a shape.
			manager.Clear();
			Assert.Null(manager.Test(new Ray(new Vector3(1, 10, 1), -Vector3.UnitY), 20));
			// The shapes still meet after the terrain is gone.
			Assert.Single(Collide(manager));
			second.Disconnect();
			// With one shape disconnected, no pair remains.
			Assert.Empty(Collide(manager));
		}
	}
}
