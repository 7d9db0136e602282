using System;
using Dormouse.Syrilio.Bubblegum;
using Dormouse.Syrilio.World;
using Dormouse.Syrilio.World.Components;
using Dormouse.Syrilio.World.Puppets;
using Dormouse.Syrilio.Tests.Graphics;
using Dormouse.Syrilio.World.Systems;
using Microsoft.Xna.Framework;
using Spine;
using Xunit;

namespace Dormouse.Syrilio.Tests.World
{
	public class SkeletonUpdateSystemTests
	{
		[Fact]
		public void WalkingAnimationPlacesCanvasGroupsAndIdleStopsIt()
		{
			var stick = new TestStick();
			var puppet = new Puppet(new PlayerPuppetMaster { MovementStick = stick });
			puppet.AddComponent<SkeletonComponent>().SkeletonData = SkeletonContent.Load();
			var canvas = new Canvas(0, 0);
			canvas.AddGroup("root");
			int front = canvas.AddGroup("root.front.arm", 0);
			int back = canvas.AddGroup("root.back.arm", 0);
			var resource = puppet.AddComponent<CanvasInstanceResourceComponent>();
			resource.Canvas = canvas;
			var system = new SkeletonUpdateSystem();
			var halfSecond = new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(0.5));
			var longFrame = new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(1.25));

			// The stick moves, so the master starts "walking"; the slot "body" has no group and is
			// skipped.
			stick.Direction = Vector2.UnitX;
			puppet.Update(halfSecond);
			Assert.True(system.TryUpdate(puppet, halfSecond));

			// Half a second in, the arm's bone at (10, 0) is turned 45 degrees and carries the
			// attachment at (2, 0): the group's origin and its X axis follow the bone.
			float c = MathF.Cos(MathHelper.PiOver4);
			Matrix frontTransform = resource.CanvasInstance.GetGroupTransform(front);
			AssertNear(new Vector2(10f + 2f * c, 2f * c), Vector2.Transform(Vector2.Zero, frontTransform));
			AssertNear(new Vector2(10f + 3f * c, 3f * c), Vector2.Transform(Vector2.UnitX, frontTransform));

			// The back group is that pose turned half a turn about Y first: the same origin, with
			// its own X axis mirrored.
			Matrix backTransform = resource.CanvasInstance.GetGroupTransform(back);
			AssertNear(new Vector2(10f + 2f * c, 2f * c), Vector2.Transform(Vector2.Zero, backTransform));
			AssertNear(new Vector2(10f + c, c), Vector2.Transform(Vector2.UnitX, backTransform));

			// A frame of 1.25 seconds advances the animation by all of it, to 157.5 degrees.
			system.TryUpdate(puppet, longFrame);
			float turned = MathHelper.ToRadians(157.5f);
			AssertNear(new Vector2(10f + 2f * MathF.Cos(turned), 2f * MathF.Sin(turned)), Vector2.Transform(Vector2.Zero, resource.CanvasInstance.GetGroupTransform(front)));

			// Let go, the master switches to "idle", which has no keys: the arm is back in its setup
			// pose.
			stick.Direction = Vector2.Zero;
			puppet.Update(longFrame);
			system.TryUpdate(puppet, longFrame);
			AssertNear(new Vector2(12f, 0f), Vector2.Transform(Vector2.Zero, resource.CanvasInstance.GetGroupTransform(front)));

			// The attachment scales before it turns: stretched three times along its X and turned
			// a quarter, its X axis is three long along the bone's Y.
			var attachment = (RegionAttachment)puppet.GetComponent<SkeletonComponent>().Skeleton.Slots.Items[0].Attachment;
			attachment.Rotation = 90f;
			attachment.ScaleX = 3f;
			system.TryUpdate(puppet, longFrame);
			AssertNear(new Vector2(12f, 3f), Vector2.Transform(Vector2.UnitX, resource.CanvasInstance.GetGroupTransform(front)));
		}

		private static void AssertNear(Vector2 expected, Vector2 actual)
		{
			Assert.True(Vector2.Distance(expected, actual) < 1e-4f, $"Expected {expected}, got {actual}.");
		}
	}
}
