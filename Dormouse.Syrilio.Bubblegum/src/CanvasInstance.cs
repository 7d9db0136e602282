/*
 * Holds one instance's local transform and color per group for a shared Canvas. Draw turns the
 * local transforms into combined ones through the canvas's parent tree, copies the colors, hands
 * both arrays to the effect, and then draws the canvas. Recomputation happens only after a setter
 * has marked that data dirty. The group count is read once in the constructor, so groups added to
 * the canvas afterwards fall outside this instance's range checks and arrays.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;

namespace Dormouse.Syrilio.Bubblegum
{
    public class CanvasInstance
    {
        /// <summary>
        /// Combined per-group values handed to the effect, sized to the group count.
        /// </summary>
        Matrix[] mTransforms;
        Color[] mColors;
        
        /// <summary>
        /// Local values exactly as callers set them, with identity and white as defaults.
        /// </summary>
        Matrix[] mGroupTransforms;
        Color[] mGroupColors;
        
        int mNumGroups;
        
        Canvas mCanvas;
        
        /// <summary>
        /// Both flags start true so the first Draw builds the combined arrays.
        /// </summary>
        bool mTransformsDirty = true;
        bool mColorsDirty = true;
        
        public CanvasInstance(Canvas canvas)
        {
            mNumGroups = canvas.GroupCount;
            mCanvas = canvas;
            
            mGroupTransforms = new Matrix[mNumGroups];
            for (int i = 0; i < mNumGroups; i++)
            {
                mGroupTransforms[i] = Matrix.Identity;
            }
            
            mGroupColors = new Color[mNumGroups];
            for (int i = 0; i < mNumGroups; i++)
            {
                mGroupColors[i] = Color.White;
            }
        }

        public void SetGroupColor(int index, Color value)
        {
            if (index >= mNumGroups || index < 0)
            {
                throw new ArgumentOutOfRangeException("index", "Group index out of bounds.");
            }
            mGroupColors[index] = value;
            mColorsDirty = true;
        }
        public Color GetGroupColor(int index)
        {
            if (index >= mNumGroups || index < 0)
            {
                throw new ArgumentOutOfRangeException("index", "Group index out of bounds.");
            }
            return mGroupColors[index];
        }

        public void SetGroupTransform(int index, Matrix value)
        {
            if (index >= mNumGroups || index < 0)
            {
                throw new ArgumentOutOfRangeException("index", "Group index out of bounds.");
            }
            mGroupTransforms[index] = value;
            mTransformsDirty = true;
        }
        public Matrix GetGroupTransform(int index)
        {
            if (index >= mNumGroups || index < 0)
            {
                throw new ArgumentOutOfRangeException("index", "Group index out of bounds.");
            }
            return mGroupTransforms[index];
        }

        void UpdateColors()
        {
            // Reallocates only when the array is missing or too short, then copies every group
            // color.
            if (mColors == null || mColors.Length < mNumGroups)
            {
                mColors = new Color[mNumGroups];
            }

            for (int i = 0; i < mNumGroups; i++)
            {
                mColors[i] = mGroupColors[i];
            }
        }
        /// <summary>
        /// Root groups combine with identity. For example, if group 1 has parent 0, then combined 1
        /// = local 1 * combined 0.
        /// </summary>
        void UpdateTransforms()
        {
            if (mTransforms == null || mTransforms.Length < mNumGroups)
            {
                mTransforms = new Matrix[mNumGroups];
            }

            // A parent always has a lower index, so its combined transform is already computed by
            // the time its child is reached. The local matrix is on the left, so with XNA row
            // vectors it applies before the parent's.
            for (int i = 0; i < mNumGroups; i++)
            {
                Matrix parent = Matrix.Identity;
                var p = mCanvas.GetGroupParent(i);
                if (p != null)
                {
                    parent = mTransforms[p.Value];
                }
                mTransforms[i] = mGroupTransforms[i] * parent;
            }
        }

        /// <summary>
        /// Both arrays are pushed to the effect on every call, not only when dirty, so the effect
        /// reflects this instance even if other code changed its parameters in between.
        /// </summary>
        public void Draw(CanvasEffect effect) 
        {
            if (mTransformsDirty)
            {
                UpdateTransforms();
                mTransformsDirty = false;
            }
            if (mColorsDirty)
            {
                UpdateColors();
                mColorsDirty = false;
            }

            // More than 64 groups makes the effect's setter throw here.
            effect.Transforms = mTransforms;
            effect.Colors = mColors;

            mCanvas.Draw(effect);
        }
    }
}
