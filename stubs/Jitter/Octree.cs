// Stand-in for the Jitter physics library (v1): the octree of a triangle mesh, holding only what
// Dormouse.Syrilio's CollisionManager calls. It builds no tree; it hands the triangles on to
// Jitter2 as a TriangleMesh with one TriangleShape per triangle.

using System.Collections.Generic;
using System.Linq;
using Jitter.LinearMath;
using Jitter2.Collision.Shapes;

namespace Jitter.Collision
{
    /// <summary>
    /// The three vertex indices of one triangle.
    /// </summary>
    public struct TriangleVertexIndices
    {
        public int I0;
        public int I1;
        public int I2;
    }

    /// <summary>
    /// The triangles of a mesh. A triangle's front face is the side from which I0, I1, I2 run
    /// clockwise; its normal, (v2 - v0) x (v1 - v0) normalised, points out of that side.
    /// Degenerate triangles are dropped.
    /// </summary>
    public class Octree
    {
        public Octree(List<JVector> vertices, List<TriangleVertexIndices> indices)
        {
            Jitter2.LinearMath.JVector[] points = vertices.Select(v => v.ToJitter2()).ToArray();
            // Jitter2's triangle normal is (B - A) x (C - A), so I1 and I2 trade places to give it
            // the front-face normal.
            int[] order = indices.SelectMany(t => new[] { t.I0, t.I2, t.I1 }).ToArray();
            var mesh = new TriangleMesh(points, order, true);

            Triangles = TriangleShape.CreateAllShapes(mesh).ToArray();
            Normals = new Jitter2.LinearMath.JVector[Triangles.Length];
            for (int i = 0; i < Triangles.Length; ++i)
            {
                Normals[i] = mesh.Indices[((TriangleShape)Triangles[i]).Index].Normal;
            }
        }

        internal RigidBodyShape[] Triangles { get; }

        internal Jitter2.LinearMath.JVector[] Normals { get; }
    }
}
