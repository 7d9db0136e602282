/*
 * Gives each Component subclass a sequential integer ID shared by all its instances, stored in a
 * static type-to-ID dictionary.
 */
using System;
using System.Collections.Generic;

namespace Dormouse.Syrilio.World
{
	public class Component
	{
		private int mID;

		private static int GetID(Type type)
		{
			// Check if ID assigned to component
			if (mIDs.ContainsKey(type))
			{
				// Return ID
				return mIDs[type];
			}
			else
			{
				// Assign new ID
				int id = mCurrentID++;
				// IDs start at 0 in the order types are first seen, through construction or
				// GetID<T>.
				mIDs.Add(type, id);

				// Return ID
				return id;
			}
		}

		public static int GetID<T>() where T : Component
		{
			return GetID(typeof(T));
		}

		public int ID { get { return mID; } }

		public Component()
		{
			mID = GetID(this.GetType());
		}

		private static Dictionary<Type, int> mIDs = new Dictionary<Type, int>();
		private static int mCurrentID = 0;
	}
}
