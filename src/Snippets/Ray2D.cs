/*
 * A 2D ray: a start point and a direction, stored as given.
 */
using Microsoft.Xna.Framework;

namespace Snippets
{
	public struct Ray2D
	{
		public Vector2 pos;
		public Vector2 dir;

		public Ray2D(Vector2 _pos, Vector2 _dir)
		{
			pos = _pos;
			dir = _dir;
		}
	}
}
