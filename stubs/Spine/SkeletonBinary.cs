// Stand-in for the Spine runtime (spine-csharp): SkeletonBinary and the attachment loaders, holding
// only what Dormouse.Syrilio.Graphics' SkeletonDataReader calls. It reads a small binary layout of
// its own, not Spine's export format. Little-endian; strings are .NET BinaryReader strings (7-bit
// encoded byte length, then UTF-8); bool is one byte:
//
//   int32 bone count, then for each bone:
//     string name, int32 parent index (-1 for none, else the index of an earlier bone),
//     float32 x, y, rotation (degrees, counter-clockwise), scale x, scale y
//   int32 slot count, then for each slot:
//     string name, int32 bone index, bool has attachment, and if it has one, a region attachment:
//     string name, float32 x, y, rotation (degrees), scale x, scale y
//   int32 animation count, then for each animation:
//     string name, float32 duration (seconds), int32 count of bone rotation timelines, each:
//     int32 bone index, int32 key count, then for each key float32 time (seconds, ascending) and
//     float32 angle (degrees)
//
// Nothing follows the last animation; the reader consumes exactly these bytes.

using System;
using System.IO;
using System.Text;

namespace Spine
{
    /// <summary>
    /// Makes the attachments a skeleton's slots carry.
    /// </summary>
    public abstract class AttachmentLoader
    {
        public abstract RegionAttachment NewRegionAttachment(string name);
    }

    /// <summary>
    /// Makes region attachments with no texture: the art is drawn elsewhere, and the attachments
    /// only place it.
    /// </summary>
    public class NullAttachmentLoader : AttachmentLoader
    {
        public override RegionAttachment NewRegionAttachment(string name)
        {
            return new RegionAttachment(name);
        }
    }

    /// <summary>
    /// Reads skeleton data in the layout above.
    /// </summary>
    public class SkeletonBinary
    {
        private AttachmentLoader mAttachmentLoader;

        public SkeletonBinary(AttachmentLoader attachmentLoader)
        {
            mAttachmentLoader = attachmentLoader ?? throw new ArgumentNullException(nameof(attachmentLoader));
        }

        /// <summary>
        /// Reads one skeleton from the stream's current position, leaving the stream open just
        /// past its last byte. Bad indices throw InvalidDataException, and short data
        /// EndOfStreamException.
        /// </summary>
        public SkeletonData ReadSkeletonData(Stream stream)
        {
            SkeletonData data = new SkeletonData();
            using (BinaryReader input = new BinaryReader(stream, Encoding.UTF8, true))
            {
                int boneCount = ReadCount(input);
                for (int i = 0; i < boneCount; i++)
                {
                    BoneData bone = new BoneData();
                    bone.Name = input.ReadString();
                    bone.Parent = input.ReadInt32();
                    if (bone.Parent < -1 || bone.Parent >= i)
                    {
                        throw new InvalidDataException($"Bone {i} has parent {bone.Parent}, which is not an earlier bone.");
                    }
                    bone.X = input.ReadSingle();
                    bone.Y = input.ReadSingle();
                    bone.Rotation = input.ReadSingle();
                    bone.ScaleX = input.ReadSingle();
                    bone.ScaleY = input.ReadSingle();
                    data.Bones.Add(bone);
                }

                int slotCount = ReadCount(input);
                for (int i = 0; i < slotCount; i++)
                {
                    string name = input.ReadString();
                    SlotData slot = new SlotData(name, ReadBoneIndex(input, data));
                    if (input.ReadBoolean())
                    {
                        RegionAttachment attachment = mAttachmentLoader.NewRegionAttachment(input.ReadString());
                        attachment.X = input.ReadSingle();
                        attachment.Y = input.ReadSingle();
                        attachment.Rotation = input.ReadSingle();
                        attachment.ScaleX = input.ReadSingle();
                        attachment.ScaleY = input.ReadSingle();
                        slot.Attachment = attachment;
                    }
                    data.Slots.Add(slot);
                }

                int animationCount = ReadCount(input);
                for (int i = 0; i < animationCount; i++)
                {
                    Animation animation = new Animation(input.ReadString(), input.ReadSingle());
                    int timelineCount = ReadCount(input);
                    for (int t = 0; t < timelineCount; t++)
                    {
                        int bone = ReadBoneIndex(input, data);
                        int keyCount = ReadCount(input);
                        float[] times = new float[keyCount];
                        float[] angles = new float[keyCount];
                        for (int k = 0; k < keyCount; k++)
                        {
                            times[k] = input.ReadSingle();
                            angles[k] = input.ReadSingle();
                        }
                        animation.Timelines.Add(new RotateTimeline(bone, times, angles));
                    }
                    data.Animations.Add(animation);
                }
            }
            return data;
        }

        private static int ReadCount(BinaryReader input)
        {
            int count = input.ReadInt32();
            if (count < 0)
            {
                throw new InvalidDataException($"Negative count {count}.");
            }
            return count;
        }

        private static int ReadBoneIndex(BinaryReader input, SkeletonData data)
        {
            int index = input.ReadInt32();
            if (index < 0 || index >= data.Bones.Count)
            {
                throw new InvalidDataException($"Bone index {index} is out of range.");
            }
            return index;
        }
    }
}
