/*
 * Owns what one world view needs: collision, the puppet stage, the terrain renderer, lights, a
 * camera and two ordered lists of component systems. Update refreshes the camera viewport from the
 * back buffer, then runs the update systems, every puppet and finally the terrain renderer. Draw
 * draws terrain first, then runs the render systems, then the lights. AddTerrain feeds each mesh
 * to both collision and the terrain renderer, Clear empties both, and Dispose also disposes the
 * systems and the terrain renderer.
 */
using System;
using System.Collections.Generic;
using Dormouse.Syrilio.Terrain;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Dormouse.Syrilio.World
{
	public class Scene : IDisposable
	{
		private WorldInstance mWorldInstance;
		private CollisionManager mCollisionManager = new CollisionManager();
		private Stage mStage = new Stage();
		private TerrainRenderer mTerrainRenderer;
		private LightManager mLightManager;
		private List<ComponentSystem> mRenderSystems = new List<ComponentSystem>();
		private List<ComponentSystem> mUpdateSystems = new List<ComponentSystem>();
		private Game mGame;
		private Graphics.PerspectiveCamera mPerspectiveCamera = new Graphics.PerspectiveCamera();

		public WorldInstance WorldInstance { get { return mWorldInstance; } }
		public CollisionManager CollisionManager { get { return mCollisionManager; } }
		public Stage Stage { get { return mStage; } }
		public TerrainRenderer TerrainRenderer { get { return mTerrainRenderer; } }
		public LightManager Lights { get { return mLightManager; } }
		public GraphicsDevice GraphicsDevice { get { return mGame.GraphicsDevice; } }
		public ContentManager Content { get { return mGame.Content; } }
		public Graphics.PerspectiveCamera Camera { get { return mPerspectiveCamera; } }

		public Scene(WorldInstance worldInstance, Game game)
		{
			// Error case: null world instance
			if (worldInstance == null)
			{
				throw new SyrilioException<ArgumentNullException>("Syrilio.World.Scene.Scene", "World instance cannot be null.");
			}

			// Error case: null game
			if (game == null)
			{
				throw new SyrilioException<ArgumentNullException>("Syrilio.World.Scene.Scene", "Game cannot be null.");
			}

			mWorldInstance = worldInstance;
			mGame = game;
			// These are built after mGame is assigned, since the GraphicsDevice and Content
			// properties they can reach through this scene read from it.
			mTerrainRenderer = new TerrainRenderer(this);
			mLightManager = new LightManager(this);
		}

		public void AddUpdateSystem(ComponentSystem system)
		{
			while (mUpdateSystems.Remove(system)) ;
			mUpdateSystems.Add(system);
		}

		public void AddRenderSystem(ComponentSystem system)
		{
			while (mRenderSystems.Remove(system)) ;
			mRenderSystems.Add(system);
		}

		public void Update(GameTime gameTime)
		{
			// The viewport is rebuilt every frame so it follows back-buffer size changes.
			mPerspectiveCamera.Viewport = new Viewport(0, 0, GraphicsDevice.PresentationParameters.BackBufferWidth, GraphicsDevice.PresentationParameters.BackBufferHeight);

			foreach (var system in mUpdateSystems)
			{
				system.Update(this.Stage, gameTime);
			}

			foreach (var puppet in mStage)
			{
				puppet.Update(gameTime);
			}

			mTerrainRenderer.Update(gameTime);
		}

		public void Draw(GameTime gameTime)
		{
			mTerrainRenderer.Draw();

			foreach (var system in mRenderSystems)
			{
				// Render systems use the same Update entry point as update systems, here given the
				// stage and the frame's game time.
				system.Update(mStage, gameTime);
			}

			mLightManager.Draw();
		}

		public void Clear()
		{
			// Puppets on the stage and registered systems are left in place.
			mCollisionManager.Clear();
			mTerrainRenderer.Clear();
		}

		public void AddTerrain(ITerrainMesh terrainMesh, Vector3 position, Texture2D texture)
		{
			mCollisionManager.AddMesh(terrainMesh, position);
			mTerrainRenderer.Add(terrainMesh, position, texture);
		}

		// IDISPOSABLE

		public void Dispose()
		{
			Clear();

			foreach (var system in mUpdateSystems)
			{
				system.Dispose();
			}
			foreach (var system in mRenderSystems)
			{
				system.Dispose();
			}

			mTerrainRenderer.Dispose();
		}
	}
}
