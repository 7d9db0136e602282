/*
 * Word is a Literal that also carries a rating of at least 1, a set of groups exposed through a
 * GroupCollection view, and a PropertyCollection. Equality adds the rating, the groups and the
 * properties to the base literal comparison.
 */
using System;
using System.Collections.Generic;

namespace Dormouse.Syrilio.Grammaton
{
	public class Word : Literal
	{
		#region Instance

		private HashSet<Literal> mGroups = new HashSet<Literal>();
		public GroupCollection Groups {get; private set;}

		private int mRating;
		public int Rating 
		{
			get {return mRating;}
			set 
			{
				if (value < 1)
					throw new ArgumentOutOfRangeException ("Rating must be at least 1.");
				mRating = value;
			}
		}

		private PropertyCollection mProperties = new PropertyCollection();
		public PropertyCollection Properties {get {return mProperties;}}

		public Word(string value, int rating = 1) : base(value)
		{
			// The view wraps mGroups itself, so groups added later through AddGroup are visible
			// through Groups.
			Groups = new GroupCollection(mGroups);
			// Assigned through the setter, so a rating below 1, such as 0, throws here.
			Rating = rating;
		}

		public void AddGroup(Literal group)
		{
			mGroups.Add(group);
		}

		public bool IsGroup(Literal group)
		{
			return Groups.Has (group);
		}

		public bool HasProperty (Literal value)
		{
			return mProperties.Contains(value);
		}

		/// <summary>
		/// Returns null for a missing key, unlike the collection's indexer, which throws.
		/// </summary>
		public Property GetProperty (Literal value)
		{
			if (mProperties.Contains (value)) 
			{
				return mProperties [value];
			}
			return null;
		}
		#endregion

		public override bool Equals (object obj)
		{
			if (this == obj)
				return true;
			Word w = obj as Word;
			if (w != null) 
			{
				return base.Equals(obj) && 
					(w.Rating == Rating) && 
					w.Groups.Equals (Groups) && 
					w.Properties.Equals (Properties);
			}
			return false;
		}

		public override int GetHashCode ()
		{
			// The groups and properties are left out, so adding to them keeps the hash.
			return base.GetHashCode()^mRating.GetHashCode();
		}
	}
}
