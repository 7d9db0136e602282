using System.Linq;
using Dormouse.Syrilio.Bubblegum;
using Dormouse.Syrilio.Graphics;
using Dormouse.Syrilio.World;
using Dormouse.Syrilio.World.Components;
using Dormouse.Syrilio.World.Systems;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Xunit;

namespace Dormouse.Syrilio.Tests.World
{
	public class LightingTests
	{
		private static CanvasInstanceResourceComponent AddLitPuppet(Scene scene, Vector3 position)
		{
			var canvas = new Canvas(0, 0);
			canvas.AddGroup("a");
			canvas.AddGroup("a.light-left", 0);
			canvas.AddGroup("a.light-right", 0);
			var puppet = new Puppet();
			puppet.AddComponent<TransformComponent>().Translation = position;
			var resource = puppet.AddComponent<CanvasInstanceResourceComponent>();
			resource.Canvas = canvas;
			resource.CanvasInstance.SetGroupColor(0, Color.Red);
			scene.Stage.Add(puppet);
			return resource;
		}

		[Fact]
		public void PuppetCanvasesAreLitFromTheNearestLights()
		{
			Gpu.Run(game =>
			{
				var scene = new Scene(new WorldInstance(8, 8), game);
				// 87.5 away, past its power of 75: a light alpha of 0.5. Seen from the puppet
				// it lies at 281.25 degrees once turned by 45.
				var light = new Light(new Vector3(87.5f * 0.55557f, 0, 87.5f * 0.83147f), 100);
				scene.Lights.Add(light);
				scene.Lights.Add(new Light(new Vector3(1000, 0, 0), 100));
				var lit = AddLitPuppet(scene, Vector3.Zero);
				var dark = AddLitPuppet(scene, new Vector3(3000, 0, 0));

				Assert.Equal(new[] { light }, scene.Lights.Near(Vector3.Zero).ToArray());

				new LitCanvasRenderSystem(scene).Update(scene.Stage, PuppetTests.Frame);

				// The light gives a left alpha of 0.5 * 0.5 and a right one of 0; the ambient
				// light, second, gives 0 and 1; they blend half and half by the light's falloff.
				Assert.Equal(Color.White, lit.CanvasInstance.GetGroupColor(0));
				Assert.InRange(lit.CanvasInstance.GetGroupColor(1).A, 31, 33);
				Assert.InRange(lit.CanvasInstance.GetGroupColor(2).A, 127, 128);
				// Nothing near: the ambient light, at the origin, lights both slots.
				Assert.Equal(0, dark.CanvasInstance.GetGroupColor(1).A);
				Assert.Equal(255, dark.CanvasInstance.GetGroupColor(2).A);
			});
		}

		[Fact]
		public void LightsAreDrawnAsSpheresInTheirColour()
		{
			Gpu.Run(game =>
			{
				var scene = new Scene(new WorldInstance(8, 8), game);
				scene.Lights.Add(new Light(new Vector3(0, 0, 0), 100, Color.Orange));
				scene.Camera.Distance = 20;
				scene.Update(PuppetTests.Frame);
				Picture picture = Gpu.Render(game, 32, 32, () => scene.Draw(PuppetTests.Frame));
				Assert.Equal(Color.Orange, picture[16, 16]);
				Assert.Equal(Color.Black, picture[0, 0]);
			});
		}
	}
}
