/*
 * Keeps GPU-ready copies of terrain meshes and draws them with an alpha-test effect. Add builds
 * vertex and index buffers right away, using the scene's graphics device. Each vertex gets texture
 * coordinates from the mesh and normals averaged over neighbouring vertices. Draw sets blend,
 * cull, depth and sampler state, then renders every stored object with the scene camera. Clear and
 * Dispose release the buffers; Dispose also releases the effect.
 */
using System;
using System.Collections.Generic;

using Dormouse.Syrilio.Terrain;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Dormouse.Syrilio.World
{
    /// <summary>
    /// Responsible for render Terrain objects.
    /// </summary>
    public class TerrainRenderer
        : IDisposable
    {
        private Scene mScene;
        private Scene Scene { get { return mScene; } }
        private AlphaTestEffect mEffect;
        private List<TerrainObject> mTerrainObjects = new List<TerrainObject>();

        /// <summary>
        /// Creates a new instance of TerrainRenderer.
        /// </summary>
        /// <param name="scene">The Scene that will use this renderer.</param>
        public TerrainRenderer(Scene scene)
        {
            // The scene must be set before the effect, since the effect is created from the
            // scene's graphics device.
            if (scene == null)
                throw new SyrilioException<ArgumentNullException>("Syrilio.World.TerrainRenderer.TerrainRenderer", "Scene cannot be null.");
            mScene = scene;
            mEffect = new AlphaTestEffect(mScene.GraphicsDevice);
        }

        /// <summary>
        /// Adds a new mesh, texture, and position to be rendered.
        /// </summary>
        public void Add(ITerrainMesh terrainMesh, Vector3 position, Texture2D texture)
        {
            // Buffers are created here, not at draw time, so Add needs a live graphics device.
            mTerrainObjects.Add(new TerrainObject(terrainMesh, Scene.GraphicsDevice, texture, position));
        }

        /// <summary>
        /// Clears all terrain objects.
        /// </summary>
        public void Clear()
        {
            // Only the vertex and index buffers are disposed here. The textures passed to Add are
            // left as they are.
            for (int i = 0; i < mTerrainObjects.Count; ++i)
            {
                mTerrainObjects[i].VertexBuffer.Dispose();
                mTerrainObjects[i].IndexBuffer.Dispose();
            }
            mTerrainObjects.Clear();
        }

        /// <summary>
        /// Update renderer's logic.
        /// </summary>
        public void Update(GameTime gameTime)
        {
        }

        /// <summary>
        /// Draw the terrain renderer's latest update.
        /// </summary>
        public void Draw()
        {
            mScene.GraphicsDevice.BlendState = BlendState.AlphaBlend;
            mScene.GraphicsDevice.RasterizerState = RasterizerState.CullClockwise;
            mScene.GraphicsDevice.DepthStencilState = new DepthStencilState()
            {
                DepthBufferEnable = true,
                DepthBufferWriteEnable = true,
                DepthBufferFunction = CompareFunction.LessEqual
            };
            mScene.GraphicsDevice.SamplerStates[0] = SamplerState.AnisotropicWrap;

            // The alpha test compares each pixel's alpha with 128 on the 0–255 scale and discards
            // pixels that fail.
            mEffect.ReferenceAlpha = 128;

            // View and projection are the same for every object, so they are set once per draw.
            mEffect.View = Scene.Camera.View;
            mEffect.Projection = Scene.Camera.Projection;
            foreach (var terrainObject in mTerrainObjects)
            {
                mEffect.World = terrainObject.World;
                mEffect.Texture = terrainObject.Texture;
                Scene.GraphicsDevice.SetVertexBuffer(terrainObject.VertexBuffer);
                Scene.GraphicsDevice.Indices = terrainObject.IndexBuffer;

                foreach (var pass in mEffect.CurrentTechnique.Passes)
                {
                    pass.Apply();
                    // The index buffer holds a triangle list, so 600 indices draw 200 triangles.
                    Scene.GraphicsDevice.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, terrainObject.IndexBuffer.IndexCount / 3);
                }
            }
        }

        public void Dispose()
        {
            // The buffers are released before the effect they were drawn with.
            Clear();
            mEffect.Dispose();
        }

        /// <summary>
        /// Holds one mesh's GPU buffers, its texture and a world matrix that only translates the
        /// mesh to its position.
        /// </summary>
        private class TerrainObject
        {
            public VertexBuffer VertexBuffer { get; private set; }
            public IndexBuffer IndexBuffer { get; private set; }
            public Texture2D Texture { get; private set; }
            public GraphicsDevice GraphicsDevice { get; private set; }

            public Matrix World { get; set; }

            public TerrainObject(ITerrainMesh mesh, GraphicsDevice graphicsDevice, Texture2D texture, Vector3 position)
            {
                Vector2[] textureCoordinates = new Vector2[mesh.VertexCount];
                // Half of the texture's width and height are handed to the mesh's coordinate
                // generator.
                mesh.GenerateTextureCoordinates(textureCoordinates, texture.Width / 2, texture.Height / 2);

                Vector3[] normals = CalculateNormals(mesh);

                VertexPositionNormalTexture[] vertices = new VertexPositionNormalTexture[mesh.VertexCount];
                for (int i = 0; i < mesh.VertexCount; ++i)
                {
                    vertices[i].Position = mesh[i];
                    vertices[i].Normal = normals[i];
                    vertices[i].TextureCoordinate = textureCoordinates[i];
                }
                VertexBuffer = new VertexBuffer(graphicsDevice, typeof(VertexPositionNormalTexture), mesh.VertexCount, BufferUsage.WriteOnly);

                VertexBuffer.SetData(vertices);

                // 32-bit indices let meshes go beyond 65,535 vertices.
                IndexBuffer = new IndexBuffer(graphicsDevice, IndexElementSize.ThirtyTwoBits, mesh.IndexCount, BufferUsage.WriteOnly);
                IndexBuffer.SetData(mesh.Indices, 0, mesh.IndexCount);

                Texture = texture;
                GraphicsDevice = graphicsDevice;

                World = Matrix.CreateTranslation(position);
            }

            /// <summary>
            /// Each vertex starts with its position's direction from the origin. In every triangle,
            /// it then adds the starting directions of the other two corners, and the sum is
            /// normalized. For example, a vertex shared by two triangles sums four neighbour
            /// directions.
            /// </summary>
            private static Vector3[] CalculateNormals(ITerrainMesh mesh)
            {
                Vector3[] normals = new Vector3[mesh.VertexCount];
                for (int i = 0; i < mesh.VertexCount; ++i)
                    normals[i] = Vector3.Normalize(mesh[i]);
                Vector3[] newNormals = new Vector3[mesh.VertexCount];
                for (int i = 0; i < mesh.IndexCount; i += 3)
                {
                    newNormals[(int)mesh.Indices[i]] += normals[(int)mesh.Indices[i + 1]] + normals[(int)mesh.Indices[i + 2]];
                    newNormals[(int)mesh.Indices[i + 1]] += normals[(int)mesh.Indices[i]] + normals[(int)mesh.Indices[i + 2]];
                    newNormals[(int)mesh.Indices[i + 2]] += normals[(int)mesh.Indices[i]] + normals[(int)mesh.Indices[i + 1]];
                }
                for (int i = 0; i < mesh.VertexCount; ++i)
                    newNormals[i].Normalize();
                return newNormals;
            }
        }
    }
}
