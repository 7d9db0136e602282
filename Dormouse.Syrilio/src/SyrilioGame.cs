using Dormouse.Syrilio.Bubblegum;
using Dormouse.Syrilio.Graphics;
using Dormouse.Syrilio.Terrain;
using Dormouse.Syrilio.World;
using Dormouse.Syrilio.World.Components;
using Dormouse.Syrilio.World.Puppets;
using Dormouse.Syrilio.World.Systems;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Spine;

namespace Dormouse.Syrilio
{
	/// <summary>
	/// The game: one scene with a flat terrain, two lights and the player's puppet, the camera
	/// following the player.
	/// </summary>
	public class SyrilioGame : Game
	{
		private GraphicsDeviceManager mGraphics;
		private Scene mScene;
		private Puppet mPlayer;

		public SyrilioGame()
		{
			mGraphics = new GraphicsDeviceManager(this);
			Content.RootDirectory = "Content";
		}

		protected override void LoadContent()
		{
			mScene = new Scene(new WorldInstance(64, 8), this);
			mScene.AddUpdateSystem(new MovementUpdateSystem(mScene));
			mScene.AddUpdateSystem(new MovementDirectionUpdateSystem());
			mScene.AddUpdateSystem(new SkeletonUpdateSystem());
			mScene.AddRenderSystem(new LitCanvasRenderSystem(mScene));
			mScene.AddRenderSystem(new CanvasRenderSystem(mScene));

			// Placeholder terrain texture: a checker of two greens.
			var texture = new Texture2D(GraphicsDevice, 64, 64);
			var texels = new Color[64 * 64];
			for (int i = 0; i < texels.Length; ++i)
				texels[i] = ((i % 64) / 32 + i / 64 / 32) % 2 == 0 ? Color.ForestGreen : Color.DarkOliveGreen;
			texture.SetData(texels);
			mScene.AddTerrain(new FlatTerrainMesh(32, 32, 32), new Vector3(-512, 0, -512), texture);

			mScene.Lights.Add(new Light(new Vector3(-120, 40, 60), 400, Color.Orange));
			mScene.Lights.Add(new Light(new Vector3(140, 60, -80), 400, Color.LightSkyBlue));

			mPlayer = new Puppet(new PlayerPuppetMaster());
			mPlayer.AddComponent<CanvasInstanceResourceComponent>().Canvas = CreatePlaceholderCanvas();
			mPlayer.AddComponent<SkeletonComponent>().SkeletonData = Content.Load<SkeletonData>("Skeletons/Player");
			mScene.Stage.Add(mPlayer);

			mScene.Camera.HorizontalRotation = -MathHelper.PiOver2;
			mScene.Camera.VerticalRotation = -0.35f;
			mScene.Camera.Distance = 120;
		}

		/// <summary>
		/// Placeholder art for the player: a body with a lit left and right side and an eye, in
		/// front and in back, in the groups that the skeleton's slot "body" places; the skeleton
		/// turns the back half a turn about Y, so it shows when the puppet faces left.
		/// </summary>
		private Canvas CreatePlaceholderCanvas()
		{
			var body = new Path();
			body.MoveTo(new Vector2(-128, 0));
			body.LineTo(new Vector2(128, 0));
			body.CubicTo(new Vector2(160, 256), new Vector2(96, 384), new Vector2(0, 384));
			body.CubicTo(new Vector2(-96, 384), new Vector2(-160, 256), new Vector2(-128, 0));
			body.Close();
			var bodyMesh = body.Fill(Winding.NonZero, Color.SaddleBrown, 8);
			var leftMesh = CreateHalf(-1);
			var rightMesh = CreateHalf(1);

			var canvas = new Canvas(GraphicsDevice, 0, 0);
			int root = canvas.AddGroup("root");
			foreach (var side in new[] { "front", "back" })
			{
				// The back shows when the puppet faces left, with its eye on the left.
				float facing = side == "back" ? -1 : 1;
				var eye = new Path();
				eye.MoveTo(new Vector2(40 * facing, 260));
				eye.LineTo(new Vector2(80 * facing, 260));
				eye.LineTo(new Vector2(80 * facing, 300));
				eye.LineTo(new Vector2(40 * facing, 300));
				eye.Close();

				string name = "root." + side + ".body";
				int group = canvas.AddGroup(name, root);
				canvas.AddPath(group, bodyMesh);
				canvas.AddPath(canvas.AddGroup(name + ".light-left", group), leftMesh);
				canvas.AddPath(canvas.AddGroup(name + ".light-right", group), rightMesh);
				canvas.AddPath(group, eye.Fill(Winding.NonZero, Color.Black, 0));
			}
			return canvas;
		}

		/// <summary>
		/// The lit half of the body on the given side, -1 for left and 1 for right.
		/// </summary>
		private static PathMesh CreateHalf(float side)
		{
			var half = new Path();
			half.MoveTo(new Vector2(0, 16));
			half.LineTo(new Vector2(112 * side, 16));
			half.QuadraticTo(new Vector2(128 * side, 300), new Vector2(0, 360));
			half.Close();
			return half.Fill(Winding.NonZero, Color.Peru, 8);
		}

		protected override void Update(GameTime gameTime)
		{
			mScene.Update(gameTime);
			mScene.Camera.Position = mPlayer.GetComponent<TransformComponent>().Translation + Vector3.UnitY * 24;
			base.Update(gameTime);
		}

		protected override void Draw(GameTime gameTime)
		{
			GraphicsDevice.Clear(Color.CornflowerBlue);
			mScene.Draw(gameTime);
			base.Draw(gameTime);
		}
	}
}
