using Jitter.Collision;
using Jitter.Collision.Shapes;
using Jitter.Dynamics;
using Jitter.LinearMath;
using Microsoft.Xna.Framework;

namespace Dormouse.Syrilio.World
{
	/// <summary>
	/// A shape in a collision system, kept at Position plus a fixed offset. Its body is tagged with
	/// the collision shape itself, so contacts hand it back; Tag is free for the owner.
	/// </summary>
	public class CollisionShape
	{
		private CollisionSystem mSystem;
		private RigidBody mBody;
		private Vector3 mOffset;
		private Vector3 mPosition;
		private Vector3 mPreviousPosition;

		public CollisionShape(CollisionSystem system, Vector3 offset, Shape shape)
		{
			mSystem = system;
			mOffset = offset;
			mBody = new RigidBody(shape);
			mBody.Tag = this;
			Position = Vector3.Zero;
			mSystem.AddBody(mBody);
		}

		public object Tag { get; set; }

		/// <summary>
		/// Setting it places the shape without changing PreviousPosition.
		/// </summary>
		public Vector3 Position
		{
			get { return mPosition; }
			set
			{
				mPosition = value;
				Vector3 body = value + mOffset;
				mBody.Position = new JVector(body.X, body.Y, body.Z);
			}
		}

		/// <summary>
		/// The position before the last Move.
		/// </summary>
		public Vector3 PreviousPosition
		{
			get { return mPreviousPosition; }
		}

		public void Move(Vector3 target)
		{
			mPreviousPosition = mPosition;
			Position = target;
		}

		/// <summary>
		/// Takes the shape out of its collision system; contacts and rays no longer find it.
		/// </summary>
		public void Disconnect()
		{
			mSystem.RemoveBody(mBody);
		}
	}
}
