using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Snippets
{
	/// <summary>
	/// This class is used to scale buttons to fit any user size.
	/// </summary>
	public class ThreeWayButton
	{
		/// <summary>
		/// In a texture with X and Y as 0 and width and height, it defines the cuts. 
		/// |    |  |   |
		/// |161718|19|202|
		/// x1Cut=16 x2Cut=19 width=20 height=5
		/// if x2Cut is 0 or less you can define the cut from the right: x2Cut=-1 is 1 pixels for the right bar.
		/// </summary>
		static Rectangle[] createRectanglesFromCuttingPositions(int x1Cut, int x2Cut, int width, int height)
		{
			// Pieces span the full texture height. Example: x1Cut 16, x2Cut 19, width 20 gives
			// widths 16, 3 and 1.
			Rectangle[] rects = new Rectangle[3];
			if (x2Cut <= 0)
			{
				x2Cut = width + x2Cut;
			}
			rects[0].X = 0;
			rects[1].X = x1Cut;
			rects[2].X = x2Cut;
			rects[0].Y = 0;
			rects[1].Y = 0;
			rects[2].Y = 0;
			rects[0].Width = x1Cut ;
			rects[1].Width = (x2Cut - x1Cut);
			rects[2].Width = (width - x2Cut) ;
			rects[0].Height = height;
			rects[1].Height = height;
			rects[2].Height = height;
			return rects;
		}

		Rectangle[] rects;
		Texture2D tex;
		public bool horizontalLimitIsTiled;

		public ThreeWayButton(Texture2D tex, Rectangle basePosition, int x1Cut , int x2Cut)
		{
			Rectangle[] rectangleArray = createRectanglesFromCuttingPositions(x1Cut, x2Cut, basePosition.Width, basePosition.Height);
			this.tex = tex;
			rects = new Rectangle[3];
			for (int t = 0; t < rects.Length; t++)
			{
				rects[t] = new Rectangle();
				rects[t].X = basePosition.X + rectangleArray[t].X;
				rects[t].Y = basePosition.Y + rectangleArray[t].Y;
				rects[t].Width = rectangleArray[t].Width;
				rects[t].Height = rectangleArray[t].Height;
			}
		}

		public void draw(SpriteBatch batch, Rectangle rect, Color color)
		{
			draw(batch, rect.X, rect.Y, rect.Width, rect.Height, color);
		}

		/// <summary>
		/// The end caps keep their source width and stretch only vertically. The middle fills what
		/// is left, and it is negative when width is less than both caps together.
		/// </summary>
		public void draw(SpriteBatch batch, int x, int y, int width, int height, Color color)
		{
			Rectangle rect = rects[0];
			Rectangle destination = new Rectangle(x, y, rect.Width, height);
			batch.Draw(tex, destination, rect, color);
			rect = rects[2];
			destination = new Rectangle(x + width-rect.Width, y, rect.Width, height);
			batch.Draw(tex, destination, rect, color);
			int leftWidth = rects[0].Width;
			int rightWidth = rects[2].Width;
			rect = rects[1];
			destination = new Rectangle(x + leftWidth, y, width- leftWidth- rightWidth, height);
			batch.Draw(tex, destination, rect, color);
		}
	}
}
