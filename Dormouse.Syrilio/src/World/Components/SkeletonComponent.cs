/*
 * Owns a Spine Skeleton and AnimationState built from the assigned SkeletonData.
 * SkeletonUpdateSystem reads them each frame.
 */
using Spine;

namespace Dormouse.Syrilio.World.Components
{
    public class SkeletonComponent : Component
    {
        private SkeletonData mSkeletonData;
        private Skeleton mSkeleton;
        private AnimationState mAnimationState;
        public SkeletonData SkeletonData
        {
            get
            {
                return mSkeletonData;
            }

            set
            {
                // Assigning a different data object rebuilds both with a fresh AnimationStateData,
                // which discards the current pose and any queued animations. Assigning the same
                // reference leaves them untouched, and assigning null clears both.
                if (mSkeletonData != value)
                {
                    mSkeletonData = value;
                    if (mSkeletonData != null)
                    {
                        mSkeleton = new Skeleton(mSkeletonData);
                        mAnimationState = new AnimationState(new AnimationStateData(mSkeletonData));
                    }
                    else
                    {
                        mSkeleton = null;
                        mAnimationState = null;
                    }
                }
            }
        }

        public Skeleton Skeleton
        {
            get
            {
                return mSkeleton;
            }
        }

        public AnimationState AnimationState
        {
            get
            {
                return mAnimationState;
            }
        }
    }
}
