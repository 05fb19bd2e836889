namespace Snippets
{
	/// <summary>
	/// xorshift generator in integer arithmetic, so the same seed gives the same sequence on every
	/// machine.
	/// </summary>
	public class DeterministicRandom
	{
		uint state = 2463534242;

		public void srand(uint seed)
		{
			state = seed == 0 ? 2463534242 : seed;
		}

		uint next()
		{
			state ^= state << 13;
			state ^= state >> 17;
			state ^= state << 5;
			return state;
		}

		/// <summary>
		/// 0 included, 1 excluded.
		/// </summary>
		float nextFloat()
		{
			return (next() >> 8) / 16777216f;
		}

		/// <summary>
		/// percentage goes from 0 to 100.
		/// </summary>
		public bool chance(float percentage)
		{
			return nextFloat() * 100 < percentage;
		}

		public float fRandBetween(float a, float b)
		{
			return a + nextFloat() * (b - a);
		}
	}
}
