/*
 * Runs the title screen: a level is loaded behind the menu and a ragdoll is blown about by bomb
 * explosions every three seconds until nineteen have fired. The screen also shows best score and
 * height, the four attribute bars and PLAY, HELP, OPTIONS and WIFI GAME buttons. Update steps the
 * physics each frame, handles the back key (an interstitial ad if one is available, otherwise
 * exit) and dispatches button actions, pushing submenus onto g.menuManager. The static
 * drawBackground serves as the backdrop for the other menus.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using FarseerPhysics.Factories;
using FarseerPhysics.Dynamics;
using Snippets;
using TordeNo.Gui;

namespace TordeNo.Menu
{
	class MenuMain : GenericMenu
	{
		float timeCount;
		int explosionCount;

		public override void Initialize()
		{
			g.game.loadLevel(true, false);
			explosionCount = 0;
			// Starting above the 3 s threshold makes the first explosion fire on the first Update.
			timeCount = 4.0f;
			g.room = null;
		}

		void handleEndOfGame()
		{
			/* se supone que ya me la hauran mostrado antes, aqui sera menos probable que aparezca */
			if (g.intAdManager != null && g.intAdManager.isAdAvailable() )
			{
				// When an ad is shown the game does not exit on this back press.
				g.intAdManager.doDisplayAd(bypassChance: true);
				return;
			}

			g.mainFSM.Exit();
		}

		void updatePhysics()
		{
			// A fixed physics step is used, independent of the frame's duration.
			g.world.Step(0.008325f);
			BloodManager.update();

			timeCount += g.tordeNoTime.secondsThisFrame;
			if (timeCount > 3f)
			{
				// Subtracting instead of resetting keeps leftover time, so the 3 s rhythm does not
				// drift.
				timeCount -= 3f;
				explosionCount++;
				// The count is raised before the test, so explosions fire for counts 1 to 19:
				// nineteen in total, after which the count keeps rising with no effect.
				if (explosionCount < 20)
				{
					/* nomes bom bo drets */
					Vector2 expPos = new Vector2(cpp.fRandBetween(-2f, 2f), -1f);
					// Blast x is random in [-2, 2] m at a fixed y of -1 m.
					FarseerManager.manBomberExplosion(expPos);

					ExplosionSprite exp = new ExplosionSprite(1f);
					// The visual sprite is offset 1.5 m in y from the physics blast point.
					exp.position = expPos + new Vector2(0f, 1.5f);
					g.level.spriteList.Add(exp);
				}
			}
		}

		public override void Update(TordeNoTime gameTime)
		{
			updatePhysics();

			if (g.backPressed)
			{
				g.backPressed = false;
				handleEndOfGame();
			}

			string action;
			if (MenuGenerator.RtUpdate(out action))
			{
				switch (action)
				{
					case "play":
						Sound.playSfx(Sound.accept);
						// The games-played counter is raised before the level is loaded for play.
						g.stats.offlineGamesPlayed++;
						g.game.loadLevel(false);
						g.mainFSM.initPlay();
						TrackerManager.update();
						break;
					case "help":
						Sound.playSfx(Sound.accept);
						g.menuManager.addMenu(new MenuHelp());
						break;
					case "options":
						Sound.playSfx(Sound.accept);
						g.menuManager.addMenu(new MenuOptions());
						break;
					case "wifi":
						Sound.playSfx(Sound.accept);
						// When the name is still empty, MenuEnterName is added after
						// MenuMultiplayer, so it is the last menu added.
						g.menuManager.addMenu(new MenuMultiplayer());

						//after a name entered we want to select a country. At android this is not needed, but the menu is fast to be closed
						if (string.IsNullOrEmpty(g.cfg.playerName))
							g.menuManager.addMenu(new MenuEnterName());
						break;
				}
			}
			base.Update(gameTime);
		}

		void renderOptions(TordeNoTime gameTime)
		{
			int mx;
			int dy = 70;
			int y = 280;
			int i = 0;

			mx = g.guiWidth / 2;
			// The post-increment spaces buttons at y = 280, 350, 420 and 490, leaving i = 4 so the
			// bonus text starts at 560.
			OptionButton.drawButton("play", "PLAY",		mx, y + dy * i++);
			OptionButton.drawButton("help", "HELP",		mx, y + dy * i++);
			OptionButton.drawButton("options", "OPTIONS", mx, y + dy * i++);
			OptionButton.drawButton("wifi", "WIFI GAME", mx, y + dy * i++);

			if (!g.cfg.androidWiFiBonus)	// añade el texto de Wifi Bonus
			{
				g.defaultFont.setScale(0.65f);
				g.defaultFont.fixedFontSize = 26;
				g.defaultFont.print(g.guiSpriteBatch, g.guiWidth / 2, y + dy * i, "Play WIFI with a friend:", PrintFlags.Centered | PrintFlags.MultiLine);
				// The yellow line is visible for 900 ms of every 1200 ms cycle, making it blink.
				if (g.tordeNoTime.totalMilis % 1200 < 900)
					g.defaultFont.withColor(Color.Yellow).print(g.guiSpriteBatch, g.guiWidth / 2, y + dy * i + 35, "50.000 free exp. points!!!", PrintFlags.Centered | PrintFlags.MultiLine);
			}
		}

		public static void drawBackground(bool _drawTransparentContainer = true)
		{
			g.GraphicsDevice.Clear(Color.Gray);
		}

		public static void drawTransparentContainer(int yOffset = 0)
		{
		}

		void drawPhysics()
		{
			// Scale and camera position are set every frame, so this screen always draws at 96 px
			// per metre from a fixed view.
			g.metersToPixels = 96;
			g.pixelsToMeters = 1.0f / g.metersToPixels;
			g.partida.screenPos = new Vector2(0f, -8f);

			FarseerManager.renderWalls();
			FarseerManager.renderSprites();
			FarseerDebugRender.renderImages(g.RUBE.ragdoll, Color.White);

			BloodManager.drawPhysicsBlood();
			BloodManager.drawSpriteBlood();
		}

		void printBestScores()
		{
			int boxOffsetX = 280;

			// Labels are right-aligned to end at x = 272 and values start at x = 288, forming two
			// columns around boxOffsetX.
			g.defaultFont.setScale(0.6f, 0.7f);
			g.defaultFont.withMaxWidth(250).print(g.guiSpriteBatch, boxOffsetX - 8, 140, g.t("BEST SCORE") + ":", PrintFlags.RightAligned | PrintFlags.MultiLine);
			g.defaultFont.withMaxWidth(250).print(g.guiSpriteBatch, boxOffsetX - 8, 190, g.t("BEST HEIGHT") + ":", PrintFlags.RightAligned | PrintFlags.MultiLine);
			g.defaultFont.setScale(0.7f, 0.7f);
			g.defaultFont.print(g.guiSpriteBatch, boxOffsetX + 8, 140, string.Format("{0}", g.progress.bestScore), PrintFlags.Scale);
			// Height is printed with two decimals and an "m" suffix.
			g.defaultFont.print(g.guiSpriteBatch, boxOffsetX + 8, 190, string.Format("{0:0.00}m", g.progress.bestHeight), PrintFlags.Scale);
		}

		void printStat(int x, int y, string name, int value)
		{
			int i;
			int dx = 16;

			g.defaultFont.setScale(0.5f);
			g.defaultFont.print(g.guiSpriteBatch, x, y, name, PrintFlags.CenterX | PrintFlags.MultiLine);

			for (i = 0; i < 8; i++)
			{
				if (i < value)
				{
					g.defaultFont.setDefaultColor(Color.Yellow);
				}
				else
				{
					g.defaultFont.setDefaultColor(Color.DarkGray);
				}
				// x1 is 64, so the eight bars run from x - 64 to x + 48 in 16 px steps.
				int x1 = 8 * dx/2;
				g.defaultFont.print(g.guiSpriteBatch, x - (x1) + i * dx, y + 24, "|", PrintFlags.CenterY | PrintFlags.MultiLine);
			}
		}

		void printStats()
		{
			// Attributes are laid out in two columns, at one quarter and three quarters of the
			// width, and two rows, at 650 and 710.
			printStat(g.guiWidth / 4, 650, "BOMB POWER", g.progress.getAttribute(GameAttribute.BlastPower));
			printStat(g.guiWidth * 3 / 4, 650, "MAGNET", g.progress.getAttribute(GameAttribute.Magnet));
			printStat(g.guiWidth / 4, 710, "BONUS", g.progress.getAttribute(GameAttribute.Bonus));
			printStat(g.guiWidth * 3 / 4, 710, "BACKPACK", g.progress.getAttribute(GameAttribute.BackPack));
		}


		public override void Draw(TordeNoTime gt)
		{
			MenuGenerator.RtDraw();
			drawBackground();
			drawPhysics();

			printBestScores();
			printStats();
			renderOptions(gt);
		}
	}
}
