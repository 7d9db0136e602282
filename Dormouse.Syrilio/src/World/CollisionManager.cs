/*
 * Wraps a Jitter physics world, using sweep-and-prune detection, that holds static terrain meshes,
 * runs contact detection and casts rays. AddMesh turns a terrain mesh into an octree-backed
 * triangle mesh body tagged with that mesh. Collide and the two Test overloads then report results
 * through those tags, converted to XNA vector types. Collide attaches its handler only around a
 * single Detect call and detaches it again once Detect returns.
 */
using System;
using System.Collections.Generic;
using Jitter.Collision;
using Jitter.Collision.Shapes;
using Jitter.Dynamics;
using Jitter.LinearMath;
using LibTessDotNet;
using Microsoft.Xna.Framework;

namespace Dormouse.Syrilio.World
{
	public class CollisionManager
	{
		private Jitter.World mWorld;
		private CollisionSystem mCollisionSystem = new CollisionSystemSAP();

		public CollisionManager()
		{
			mCollisionSystem.UseTriangleMeshNormal = true;

			mWorld = new Jitter.World(mCollisionSystem);
		}

		public void Clear()
		{
			mWorld.Clear();
		}

		public void Collide(CollisionCallback callback)
		{
			CollisionDetectedHandler handler = (RigidBody a, RigidBody b, JVector p1, JVector p2, JVector n, float d) =>
			{
				// Contacts between two static bodies, such as two terrain meshes, are dropped
				// before reaching the callback.
				if (a.IsStatic && b.IsStatic)
				{
					return;
				}

				var point1 = new Vector3(p1.X, p1.Y, p1.Z);
				var point2 = new Vector3(p2.X, p2.Y, p2.Z);
				// Only the normal is normalized; the two contact points and the depth d pass
				// through as Jitter gives them.
				var normal = Vector3.Normalize(new Vector3(n.X, n.Y, n.Z));
				callback(a.Tag, b.Tag, point1, point2, normal, d);
			};

			mCollisionSystem.CollisionDetected += handler;
			mCollisionSystem.Detect(false);
			mCollisionSystem.CollisionDetected -= handler;
		}

		public CollisionShape AddCylinder(float radius, float height)
		{
			// The capsule length excludes the two end caps, so the overall height matches: radius
			// 0.5 and height 2 give a middle section of 1 plus two caps of 0.5.
			Shape shape = new CapsuleShape(height - radius * 2, radius);
			// The half-height Y offset is handed over with the shape; for height 2 it is (0, 1,
			// 0).
			return new CollisionShape(mCollisionSystem, Vector3.UnitY * height / 2.0f, shape);
		}

		public void AddMesh(Terrain.ITerrainMesh terrainMesh, Vector3 position)
		{
			var vertices = new List<JVector>(terrainMesh.VertexCount);
			for (int i = 0; i < terrainMesh.VertexCount; ++i)
			{
				vertices.Add(new JVector(terrainMesh[i].X, terrainMesh[i].Y, terrainMesh[i].Z));
			}

			var indices = new List<TriangleVertexIndices>(terrainMesh.IndexCount / 3);
			for (int i = 0; i < terrainMesh.IndexCount; i += 3)
			{
				TriangleVertexIndices index;
				index.I0 = (int)terrainMesh.Indices[i];
				// Swapping the second and third index reverses each triangle's winding relative to
				// the terrain mesh, which matters because the collision system uses triangle mesh
				// normals.
				index.I1 = (int)terrainMesh.Indices[i + 2];
				index.I2 = (int)terrainMesh.Indices[i + 1];
				indices.Add(index);
			}

			var tree = new Octree(vertices, indices);
			var shape = new TriangleMeshShape(tree);
			var body = new RigidBody(shape);
			body.IsStatic = true;
			body.Position = new JVector(position.X, position.Y, position.Z);
			// The tag is what Collide and the list form of Test hand back as the hit object.
			body.Tag = terrainMesh;
			mWorld.AddBody(body);
		}

		public Vector3? Test(Ray ray, float length)
		{
			JVector origin = new JVector(ray.Position.X, ray.Position.Y, ray.Position.Z);
			// The ray becomes a segment of the given length, so Jitter's fraction is a share of
			// that segment.
			JVector velocity = new JVector(ray.Direction.X, ray.Direction.Y, ray.Direction.Z) * length;
			RigidBody body;
			JVector normal;
			float fraction;

			RaycastCallback callback = (RigidBody hitBody, JVector hitNormal, float mu) =>
			{
				// Only static bodies can count as the hit, so moving bodies are ignored by this
				// overload.
				return hitBody.IsStatic;
			};

			if (mCollisionSystem.Raycast(origin, velocity, callback, out body, out normal, out fraction))
			{
				// The point is rebuilt from the fraction: length 100 and fraction 0.25 give 25
				// times Direction from the origin.
				return ray.Position + ray.Direction * fraction * length;
			}

			return null;
		}

		public bool Test(Ray ray, float length, List<Tuple<Vector3, object>> hits)
		{
			JVector origin = new JVector(ray.Position.X, ray.Position.Y, ray.Position.Z);
			JVector velocity = new JVector(ray.Direction.X, ray.Direction.Y, ray.Direction.Z) * length;

			// Entries already in the list are not counted, so the result reflects only hits from
			// this cast.
			int count = hits.Count;
			RaycastCallback callback = (RigidBody body, JVector normal, float mu) =>
			{
				Vector3 pos = ray.Position + ray.Direction * mu * length;
				var data = new Tuple<Vector3, object>(pos, body.Tag);
				hits.Add(data);
				// Returning false records every body the ray reaches without accepting any, so
				// Raycast's own out values are ignored. The list is appended to, never cleared.
				return false;
			};

			RigidBody outBody;
			JVector outNormal;
			float outFraction;
			mCollisionSystem.Raycast(origin, velocity, callback, out outBody, out outNormal, out outFraction);
			return hits.Count > count;
		}
	}
}
