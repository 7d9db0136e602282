/*
 * Tints each puppet that has a canvas and a transform according to its two nearest scene lights.
 * The frame's Update copies the scene's ambient position and colour into a fallback light before
 * the base class visits the matching puppets. For each puppet, left and right alpha factors are
 * computed against both lights from the puppet's bearing and distance. They are blended by how far
 * the puppet sits into the nearest light's falloff, then passed to the canvas as colour alphas.
 */
using System;

using Dormouse.Syrilio.Graphics;
using Dormouse.Syrilio.World.Components;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Dormouse.Syrilio.World.Systems
{
    class LitCanvasRenderSystem
        : ComponentSystem
    {
        Scene mScene;
        /// <summary>
        /// The infinite radius makes this light take the no-falloff branch of
        /// ComputeLeftRightAlpha. It stands in whenever fewer than two scene lights are near.
        /// </summary>
        Light mAmbient = new Light(Vector3.Zero, float.PositiveInfinity);

        public LitCanvasRenderSystem(Scene scene)
        {
            mScene = scene;
            Filter.Add<CanvasInstanceResourceComponent>();
            Filter.Add<TransformComponent>();
        }

        public override void Update(Stage stage, GameTime gameTime)
        {
            mAmbient.Position = mScene.Lights.AmbientPosition;
            mAmbient.Color = mScene.Lights.AmbientColor;
            base.Update(stage, gameTime);
        }

        /// <summary>
        /// The bearing is measured in the XZ plane from the light to the position, kept in [0, 360)
        /// and shifted by 45 degrees. A position on the light's +X side therefore gets 45.
        /// lightAlpha is 0 inside Power and rises linearly to 1 at Radius. For example, with Power
        /// 10, Radius 30 and distance 20, lightAlpha is 0.5 and threshold is 0.5. The rise is not
        /// clamped, so beyond Radius the value exceeds 1.
        /// </summary>
        private void ComputeLeftRightAlpha(Light light, Vector3 position, out float leftAlpha, out float rightAlpha, out float threshold)
        {
            var p1 = position;
            var p2 = light.Position;
            var distance = (p1 - p2).Length();
            var angle = (float)Math.Atan2(p1.Z - p2.Z, p1.X - p2.X);
            if (angle < 0.0f) angle += MathHelper.TwoPi;
            angle = (MathHelper.ToDegrees(angle) + 45) % 360.0f;
            float lightAlpha;
            if (light.Radius == float.PositiveInfinity || light.Power == float.PositiveInfinity)
            {
                lightAlpha = 0.0f;
                threshold = 1.0f;
            }
            else if (distance > light.Power)
            {
                lightAlpha = (distance - light.Power) / (light.Radius - light.Power);
                threshold = 1.0f - lightAlpha;
            }
            else
            {
                lightAlpha = 0.0f;
                threshold = 1.0f;
            }

            // Between 45 and 90 degrees the left factor ramps from 0 to 1 - lightAlpha. Below 45
            // degrees it equals lightAlpha.
            if (angle <= 90)
            {
                if (angle >= 45) leftAlpha = ((angle - 45) / 45) * (1.0f - lightAlpha);
                else leftAlpha = lightAlpha;
                rightAlpha = 1.0f;
            }
            else if (angle <= 180.0f)
            {
                leftAlpha = 1.0f;
                rightAlpha = 1.0f;
            }
            else if (angle <= 270.0f)
            {
                if (angle <= 225.0f) rightAlpha = 1.0f - ((angle - 180.0f) / 45) * (1.0f - lightAlpha);
                else rightAlpha = lightAlpha;
                leftAlpha = 1.0f;
            }
            else
            {
                // In the last quarter, the first 22.5 degrees fade the left factor from 1 -
                // lightAlpha to 0 with right at 0. The last 22.5 degrees raise the right factor
                // from 0 to 1 - lightAlpha. The middle band uses lightAlpha for both.
                float a = angle - 270.0f;
                if (a <= 22.5f)
                {
                    var o = 1.0f - (a / 22.5f);
                    rightAlpha = 0.0f;
                    leftAlpha = o * (1.0f - lightAlpha);
                }
                else if (a >= 67.5f)
                {
                    var o = (a - 67.5f) / 22.5f;
                    rightAlpha = o * (1.0f - lightAlpha);
                    leftAlpha = 0.0f;
                }
                else
                {
                    leftAlpha = lightAlpha;
                    rightAlpha = lightAlpha;
                }
            }
        }

        protected override void Update(Puppet puppet, GameTime gameTime)
        {
            var transform = puppet.GetComponent<TransformComponent>();
            var canvas = puppet.GetComponent<CanvasInstanceResourceComponent>();

            Light light0 = null, light1 = null;
            float distLight0 = float.MaxValue, distLight1 = float.MaxValue;
            // Keeps the two closest lights by squared distance. A closer find pushes the previous
            // nearest into second place.
            foreach (var light in mScene.Lights.Near(transform.Translation))
            {
                var distance = (light.Position - transform.Translation).LengthSquared();
                if (distance < distLight0)
                {
                    light1 = light0;
                    distLight1 = distLight0;

                    distLight0 = distance;
                    light0 = light;
                }
                else if (distance < distLight1)
                {
                    light1 = light;
                    distLight1 = distance;
                }
            }
            if (light0 == null) light0 = mAmbient;
            if (light1 == null) light1 = mAmbient;

            // Q: Why is rightAlpha in index 0 and vice-versa?
            // A: In the HLSL, the texture coordinates are flipped; rightAlpha determines lightAlpha for factorAlpha (TEXCOORD0).
            //    Again, rightAlpha self-corrects in the shader and leftAlpha self-corrects when transformed into ambientColor.

            float leftAlpha0, rightAlpha0, threshold0;
            ComputeLeftRightAlpha(light0, transform.Translation, out leftAlpha0, out rightAlpha0, out threshold0);
            float leftAlpha1, rightAlpha1, threshold1;
            ComputeLeftRightAlpha(light1, transform.Translation, out leftAlpha1, out rightAlpha1, out threshold1);

            // Only the nearest light's threshold sets the blend weight, now equal to its
            // lightAlpha. Inside its Power the weight is 0, and light0 alone decides the factors.
            threshold0 = 1.0f - threshold0;

            float rightAlpha = MathHelper.Lerp(leftAlpha0, leftAlpha1, threshold0);
            float leftAlpha = MathHelper.Lerp(rightAlpha0, rightAlpha1, threshold0);

            // All colours are white, so only the alpha channels carry the computed factors.
            var shadedColor = Vector3.One;
            var ambientColor = new Color(new Vector4(shadedColor, rightAlpha));
            var diffuseColor = new Color(new Vector4(shadedColor, leftAlpha));
            var baseColor = new Color(shadedColor);

            canvas.SetColor(baseColor, ambientColor, diffuseColor);
        }
    }
}
