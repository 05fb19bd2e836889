/*
 * A float rectangle kept as two corners, (x1, y1) and (x2, y2); its size and centre are derived
 * from them.
 */
using Microsoft.Xna.Framework;

namespace Snippets
{
	public struct RectangleF
	{
		public float x1, y1, x2, y2;

		public float Width { get { return x2 - x1; } }
		public float Height { get { return y2 - y1; } }
		public float centerX { get { return (x1 + x2) / 2; } }
		public float centerY { get { return (y1 + y2) / 2; } }

		public static RectangleF fromRectangle(Rectangle r)
		{
			RectangleF rf;
			rf.x1 = r.X;
			rf.y1 = r.Y;
			// The far corner is the right and bottom edge: X 10 with Width 5 gives x2 15.
			rf.x2 = r.X + r.Width;
			rf.y2 = r.Y + r.Height;
			return rf;
		}
	}
}
