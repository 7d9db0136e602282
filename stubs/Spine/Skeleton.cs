// Stand-in for the Spine runtime (spine-csharp): skeleton data, the skeleton with its bones and
// slots, and region attachments, holding only what Dormouse.Syrilio's SkeletonComponent and
// SkeletonUpdateSystem call.

using System;
using System.Collections.Generic;

namespace Spine
{
    /// <summary>
    /// A list whose backing array is open to callers, who read Items up to Count.
    /// </summary>
    public class ExposedList<T>
    {
        public T[] Items = new T[4];
        public int Count;

        internal void Add(T item)
        {
            if (Count == Items.Length)
            {
                Array.Resize(ref Items, Count * 2);
            }
            Items[Count++] = item;
        }
    }

    /// <summary>
    /// Setup pose of a bone, local to its parent.
    /// </summary>
    internal class BoneData
    {
        public string Name;
        public int Parent;
        public float X, Y, Rotation, ScaleX, ScaleY;
    }

    /// <summary>
    /// A slot's name, its bone and the attachment it starts with.
    /// </summary>
    public class SlotData
    {
        public SlotData(string name, int boneIndex)
        {
            Name = name;
            BoneIndex = boneIndex;
        }

        public string Name { get; }
        internal int BoneIndex { get; }
        internal Attachment Attachment { get; set; }
    }

    /// <summary>
    /// Bones (parents before children), slots and animations, shared by every skeleton made from it.
    /// </summary>
    public class SkeletonData
    {
        internal List<BoneData> Bones { get; } = new List<BoneData>();
        internal List<SlotData> Slots { get; } = new List<SlotData>();
        internal List<Animation> Animations { get; } = new List<Animation>();
    }

    public abstract class Attachment
    {
        protected Attachment(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }

    /// <summary>
    /// Placement of an image within its bone: scale, then rotation (degrees), then offset.
    /// </summary>
    public class RegionAttachment : Attachment
    {
        public RegionAttachment(string name) : base(name)
        {
        }

        public float X { get; set; }
        public float Y { get; set; }
        public float Rotation { get; set; }
        public float ScaleX { get; set; } = 1f;
        public float ScaleY { get; set; } = 1f;
    }

    /// <summary>
    /// A posed bone. Its world transform maps a point in the bone to the skeleton:
    /// x' = A*x + B*y + WorldX, y' = C*x + D*y + WorldY.
    /// </summary>
    public class Bone
    {
        internal Bone(BoneData data, Bone parent)
        {
            Data = data;
            Parent = parent;
            Rotation = data.Rotation;
        }

        internal BoneData Data { get; }
        internal Bone Parent { get; }

        /// <summary>
        /// Local rotation in degrees, counter-clockwise, as posed by an animation.
        /// </summary>
        internal float Rotation { get; set; }

        public float A { get; private set; }
        public float B { get; private set; }
        public float C { get; private set; }
        public float D { get; private set; }
        public float WorldX { get; private set; }
        public float WorldY { get; private set; }

        /// <summary>
        /// Needs the parent's world transform to be current.
        /// </summary>
        internal void UpdateWorldTransform()
        {
            double radians = Rotation * Math.PI / 180.0;
            float cos = (float)Math.Cos(radians), sin = (float)Math.Sin(radians);
            float la = cos * Data.ScaleX, lb = -sin * Data.ScaleY;
            float lc = sin * Data.ScaleX, ld = cos * Data.ScaleY;
            if (Parent == null)
            {
                A = la; B = lb; C = lc; D = ld;
                WorldX = Data.X;
                WorldY = Data.Y;
                return;
            }
            Bone p = Parent;
            A = p.A * la + p.B * lc;
            B = p.A * lb + p.B * ld;
            C = p.C * la + p.D * lc;
            D = p.C * lb + p.D * ld;
            WorldX = p.A * Data.X + p.B * Data.Y + p.WorldX;
            WorldY = p.C * Data.X + p.D * Data.Y + p.WorldY;
        }
    }

    public class Slot
    {
        internal Slot(SlotData data, Bone bone)
        {
            Data = data;
            Bone = bone;
            Attachment = data.Attachment;
        }

        public SlotData Data { get; }
        public Bone Bone { get; }
        public Attachment Attachment { get; }
    }

    /// <summary>
    /// One posable instance of skeleton data, starting in the setup pose.
    /// </summary>
    public class Skeleton
    {
        public Skeleton(SkeletonData data)
        {
            Data = data ?? throw new ArgumentNullException(nameof(data));
            foreach (BoneData boneData in data.Bones)
            {
                Bones.Add(new Bone(boneData, boneData.Parent < 0 ? null : Bones[boneData.Parent]));
            }
            foreach (SlotData slotData in data.Slots)
            {
                Slots.Add(new Slot(slotData, Bones[slotData.BoneIndex]));
            }
            UpdateWorldTransform();
        }

        internal SkeletonData Data { get; }
        internal List<Bone> Bones { get; } = new List<Bone>();
        public ExposedList<Slot> Slots { get; } = new ExposedList<Slot>();

        /// <summary>
        /// Composes each bone's world transform from the root down, from its current pose.
        /// </summary>
        public void UpdateWorldTransform()
        {
            foreach (Bone bone in Bones)
            {
                bone.UpdateWorldTransform();
            }
        }
    }
}
