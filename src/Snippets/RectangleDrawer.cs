using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Snippets
{
	/// <summary>
	/// Draws solid rectangles with a 1x1 white texture.
	/// </summary>
	public static class RectangleDrawer
	{
		static Texture2D tex;

		public static void createTexture(GraphicsDevice gd)
		{
			tex = new Texture2D(gd, 1, 1);
			tex.SetData(new[] { Color.White });
		}

		public static void draw(SpriteBatch sb, Rectangle r, Color c)
		{
			sb.Draw(tex, r, c);
		}

		/// <summary>
		/// A border width of -1 fills the rectangle; otherwise only its edges are drawn.
		/// </summary>
		public static void draw(SpriteBatch sb, Rectangle r, Color c, int borderWidth)
		{
			if (borderWidth < 0)
			{
				draw(sb, r, c);
				return;
			}
			draw(sb, new Rectangle(r.X, r.Y, r.Width, borderWidth), c);
			draw(sb, new Rectangle(r.X, r.Bottom - borderWidth, r.Width, borderWidth), c);
			draw(sb, new Rectangle(r.X, r.Y, borderWidth, r.Height), c);
			draw(sb, new Rectangle(r.Right - borderWidth, r.Y, borderWidth, r.Height), c);
		}
	}
}
