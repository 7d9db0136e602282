/*
 * Merges triangle meshes into one growing pair of vertex and index arrays, tags every added vertex
 * with a group index, and uploads the used part of the arrays to GPU buffers only when Draw finds
 * them dirty. AddPath appends meshes, transforming positions and shifting indices past the
 * vertices already stored, then marks the buffers dirty. Draw rebuilds the buffers if needed and
 * draws the index buffer as a triangle list once per effect pass. Groups form a tree kept as a
 * name table and a child-to-parent table, and each parent must be added before its children.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.Generic;

namespace Dormouse.Syrilio.Bubblegum
{
    public class Canvas : IDisposable
    {
        /// <summary>
        /// Stays null after the two-argument constructor until the first Draw takes the device from
        /// the effect.
        /// </summary>
        GraphicsDevice mGraphicsDevice;

        /// <summary>
        /// GPU copies of the first VertexCount vertices and IndexCount indices, replaced as a whole
        /// by UpdateBuffers.
        /// </summary>
        VertexBuffer mVertexBuffer;
        IndexBuffer mIndexBuffer;

        /// <summary>
        /// Starts true so the first Draw uploads data that a reader wrote straight into the arrays
        /// without going through AddPath.
        /// </summary>
        bool mBuffersDirty = true;

        // Arbitrarily select a size for resizing the buffers
        const int mBufferLength = 16;

        /// <summary>
        /// The array length is the capacity, while the offsets below count the entries actually in
        /// use.
        /// </summary>
        PathVertex[] mVertices;
        uint[] mIndices;
        /// <summary>
        /// Number of entries in use, which is also where AddPath writes next and the base it adds
        /// to incoming indices.
        /// </summary>
        int mVertexOffset = 0;
        int mIndexOffset = 0;

        /// <summary>
        /// Returns the live array, so writing through it changes canvas data but does not mark the
        /// buffers dirty.
        /// </summary>
        public PathVertex[] Vertices { get { return mVertices; } }
        public int VertexCount
        {
            get { return mVertexOffset; }
            // Only moves the in-use count, within 0 to Vertices.Length inclusive, and leaves the
            // buffers' dirty state alone.
            set
            {
                if (value > mVertices.Length)
                {
                    throw new ArgumentOutOfRangeException("Vertex count must be less than or equal to vertex array length.");
                }
                if (value < 0)
                {
                    throw new ArgumentOutOfRangeException("Vertex count must be greater than zero.");
                }
                mVertexOffset = value;
            }
        }
        public uint[] Indices { get { return mIndices; } }
        public int IndexCount
        {
            get { return mIndexOffset; }
            // Same bounds rule as VertexCount, checked against the index array length.
            set
            {
                if (value > mIndices.Length)
                {
                    throw new ArgumentOutOfRangeException("Index count must be less than or equal to vertex array length.");
                }
                if (value < 0)
                {
                    throw new ArgumentOutOfRangeException("Index count must be greater than zero.");
                }
                mIndexOffset = value;
            }
        }

        /// <summary>
        /// Maps each unique group name to its index; unnamed groups have no entry.
        /// </summary>
        Dictionary<string, int> mGroupNames = new Dictionary<string, int>();
        /// <summary>
        /// Holds child-to-parent entries only for groups that were given a parent, so root groups
        /// are absent.
        /// </summary>
        Dictionary<int, int> mGroupParents = new Dictionary<int, int>();
        int mNumGroups = 0;

        List<Matrix> mGroupTransforms = new List<Matrix>();
        List<Color> mGroupColors = new List<Color>();

        public int GroupCount { get { return mNumGroups; } }

        /// <summary>
        /// Leaves the device null; Draw fills it in from the effect.
        /// </summary>
        public Canvas(int numVertices, int numIndices)
        {
            mVertices = new PathVertex[numVertices];
            mIndices = new uint[numIndices];
        }

        public Canvas(GraphicsDevice graphicsDevice, int numVertices, int numIndices) {
            mGraphicsDevice = graphicsDevice;
            mVertices = new PathVertex[numVertices];
            mIndices = new uint[numIndices];
        }

        /// <summary>
        /// The new index is the group count before the call, so the first group gets 0. Any
        /// negative parent means a root group, and the parent must already exist: adding the first
        /// group with parent 0 throws because 0 &gt;= 0.
        /// </summary>
        public int AddGroup(string name = null, int parent = -1)
        {
            // Both checks run before anything is added, so a throw leaves the canvas as it was.
            var index = mNumGroups;

            if (parent >= index)
            {
                throw new ArgumentOutOfRangeException("parent", "Parent index out of bounds.");
            }

            if (name != null)
            {
                if (mGroupNames.ContainsKey(name))
                {
                    throw new ArgumentException(string.Format("Group '{0}' already exists.", name), "name");
                }
                mGroupNames.Add(name, index);
            }

            if (parent >= 0)
            {
                mGroupParents.Add(index, parent);
            }

            mNumGroups++;
            mGroupTransforms.Add(Matrix.Identity);
            mGroupColors.Add(Color.White);

            return index;
        }

        /// <summary>
        /// Scans the name table for a matching index and returns null for unnamed or unknown
        /// groups.
        /// </summary>
        public string GetGroupName(int index)
        {
            foreach (var kv in mGroupNames)
            {
                if (kv.Value == index)
                {
                    return kv.Key;
                }
            }

            return null;
        }

        /// <summary>
        /// Returns null rather than throwing for an unknown name.
        /// </summary>
        public int? GetGroupIndex(string name)
        {
            if (mGroupNames.ContainsKey(name))
            {
                return mGroupNames[name];
            }

            return null;
        }

        /// <summary>
        /// Null means the group is a root.
        /// </summary>
        public int? GetGroupParent(int index)
        {
            if (mGroupParents.ContainsKey(index))
            {
                return mGroupParents[index];
            }

            return null;
        }

        public void AddPath(string group, params PathMesh[] meshes)
        {
            AddPath(group, Matrix.Identity, meshes);
        }
        /// <summary>
        /// Resolves the name to an index first, throwing if no group has that name.
        /// </summary>
        public void AddPath(string group, Matrix transform, params PathMesh[] meshes)
        {
            if (!mGroupNames.ContainsKey(group))
            {
                throw new ArgumentException("Group not found.", "group");
            }
            AddPath(mGroupNames[group], transform, meshes);
        }
        public void AddPath(int group, params PathMesh[] meshes)
        {
            AddPath(group, Matrix.Identity, meshes);
        }
        /// <summary>
        /// For example, if the canvas already holds 4 vertices and a mesh has indices 0, 1, 2, they
        /// are stored as 4, 5, 6 and point to that mesh's copied vertices.
        /// </summary>
        public void AddPath(int group, Matrix transform, params PathMesh[] meshes)
        {
            // Get the total number of vertices/indices we need to copy
            int numVertices = 0;
            int numIndices = 0;
            for (int i = 0; i < meshes.Length; i++)
            {
                numVertices += meshes[i].VertexCount;
                numIndices += meshes[i].IndexCount;
            }

            // Resize buffers as necessary
            Resize(numVertices, numIndices);

            // Set before copying so the next Draw uploads the appended data.
            mBuffersDirty = true;

            for (int j = 0; j < meshes.Length; j++)
            {
                // Copy vertices
                for (int i = 0; i < meshes[j].VertexCount; i++)
                {
                    int ii = i + mVertexOffset;
                    var v = meshes[j].Vertices[i];
                    // Only the position is transformed; color is copied as is and the group index
                    // is stored as a float.
                    mVertices[ii].Position = Vector3.Transform(v.Position, transform);
                    mVertices[ii].Color = v.Color;
                    mVertices[ii].Group = group;
                }

                // Copy indices
                for (int i = 0; i < meshes[j].IndexCount; i++) 
                {
                    // mVertexOffset still holds the value from before this mesh, which is the base
                    // its indices need.
                    mIndices[i + mIndexOffset] = (uint)mVertexOffset + meshes[j].Indices[i];
                }

                // Update offsets
                mVertexOffset += meshes[j].VertexCount;
                // Both offsets advance only after both loops, so the next mesh is shifted past
                // this one.
                mIndexOffset += meshes[j].IndexCount;
            }
        }

        /// <summary>
        /// Grows each array to exactly the in-use count plus the request and keeps existing
        /// entries: with length 10, 8 in use and 5 requested, the new length is 13. Arrays that
        /// already fit are left alone.
        /// </summary>
        void Resize(int numVertices, int numIndices)
        {
            // Vertices
            if (mVertices == null || mVertexOffset + numVertices > mVertices.Length)
            {
                // Allocate new array
                var v = new PathVertex[mVertexOffset + numVertices];

                // Copy existing vertices.
                mVertices.CopyTo(v, 0);

                // Replace pointer
                mVertices = v;
            }

            // Indices
            if (mIndices == null || mIndexOffset + numIndices > mIndices.Length)
            {
                // Allocate new array
                var i = new uint[mIndexOffset + numIndices];

                // Copy existing indices.
                mIndices.CopyTo(i, 0);

                // Replace pointer
                mIndices = i;
            }
        }

        /// <summary>
        /// Disposes the old buffers and creates new ones sized to the in-use counts. A zero count
        /// leaves that buffer null.
        /// </summary>
        internal void UpdateBuffers()
        {
            // Vertices
            if (mVertexBuffer != null)
            {
                mVertexBuffer.Dispose();
                mVertexBuffer = null;
            }
            if (mVertexOffset > 0)
            {
                // WriteOnly fits here because the buffer is only filled from the CPU array and
                // never read back.
                mVertexBuffer = new VertexBuffer(mGraphicsDevice, typeof(PathVertex), mVertexOffset, BufferUsage.WriteOnly);
                mVertexBuffer.SetData(mVertices, 0, mVertexOffset);
            }

            // Indices
            if (mIndexBuffer != null)
            {
                mIndexBuffer.Dispose();
                mIndexBuffer = null;
            }
            if (mIndexOffset > 0)
            {
                mIndexBuffer = new IndexBuffer(mGraphicsDevice, IndexElementSize.ThirtyTwoBits, mIndexOffset, BufferUsage.WriteOnly);
                mIndexBuffer.SetData(mIndices, 0, mIndexOffset);
            }
        }

        /// <summary>
        /// Calling this with no device set adopts the effect's device, so the effect must already
        /// be bound to one.
        /// </summary>
        public void Draw(CanvasEffect effect)
        {
            if (mGraphicsDevice == null) {
                mGraphicsDevice = effect.GraphicsDevice;
            }

            if (mBuffersDirty)
            {
                UpdateBuffers();
                mBuffersDirty = false;
            }
            
            // Fewer than three indices cannot form a triangle, and returning here also avoids
            // binding the null index buffer that an empty canvas leaves.
            if (mIndexOffset < 3)
            {
                return;
            }

            mGraphicsDevice.Indices = mIndexBuffer;
            mGraphicsDevice.SetVertexBuffer(mVertexBuffer);

            foreach (var pass in effect.CurrentTechnique.Passes)
            {
                pass.Apply();
                // The primitive count uses integer division, so 7 indices give 2 triangles and the
                // last index is not drawn.
                mGraphicsDevice.DrawIndexedPrimitives(
                    primitiveType: PrimitiveType.TriangleList,
                    baseVertex: 0,
                    startIndex: 0,
                    primitiveCount: mIndexOffset / 3
                );
            }
        }

        /// <summary>
        /// Releases only the GPU buffers; the CPU arrays stay readable.
        /// </summary>
        public void Dispose()
        {
            if (mVertexBuffer != null) {
                mVertexBuffer.Dispose();
            }

            if (mIndexBuffer != null) {
                mIndexBuffer.Dispose();
            }
        }
    }
}
