/*
 * Draws every puppet that has a canvas and a transform. The per-puppet pass records each puppet
 * with its view-space depth, the list is sorted by that depth, and Draw renders the list twice.
 * The first pass blends colors while only reading the depth buffer. The second pass writes depth
 * only, with color writes off.
 */
using Dormouse.Syrilio.Bubblegum;
using Dormouse.Syrilio.Terrain;
using Dormouse.Syrilio.World.Components;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.Generic;

namespace Dormouse.Syrilio.World.Systems
{
    public class CanvasRenderSystem : ComponentSystem
    {
        private Scene mScene;
        private CanvasEffect mEffect;

        private List<Puppet> mPuppets = new List<Puppet>();
        private Dictionary<Puppet, float> mPuppetDepth = new Dictionary<Puppet, float>();
        /// <summary>
        /// Canvas units are scaled by 1/8 before the puppet transform, so a 64-unit canvas spans 8
        /// world units.
        /// </summary>
        public const float Scale = 1f / 8f;
        private Matrix mScale = Matrix.CreateScale(Scale);

        public CanvasRenderSystem(Scene scene)
        {
            mScene = scene;
            mEffect = new CanvasEffect(scene.Content.Load<Effect>("Effects/Canvas"));
            Filter.Add<CanvasInstanceResourceComponent>();
            Filter.Add<TransformComponent>();
        }

        /// <summary>
        /// Reads the depths recorded by the per-puppet Update. Looking up a puppet missing from
        /// mPuppetDepth would throw, so sorting must happen after collection.
        /// </summary>
        private int ComparePuppet(Puppet a, Puppet b)
        {
            float zA = mPuppetDepth[a];
            float zB = mPuppetDepth[b];

            if (zA < zB)
                return -1;
            if (zA > zB)
                return 1;
            return 0;
        }

        /// <summary>
        /// Both collections are cleared first because the per-puppet overload below appends to
        /// them. The sort then orders puppets by ascending view-space Z.
        /// </summary>
        public override void Update(Stage stage, GameTime gameTime)
        {
            mPuppets.Clear();
            mPuppetDepth.Clear();
            base.Update(stage, gameTime);
            mPuppets.Sort(ComparePuppet);
            Draw();
        }

        private void DrawPuppets()
        {
            foreach (Puppet puppet in mPuppets)
            {
                TransformComponent transform = puppet.GetComponent<TransformComponent>();
                mEffect.World = mScale * transform.Transform;

                CanvasInstanceResourceComponent canvas = puppet.GetComponent<CanvasInstanceResourceComponent>();
                if (canvas.CanvasInstance != null)
                {
                    canvas.CanvasInstance.Draw(mEffect);
                }
            }
        }

        private void Draw()
        {
            mScene.GraphicsDevice.BlendState = BlendState.AlphaBlend;
            mScene.GraphicsDevice.RasterizerState = RasterizerState.CullClockwise;
            // DepthRead tests against depth without writing to it. Overlapping translucent
            // canvases therefore all blend in sorted order instead of hiding each other.
            mScene.GraphicsDevice.DepthStencilState = DepthStencilState.DepthRead;

            mEffect.View = mScene.Camera.View;
            mEffect.Projection = mScene.Camera.Projection;

            DrawPuppets();

            mScene.GraphicsDevice.BlendState = new BlendState() {
                ColorWriteChannels = ColorWriteChannels.None
            };
            mScene.GraphicsDevice.DepthStencilState = new DepthStencilState()
            {
                DepthBufferEnable = true,
                DepthBufferWriteEnable = true,
                DepthBufferFunction = CompareFunction.Less
            };

            DrawPuppets();
        }

        protected override void Update(Puppet puppet, GameTime gameTime)
        {
            mPuppets.Add(puppet);
            TransformComponent transform = puppet.GetComponent<TransformComponent>();
            // Transforming the origin by world and then view gives the puppet's position in camera
            // space. Only its Z is kept, as the sort key.
            Vector3 translation = Vector3.Transform(Vector3.Zero, transform.Transform * mScene.Camera.View);
            mPuppetDepth[puppet] = translation.Z;
        }
    }
}
