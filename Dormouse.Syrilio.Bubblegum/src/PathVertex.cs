/*
 * Vertex layout of position, color and group index, with offsets 0, 12 and 16 matching the
 * sequential layout of a 12-byte Vector3, a 4-byte Color and a float. The group index reaches the
 * shader as texture coordinate 0.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Runtime.InteropServices;

namespace Dormouse.Syrilio.Bubblegum
{
    [StructLayout(LayoutKind.Sequential)]
    public struct PathVertex : IVertexType
    {
        public Vector3 Position;
        public Color Color;
        public float Group;
        
        VertexDeclaration IVertexType.VertexDeclaration { get { return VertexDeclaration; } }

        public static readonly VertexDeclaration VertexDeclaration = new VertexDeclaration(new[]
        {
            new VertexElement(0, VertexElementFormat.Vector3, VertexElementUsage.Position, 0),
            new VertexElement(12, VertexElementFormat.Color, VertexElementUsage.Color, 0),
            new VertexElement(16, VertexElementFormat.Single, VertexElementUsage.TextureCoordinate, 0)
        });
    }
}
