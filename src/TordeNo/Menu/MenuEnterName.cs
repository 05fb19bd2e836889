/*
 * Lets the player type a name of up to ten characters on the on-screen keyboard and stores it in
 * g.cfg.playerName. Initialize lays out VirtualKeyboard and registers myCallbackFunction, which
 * receives each key press. OK, the return key and CANCEL are all handled in Update, and the first
 * two both commit through efectuaCanviNom.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Snippets;
using TordeNo.Gui;

namespace TordeNo.Menu
{
	class MenuEnterName : GenericMenu
	{
		string currentName;

		public override void Initialize()
		{
			VirtualKeyboard.backColor = new Color(0, 0, 0, 192);
			VirtualKeyboard.keyWidth = 24;
			VirtualKeyboard.keyHeight = 70;
			VirtualKeyboard.keyTextDeltaY = -20;
			VirtualKeyboard.keyboardStartY = 470;
			VirtualKeyboard.initialize();
			VirtualKeyboard.keyboardCallback = myCallbackFunction;

			// A missing saved name becomes empty so that Length and concatenation in the callback
			// always work.
			currentName = g.cfg.playerName;
			if (currentName == null)
				currentName = "";
		}

		void myCallbackFunction(KeyboardKey key)
		{
			// Single-character key texts are typed characters; longer texts are control keys and
			// fall through to the switch.
			if (key.ch.Length == 1)
			{
				// Keys past the tenth character are ignored without feedback.
				if (currentName.Length < 10)
				{
					currentName = currentName + key.ch;
				}
				return;
			}

			switch (key.text)
			{
				case "bs":
					if (currentName.Length > 0)
						currentName = currentName.Substring(0, currentName.Length - 1);
					return;

				case "rt":
					efectuaCanviNom();
					return;
			}
		}


		void efectuaCanviNom()
		{
			g.cfg.playerName = currentName;
			Sound.playSfx(Sound.keyTap);
			g.menuManager.back();
		}

		public override void Update(TordeNoTime gameTime)
		{
			if (g.backPressed)
			{
				g.backPressed = false;
				g.menuManager.back();
				Sound.playSfx(Sound.back);
			}

			VirtualKeyboard.update();
			string b;
			if (MenuGenerator.RtUpdate(out b))
			{
				switch (b)
				{
					case "cancel":
						// Cancel reuses the back path: the flag is handled at the top of the next
						// Update, which pops the menu and plays the back sound.
						g.backPressed = true;
						break;

					case "ok":
						efectuaCanviNom();
						break;
				}
			}

			base.Update(gameTime);
		}

		public override void Draw(TordeNoTime gt)
		{
			MenuMain.drawBackground();
			string tmpName;

			// Width is measured without the cursor so the name stays centred and does not shift
			// when the underscore blinks in.
			int w = (int)g.ingameFont.getTextWidth(currentName);
			tmpName = currentName;
			// The cursor blinks once per second, e.g. totalMilis 1700 gives 700 > 500, so the
			// underscore is shown.
			if (gt.totalMilis % 1000 > 500)
				tmpName += "_";

			RectangleDrawer.draw(g.spriteBatch, new Rectangle(0, 260, g.guiWidth, 84), Color.Black);
			g.ingameFont.print(g.spriteBatch, g.guiWidth / 2, 160, "ENTER YOUR NAME", PrintFlags.Centered);
			g.ingameFont.print(g.spriteBatch, g.guiWidth / 2 - w/2, 280, tmpName);

			MenuGenerator.RtDraw();
			OptionButton.drawButton("ok", " OK ", g.guiWidth / 4, 398);
			OptionButton.drawButton("cancel", "CANCEL", g.guiWidth / 4 * 3, 398);
			VirtualKeyboard.draw();
		}
	}
}
