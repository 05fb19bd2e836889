/*
 * Splits a texture region into a 3×3 grid of source rectangles and draws it into any destination
 * size. The corners keep their size, scaled by texScale, while the edges and the centre stretch or
 * tile between them. createRectanglesFromCuttingPositions builds the grid relative to the region's
 * origin, and the constructor shifts it by basePosition into texture coordinates. Parts are
 * indexed row by row: 0–2 top, 3–5 middle, 6–8 bottom, each row left to right.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Snippets
{
	/// <summary>
	/// This class is used to scale buttons to fit any user size.
	/// </summary>
	public class NineWayButton
	{
		/// <summary>
		/// In a texture with X and Y as 0 and width and height, it defines the cuts. its width=x2Cut-x1cut
		/// ·----·--·---·
		/// |    |  |   |
		/// |1617|18|192|
		/// |3228|29|323|
		/// ·--·-·----·
		/// x1Cut=1627 x2Cut=28 width=100 height=100
		/// if x2Cut is 0 or less you can define the cut from the right: x2Cut=-10 is 10 pixels for the right bar.
		/// </summary>
		public static Rectangle[] createRectanglesFromCuttingPositions(int x1Cut, int x2Cut, int y1Cut, int y2Cut, int width, int height)
		{
			Rectangle[] rects = new Rectangle[9];
			// Zero or negative values count from the far edge, so zero leaves no right column.
			if (x2Cut <= 0)
			{
				x2Cut = width + x2Cut;
			}
			if (y2Cut <= 0)
			{
				y2Cut = height + y2Cut;
			}
			// Columns start at 0, x1Cut and x2Cut, and rows start at 0, y1Cut and y2Cut. With
			// width=100, x1Cut=10 and x2Cut=-10, x2Cut becomes 90, so the column widths are 10, 80
			// and 10.
			rects[0].X = 0;
			rects[3].X = 0;
			rects[6].X = 0;
			rects[1].X = x1Cut;
			rects[4].X = x1Cut;
			rects[7].X = x1Cut;
			rects[2].X = x2Cut;
			rects[5].X = x2Cut;
			rects[8].X = x2Cut;
			rects[0].Y = 0;
			rects[1].Y = 0;
			rects[2].Y = 0;
			rects[3].Y = y1Cut;
			rects[4].Y = y1Cut;
			rects[5].Y = y1Cut;
			rects[6].Y = y2Cut;
			rects[7].Y = y2Cut;
			rects[8].Y = y2Cut;
			rects[0].Width = x1Cut;
			rects[3].Width = x1Cut;
			rects[6].Width = x1Cut;
			rects[1].Width = (x2Cut - x1Cut);
			rects[4].Width = (x2Cut - x1Cut);
			rects[7].Width = (x2Cut - x1Cut);
			rects[2].Width = (width - x2Cut);
			rects[5].Width = (width - x2Cut);
			rects[8].Width = (width - x2Cut);
			rects[0].Height = y1Cut;
			rects[1].Height = y1Cut;
			rects[2].Height = y1Cut;
			rects[3].Height = (y2Cut - y1Cut);
			rects[4].Height = (y2Cut - y1Cut);
			rects[5].Height = (y2Cut - y1Cut);
			rects[6].Height = (height - y2Cut);
			rects[7].Height = (height - y2Cut);
			rects[8].Height = (height - y2Cut);
			return rects;
		}

		/// <summary>
		/// Texture-space source rectangles for the nine parts, in the same row-by-row order.
		/// </summary>
		Rectangle[] rects;
		Texture2D tex;
		/// <summary>
		/// When set, these edges repeat their source at its own size instead of stretching it.
		/// </summary>
		public bool horizontalLimitIsTiled;
		public bool verticalLimitIsTiled;

		/// <summary>
		/// Reads the first nine entries of rectangleArray and adds only basePosition's X and Y, so
		/// the widths and heights are kept as given.
		/// </summary>
		public NineWayButton(Texture2D tex, Rectangle basePosition, Rectangle[] rectangleArray)
		{
			this.tex = tex;
			rects = new Rectangle[9];
			for (int t = 0; t < rects.Length; t++)
			{
				rects[t]= new Rectangle();
				rects[t].X = basePosition.X + rectangleArray[t].X;
				rects[t].Y = basePosition.Y + rectangleArray[t].Y;
				rects[t].Width = rectangleArray[t].Width;
				rects[t].Height = rectangleArray[t].Height;
			}
		}

		/// <summary>
		/// For parts 2 and 8, x is the right edge, and for parts 6 and 8, y is the bottom edge, so
		/// the scaled part is moved back by its own size.
		/// </summary>
		void drawUnresizablePart(SpriteBatch batch, int x, int y, int part, Color color, float texScale)
		{
			Rectangle rect = rects[part];
			Rectangle destination = new Rectangle(x, y, rect.Width, rect.Height);
			if (part == 2 || part == 8)
			{
				destination.X -= (int)(rect.Width *texScale);
			}
			if (part == 6 || part == 8)
			{
				destination.Y -= (int)(rect.Height * texScale);
			}
			destination.Width = (int)(destination.Width * texScale);
			destination.Height = (int)(destination.Height * texScale);
			batch.Draw(tex, destination, rect, color);
		}

		void drawResizablePart(SpriteBatch batch, float x,float y,float w,float h, int part, Color color)
		{
			Rectangle rect = rects[part];
			if (rect.Width <= 0 || rect.Height <= 0)
			{
				return;
			}
			Rectangle destination = new Rectangle((int)x, (int)y, (int)w, (int)h);
			batch.Draw(tex, destination, rect, color);
		}

		/// <summary>
		/// Repeats the source rectangle across w×h starting at (x,y) and crops the last column and
		/// row, keeping their left and top. With w=25 and a source width of 10, the drawn widths
		/// are 10, 10 and 5. A zero or negative w or h draws nothing.
		/// </summary>
		void drawResizablePartTiled(SpriteBatch batch, int x, int y, int w, int h, int part, Color color, bool extendFinalPart=false)
		{
			Rectangle rect = rects[part];
			if (rect.Width <= 0 || rect.Height <= 0)
			{
				return;
			}
			int ix;
			for (int iy = y; iy < y + h; iy += rect.Height)
			{
				for (ix = x; ix < x + w; ix += rect.Width)
				{
					int localWidth = rect.Width;
					int localHeight = rect.Height;
					if (ix+localWidth>=x+w)
					{
						localWidth = x + w - ix;
					}
					if (iy + localHeight >= y + h)
					{
						localHeight = y + h - iy;
					}
					Rectangle localRect = rect;
					localRect.Width = localWidth;
					localRect.Height = localHeight;
					Rectangle destination = new Rectangle(ix, iy, localWidth, localHeight);
					batch.Draw(tex, destination, localRect, color);
				}
			}
		}

		/// <summary>
		/// Stretches the part into the box from (x1,y1) to (x2,y2). A part with an empty source is
		/// skipped.
		/// </summary>
		void drawPart(SpriteBatch batch, int x1 , int y1 ,int x2 , int y2 , int part , Color color)
		{
			Rectangle rect = rects[part];
			Rectangle destination = new Rectangle(x1, y1, x2-x1 , y2-y1);
			if (rect.Width <= 0 || rect.Height <= 0)
			{
				return;
			}
			batch.Draw(tex, destination, rect, color);
		}

		public void draw(SpriteBatch batch, Rectangle rect, Color color , float texScale=1.0f)
		{
			draw(batch, rect.X, rect.Y, rect.Width, rect.Height, color , texScale);
		}

		/// <summary>
		/// t0_x2 and t0_y2 are the inner edges of the top-left corner, t2_x1 and t2_y2 are the
		/// inner edges of the bottom-right corner, and t2_x2 and t2_y1 are the outer right and
		/// bottom. With x=0, width=100, corner widths of 10 and texScale=2, the columns are 0–20,
		/// 20–80 and 80–100.
		/// </summary>
		public void draw(SpriteBatch batch , int x, int y , int width ,int height, Color color , float texScale=1.0f)
		{
			int t0_x1 = x;
			int t0_y1 = y;
			int t0_x2 = x + (int)(rects[0].Width * texScale);
			int t0_y2 = y + (int)(rects[0].Height * texScale);

			int t2_x1 = x + width - (int)(rects[2].Width * texScale);
			int t2_y2 = y + height - (int)(rects[6].Height * texScale);
			int t2_x2 = x + width;
			int t2_y1 = y + height;
			drawPart(batch, t0_x1, t0_y1, t0_x2, t0_y2, 0, color);
			drawPart(batch, t2_x1, t0_y1, t2_x2, t0_y2, 2, color);
			drawPart(batch, t0_x1, t2_y2, t0_x2, t2_y1, 6, color);
			drawPart(batch, t2_x1, t2_y2, t2_x2, t2_y1, 8, color);
			//Lateral limits
			if (verticalLimitIsTiled)
			{
				// The tiled side edges are placed with the unscaled source widths, while their
				// height spans between the scaled corners.
				int vLimit = t2_y2 - t0_y2;
				drawResizablePartTiled(batch, x, t0_y2, rects[3].Width, vLimit, 3, color);
				drawResizablePartTiled(batch, x + width - rects[2].Width, t0_y2, rects[5].Width, vLimit, 5, color);
			}
			else
			{
				drawPart(batch, t0_x1, t0_y2, t0_x2, t2_y2, 3, color);
				drawPart(batch, t2_x1, t0_y2, t2_x2, t2_y2, 5, color);
			}
			//Top limits
			if (horizontalLimitIsTiled)
			{
				// The tiled top and bottom edges use the unscaled source heights and span the gap
				// between the scaled corner columns.
				int hLimit = t2_x1 - t0_x2;
				drawResizablePartTiled(batch, t0_x2, y, hLimit, rects[0].Height, 1, color);
				drawResizablePartTiled(batch, t0_x2, y + height - rects[7].Height, hLimit, rects[7].Height, 7, color);
			}
			else
			{
				drawPart(batch, t0_x2, t0_y1, t2_x1, t0_y2, 1, color);
				drawPart(batch, t0_x2, t2_y2, t2_x1, t2_y1, 7, color);
			}
			//Middle piece
			drawPart(batch, t0_x2, t0_y2, t2_x1, t2_y2, 4, color);
		}
	}
}
