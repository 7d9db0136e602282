using System.Collections.Generic;

namespace Dormouse.Syrilio.World
{
	/// <summary>
	/// A mutable collection of puppets that can be updated and drawn.
	/// </summary>
	public class Stage : ICollection<Puppet>
	{
		/// <summary>
		/// List-backed, so Add and Contains are linear in the puppet count.
		/// </summary>
		private List<Puppet> mPuppets	= new List<Puppet>();

		/// <summary>
		/// Gets the puppet at the specified index.
		/// </summary>
		/// <param name="index">The index.</param>
		/// <returns>The puppet at the specified index.</returns>
		public Puppet this[int index]
		{
			get { return mPuppets[index]; }
		}

		/// <summary>
		/// Gets the number of puppets in this collection.
		/// </summary>
		/// <returns>The number of puppets in this collection.</returns>
		public int Count
		{
			get { return (mPuppets.Count); }
		}

		/// <summary>
		/// Determines whether or not this collection is read-only.
		/// </summary>
		public bool IsReadOnly
		{
			get { return false; }
		}

		/// <summary>
		/// Adds a puppet to this collection.
		/// </summary>
		/// <param name="puppet">The puppet to add.</param>
		public void Add(Puppet puppet)
		{
			// Duplicates throw, so each puppet is updated once per frame.
			if (mPuppets.Contains(puppet))
			{
				throw (new SyrilioException<System.ArgumentException>("Syrilio.World.Stage.Add", "Puppet already exists in collection."));
			}

			mPuppets.Add(puppet);
		}

		/// <summary>
		/// Removes the specified puppet from this collection.
		/// </summary>
		/// <param name="puppet">The puppet to be removed.</param>
		/// <returns>Returns true if the puppet existed in this collection and was removed or returns false otherwise.</returns>
		public bool Remove(Puppet puppet)
		{
			// Safe to call for a puppet that is not present; it just returns false.
			return (mPuppets.Remove(puppet));
		}

		/// <summary>
		/// Returns an enumerator that iterates through the <see cref="Stage"/>.
		/// </summary>
		public IEnumerator<Puppet> GetEnumerator()
		{
			return (mPuppets.GetEnumerator());
		}

		#region IEnumerator<T> Members

		/// <summary>
		/// Returns an enumerator that iterates through the <see cref="System.Collections.IEnumerable"/>.
		/// </summary>
		/// <returns>A <see cref="System.Collections.IEnumerator"/> that can be used to iterate through the collection.</returns>
		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return (mPuppets.GetEnumerator());
		}

		/// <summary>
		/// Removes all puppets from this collection.
		/// </summary>
		public void Clear()
		{
			// Only empties the collection; puppets are not disposed.
			mPuppets.Clear();
		}

		/// <summary>
		/// Determines whether or not this collection contains the given puppet.
		/// </summary>
		/// <param name="item">The puppet to search for.</param>
		/// <returns>Returns true if the puppet is contained within this collection or returns false otherwise.</returns>
		public bool Contains(Puppet item)
		{
			return (mPuppets.Contains(item));
		}

		/// <summary>
		/// Copies all puppets to the specified array.
		/// </summary>
		/// <param name="array">The array.</param>
		/// <param name="arrayIndex">The array index.</param>
		public void CopyTo(Puppet[] array, int arrayIndex)
		{
			mPuppets.CopyTo(array, arrayIndex);
		}

		#endregion
	}
}
