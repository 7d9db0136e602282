/*
 * Holds one unseeded Random and private helpers that draw ints and floats from it.
 */
using System;
using Microsoft.Xna.Framework;

namespace Dormouse.Syrilio.World
{
	public class GeneratorContext
	{
		private Random mRandom	= new Random();

		public GeneratorContext()
		{
		}

		// PRIVATE

		private int NextInt32		()				{ return mRandom.Next	();		}
		private int NextInt32		(int max)		{ return mRandom.Next	(max);	}
		private int NextInt32		(int min, int max){ return mRandom.Next	(min, max); }

		private float NextSingle	()
		{
			return NextSingle(0, 1);
		}

		private float NextSingle	(float a)
		{
			return NextSingle(0, a);
		}

		private float NextSingle	(float a, float b)
		{
			// The result is in [a, b): NextDouble 0.5 with a = 2 and b = 6 gives 4.
			return (float)(mRandom.NextDouble() * (b - a) + a);
		}
	}
}
