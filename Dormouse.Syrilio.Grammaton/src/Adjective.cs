/*
 * Adjective is a Word subtype passing value and rating (default 1) to the base.
 */
namespace Dormouse.Syrilio.Grammaton
{
    public class Adjective : Word
    {
        public Adjective(string value, int rating = 1) : base(value, rating) { }
    }
}
