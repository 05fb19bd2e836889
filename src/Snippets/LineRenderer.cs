/*
 * Draws a line by stretching a texture, by default a 1×1 white pixel, to the segment's length and
 * rotating it to the segment's angle. initialize must run with a non-null device before drawing
 * with a null texture.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Snippets
{
	public static class LineRenderer
	{
		static Texture2D lineTex;

		public static void DrawLine(SpriteBatch spriteBatch, Texture2D texture, Vector2 start, Vector2 end, Color col=new Color())
		{
			if (texture == null)
			{
				texture = lineTex;
			}
			// An all-zero Color means no colour was given and becomes white, and the origin at
			// half height centres the line's thickness on the segment.
			spriteBatch.Draw(texture,
			                 start,
			                 null,
			                 col == new Color() ? Color.White : col,
			                 (float)Math.Atan2(end.Y-start.Y, end.X-start.X),
			                 new Vector2(0, texture.Height/2f),
			                 new Vector2(Vector2.Distance(start, end), 1),
			                 SpriteEffects.None, 0);
		}
			
		public static void initialize(GraphicsDevice dev){
			createTexture (dev);
		}
		
		public static void createTexture(GraphicsDevice dev){
			if(dev==null){
				return;
			}

			lineTex=new Texture2D(dev,1,1);
			lineTex.SetData(new []{Color.White});
		}
	}
}
