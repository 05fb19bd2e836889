using System;
using Microsoft.Xna.Framework;

namespace Snippets
{
	public static class Lerp
	{
		public static float lerp(float a, float b, float t)
		{
			return a + (b - a) * t;
		}
	}

	public static class InterpolatorFunc
	{
		/// <summary>
		/// Moves fast at the start and slows down at the end (0 gives 0, 1 gives 1).
		/// </summary>
		public static float fastStartStep(float t)
		{
			return 1 - (1 - t) * (1 - t);
		}
	}

	public static class AngleHelper
	{
		public static Vector2 rotate2DAngle(this Vector2 v, float angle)
		{
			return rotate2DAngle(v.X, v.Y, angle);
		}

		public static Vector2 rotate2DAngle(this float x, float y, float angle)
		{
			float c = (float)Math.Cos(angle), s = (float)Math.Sin(angle);
			return new Vector2(x * c - y * s, x * s + y * c);
		}
	}
}
