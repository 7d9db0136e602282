/*
 * Tree of transformed nodes. Each node holds a scale, rotation and translation, is linked to a
 * parent fixed at construction, and is added to that parent's child list. World transforms are
 * computed on every read by chaining local transforms up to the root. Update and Draw walk the
 * children depth-first in list order.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Dormouse.Syrilio.Graphics.Scene
{
    public class SceneNode
    {
        private SceneNode mParent;
        
        private Quaternion mRotation = Quaternion.Identity;
        
        private Vector3 mTranslation = Vector3.Zero;
        
        private Vector3 mScale = Vector3.One;

        private Matrix mLocalTransform = Matrix.Identity;
        /// <summary>
        /// The Rotation, Translation and Scale setters set this flag. While it is false,
        /// LocalTransform returns the stored matrix, which starts as identity.
        /// </summary>
        private bool mLocalTransformDirty = false;

        private List<SceneNode> mChildren = new List<SceneNode>();

        public Quaternion Rotation
        {
            get { return mRotation; }
            set
            {
                mRotation = value;
                mLocalTransformDirty = true;
            }
        }

        public Vector3 Translation
        {
            get { return mTranslation; }
            set
            {
                mTranslation = value;
                mLocalTransformDirty = true;
            }
        }

        public Vector3 WorldTranslation
        {
            get
            {
                if (mParent != null)
                {
                    // Transforming the local translation by the parent's world transform gives
                    // this node's origin in world space without building its own local matrix.
                    return Vector3.Transform(Translation, mParent.WorldTransform);
                }
                else
                {
                    return Translation;
                }
            }
        }

        public Vector3 Scale
        {
            get { return mScale; }
            set
            {
                mScale = value;
                mLocalTransformDirty = true;
            }
        }

        public Matrix LocalTransform
        {
            get
            {
                if (mLocalTransformDirty)
                {
                    // XNA multiplies row vectors, so points are scaled, then rotated, then
                    // translated.
                    mLocalTransform = Matrix.CreateScale(mScale) * Matrix.CreateFromQuaternion(mRotation) * Matrix.CreateTranslation(mTranslation);
                }

                return mLocalTransform;
            }
        }

        public Matrix WorldTransform
        {
            get
            {
                if (Parent != null)
                {
                    // The node's own transform is applied first, then each ancestor's, and the
                    // whole chain is recomputed on every read.
                    return LocalTransform * Parent.WorldTransform;
                }
                else
                {
                    return LocalTransform;
                }
            }
        }

        public SceneNode Parent
        {
            get { return mParent; }
        }

        public SceneNode(SceneNode parent = null)
        {
            mParent = parent;
            if (parent != null)
            {
                // Registering with the parent lets the parent's Update and Draw reach this node.
                parent.mChildren.Add(this);
            }
        }

        public virtual void Update(GameTime time)
        {
            foreach (SceneNode child in mChildren)
            {
                child.Update(time);
            }
        }

        public virtual void Draw(GraphicsDevice graphicsDevice)
        {
            foreach (SceneNode child in mChildren)
            {
                child.Draw(graphicsDevice);
            }
        }
    }
}
