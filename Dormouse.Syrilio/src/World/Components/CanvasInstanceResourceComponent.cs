/*
 * Gives a puppet its own drawable instance of a shared Canvas. It sorts the canvas's groups into
 * left-lit, right-lit and base sets so that SetColor can tint each set. Assigning a new Canvas
 * builds a fresh CanvasInstance and sorts the groups again. Assigning the same reference does
 * nothing, and assigning null drops the instance.
 */
using System;
using System.Collections.Generic;
using Dormouse.Syrilio.Bubblegum;
using Microsoft.Xna.Framework;

namespace Dormouse.Syrilio.World.Components
{
    public class CanvasInstanceResourceComponent : Component
    {
        private Canvas mCanvas;
        public Canvas Canvas
        {
            get
            {
                return mCanvas;
            }

            set
            {
                // The reference comparison keeps the existing instance when the same canvas is
                // assigned again, along with any group colors already set on it.
                if (mCanvas != value)
                {
                    mCanvas = value;
                    if (mCanvas != null)
                    {
                        mCanvasInstance = new CanvasInstance(mCanvas);
                        UpdateGroups();
                    }
                    else
                    {
                        mCanvasInstance = null;
                    }
                }
            }
        }

        private CanvasInstance mCanvasInstance;
        public CanvasInstance CanvasInstance
        {
            get
            {
                return mCanvasInstance;
            }
        }

        private List<int> mRightGroups = new List<int>();
        private List<int> mLeftGroups = new List<int>();
        private List<int> mBaseGroups = new List<int>();
        /// <summary>
        /// Each group index goes into exactly one list, chosen by the suffix of its name.
        /// "arm.light-left" goes to the left list and "arm.light-right" to the right list. Any
        /// other name, or a null name, goes to the base list.
        /// </summary>
        private void UpdateGroups()
        {
            mRightGroups.Clear();
            mLeftGroups.Clear();
            mBaseGroups.Clear();
            for (int i = 0; i < mCanvas.GroupCount; ++i)
            {
                string group = Canvas.GetGroupName(i);
                if (group != null)
                {
                    if (group.EndsWith(".light-left"))
                        mLeftGroups.Add(i);
                    else if (group.EndsWith(".light-right"))
                        mRightGroups.Add(i);
                    else
                        mBaseGroups.Add(i);
                }
                else
                {
                    mBaseGroups.Add(i);
                }
            }
        }

        /// <summary>
        /// This needs a non-null Canvas, because it writes through CanvasInstance. The three lists
        /// don't overlap, so each group receives exactly one color.
        /// </summary>
        public void SetColor(Color baseColor, Color leftColor, Color rightColor)
        {
            foreach (int i in mLeftGroups)
            {
                CanvasInstance.SetGroupColor(i, leftColor);
            }

            foreach (int i in mRightGroups)
            {
                CanvasInstance.SetGroupColor(i, rightColor);
            }

            foreach (int i in mBaseGroups)
            {
                CanvasInstance.SetGroupColor(i, baseColor);
            }
        }
    }
}
