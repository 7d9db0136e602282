using Dormouse.Syrilio.Bubblegum;
using Dormouse.Syrilio.Tests.Bubblegum;
using Dormouse.Syrilio.World;
using Dormouse.Syrilio.World.Components;
using Dormouse.Syrilio.World.Systems;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Xunit;

namespace Dormouse.Syrilio.Tests.World
{
	public class CanvasRenderSystemTests
	{
		/// <summary>
		/// A puppet whose canvas is one square, 10 units wide in the world, centred on its origin.
		/// </summary>
		private static CanvasInstance AddPuppet(Scene scene, Vector3 position, Color color)
		{
			var canvas = new Canvas(0, 0);
			canvas.AddPath(canvas.AddGroup("root"), PathFillTests.Square(new Path(), -40, -40, 40, 40).Fill(Winding.NonZero, color, 0));
			var puppet = new Puppet();
			puppet.AddComponent<TransformComponent>().Translation = position;
			var resource = puppet.AddComponent<CanvasInstanceResourceComponent>();
			resource.Canvas = canvas;
			scene.Stage.Add(puppet);
			return resource.CanvasInstance;
		}

		[Fact]
		public void PuppetCanvasesAreDrawnFarthestFirst()
		{
			Gpu.Run(game =>
			{
				var scene = new Scene(new WorldInstance(8, 8), game);
				// Looking along -Z at the canvases' faces.
				scene.Camera.HorizontalRotation = -MathHelper.PiOver2;
				scene.Camera.Distance = 30;
				scene.Camera.Viewport = new Viewport(0, 0, 32, 32);
				var near = AddPuppet(scene, new Vector3(0, 0, 20), Color.Red);
				AddPuppet(scene, new Vector3(20, 0, -5), Color.Green);
				var system = new CanvasRenderSystem(scene);

				Picture picture = Gpu.Render(game, 32, 32, () => system.Update(scene.Stage, PuppetTests.Frame));

				// The near square covers pixels 8 to 24, the far one 23 to 27.
				Assert.Equal(Color.Red, picture[16, 16]);
				Assert.Equal(Color.Red, picture[23, 16]);
				Assert.Equal(Color.Green, picture[26, 16]);
				Assert.Equal(Color.Black, picture[0, 0]);

				// A group of alpha 0 leaves what is behind it.
				near.SetGroupColor(0, new Color(Color.White, 0));
				picture = Gpu.Render(game, 32, 32, () => system.Update(scene.Stage, PuppetTests.Frame));
				Assert.Equal(Color.Black, picture[16, 16]);
				Assert.Equal(Color.Green, picture[23, 16]);
			});
		}
	}
}
