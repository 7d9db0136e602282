/*
 * Renders a closed debug outline on the real device and samples pixels on its edges and inside it.
 */
using Dormouse.Syrilio.Graphics.Debug;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Xunit;

namespace Dormouse.Syrilio.Tests.Graphics
{
	public class DebugPathTests
	{
		[Fact]
		public void OutlineIsDrawnInScreenPixelsFromTheBottomLeft()
		{
			Gpu.Run(game =>
			{
				var device = game.GraphicsDevice;
				int width = device.PresentationParameters.BackBufferWidth;
				int height = device.PresentationParameters.BackBufferHeight;
				var points = new[] { new Vector2(10, 10), new Vector2(100, 10), new Vector2(100, 100) };
				using (var path = new DebugPath(points, 4, Color.Yellow, true))
				{
					Picture picture = Gpu.Render(game, width, height, () =>
					{
						// Culling and depth testing are turned off so that neither the outline's
						// winding nor its depth can hide it.
						device.RasterizerState = RasterizerState.CullNone;
						device.DepthStencilState = DepthStencilState.None;
						path.Draw(device);
					});
					// Pixel (50, 10) lies on the first segment, so the points are taken as pixel
					// positions.
					Assert.Equal(Color.Yellow, picture[50, 10]);
					Assert.Equal(Color.Yellow, picture[100, 50]);
					// The closing segment runs back along the diagonal.
					Assert.Equal(Color.Yellow, picture[55, 55]);
					// A point inside the triangle and off every edge stays black, so only the
					// outline is drawn.
					Assert.Equal(Color.Black, picture[50, 30]);
				}
			});
		}
	}
}
