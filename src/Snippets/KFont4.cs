using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Snippets
{
	/// <summary>
	/// Bitmap font read from Content/name.xml (one char element per glyph) and Content/name.png.
	/// Scale and colour are state kept from one print to the next; withColor and withMaxWidth
	/// apply to the next print only. x, y is the top of the text unless the flags centre it.
	/// </summary>
	public class KFont4
	{
		class Glyph
		{
			public Rectangle src;
			public int xoffset;
			public int yoffset;
			public int advance;
		}

		Dictionary<char, Glyph> glyphs = new Dictionary<char, Glyph>();
		Texture2D tex;
		int lineHeight;

		Vector2 scale = Vector2.One;
		Color defaultColor = Color.White;
		Color? nextColor;
		int maxWidth;
		int nextMaxWidth = -1;
		Func<string, string> translator;

		/// <summary>
		/// Advance of every character when a print passes PrintFlags.FixedFont.
		/// </summary>
		public int fixedFontSize;
		/// <summary>
		/// Distance between the tops of two lines, before scaling.
		/// </summary>
		public int CRsize;
		public int interletterSpace;
		public int spaceWidth;

		/// <summary>
		/// maxWidth is the width lines are wrapped (MultiLine) or squeezed to when no withMaxWidth
		/// is given.
		/// </summary>
		public KFont4(int fixedFontSize, int maxWidth)
		{
			this.fixedFontSize = fixedFontSize;
			this.maxWidth = maxWidth;
		}

		public void loadKakFont(string name)
		{
			XElement font = XDocument.Load(FileIO.readContentFile(name + ".xml")).Root;
			lineHeight = (int)font.Attribute("lineHeight");
			glyphs.Clear();
			foreach (XElement c in font.Elements("char"))
			{
				Glyph gl = new Glyph();
				gl.src = new Rectangle((int)c.Attribute("x"), (int)c.Attribute("y"), (int)c.Attribute("w"), (int)c.Attribute("h"));
				gl.xoffset = (int)c.Attribute("xoffset");
				gl.yoffset = (int)c.Attribute("yoffset");
				gl.advance = (int)c.Attribute("advance");
				glyphs[(char)(int)c.Attribute("id")] = gl;
			}
			tex = Texture2D.FromStream(TordeNo.g.GraphicsDevice, FileIO.readContentFile(name + ".png"));

			CRsize = lineHeight;
			interletterSpace = 0;
			spaceWidth = glyphs.ContainsKey(' ') ? glyphs[' '].advance : lineHeight / 3;
		}

		public void setTextTranslator(Func<string, string> translator)
		{
			this.translator = translator;
		}

		public void setScale(float s)
		{
			scale = new Vector2(s, s);
		}

		public void setScale(float sx, float sy)
		{
			scale = new Vector2(sx, sy);
		}

		public void setScale(Vector2 s)
		{
			scale = s;
		}

		public void setDefaultColor(Color c)
		{
			defaultColor = c;
		}

		public KFont4 withColor(Color c)
		{
			nextColor = c;
			return this;
		}

		public KFont4 withMaxWidth(int w)
		{
			nextMaxWidth = w;
			return this;
		}

		public bool allCharactersPrintable(string s)
		{
			foreach (char c in s)
			{
				if (!glyphs.ContainsKey(c))
					return false;
			}
			return true;
		}

		public int getFontHeight(Vector2 scale)
		{
			return (int)(lineHeight * scale.Y);
		}

		public float getTextWidth(string text)
		{
			return getTextWidth(text, PrintFlags.None);
		}

		public float getTextWidth(string text, PrintFlags flags)
		{
			return getTextWidth(text, flags, scaleFor(flags));
		}

		/// <summary>
		/// Width of the widest line, unwrapped and unsqueezed.
		/// </summary>
		public float getTextWidth(string text, PrintFlags flags, Vector2 scale)
		{
			if (text == null)
				return 0;
			if (translator != null)
				text = translator(text);
			float w = 0;
			foreach (string line in text.Split('\n'))
				w = Math.Max(w, lineWidth(line, flags));
			return w * scale.X;
		}

		public void print(SpriteBatch sb, int x, int y, string text)
		{
			print(sb, x, y, text, PrintFlags.None);
		}

		public void print(SpriteBatch sb, int x, int y, string text, PrintFlags flags)
		{
			Color color = nextColor ?? defaultColor;
			int maxW = nextMaxWidth > 0 ? nextMaxWidth : maxWidth;
			nextColor = null;
			nextMaxWidth = -1;
			if (text == null)
				return;
			if (translator != null)
				text = translator(text);

			Vector2 sc = scaleFor(flags);
			List<string> lines = new List<string>();
			foreach (string line in text.Split('\n'))
			{
				if ((flags & PrintFlags.MultiLine) != 0)
					wrap(line, flags, maxW / sc.X, lines);
				else
					lines.Add(line);
			}
			if ((flags & PrintFlags.MultiLine) == 0)
			{
				// A line wider than the maximum width is squeezed horizontally to fit.
				float widest = 0;
				foreach (string line in lines)
					widest = Math.Max(widest, lineWidth(line, flags) * sc.X);
				if (widest > maxW)
					sc.X *= maxW / widest;
			}

			float top = y;
			if ((flags & PrintFlags.VCenter) != 0)
				top -= ((lines.Count - 1) * CRsize + lineHeight) * sc.Y / 2;

			Color dark = new Color(0, 0, 0, (int)color.A);
			foreach (string line in lines)
			{
				float w = lineWidth(line, flags) * sc.X;
				float left = x;
				if ((flags & PrintFlags.Centered) != 0)
					left -= w / 2;
				else if ((flags & PrintFlags.RightAlign) != 0)
					left -= w;

				if ((flags & PrintFlags.Shadow) != 0)
					drawLine(sb, line, flags, left + 2, top + 2, sc, dark);
				if ((flags & PrintFlags.BorderOut) != 0)
				{
					for (int dx = -2; dx <= 2; dx += 2)
						for (int dy = -2; dy <= 2; dy += 2)
							drawLine(sb, line, flags, left + dx, top + dy, sc, dark);
				}
				drawLine(sb, line, flags, left, top, sc, color);
				top += CRsize * sc.Y;
			}
		}

		Vector2 scaleFor(PrintFlags flags)
		{
			if ((flags & PrintFlags.NoScale) != 0)
				return Vector2.One;
			return scale;
		}

		int advance(char c, PrintFlags flags)
		{
			if ((flags & PrintFlags.FixedFont) != 0)
				return fixedFontSize;
			if (c == ' ')
				return spaceWidth;
			Glyph gl;
			// A character with no glyph takes no room.
			if (!glyphs.TryGetValue(c, out gl))
				return 0;
			return gl.advance;
		}

		/// <summary>
		/// Unscaled width, with interletterSpace between characters but not after the last one.
		/// </summary>
		float lineWidth(string line, PrintFlags flags)
		{
			if (line.Length == 0)
				return 0;
			float w = -interletterSpace;
			foreach (char c in line)
				w += advance(c, flags) + interletterSpace;
			return w;
		}

		/// <summary>
		/// Breaks a line at spaces so each part is at most maxW unscaled pixels wide; a word that is
		/// wider on its own keeps a line to itself.
		/// </summary>
		void wrap(string line, PrintFlags flags, float maxW, List<string> lines)
		{
			string current = "";
			foreach (string word in line.Split(' '))
			{
				string candidate = current.Length == 0 ? word : current + " " + word;
				if (current.Length > 0 && lineWidth(candidate, flags) > maxW)
				{
					lines.Add(current);
					current = word;
				}
				else
					current = candidate;
			}
			lines.Add(current);
		}

		void drawLine(SpriteBatch sb, string line, PrintFlags flags, float x, float y, Vector2 sc, Color color)
		{
			foreach (char c in line)
			{
				Glyph gl;
				if (c != ' ' && glyphs.TryGetValue(c, out gl))
					sb.Draw(tex, new Vector2(x + gl.xoffset * sc.X, y + gl.yoffset * sc.Y), gl.src, color, 0, Vector2.Zero, sc, SpriteEffects.None, 0);
				x += (advance(c, flags) + interletterSpace) * sc.X;
			}
		}
	}
}
