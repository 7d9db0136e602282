/*
 * Builds a Canvas from a content stream in this order: vertex count, index count, each vertex as
 * position, color and group, each index as a 32-bit value, and then the group records. The GPU
 * device comes from the content manager's IGraphicsDeviceService.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Dormouse.Syrilio.Bubblegum
{
    public class CanvasReader : ContentTypeReader<Canvas>
    {
        protected override Canvas Read(ContentReader input, Canvas existingInstance)
        {
            var vertexCount = input.ReadInt32();
            var indexCount = input.ReadInt32();
            var gfxService = input.ContentManager.ServiceProvider.GetService(typeof(IGraphicsDeviceService)) as IGraphicsDeviceService;
            // The arrays are sized exactly to the counts, so filling them needs no Resize.
            var canvas = new Canvas(gfxService.GraphicsDevice, vertexCount, indexCount);

            for (int i = 0; i < vertexCount; i++)
            {
                canvas.Vertices[i].Position = input.ReadVector3();
                canvas.Vertices[i].Color = input.ReadColor();
                // The group is read as a float to match the PathVertex field.
                canvas.Vertices[i].Group = input.ReadSingle();
            }

            for (int i = 0; i < indexCount; i++)
            {
                canvas.Indices[i] = input.ReadUInt32();
            }

            // Set after filling, so a later AddPath appends after these entries.
            canvas.VertexCount = vertexCount;
            canvas.IndexCount = indexCount;

            // Each record is a flag with an optional parent index, then a flag with an optional
            // name. AddGroup throws if a parent is not earlier in the list or a name repeats.
            int groupCount = input.ReadInt32();
            for (int i = 0; i < groupCount; i++)
            {
                var hasParent = input.ReadBoolean();
                int parent;
                if (hasParent)
                {
                    parent = input.ReadInt32();
                }
                else
                {
                    parent = -1;
                }
                var hasName = input.ReadBoolean();
                string name;
                if (hasName)
                {
                    name = input.ReadString();
                }
                else
                {
                    name = null;
                }
                canvas.AddGroup(name, parent);
            }

            return canvas;
        }
    }
}
