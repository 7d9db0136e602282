/*
 * Checks that scene nodes compose their transforms through their parents, and that a lit canvas
 * node fades its two light groups by where its primary light lies.
 */
using System;
using Dormouse.Syrilio.Bubblegum;
using Dormouse.Syrilio.Graphics;
using Dormouse.Syrilio.Graphics.Scene;
using Microsoft.Xna.Framework;
using Xunit;

namespace Dormouse.Syrilio.Tests.Graphics
{
	public class SceneNodeTests
	{
		[Fact]
		public void ChildrenArePlacedThroughTheirParents()
		{
			var root = new SceneNode { Rotation = Quaternion.CreateFromAxisAngle(Vector3.UnitZ, MathHelper.PiOver2) };
			var child = new SceneNode(root) { Translation = new Vector3(10, 0, 0) };
			var grandchild = new SceneNode(child) { Translation = new Vector3(0, 0, 5) };

			// The root's quarter turn about Z carries the child's (10, 0, 0) to (0, 10, 0).
			Assert.Equal(0f, Vector3.Transform(Vector3.Zero, child.WorldTransform).X, 4);
			Assert.Equal(10f, Vector3.Transform(Vector3.Zero, child.WorldTransform).Y, 4);
			Assert.Equal(child.WorldTranslation, Vector3.Transform(Vector3.Zero, child.WorldTransform));
			// The grandchild's (0, 0, 5) lies along the axis of the turn, so it just adds to the
			// child's place.
			Assert.Equal(new Vector3(0, 10, 5), grandchild.WorldTranslation, new Vector3Comparer());
		}

		private class Vector3Comparer : System.Collections.Generic.IEqualityComparer<Vector3>
		{
			public bool Equals(Vector3 a, Vector3 b) { return (a - b).Length() < 1e-3f; }
			/// <summary>
			/// Every vector hashes alike, so equality falls to the tolerant Equals.
			/// </summary>
			public int GetHashCode(Vector3 v) { return 0; }
		}

		/// <summary>
		/// A canvas node at the origin, lit from the direction that, once turned by 45 degrees,
		/// lies at the given angle.
		/// </summary>
		private static LitCanvasInstanceNode LitNode(float angle)
		{
			var canvas = new Canvas(0, 0);
			canvas.AddGroup("a");
			canvas.AddGroup("a.light-left", 0);
			canvas.AddGroup("a.light-right", 0);
			float direction = MathHelper.ToRadians(angle + 45);
			// The light stands 50 from the origin along the negated direction vector, well within
			// its radius of 100.
			var light = new Light(-new Vector3((float)Math.Cos(direction), 0, (float)Math.Sin(direction)) * 50) { Radius = 100 };
			var parent = new SceneNode();
			var node = new LitCanvasInstanceNode(canvas, parent) { Primary = light };
			// The group colours are read after the parent's update has reached the node.
			parent.Update(new GameTime());
			return node;
		}

		[Fact]
		public void LitGroupsFadeWithThePrimaryLightsDirection()
		{
			// Infinite power: the fades are used unscaled.
			LitCanvasInstanceNode right = LitNode(5.625f);
			Assert.Equal(0, right.CanvasInstance.GetGroupColor(1).A);
			Assert.InRange(right.CanvasInstance.GetGroupColor(2).A, 127, 128);

			LitCanvasInstanceNode left = LitNode(39.375f);
			Assert.InRange(left.CanvasInstance.GetGroupColor(1).A, 127, 128);
			Assert.Equal(0, left.CanvasInstance.GetGroupColor(2).A);
			// The base group stays white.
			Assert.Equal(Color.White, left.CanvasInstance.GetGroupColor(0));

			LitCanvasInstanceNode unlit = LitNode(0);
			unlit.Primary = null;
			unlit.Update(new GameTime());
			// With no primary light, the first lit group gets full alpha.
			Assert.Equal(255, unlit.CanvasInstance.GetGroupColor(1).A);

			Assert.Throws<ArgumentOutOfRangeException>(() => new Light { Radius = -1 });
			// A negative radius or power is rejected when the light is built.
			Assert.Throws<ArgumentOutOfRangeException>(() => new Light { Power = -1 });
		}
	}
}
