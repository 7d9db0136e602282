/*
 * Loads a skeleton written by SkeletonContent and the game's player skeleton, then checks their
 * slots, bone world positions, attachments and animation lookup by name.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Spine;
using Xunit;

namespace Dormouse.Syrilio.Tests.Graphics
{
	public class SkeletonDataReaderTests
	{
		[Fact]
		public void LoadsSkeletonFromContent()
		{
			SkeletonData data = SkeletonContent.Load();

			var skeleton = new Skeleton(data);
			// Computes the world positions that the bones' WorldX and WorldY give below.
			skeleton.UpdateWorldTransform();
			Assert.Equal(2, skeleton.Slots.Count);
			Slot arm = skeleton.Slots.Items[0];
			Slot body = skeleton.Slots.Items[1];
			Assert.Equal("arm", arm.Data.Name);
			Assert.Equal("body", body.Data.Name);
			// The arm's bone is the child at (10, 0) under the root at the origin.
			Assert.Equal((10f, 0f), (arm.Bone.WorldX, arm.Bone.WorldY));
			Assert.Equal((0f, 0f), (body.Bone.WorldX, body.Bone.WorldY));
			var attachment = Assert.IsType<RegionAttachment>(arm.Attachment);
			// The attachment keeps the local offset (2, 0), no rotation and the unit scale written
			// for it.
			Assert.Equal((2f, 0f, 0f, 1f, 1f), (attachment.X, attachment.Y, attachment.Rotation, attachment.ScaleX, attachment.ScaleY));
			Assert.IsType<RegionAttachment>(body.Attachment);

			var state = new AnimationState(new AnimationStateData(data));
			state.SetAnimation(0, "walking", true);
			state.SetAnimation(0, "idle", true);
			// An animation name that the data lacks throws.
			Assert.Throws<ArgumentException>(() => state.SetAnimation(0, "running", true));

			// The game's own player skeleton: its slot "body" and both animations the player plays.
			using (var content = new ContentManager(new GameServiceContainer(), "Content"))
			{
				data = content.Load<SkeletonData>("Skeletons/Player");
			}
			Assert.Equal("body", new Skeleton(data).Slots.Items[0].Data.Name);
			state = new AnimationState(new AnimationStateData(data));
			state.SetAnimation(0, "walking", true);
			state.SetAnimation(0, "idle", true);
		}
	}
}
