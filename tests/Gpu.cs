using System;
using System.Collections.Concurrent;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Dormouse.Syrilio.Tests
{
	/// <summary>
	/// One game with a real GraphicsDevice, made and used on one thread, since an OpenGL context
	/// belongs to the thread that made it. Tests hand their work to that thread through Run.
	/// </summary>
	public static class Gpu
	{
		private static readonly BlockingCollection<Action> mWork = new BlockingCollection<Action>();
		private static Game mGame;

		static Gpu()
		{
			var thread = new Thread(() =>
			{
				mGame = new Game();
				new GraphicsDeviceManager(mGame);
				mGame.Content.RootDirectory = "Content";
				mGame.RunOneFrame();
				foreach (var work in mWork.GetConsumingEnumerable())
				{
					work();
				}
			});
			thread.IsBackground = true;
			thread.Start();
		}

		/// <summary>
		/// Draws into a cleared black target of the given size, from the device's default states,
		/// and gives back its pixels.
		/// </summary>
		public static Picture Render(Game game, int width, int height, Action draw)
		{
			var device = game.GraphicsDevice;
			using (var target = new RenderTarget2D(device, width, height, false, SurfaceFormat.Color, DepthFormat.Depth24))
			{
				device.SetRenderTarget(target);
				device.Clear(Color.Black);
				device.BlendState = BlendState.Opaque;
				device.DepthStencilState = DepthStencilState.Default;
				device.RasterizerState = RasterizerState.CullCounterClockwise;
				draw();
				device.SetRenderTarget(null);
				var pixels = new Color[width * height];
				target.GetData(pixels);
				return new Picture(pixels, width, height);
			}
		}

		public static void Run(Action<Game> work)
		{
			Exception fault = null;
			using (var done = new ManualResetEventSlim())
			{
				mWork.Add(() =>
				{
					try { work(mGame); }
					catch (Exception e) { fault = e; }
					done.Set();
				});
				done.Wait();
			}
			if (fault != null)
			{
				System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(fault).Throw();
			}
		}
	}

	/// <summary>
	/// Read-back pixels, addressed with x to the right and y up from the bottom-left corner.
	/// </summary>
	public class Picture
	{
		private Color[] mPixels;
		private int mWidth;
		private int mHeight;

		public Picture(Color[] pixels, int width, int height)
		{
			mPixels = pixels;
			mWidth = width;
			mHeight = height;
		}

		public Color this[int x, int y]
		{
			get { return mPixels[(mHeight - 1 - y) * mWidth + x]; }
		}
	}
}
