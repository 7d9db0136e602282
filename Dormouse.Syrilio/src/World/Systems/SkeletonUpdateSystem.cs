/*
 * Drives Spine animation for puppets that have a skeleton and a canvas. Each frame it advances the
 * animation, poses the skeleton, and writes each region attachment's world transform to the canvas
 * groups named after its slot. Each slot can feed a front group and a back group.
 */
using Dormouse.Syrilio.Bubblegum;
using Dormouse.Syrilio.World.Components;
using Microsoft.Xna.Framework;
using Spine;
using System;

namespace Dormouse.Syrilio.World.Systems
{
    public class SkeletonUpdateSystem : ComponentSystem
    {
        public SkeletonUpdateSystem()
        {
            Filter.Add<SkeletonComponent>();
            Filter.Add<CanvasInstanceResourceComponent>();
        }

        protected override void Update(Puppet puppet, GameTime gameTime)
        {
            float delta = (float)gameTime.ElapsedGameTime.TotalMilliseconds / 1000f;
            SkeletonComponent skeletonComponent = puppet.GetComponent<SkeletonComponent>();
            CanvasInstanceResourceComponent canvas = puppet.GetComponent<CanvasInstanceResourceComponent>();

            if (skeletonComponent.AnimationState != null)
            {
                // The order matters: Update advances time, Apply poses the bones, and
                // UpdateWorldTransform computes the bone values A–D and WorldX/WorldY that are
                // read below.
                skeletonComponent.AnimationState.Update(delta);
                skeletonComponent.AnimationState.Apply(skeletonComponent.Skeleton);
                skeletonComponent.Skeleton.UpdateWorldTransform();

                for (int i = 0; i < skeletonComponent.Skeleton.Slots.Count; i++)
                {
                    Spine.Slot slot = skeletonComponent.Skeleton.Slots.Items[i];
                    // Only region attachments are mapped. Slots with no attachment or a different
                    // attachment type leave their groups' transforms unchanged.
                    RegionAttachment attachment = slot.Attachment as RegionAttachment;

                    if (attachment != null)
                    {
                        Matrix scale = Matrix.CreateScale(attachment.ScaleX, attachment.ScaleY, 1f);
                        Matrix rotate = Matrix.CreateRotationZ(MathHelper.ToRadians(attachment.Rotation));
                        Matrix translate = Matrix.CreateTranslation(attachment.X, attachment.Y, 0f);

                        // XNA matrices apply left to right to row vectors: scale, then rotate,
                        // then offset within the bone.
                        Matrix attachmentTransform = scale * rotate * translate;

                        // Extract transformation
                        Matrix boneTransform =
                            new Matrix(slot.Bone.A, slot.Bone.C, 0f, 0f, 
                                       slot.Bone.B, slot.Bone.D, 0f, 0f,
                                       0f,          0f,          1f, 0f,
                                       slot.Bone.WorldX, slot.Bone.WorldY, 0f, 1f);

                        // The bone matrix lays out Spine's [A B; C D] as the rows (A, C) and (B,
                        // D), with (WorldX, WorldY) as the translation. A row vector (x, y)
                        // therefore maps to (A·x + B·y + WorldX, C·x + D·y + WorldY), after the
                        // attachment's own transform.
                        Matrix finalMat = attachmentTransform * boneTransform;

                        // For a slot named "head", the groups looked up are "root.front.head" and
                        // "root.back.head". A name with no matching group is skipped.
                        string nf = "root.front." + slot.Data.Name;
                        int? gi = canvas.Canvas.GetGroupIndex(nf);
                        if (gi.HasValue)
                        {
                            canvas.CanvasInstance.SetGroupTransform(gi.Value, finalMat);
                        }

                        string nb = "root.back." + slot.Data.Name;
                        int? bi = canvas.Canvas.GetGroupIndex(nb);
                        if (bi.HasValue)
                        {
                            // The half-turn about Y is applied first, in the attachment's local
                            // frame, so the part is mirrored before it is placed on the bone.
                            Matrix backTransform = Matrix.CreateRotationY(MathHelper.Pi) * finalMat;

                            canvas.CanvasInstance.SetGroupTransform(bi.Value, backTransform);
                        }
                    }
                }
            }
        }
    }
}
