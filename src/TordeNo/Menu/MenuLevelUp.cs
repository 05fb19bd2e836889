/*
 * Lets the player spend a level-up on one of four attributes, each capped at level 8. Draw lists
 * the attributes, each with eight level marks, and places full-width invisible buttons named
 * "attr0" to "attr3" that Update reads back through MenuGenerator.RtUpdate. processAttribute asks
 * for confirmation and raises g.progress.attributeLevel only on Yes. Update closes the menu
 * whenever ExperienceManager.needsLevelUp() returns false.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Snippets;
using TordeNo.Gui;

namespace TordeNo.Menu
{
	class MenuLevelUp : GenericMenu
	{
		public override void Initialize()
		{
		}

		void drawAttribute(int y, int numAttr, string name, string desc)
		{
			int mx = g.guiWidth/2;
			int x;
			int dq = 30;

			g.defaultFont.print(g.guiSpriteBatch, mx, y, name, PrintFlags.Centered);

			for (int i = 0; i < 8; i++)
			{
				// Marks sit 30 px apart around the centre: i = 0 gives mx - 104 and i = 7 gives mx
				// + 106.
				x = mx - dq*4 + dq*i + 16;
				g.defaultFont.setDefaultColor(Color.Yellow);
				// Marks below the current level stay yellow, e.g. level 3 gives marks 0 to 2
				// yellow and 3 to 7 gray.
				if (i >= g.progress.attributeLevel[numAttr])
					g.defaultFont.setDefaultColor(Color.Gray);
				g.defaultFont.print(g.guiSpriteBatch, x, y + 70, "I", PrintFlags.CenterX | PrintFlags.CenterY);
			}
			g.defaultFont.setDefaultColor(Color.White);
			g.defaultFont.setScale(0.4f);
			g.defaultFont.print(g.guiSpriteBatch, mx, y + 48, desc, PrintFlags.Centered | PrintFlags.MultiLine);

			// The hit area is 120 px tall, while rows are 140 px apart, leaving a 20 px gap
			// between buttons.
			InvisibleButton.place("attr" + numAttr, new Rectangle(0, y, g.guiWidth, 120), false);
		}

		void processAttribute(int attr, string name)
		{

			// The cap of 8 matches the eight marks drawn for each attribute.
			if (g.progress.attributeLevel[attr] >= 8)
			{
				Tools.asyncMessageBox("Level up", "This attribute is already at its maximum");
				return;
			}

			string s = string.Format("Do you want to level up '{0}'?", name);
			// The question is asynchronous: the lambda runs later, and the level rises only when
			// the answer is Yes.
			Tools.asyncMessageQuestion("Level up", s, "Yes", "no", (bool leveledUp) =>
			{
				if (leveledUp)
				{
					g.progress.attributeLevel[attr]++;
					Sound.playSfx(Sound.accept);
				}
				return;
			}, null
			);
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

			// Once no level-up is pending, the menu closes itself on the next frame.
			if (!ExperienceManager.needsLevelUp())
			{
				g.menuManager.back();
				return;
			}

			string action;
			if (MenuGenerator.RtUpdate(out action))
			{
				switch (action)
				{
					case "attr0":
						Sound.playSfx(Sound.accept);
						processAttribute(0, "BOMB POWER");
						break;
					case "attr1":
						Sound.playSfx(Sound.accept);
						processAttribute(1, "MAGNET");
						break;
					case "attr2":
						Sound.playSfx(Sound.accept);
						processAttribute(2, "BONUS");
						break;
					case "attr3":
						Sound.playSfx(Sound.accept);
						processAttribute(3, "BACKPACK");
						break;
				}
			}
		}


		public override void Draw(TordeNoTime gt)
		{
			int y = 240;
			int dy = 140;
			MenuMain.drawBackground();
			g.guiSpriteBatch.End();

			MenuGenerator.RtDraw();

			GTools.beginGuiSpriteBatch();
			g.defaultFont.print(g.guiSpriteBatch, g.guiWidth / 2, 120, "SELECT SKILL", PrintFlags.Centered);

			drawAttribute(y, 0, "BOMB POWER", "Stronger bomb blast"); y += dy;
			drawAttribute(y, 1, "MAGNET", "Attract powerups"); y += dy;
			drawAttribute(y, 2, "BONUS", "Extra experience"); y += dy;
			drawAttribute(y, 3, "BACKPACK", "Can hold more bombs"); y += dy;
		}
	}
}
