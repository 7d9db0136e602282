/*
 * Description pairs one noun with a set of adjectives and reads named properties across all of
 * them. Each lookup wraps the property name in a Literal and asks every adjective whether it has
 * that property. It then either collects the raw strings or sums the values that parse as numbers.
 * When nothing matches, it returns the caller's default. The adjectives live in a HashSet, so
 * duplicates collapse and enumeration order is unspecified.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Dormouse.Syrilio.Grammaton
{

	public class Description : ICollection<Adjective>
	{
		#region Instance

		private Noun mNoun;
		public Noun Noun { get {return mNoun;} }
		private HashSet<Adjective> mAdjectives = new HashSet<Adjective>();

		public Description(Noun noun)
		{
			mNoun = noun;
		}

		/// <summary>
		/// Returns one string per adjective that has the property, in set order. If nothing matches
		/// and no default is passed, params makes defaultValue an empty array.
		/// </summary>
		public string[] GetProperty(string property, params string[] defaultValue) 
		{
			// List of all properties found
			var l = new List<String>();
			// Search the adjectives
			Literal k = new Literal(property);
			foreach (Adjective a in mAdjectives) 
			{
				if (a.HasProperty(k)) 
				{
					l.Add (a.GetProperty(k).Value);
				}
			}
			// If no property, return default.
			if (l.Count == 0) 
			{
				return defaultValue;
			}
			// Else, return the property found.
			return l.ToArray ();
		}

		/// <summary>
		/// Sums across adjectives rather than picking one: weights "2.5" and "1" give 3.5, and a
		/// value that does not parse, such as "heavy", is skipped. The default is used only when no
		/// value parsed at all.
		/// </summary>
		public float GetPropertyAsSingle(string property, float defaultValue = 0f) 
		{
			Literal k = new Literal (property);
			float value = 0f;
			var found = false;
			// Search the adjectives
			foreach (Adjective a in mAdjectives) 
			{
				if (a.HasProperty(k)) 
				{
					var p = a.GetProperty (k);
					if (p.AsSingle ().HasValue) 
					{
						value += p.AsSingle ().Value;
						found = true;
					}
				}
			}
			// If no property, return default.
			if (!found) 
			{
				return defaultValue;
			}
			// Else, return the property found.
			return value;
		}

		public int GetPropertyAsInteger(string property, int defaultValue = 0) 
		{
			Literal k = new Literal (property);
			int value = 0;
			var found = false;
			// Search the adjectives
			foreach (Adjective a in mAdjectives) 
			{
				if (a.HasProperty (k)) 
				{
					var p = a.GetProperty (k);
					if (p.AsInteger ().HasValue) 
					{
						value += p.AsInteger ().Value;
						found = true;
					}
				}
			}
			// If no property, return default.
			if (!found) 
			{
				return defaultValue;
			}
			// Else, return the property found.
			return value;
		}
		#endregion

		#region Interfaces Implementation
		// ICollection<Adjective> Implementation
		public int Count {get {return mAdjectives.Count;}}
		public bool IsReadOnly {get {return false;}}
		/// <summary>
		/// Adding an adjective that is already in the set leaves the set unchanged, because
		/// HashSet.Add ignores duplicates.
		/// </summary>
		public void Add (Adjective item) {mAdjectives.Add (item);}
		public void Clear() {mAdjectives.Clear ();}
		public bool Contains(Adjective item) {return mAdjectives.Contains (item);}
		public void CopyTo(Adjective[] array, int arrayIndex) {mAdjectives.CopyTo (array, arrayIndex);}
		public IEnumerator<Adjective> GetEnumerator() {return mAdjectives.GetEnumerator ();}
		public bool Remove (Adjective item) {return mAdjectives.Remove (item);}
		IEnumerator IEnumerable.GetEnumerator() {return mAdjectives.GetEnumerator ();}
		#endregion
	}
}
