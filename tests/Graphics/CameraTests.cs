/*
 * Checks the orbit camera's derived vectors, its projection round trip, its strafe directions, its
 * pitch clamp and its argument checks.
 */
using System;
using Dormouse.Syrilio.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Xunit;

namespace Dormouse.Syrilio.Tests.Graphics
{
	public class CameraTests
	{
		private static void AssertNear(Vector3 expected, Vector3 actual)
		{
			Assert.True((expected - actual).Length() < 1e-3f, string.Format("{0} is not {1}", actual, expected));
		}

		[Fact]
		public void OrbitCameraLooksAtItsPositionFromDistance()
		{
			var camera = new PerspectiveCamera
			{
				Viewport = new Viewport(0, 0, 200, 100),
				Position = new Vector3(1, 2, 3),
				Distance = 10,
				HorizontalRotation = MathHelper.PiOver2,
			};

			AssertNear(Vector3.UnitZ, camera.Forward);
			// The eye sits Distance behind Position along Forward: (1, 2, 3) - 10 * (0, 0, 1) =
			// (1, 2, -7).
			AssertNear(new Vector3(1, 2, -7), camera.Eye);
			Assert.False(float.IsNaN(camera.View.M11));
			// Position projects to the centre of the 200 by 100 viewport; the expected Z is copied
			// from the result, so only X and Y are checked.
			AssertNear(new Vector3(100, 50, camera.Project(camera.Position).Z), camera.Project(camera.Position));
			var point = new Vector3(2, 3, 4);
			AssertNear(point, camera.Unproject(camera.Project(point)));

			// Looking down, the strafe directions stay level.
			camera.VerticalRotation = -MathHelper.PiOver4;
			Assert.True(camera.Forward.Y < -0.7f);
			AssertNear(Vector3.UnitZ, camera.StrafeForward);
			AssertNear(Vector3.UnitX, camera.StrafeLeft);

			camera.VerticalRotation = MathHelper.Pi;
			// Pitch is clamped below straight up, so a value of Pi is not kept.
			Assert.True(camera.VerticalRotation < MathHelper.PiOver2);
			Assert.Throws<ArgumentOutOfRangeException>(() => camera.FieldOfView = -1);
			Assert.Throws<ArgumentOutOfRangeException>(() => camera.Distance = -1);
			// A rejected setter leaves the old distance of 10 in place.
			Assert.Equal(10, camera.Distance);
		}
	}
}
