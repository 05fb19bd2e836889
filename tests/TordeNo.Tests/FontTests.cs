/*
 * Checks the game's bitmap font on the live graphics device: where centred and right-aligned text
 * lands, a scale that lasts from one print to the next, maximum widths that squeeze or wrap,
 * missing glyphs, atlas lookups and the colour of the in-game score. ink runs one drawing callback
 * into an off-screen 480x200 target on the game thread and returns the bounding box of every pixel
 * that is not fully transparent. width asks the font for its measured width at a given scale. Most
 * tests compare these drawn boxes with measured widths, or with each other, within a few pixels.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Snippets;
using Xunit;

namespace TordeNo.Tests
{
	public class FontTests
	{
		const string text = "BEST SCORE";

		/// <summary>
		/// Prints with the game's font at the given scale into a blank 480x200 picture and gives the
		/// box of the pixels drawn (empty when none). The game's own frames set the font's scale and
		/// colour between two App.run calls.
		/// </summary>
		static Rectangle ink(float scale, Action<KFont4, SpriteBatch> print)
		{
			// The game must be running before g.GraphicsDevice and g.defaultFont can be used.
			App.start();
			return App.run(() =>
			{
				using RenderTarget2D rt = new RenderTarget2D(g.GraphicsDevice, 480, 200);
				using SpriteBatch sb = new SpriteBatch(g.GraphicsDevice);
				g.GraphicsDevice.SetRenderTarget(rt);
				// A transparent clear means that any pixel with alpha above zero was drawn by the
				// print.
				g.GraphicsDevice.Clear(Color.Transparent);
				sb.Begin();
				// Colour and scale are set before the callback because the font keeps them from
				// one print to the next.
				g.defaultFont.setDefaultColor(Color.White);
				g.defaultFont.setScale(scale);
				print(g.defaultFont, sb);
				sb.End();
				// The back buffer is restored before reading the data, so the game's next frame
				// draws on screen again.
				g.GraphicsDevice.SetRenderTarget(null);
				Color[] px = new Color[480 * 200];
				rt.GetData(px);
				// Minimums start past the far edge and maximums at -1. Index i lies at x = i % 480
				// and y = i / 480, so i = 961 is x 1, y 2. If nothing was drawn, x2 stays -1 and
				// Rectangle.Empty is returned.
				int x1 = 480, y1 = 200, x2 = -1, y2 = -1;
				for (int i = 0; i < px.Length; i++)
				{
					if (px[i].A == 0)
						continue;
					x1 = Math.Min(x1, i % 480); x2 = Math.Max(x2, i % 480);
					y1 = Math.Min(y1, i / 480); y2 = Math.Max(y2, i / 480);
				}
				return x2 < 0 ? Rectangle.Empty : new Rectangle(x1, y1, x2 - x1 + 1, y2 - y1 + 1);
			});
		}

		static float width(float scale, PrintFlags flags)
		{
			// The measurement uses whatever scale the font holds, so it is set first.
			return App.run(() => { g.defaultFont.setScale(scale); return g.defaultFont.getTextWidth(text, flags); });
		}

		[Fact]
		public void centredTextSitsAroundXAndRightAlignedTextEndsAtX()
		{
			Rectangle centred = ink(1, (f, sb) => f.print(sb, 240, 50, text, PrintFlags.Centered));
			Assert.InRange(centred.Center.X, 237, 243);
			// The drawn box may be up to 8 pixels narrower or 2 wider than the measured width.
			Assert.InRange(centred.Width, width(1, PrintFlags.Centered) - 8, width(1, PrintFlags.Centered) + 2);
			Rectangle right = ink(1, (f, sb) => f.print(sb, 400, 50, text, PrintFlags.RightAligned));
			// Right is X + Width, one past the last column, so text ending at 400 has Right 401.
			Assert.InRange(right.Right, 394, 401);
			Assert.InRange(right.Width, centred.Width - 1, centred.Width + 1);
		}

		[Fact]
		public void theScaleStaysFromOnePrintToTheNextAndNoScaleIgnoresIt()
		{
			Rectangle one = ink(1, (f, sb) => f.print(sb, 0, 0, "SCORE", PrintFlags.Scale));
			// An invisible print of "x" at scale 2 comes first, so SCORE shows that the scale
			// outlives a print. Transparent leaves no ink in the box.
			Rectangle twice = ink(2, (f, sb) => { f.withColor(Color.Transparent).print(sb, 0, 0, "x"); f.print(sb, 0, 0, "SCORE", PrintFlags.Scale); });
			Assert.InRange(twice.Width, 2 * one.Width - 4, 2 * one.Width + 4);
			Assert.InRange(twice.Height, 2 * one.Height - 3, 2 * one.Height + 3);
			// NoScale draws at scale 1 even though 2 is set, giving exactly the same box.
			Assert.Equal(one, ink(2, (f, sb) => f.print(sb, 0, 0, "SCORE", PrintFlags.NoScale)));
			Assert.Equal(2 * width(1, PrintFlags.Scale), width(2, PrintFlags.Scale));
			Assert.Equal(width(1, PrintFlags.Scale), width(2, PrintFlags.NoScale));
		}

		[Fact]
		public void aMaxWidthSqueezesOrWrapsTheNextPrintOnly()
		{
			Rectangle wide = ink(1, (f, sb) => f.print(sb, 240, 0, text, PrintFlags.Centered));
			Rectangle squeezed = ink(1, (f, sb) => f.withMaxWidth(100).print(sb, 240, 0, text, PrintFlags.Centered));
			// The text is squeezed to about 100 pixels, and the unchanged height shows that it was
			// not wrapped.
			Assert.InRange(squeezed.Width, 90, 101);
			Assert.Equal(wide.Height, squeezed.Height);
			Rectangle wrapped = ink(1, (f, sb) => f.withMaxWidth(150).print(sb, 240, 0, text, PrintFlags.Centered | PrintFlags.MultiLine));
			// With MultiLine the same width limit wraps the text, so its box is taller than twice
			// the single line.
			Assert.True(wrapped.Width <= 150 && wrapped.Height > wide.Height * 2, wrapped.ToString());
			// The width limit applies only to the print it was given for: a plain print drawn over
			// it afterwards gives the full-width box.
			Assert.Equal(wide, ink(1, (f, sb) => { f.withMaxWidth(100).print(sb, 240, 0, text, PrintFlags.Centered); f.print(sb, 240, 0, text, PrintFlags.Centered); }));
		}

		[Fact]
		public void aCharacterWithNoGlyphIsNotDrawnAndCountsAsNotPrintable()
		{
			// The euro sign has no glyph, so nothing at all is drawn.
			Assert.Equal(Rectangle.Empty, ink(1, (f, sb) => f.print(sb, 240, 0, "\u20ac", PrintFlags.Centered)));
			InAppInfo euro = new InAppInfo { currencySymbol = "\u20ac", currencyCode = "EUR" };
			InAppInfo dollar = new InAppInfo { currencySymbol = "$", currencyCode = "USD" };
			// A symbol the font can't draw gives way to a space and the currency code, while a
			// printable symbol is kept.
			Assert.Equal(new[] { " EUR", "$" }, App.run(() => new[] { euro.getPrintableCurrencyName(g.defaultFont), dollar.getPrintableCurrencyName(g.defaultFont) }));
		}

		[Fact]
		public void anAtlasGivesTheRectangleOfAKnownNameAndAnEmptyOneForAnUnknownName()
		{
			App.start();
			Assert.Equal(new[] { new Rectangle(234, 2, 128, 128), Rectangle.Empty },
				App.run(() => new[] { ObjectsGfx.star1, ObjectsGfx.getAtlasInfoByName("generic/none.png").rect }));
		}

		[Fact]
		public void theInGameScoreStaysWhiteAfterADamageTextHasFadedOut()
		{
			App.mainMenu();
			int white = -1;
			AfterDraw probe = new AfterDraw(() =>
			{
				// Samples only once play has begun and every text has left TextManager, and only
				// once, since white stops at -1 after the first sample.
				if (white >= 0 || g.status != FSMStatus.FSM_PLAYING || TextManager.textList.Count > 0)
					return;
				Color[] px = new Color[200 * 30];
				g.GraphicsDevice.GetBackBufferData(new Rectangle(32, 88, 200, 30), px, 0, px.Length);
				// Counts the near-white pixels in a 200x30 area at 32,88, where every channel is
				// above 230.
				white = px.Count(c => Math.Min(c.R, Math.Min(c.G, c.B)) > 230);
			});
			try
			{
				// The damage text is added right as play starts, so the sample is taken after it
				// has faded.
				App.run(() => { g.game.loadLevel(); g.mainFSM.initPlay(); TextManager.addText("BRUISED ARM", "+15"); probe.Game.Components.Add(probe); });
				App.waitUntil(() => white >= 0);
				Assert.True(white > 20, white.ToString());
			}
			finally
			{
				// Runs even when the assertion fails, so the probe doesn't go on drawing into
				// later tests.
				App.run(() => probe.Game.Components.Remove(probe));
				App.mainMenu();
			}
		}
	}
}
