/*
 * Holds a text value that cannot be null, empty or whitespace. The constructor goes through the
 * Value setter, so the checks apply at creation. Equality and hashing both use the stored,
 * normalized string.
 */
using System;

namespace Dormouse.Syrilio.Grammaton
{
    public class Literal
    {
        private string mValue;
        public string Value
        {
            get
            {
                return mValue;
            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("Value cannot be null");
                }
                if (String.IsNullOrWhiteSpace(value))
                {
                    throw new ArgumentException("Value cannot be empty or whitespace.");
                }
                // The value is stored lowercased and trimmed, so " Cat " and "cat" give equal
                // Literals.
                mValue = value.ToLowerInvariant().Trim();
            }
        }

        public Literal(String value)
        {
            Value = value;
        }

        public override bool Equals(object obj)
        {
            if (this == obj)
            {
                return true;
            }
            Literal lit = obj as Literal;
            if (lit != null)
            {
                if (lit.mValue == mValue)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// This hashes the same normalized string that Equals compares, so equal Literals get equal
        /// hash codes.
        /// </summary>
        public override int GetHashCode()
        {
            return mValue.GetHashCode();
        }
    }
}
