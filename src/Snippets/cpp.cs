/*
 * Small C-style helpers: random numbers from one shared generator, locked on each use because
 * Random is not thread-safe, plus sleeping, UTF-8 encoding and float parsing that ignores the
 * locale.
 */
using System;
using System.Globalization;
using System.Text;
using System.Threading;

namespace Snippets
{
	/// <summary>
	/// C-style helpers.
	/// </summary>
	public static class cpp
	{
		static Random random = new Random();

		/// <summary>
		/// a included, b excluded.
		/// </summary>
		public static int randBetween(int a, int b)
		{
			lock (random)
				return random.Next(a, b);
		}

		public static float fRandBetween(float a, float b)
		{
			// The result lies in [a, b) because NextDouble stays below 1: for example, a=2, b=4
			// and a draw of 0.5 give 3.
			lock (random)
				return a + (float)random.NextDouble() * (b - a);
		}

		public static int rand()
		{
			lock (random)
				return random.Next();
		}

		public static void sleep(int ms)
		{
			Thread.Sleep(ms);
		}

		public static byte[] stringToBytes(string s)
		{
			return Encoding.UTF8.GetBytes(s);
		}

		public static float atof(string s, float def)
		{
			float f;
			// InvariantCulture reads "1.5" the same under every locale, and null or unparsable
			// text gives def.
			if (float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out f))
				return f;
			return def;
		}
	}
}
