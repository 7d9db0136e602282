using System.Collections.Generic;
using Dormouse.Syrilio.Graphics;
using Dormouse.Syrilio.Graphics.Shapes;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Dormouse.Syrilio.World
{
	/// <summary>
	/// The scene's lights and its ambient light. Each light is drawn as a small sphere in its
	/// colour.
	/// </summary>
	public class LightManager
	{
		private Scene mScene;
		private List<Light> mLights = new List<Light>();
		private BasicEffect mEffect;
		private Sphere mSphere;

		public Vector3 AmbientPosition { get; set; }
		public Color AmbientColor { get; set; } = Color.White;

		public LightManager(Scene scene)
		{
			mScene = scene;
		}

		public void Add(Light light)
		{
			mLights.Add(light);
		}

		/// <summary>
		/// The lights whose radius reaches the position; an infinite radius reaches everywhere.
		/// </summary>
		public IEnumerable<Light> Near(Vector3 position)
		{
			foreach (Light light in mLights)
			{
				if (float.IsPositiveInfinity(light.Radius) || (light.Position - position).Length() <= light.Radius)
				{
					yield return light;
				}
			}
		}

		public void Draw()
		{
			if (mEffect == null)
			{
				mEffect = new BasicEffect(mScene.GraphicsDevice) { VertexColorEnabled = true };
				mSphere = new Sphere(4f, Color.White);
			}

			GraphicsDevice device = mScene.GraphicsDevice;
			device.BlendState = BlendState.Opaque;
			device.DepthStencilState = DepthStencilState.Default;
			device.RasterizerState = RasterizerState.CullNone;

			mEffect.View = mScene.Camera.View;
			mEffect.Projection = mScene.Camera.Projection;
			foreach (Light light in mLights)
			{
				mEffect.World = Matrix.CreateTranslation(light.Position);
				mEffect.DiffuseColor = light.Color.ToVector3();
				mEffect.CurrentTechnique.Passes[0].Apply();
				mSphere.Draw(device);
			}
		}
	}
}
