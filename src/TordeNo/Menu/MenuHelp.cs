/*
 * Shows a help screen of instructions with a CONTINUE button, leaving through the back path on
 * either the back key or the button. Draw ends the GUI sprite batch before MenuGenerator.RtDraw
 * and restarts it with GTools.beginGuiSpriteBatch before printing text.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Snippets;
using TordeNo.Gui;

namespace TordeNo.Menu
{
	class MenuHelp : GenericMenu
	{
		public override void Initialize()
		{
		}

		public override void Update(TordeNoTime gt)
		{
			if (g.backPressed)
			{
				Sound.playSfx(Sound.back);
				g.backPressed = false;
				g.menuManager.back();
				return;
			}

			string action;
			if (MenuGenerator.RtUpdate(out action))
			{
				if (action == "continue")
				{
					// Setting the flag makes the next Update take the same exit as the back key,
					// including the back sound.
					g.backPressed = true;
				}
			}
		}

		public override void Draw(TordeNoTime gt)
		{
			int mx = g.guiWidth/2;
			MenuMain.drawBackground();
			g.guiSpriteBatch.End();

			MenuGenerator.RtDraw();

			GTools.beginGuiSpriteBatch();

			g.defaultFont.print(g.guiSpriteBatch, mx, 120, "HELP", PrintFlags.Centered);

			int y;
			// The reduced scale is set after the title, so it applies only to the instruction
			// lines below.
			g.defaultFont.setScale(0.8f);
			y = 220;
			g.defaultFont.print(g.guiSpriteBatch, mx, y, "Tap below the stickman", PrintFlags.Centered|PrintFlags.MultiLine); y += 50;
			g.defaultFont.print(g.guiSpriteBatch, mx, y, "to give him impulse", PrintFlags.Centered | PrintFlags.MultiLine); y += 50;

			// Each block restarts at a fixed y, so the gaps between blocks do not depend on how
			// many lines come before.
			y = 410;
			g.defaultFont.print(g.guiSpriteBatch, mx, y, "4 stars = 1 bomb", PrintFlags.Centered | PrintFlags.MultiLine); y += 50;

			y = 540;
			g.defaultFont.print(g.guiSpriteBatch, mx, y, "Get as many stars", PrintFlags.Centered | PrintFlags.MultiLine); y += 50;
			g.defaultFont.print(g.guiSpriteBatch, mx, y, "as possible!", PrintFlags.Centered | PrintFlags.MultiLine); y += 50;

			OptionButton.drawButton("continue", "CONTINUE", mx, 720);
		}

	}
}
