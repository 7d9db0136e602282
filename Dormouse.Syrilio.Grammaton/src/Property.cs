/*
 * Property is a non-null Literal key with an optional string value that can be read as an int or a
 * float. PropertyCollection keeps at most one Property per key in a dictionary, using Literal
 * equality to compare keys. Word keeps one such collection for its properties.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Dormouse.Syrilio.Grammaton
{

	public class Property
	{

		#region Instance
		private Literal mKey;
		public Literal Key { 
			get {return mKey;}
			set 
			{
				if (value == null)
					throw new ArgumentNullException ("Key cannot be null.");
				mKey = value;

			}
		}
		public string Value {get;set;}

		public Property(Literal key, string value = null) 
		{
			// Using Setter to validate
			Key = key;
			Value = value;
		}

		/// <summary>
		/// Returns null for a null or empty value and for text that Int32.TryParse rejects, such as
		/// "1.5". For example, "12" gives 12.
		/// </summary>
		public int? AsInteger() 
		{
			if (string.IsNullOrEmpty (Value))
				return null;
			int i;
			if (!Int32.TryParse (Value, out i))
				return null;
			return i;
		}
		public int AsInteger (int defaultValue) 
		{
			var value = AsInteger();
			if (!value.HasValue) 
			{
				return defaultValue;
			}
			return value.Value;
		}
		public float? AsSingle() 
		{
			if (string.IsNullOrEmpty (Value))
				return null;
			float i;
			// Single.TryParse reads the text using the current culture's number format.
			if (!Single.TryParse (Value, out i))
				return null;
			return i;
		}
		public float AsSingle (float defaultValue) 
		{
			var value = AsSingle();
			if (!value.HasValue) 
			{
				return defaultValue;
			}
			return value.Value;
		}

		#endregion

	}

	public class PropertyCollection : ICollection<Property>
	{
		
		#region Instance
		public int Count {get {return properties.Count;}}
		public bool IsReadOnly {get {return false;}}


		/// <summary>
		/// Reading a missing key throws KeyNotFoundException. Writing to an existing key copies
		/// only the new Value into the stored Property, so the stored object and its Key are kept.
		/// Otherwise the given Property is stored under this key, even if its own Key differs.
		/// </summary>
		public Property this[Literal key] {
			get {return properties [key];}
			set {
				if (properties.ContainsKey (key)) 
				{
					properties [key].Value = value.Value;
				}
				else 
				{
					properties.Add (key, value);
				}
			}
		}
		private Dictionary<Literal, Property> properties = new Dictionary<Literal, Property>();

		public PropertyCollection(){}
		/// <summary>
		/// Throws if a property with the same key is already stored; use the indexer to overwrite
		/// instead.
		/// </summary>
		public void Add(Property item) {properties.Add (item.Key, item);}
		public void Clear() {properties.Clear ();}
		public bool Contains(Property item) {return properties.ContainsKey(item.Key);}
		public bool Contains(Literal key) {return properties.ContainsKey(key);}
		public void CopyTo(Property[] array, int arrayIndex)
		{
			foreach (var kvp in properties) 
			{
				array [arrayIndex++] = kvp.Value;
			}
		}
		public IEnumerator<Property> GetEnumerator() {return properties.Values.GetEnumerator();}
		public bool Remove(Property item) {return properties.Remove (item.Key);}
		public bool Remove(Literal key) {return properties.Remove (key);}
		IEnumerator IEnumerable.GetEnumerator() {return properties.Values.GetEnumerator();}
		#endregion

		public override bool Equals(object obj)
		{
			if (this == obj)
				return true;
			var p = obj as PropertyCollection;
			if (p != null) 
			{
				// Two collections match when they hold the same keys with equal string values,
				// even if the Property objects themselves are different.
				return properties.Count == p.properties.Count && properties.Values.All(v => p.Contains(v.Key) && p[v.Key].Value == v.Value);
			}
			return false;
		}

		public override int GetHashCode()
		{
			return properties.Count;
		}
	}
}
