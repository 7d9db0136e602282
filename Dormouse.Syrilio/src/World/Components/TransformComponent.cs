/*
 * Stores a puppet's scale, rotation and translation, and rebuilds the combined world matrix when
 * it is read after any of them changes. The class is internal to its assembly.
 */
using Microsoft.Xna.Framework;

namespace Dormouse.Syrilio.World.Components
{
    class TransformComponent : Component
    {
        private Quaternion mRotation = Quaternion.Identity;
        public Quaternion Rotation
        {
            get { return mRotation; }
            set { mRotation = value; mTransformDirty = true; }
        }

        private Vector3 mTranslation = Vector3.Zero;
        public Vector3 Translation
        {
            get { return mTranslation; }
            set { mTranslation = value; mTransformDirty = true; }
        }

        private Vector3 mScale = Vector3.One;
        public Vector3 Scale
        {
            get { return mScale; }
            set { mScale = value; mTransformDirty = true; }
        }

        private Matrix mTransform = Matrix.Identity;
        private bool mTransformDirty = false;
        public Matrix Transform
        {
            get
            {
                if (mTransformDirty)
                {
                    // The matrices apply in row-vector order: scale, then rotate, then translate.
                    // With Scale 2 and Translation (1,0,0), the local point (1,0,0) maps to
                    // (3,0,0).
                    mTransform = Matrix.CreateScale(mScale) * Matrix.CreateFromQuaternion(mRotation)
                               * Matrix.CreateTranslation(mTranslation);
                }
                return mTransform;
            }
        }
    }
}
