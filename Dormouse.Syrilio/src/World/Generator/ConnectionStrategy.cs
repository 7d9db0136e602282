/*
 * Builds terrain paths that link a start point to a destination through ordered anchor points. The
 * base class copies the start, destinations and anchors into fixed arrays, and subclasses turn
 * them into a TerrainBuilderPath in Generate. SConnectionStrategy allows exactly one destination.
 * Its constructor derives a maximum radius from the shortest leg of the route. Generate then emits
 * a run of sampled points for each anchor, swinging between the headings of neighbouring legs.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Dormouse.Syrilio.Terrain;

using Microsoft.Xna.Framework;

namespace Dormouse.Syrilio.World.Generator
{
    public abstract class ConnectionStrategy
    {
        public Vector2 From { get; private set; }
        public Vector2[] To { get; private set; }
        public Vector2[] Anchors { get; private set; }

        public ConnectionStrategy(Vector2 from, IEnumerable<Vector2> to, IEnumerable<Vector2> anchors)
        {
            this.From = from;
            // The sequences are copied to arrays once here, so later changes to the caller's
            // collections do not affect the strategy.
            this.To = to.ToArray();
            this.Anchors = anchors.ToArray();
        }

        public abstract TerrainBuilderPath Generate(GeneratorContext context);
    }

    public class SConnectionStrategy
        : ConnectionStrategy
    {
        private float mRadius;
        private float mMaxRadius;
        public float Radius
        {
            get { return mRadius; }
            set
            {
                // The limit is fixed in the constructor from the route geometry, so a valid radius
                // depends on the points the strategy was built with.
                if (value >= mMaxRadius)
                    throw new SyrilioException<ArgumentOutOfRangeException>("Syrilio.World.Generator.SConnectionStrategy.Radius", "Radius ({0}, current: {1}) must be less than max radius ({2}).", value, mRadius, mMaxRadius);
                mRadius = value;
            }
        }
        public float MaxRadius { get { return mMaxRadius; } }
        private int mStepCount = 32;
        public int StepCount
        {
            get { return mStepCount; }
            set
            {
                // StepCount - 1 is used as a divisor below, so it takes at least two steps.
                if (value <= 1)
                    throw new SyrilioException<ArgumentOutOfRangeException>("Syrilio.World.Generator.SConnectionStrategy.StepCount", "Step count (current: {0}) must be greater than one; got {1}.", mStepCount, value);
                mStepCount = value;
            }
        }

        /// <summary>
        /// Walks the legs from, anchor1, ..., anchorN, to and keeps the shortest length. For
        /// example, from (0,0), anchors (10,0) and (10,6), and to (20,6) give legs of 10, 6 and 10.
        /// MaxRadius is then 3 and Radius starts at 0.75. With no anchors, the only leg is from to
        /// to.
        /// </summary>
        public SConnectionStrategy(Vector2 from, Vector2 to, IEnumerable<Vector2> anchors)
            : base(from, Enumerable.Repeat(to, 1), anchors)
        {
            Vector2 p = from;
            float minDistance = float.MaxValue;
            foreach (var anchor in Anchors)
            {
                var d = (anchor - p).Length();
                if (d < minDistance)
                    minDistance = d;
                p = anchor;
            }
            minDistance = Math.Min((p - to).Length(), minDistance);
            mMaxRadius = minDistance / 2.0f;
            mRadius = mMaxRadius / 4.0f;
        }

        /// <summary>
        /// Each anchor produces StepCount points. The segment start begins at From and becomes the
        /// previous anchor after each pass, so with no anchors the path stays empty.
        /// </summary>
        private void GenerateTop(TerrainBuilderPath path)
        {
            var from = From;
            for (int i = 0; i < Anchors.Length; ++i)
            {
                var v = Anchors[i];
                // The last anchor is paired with the single destination.
                var u = i + 1 < Anchors.Length ? Anchors[i + 1] : To[0];
                var d = (u - from).Length();
                var angle = (float)Math.Atan2(from.Y - v.Y, from.X - v.X);
                var nextAngle = (float)Math.Atan2(v.Y - u.Y, v.X - u.X);
                var quaternion = Quaternion.CreateFromAxisAngle(Vector3.UnitZ, angle);
                var nextQuaternion = Quaternion.CreateFromAxisAngle(Vector3.UnitZ, nextAngle);
                // The vector (d, d) is rotated by an interpolation from the incoming heading to
                // the outgoing heading and offset from the segment start. With the default 32
                // steps, t goes 0, 1/31, ..., 1.
                for (int s = 0; s < StepCount; ++s)
                {
                    // The step fraction runs from 0 to 1 inclusive.
                    float t = (float)s / (StepCount - 1);
                    Vector2 p = Vector2.Transform(new Vector2(d), Quaternion.Slerp(quaternion, nextQuaternion, t));
                    path.Add(p + from, false);
                }
                from = Anchors[i];
            }
        }

        public override TerrainBuilderPath Generate(GeneratorContext context)
        {
            TerrainBuilderPath path = new TerrainBuilderPath();

            GenerateTop(path);

            return path;
        }
    }
}
