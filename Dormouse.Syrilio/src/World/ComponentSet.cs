/*
 * Holds a 128-bit set of component IDs in four ints, where ID n is bit n % 32 of word n / 32.
 * Match tests whether this set is a subset of another set.
 */
using System;

namespace Dormouse.Syrilio.World
{
	public class ComponentSet
	{
		private int[] mBits = new int[MaxLength];
		private const int MaxLength = 4;

		private int BitCount
		{
			get { return mBits.Length * sizeof(int) * 8; }
		}

		public void Add(Component component)
		{
			Add(component.ID);
		}

		public void Add<T>() where T : Component
		{
			Add(Component.GetID<T>());
		}

		private void Add(int id)
		{
			// Example: ID 37 gives word 1 and bit 5.
			int index = id / sizeof(int) / 8;

			// Add throws for ID 128 and above, while Remove and Has quietly ignore such IDs.
			if (index >= mBits.Length)
			{
				throw new SyrilioException<ArgumentOutOfRangeException>("Syrilio.World.ComponentSet.Add", "Index {0} is out of range (max index: {1}).", index, BitCount - 1);
			}

			int indexID = id - (index * sizeof(int) * 8);

			// ID 31 sets the sign bit of its word; the bit tests still treat it like any other
			// bit.
			mBits[index] |= (1 << indexID);
		}

		public void Remove(Component component)
		{
			Remove(component.ID);
		}

		public void Remove<T>() where T : Component
		{
			Remove(Component.GetID<T>());
		}

		private void Remove(int id)
		{
			int index = id / sizeof(int) / 8;

			if (index < mBits.Length)
			{
				int indexID = id - (index * sizeof(int) * 8);

				mBits[index] &= ~(1 << indexID);
			}
		}

		public bool Has<T>() where T : Component
		{
			return Has(Component.GetID<T>());
		}

		private bool Has(int id)
		{
			int index = id / sizeof(int) / 8;

			if (index < mBits.Length)
			{
				int indexID = id - (index * sizeof(int) * 8);
				int value = (1 << indexID);

				return ((mBits[index] & value) == value);
			}

			return false;
		}

		public bool Match(ComponentSet other)
		{
			for (int i = 0; i < mBits.Length; ++i)
			{
				// Every bit set here must also be set in the other set, so an empty set matches
				// any set.
				bool match = ((mBits[i] & other.mBits[i]) == mBits[i]);

				if (!match)
				{
					return false;
				}
			}

			return true;
		}
	}
}
