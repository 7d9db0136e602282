/*
 * Checks how a Description merges the properties of its adjectives by key, summing numeric values
 * and listing string ones, with defaults for absent or unparsable keys, and how a word answers
 * queries about its groups.
 */
using Dormouse.Syrilio.Grammaton;
using Xunit;

namespace Dormouse.Syrilio.Tests.Grammaton
{
	public class DescriptionTests
	{
		private static Adjective Adjective(string name, string key, string value)
		{
			var adjective = new Adjective(name);
			adjective.Properties.Add(new Property(new Literal(key), value));
			return adjective;
		}

		[Fact]
		public void PropertiesAreCollectedOrSummedAcrossAdjectives()
		{
			var description = new Description(new Noun("cat"))
			{
				Adjective("big", "size", "2.5"),
				Adjective("heavy", "size", "1"),
				Adjective("red", "colour", "red"),
			};

			// Keys match without regard to case, so "Size" finds both size properties: 2.5 + 1 =
			// 3.5.
			Assert.Equal(3.5f, description.GetPropertyAsSingle("Size"));
			// "2.5" is no integer, so only "1" counts.
			Assert.Equal(1, description.GetPropertyAsInteger("size"));
			Assert.Equal(new[] { "red" }, description.GetProperty("colour"));
			Assert.Equal(new[] { "none" }, description.GetProperty("smell", "none"));
			// A key whose values hold no number gives the default, as "red" does here.
			Assert.Equal(7f, description.GetPropertyAsSingle("colour", 7f));
			Assert.Equal(9, description.GetPropertyAsInteger("smell", 9));
		}

		[Fact]
		public void WordsAnswerForTheGroupsTheyArePutIn()
		{
			var noun = new Noun("cat");
			noun.AddGroup(new Literal("animal"));

			Assert.True(noun.IsGroup(new Literal("Animal")));
			Assert.False(noun.IsGroup(new Literal("plant")));
			Assert.True(noun.Groups.Has(" animal "));
			Assert.Single(noun.Groups);
		}
	}
}
