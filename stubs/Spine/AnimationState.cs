// Stand-in for the Spine runtime (spine-csharp): animations and the animation state, holding only
// what Dormouse.Syrilio's SkeletonComponent, SkeletonUpdateSystem and PlayerPuppetMaster call.
// Animations carry bone rotation keys only, and the state plays one track.

using System;
using System.Collections.Generic;

namespace Spine
{
    /// <summary>
    /// Rotation keys of one bone, times ascending, angles in degrees.
    /// </summary>
    internal class RotateTimeline
    {
        public RotateTimeline(int boneIndex, float[] times, float[] angles)
        {
            BoneIndex = boneIndex;
            mTimes = times;
            mAngles = angles;
        }

        private float[] mTimes;
        private float[] mAngles;

        public int BoneIndex { get; }

        /// <summary>
        /// The angle at a time, linear between keys and held before the first and after the last;
        /// null without keys.
        /// </summary>
        public float? AngleAt(float time)
        {
            if (mTimes.Length == 0)
            {
                return null;
            }
            int next = 0;
            while (next < mTimes.Length && mTimes[next] <= time)
            {
                next++;
            }
            if (next == 0)
            {
                return mAngles[0];
            }
            if (next == mTimes.Length)
            {
                return mAngles[next - 1];
            }
            float t = (time - mTimes[next - 1]) / (mTimes[next] - mTimes[next - 1]);
            return mAngles[next - 1] + (mAngles[next] - mAngles[next - 1]) * t;
        }
    }

    internal class Animation
    {
        public Animation(string name, float duration)
        {
            Name = name;
            Duration = duration;
        }

        public string Name { get; }
        public float Duration { get; }
        public List<RotateTimeline> Timelines { get; } = new List<RotateTimeline>();
    }

    public class AnimationStateData
    {
        public AnimationStateData(SkeletonData skeletonData)
        {
            SkeletonData = skeletonData ?? throw new ArgumentNullException(nameof(skeletonData));
        }

        internal SkeletonData SkeletonData { get; }
    }

    /// <summary>
    /// Plays one animation at a time on track 0 and poses skeletons from it.
    /// </summary>
    public class AnimationState
    {
        private AnimationStateData mData;
        private Animation mAnimation;
        private bool mLoop;
        private float mTime;

        public AnimationState(AnimationStateData data)
        {
            mData = data ?? throw new ArgumentNullException(nameof(data));
        }

        /// <summary>
        /// Starts the named animation from its beginning. Unknown names throw ArgumentException.
        /// </summary>
        public void SetAnimation(int trackIndex, string animationName, bool loop)
        {
            if (trackIndex != 0)
            {
                throw new ArgumentOutOfRangeException(nameof(trackIndex), "Only track 0 is supported.");
            }
            Animation animation = mData.SkeletonData.Animations.Find(a => a.Name == animationName);
            mAnimation = animation ?? throw new ArgumentException($"Animation not found: {animationName}", nameof(animationName));
            mLoop = loop;
            mTime = 0f;
        }

        /// <summary>
        /// Advances time by delta seconds, wrapping by the duration when looping and otherwise
        /// stopping at the end.
        /// </summary>
        public void Update(float delta)
        {
            if (mAnimation == null)
            {
                return;
            }
            mTime += delta;
            if (mLoop && mAnimation.Duration > 0f)
            {
                mTime %= mAnimation.Duration;
            }
            else
            {
                mTime = Math.Min(mTime, mAnimation.Duration);
            }
        }

        /// <summary>
        /// Poses the bones at the current time; bones without keys take their setup rotation.
        /// </summary>
        public void Apply(Skeleton skeleton)
        {
            foreach (Bone bone in skeleton.Bones)
            {
                bone.Rotation = bone.Data.Rotation;
            }
            if (mAnimation == null)
            {
                return;
            }
            foreach (RotateTimeline timeline in mAnimation.Timelines)
            {
                float? angle = timeline.AngleAt(mTime);
                if (angle.HasValue)
                {
                    skeleton.Bones[timeline.BoneIndex].Rotation = angle.Value;
                }
            }
        }
    }
}
