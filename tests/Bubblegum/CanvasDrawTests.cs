using System;
using Dormouse.Syrilio.Bubblegum;
using Dormouse.Syrilio.Graphics.Scene;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Xunit;

namespace Dormouse.Syrilio.Tests.Bubblegum
{
	public class CanvasDrawTests
	{
		/// <summary>
		/// Two groups, each a filled 10x10 square, the second a child of the first. The first is
		/// turned a quarter about Z, moved right and tinted red; the second is moved 12 up within
		/// it and tinted green, so it lands left of the first.
		/// </summary>
		private static Canvas MakeCanvas(GraphicsDevice device)
		{
			var mesh = PathFillTests.Square(new Path(), 0, 0, 10, 10).Fill(Winding.NonZero, Color.White, 1);

			var canvas = new Canvas(device, 0, 0);
			int body = canvas.AddGroup("body");
			canvas.AddPath(body, mesh);
			canvas.AddPath(canvas.AddGroup("head", body), mesh);
			return canvas;
		}

		private static void Pose(CanvasInstance instance)
		{
			instance.SetGroupTransform(0, Matrix.CreateRotationZ(MathHelper.PiOver2) * Matrix.CreateTranslation(26, 0, 0));
			instance.SetGroupColor(0, Color.Red);
			instance.SetGroupTransform(1, Matrix.CreateTranslation(0, 12, 0));
			instance.SetGroupColor(1, Color.Green);
		}

		/// <summary>
		/// Draws through the game's canvas effect as CanvasRenderSystem sets the device, in a 32x32
		/// orthographic view.
		/// </summary>
		private static Picture Render(Game game, Action<CanvasEffect> draw)
		{
			using (var effect = new CanvasEffect(game.Content.Load<Effect>("Effects/Canvas")))
			{
				effect.Projection = Matrix.CreateOrthographicOffCenter(0, 32, 0, 32, -1, 1);
				return Gpu.Render(game, 32, 32, () =>
				{
					game.GraphicsDevice.BlendState = BlendState.Opaque;
					game.GraphicsDevice.DepthStencilState = DepthStencilState.None;
					game.GraphicsDevice.RasterizerState = RasterizerState.CullClockwise;
					draw(effect);
				});
			}
		}

		[Fact]
		public void InstancesAndNodesDrawGroupsWithTheirTransformsAndColors()
		{
			Gpu.Run(game =>
			{
				using (var canvas = MakeCanvas(game.GraphicsDevice))
				{
					var instance = new CanvasInstance(canvas);
					Pose(instance);
					Picture picture = Render(game, effect => instance.Draw(effect));
					Assert.Equal(Color.Red, picture[21, 5]);
					Assert.Equal(Color.Green, picture[9, 5]);
					Assert.Equal(Color.Black, picture[21, 17]);
					Assert.Equal(Color.Black, picture[29, 5]);

					var node = new CanvasInstanceNode(canvas, new SceneNode { Translation = new Vector3(0, 6, 0) });
					Pose(node.CanvasInstance);
					picture = Render(game, effect =>
					{
						node.CanvasEffect = effect;
						node.Parent.Draw(game.GraphicsDevice);
					});
					Assert.Equal(Color.Red, picture[21, 11]);
					Assert.Equal(Color.Green, picture[9, 11]);
					Assert.Equal(Color.Black, picture[21, 3]);
				}
			});
		}

		[Fact]
		public void EffectRefusesMoreGroupsThanTheShaderHolds()
		{
			Gpu.Run(game =>
			{
				using (var effect = new CanvasEffect(game.Content.Load<Effect>("Effects/Canvas")))
				{
					Assert.Throws<ArgumentException>(() => effect.Transforms = new Matrix[65]);
					Assert.Throws<ArgumentException>(() => effect.Colors = new Color[65]);
				}
			});
		}
	}
}
