/*
 * Canvas node that fades groups of its canvas according to where the node sits relative to its
 * Primary light. The constructor sorts group indices into left and right lists by name suffix.
 * Each Update computes a left and a right alpha from the light's position, radius and power,
 * applies them to those groups as white with that alpha, and then updates the children.
 */
using Dormouse.Syrilio.Bubblegum;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Dormouse.Syrilio.Graphics.Scene
{
    public class LitCanvasInstanceNode : CanvasInstanceNode
    {
        public Light Primary { get; set; }
        public Light Secondary { get; set; }

        private List<int> mRightGroups = new List<int>();
        private List<int> mLeftGroups = new List<int>();

        public LitCanvasInstanceNode(Canvas canvas, SceneNode parent) : base(canvas, parent)
        {
            // A name ending in .light-left never also goes into the right list. Groups with null
            // names or other suffixes are left untouched.
            for (int i = 0; i < Canvas.GroupCount; i++)
            {
                string name = Canvas.GetGroupName(i);
                if (name != null)
                {
                    if (name.EndsWith(".light-left"))
                    {
                        mLeftGroups.Add(i);
                    }
                    else if (name.EndsWith(".light-right"))
                    {
                        mRightGroups.Add(i);
                    }
                }
            }
        }


        private void ComputeLeftRightAlpha(Light light, out float leftAlpha, out float rightAlpha)
        {
            if (light == null)
            {
                leftAlpha = 1.0f;
                rightAlpha = 1.0f;
                return;
            }

            Vector3 worldPosition = WorldTranslation;
            Vector3 lightPosition = light.Position;

            float distance = (worldPosition - lightPosition).Length();

            // Atan2 returns a value in (−π, π], and adding π to non-positive results folds
            // opposite directions together. An X/Z offset of (−1, −1) therefore maps to 45°, the
            // same as (1, 1). After 45 is subtracted, the angle lies in (−45, 135].
            float angleRad = (float)Math.Atan2(worldPosition.Z - lightPosition.Z, worldPosition.X - lightPosition.X);
            if (angleRad <= 0)
            {
                angleRad += MathHelper.Pi;
            }
            float angle = MathHelper.ToDegrees(angleRad) - 45;

            float feather;
            if (light.Radius == float.PositiveInfinity || light.Power == float.PositiveInfinity)
            {
                feather = 0;
            }
            else
            {
                // Feather scales a side's alpha once the node is at least Power away. For example,
                // radius 100 and power 25 give 1 − 25/75 ≈ 0.67.
                feather = 1 - (light.Power / (light.Radius - light.Power));
            }

            // For an angle in (−45, 0], left fades from 1 at −45 to 0 at 0 while right stays 1;
            // −22.5 gives left 0.5.
            if (angle <= 0)
            {
                float percent = 1 - MathHelper.Min((angle + 45) / 45, 1);
                if (distance < light.Power)
                {
                    leftAlpha = percent;
                    rightAlpha = 1;
                }
                else
                {
                    leftAlpha = percent * feather;
                    rightAlpha = 1;
                }
            }
            else if (angle <= 45)
            {
                // Within (0, 45], right fades out over the first 11.25° and left fades in over the
                // last 11.25°, with both at 0 in between; 5.625 gives right 0.5.
                if (angle <= 45.0f / 4.0f)
                {
                    float percent = 1 - MathHelper.Min(angle / 11.25f, 1);
                    leftAlpha = 0;
                    rightAlpha = percent;
                }
                else if (angle > 45 - 45.0f / 4.0f)
                {
                    float percent = MathHelper.Min((angle - 33.75f) / 11.25f, 1);
                    leftAlpha = percent;
                    rightAlpha = 0;
                }
                else
                {
                    leftAlpha = 0;
                    rightAlpha = 0;
                }
            }
            else if (angle <= 90)
            {
                // For an angle in (45, 90], right rises from 0 to 1 while left stays 1. Past 90,
                // both are 1.
                float percent = MathHelper.Min((angle - 45) / 45, 1);
                if(distance < light.Power)
                {
                    leftAlpha = 1;
                    rightAlpha = percent;
                }
                else
                {
                    leftAlpha = 1;
                    rightAlpha = percent * feather;
                }
            }
            else
            {
                leftAlpha = 1;
                rightAlpha = 1;
            }
        }


        public override void Update(GameTime time)
        {
            float primLeft, primRight;

            ComputeLeftRightAlpha(Primary, out primLeft, out primRight);

            foreach (int i in mLeftGroups)
            {
                CanvasInstance.SetGroupColor(i, new Color(Color.White, primLeft));
            }
            foreach (int i in mRightGroups)
            {
                CanvasInstance.SetGroupColor(i, new Color(Color.White, primRight));
            }

            // Groups are recoloured from the Primary light before the children update.
            base.Update(time);
        }
    }
}
