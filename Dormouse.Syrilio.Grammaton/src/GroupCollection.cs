/*
 * GroupCollection is a read-only view over a set of group literals that its creator owns and can
 * keep filling, so later additions show through. It answers membership by string or by Literal. It
 * is equal to another view that holds the same groups, in any order.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Dormouse.Syrilio.Grammaton
{

	public class GroupCollection : IEnumerable<Literal>, IReadOnlyCollection<Literal>
	{
		#region Internal

		private HashSet<Literal> mGroups;
		public int Count { get { return mGroups.Count; } }

		#endregion

		#region Instance

		private Literal mLookup = new Literal("ditto");

		internal GroupCollection(HashSet<Literal> groups)
		{
			mGroups = groups;
		}

		public bool Has(string value)
		{
			// A single Literal is reused, with its Value overwritten before each lookup, instead
			// of building a new one per call.
			mLookup.Value = value;
			return Has (mLookup);
		}

		public bool Has(Literal group)
		{
			return mGroups.Contains (group);
		}

		#endregion

		#region Interfaces implementation
		// IEnumerable<Literal> Implementation
		public IEnumerator<Literal> GetEnumerator() {return mGroups.GetEnumerator ();}
		IEnumerator IEnumerable.GetEnumerator() {return mGroups.GetEnumerator ();}

		/// <summary>
		/// Two collections match when they hold the same groups.
		/// </summary>
		public override bool Equals(object obj) 
		{
			if ( this == obj )
				return true;
			GroupCollection g = obj as GroupCollection;
			if (g != null)
				return mGroups.SetEquals (g.mGroups);
			return false;
		}
		#endregion

		public override int GetHashCode()
		{
			// Equal sets have equal counts, so equal collections always get equal hashes.
			return mGroups.Count;
		}

	}
}
