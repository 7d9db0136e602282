/*
 * Content reader that loads binary Spine skeleton data from the content stream, returning a new
 * object and ignoring existingInstance.
 */
using Microsoft.Xna.Framework.Content;
using Spine;

namespace Dormouse.Syrilio.Graphics
{
    public class SkeletonDataReader : ContentTypeReader<SkeletonData>
    {
        protected override SkeletonData Read(ContentReader input, SkeletonData existingInstance)
        {
            SkeletonBinary loader = new SkeletonBinary(new NullAttachmentLoader());
            return loader.ReadSkeletonData(input.BaseStream);
        }
    }
}
