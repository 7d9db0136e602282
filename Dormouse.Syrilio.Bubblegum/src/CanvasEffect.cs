/*
 * Wraps a compiled Effect and keeps CPU copies of per-group transforms and colors, plus world,
 * view and projection, in sync with shader parameters named with a lore_ prefix. Each setter
 * stores the value and writes the shader parameter immediately, so values take effect on the next
 * pass Apply. Group arrays are fixed at 64 entries. The constructor sets world, view and
 * projection to identity, while group parameters are written only when assigned.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;

namespace Dormouse.Syrilio.Bubblegum
{
    public class CanvasEffect : Effect
    {
        /// <summary>
        /// Fixes the size of both per-group arrays sent to the shader.
        /// </summary>
        const int MaxGroups = 64;

        /// <summary>
        /// The array stays at full length, so assigning a shorter array overwrites only its leading
        /// entries and the rest keep their earlier values.
        /// </summary>
        Matrix[] mTransforms = new Matrix[MaxGroups];
        Color[] mColors;
        /// <summary>
        /// Colors are sent to the shader as Vector4, while the getter returns the caller's original
        /// array.
        /// </summary>
        Vector4[] mColorsCache = new Vector4[MaxGroups];

        Matrix mWorld = Matrix.Identity;
        Matrix mView = Matrix.Identity;
        Matrix mProjection = Matrix.Identity;
        
        public Matrix[] Transforms
        {
            get { return mTransforms; }
            set
            {
                if (value != null)
                {
                    if (value.Length > MaxGroups)
                    {
                        throw new ArgumentException("Transforms exceeds maximum.", "value");
                    }
                    value.CopyTo(mTransforms, 0);
                }
                else
                {
                    // Null resets every group to identity instead of clearing the parameter.
                    for (int i = 0; i < mTransforms.Length; i++)
                    {
                        mTransforms[i] = Matrix.Identity;
                    }
                }
                Parameters["lore_Transforms"].SetValue(mTransforms);
            }
        }
        public Color[] Colors
        {
            get { return mColors; }
            set
            {
                if (value != null)
                {
                    if (value.Length > MaxGroups)
                    {
                        throw new ArgumentException("Colors exceeds maximum.", "value");
                    }
                    for (int i = 0; i < value.Length; i++)
                    {
                        // Entries past value.Length keep whatever was written before.
                        mColorsCache[i] = value[i].ToVector4();
                    }
                }
                else
                {
                    // Null zeroes every color.
                    for (int i = 0; i < mColorsCache.Length; i++)
                    {
                        mColorsCache[i] = Vector4.Zero;
                    }
                }
                mColors = value;
                Parameters["lore_Colors"].SetValue(mColorsCache);
            }
        }
        public Matrix World
        {
            get { return mWorld; }
            set
            {
                mWorld = value;
                Parameters["lore_World"].SetValue(mWorld);
            }
        }
        public Matrix View
        {
            get { return mView; }
            set
            {
                mView = value;
                Parameters["lore_View"].SetValue(mView);
            }
        }
        public Matrix Projection
        {
            get { return mProjection; }
            set
            {
                mProjection = value;
                Parameters["lore_Projection"].SetValue(mProjection);
            }
        }

        public CanvasEffect(Effect effect)
            : base(effect)
        {
            Parameters["lore_World"].SetValue(Matrix.Identity);
            Parameters["lore_View"].SetValue(Matrix.Identity);
            Parameters["lore_Projection"].SetValue(Matrix.Identity);
        }
    }
}
