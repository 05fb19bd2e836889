using System;
using Snippets;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Dynamics.Joints;
using FarseerPhysics.Factories;
using System.Collections.Generic;
#if ANDROID
using Android.App;
#endif
using System.Linq;
using Microsoft.Xna.Framework.Graphics;

namespace TordeNo {
	class GameClass {
		public GameClass() {
		}

		public string getLevelFileName() {
			string levelFileName;
			switch(g.partida.diffLevel) {
				case 0:
					levelFileName = "easy";
					break;

				case 1:
					levelFileName = "normal";
					break;

				case 2:
					levelFileName = "hard";
					break;

				default:
					throw new Exception("No such diff level");
			}

			levelFileName += string.Format("/{0}.zmp", g.partida.nLevel);

			return "levels/" + levelFileName;
		}

		string rubeImageLoader(string fileName, ref Texture2D tex, ref AtlasInfo atlas) {
			int idx = fileName.IndexOf("img/");
			if(idx != -1) {
				fileName = fileName.Substring(idx + 4);
			}

			atlas = ObjectsGfx.getAtlasInfoByName(fileName);
			tex = ObjectsGfx.tex;

			return fileName;
		}

		/*
		 *	Prepare and start the level
		 */
		public bool loadLevel(bool loadForMenu = false, bool isOnlineGame = false) {
			g.partida.walls = new StaticLevelObject();
			string levelFileName = "rube\\levelTest.json";

			if(loadForMenu) {
				levelFileName = "rube\\mainMenuWorld.json";
			}

			g.RUBE.level = RUBELoader.loadWorld(ref g.world, levelFileName, rubeImageLoader, g.partida.walls);

			g.RUBE.platformPool = new ObjectPool[3];
			g.RUBE.platformPool[0] = new ObjectPool(@"rube\platform1.json", rubeImageLoader);
			g.RUBE.platformPool[1] = new ObjectPool(@"rube\platform2.json", rubeImageLoader);
			g.RUBE.platformPool[2] = new ObjectPool(@"rube\platform3.json", rubeImageLoader);
			g.RUBE.bombPool = new ObjectPool(@"rube\bomb.json", rubeImageLoader);
			g.RUBE.starPool = new ObjectPool(@"rube\star1.json", rubeImageLoader);
			g.partida.ragdoll = new RagdollObject();
			g.RUBE.ragdoll = RUBELoader.mergeData(g.world, @"rube\ragdoll2.json", rubeImageLoader, new Vector2(0, 1), g.partida.ragdoll);
			g.RUBE.ragdollBody = g.RUBE.ragdoll.getBodyByName("Torso");

			FarseerManager.initializeLevel();

			BloodManager.initialize();

			g.partida.isOnlineGame = isOnlineGame;

			g.level = new Level();
			g.level.initializeLevel(loadForMenu);

			Control.initialize();

			TextManager.clear();

			g.partida.maxHeight = 0;
			g.partida.nBombs = g.progress.getMaxBombs();
			g.partida.time = 0;
			g.partida.rawScore = 0;

			g.partida.freeFallMode = false;
			g.partida.ingameMenuStatus = IngameMenuStatus.StartTipMenu;
			g.partida.comboCount = 0;
			g.partida.nStars = 0;
			g.partida.nBombsExploded = 0;

			g.partida.countDownMode = false;
			g.partida.playerIsDown = false;

			if(isOnlineGame) {
				OnlineGame.initialize();
			}

			lastSecondHeight = new List<float>();

			return true;
		}

		public void restartLevel() {
		}

		private void updateTopHeight() {
			if(g.RUBE.ragdollBody == null)
				return;

			float ragdollHeight = g.RUBE.ragdollBody.Position.Y;
			if(ragdollHeight > g.partida.maxHeight)
				g.partida.maxHeight = ragdollHeight;

			LevelGeneration.update(g.RUBE.ragdollBody.Position.Y);
		}

		List<float> lastSecondHeight;

		private bool stoppedCharacter() {
			if(lastSecondHeight.Count() < 4)
				return false;

			float diff = 0;

			for(int i = 0; i < lastSecondHeight.Count() - 1; i++) {
				diff += Math.Abs(lastSecondHeight[i + 1] - lastSecondHeight[i]);
			}

			if(diff < 0.3f)
				return true;

			return false;
		}

		private void gameTopLogic() {
			int oldTime = (int)g.partida.time;
			g.partida.time += g.tordeNoTime.secondsThisFrame;

			updateTopHeight();

			bool oneSec = (oldTime != (int)g.partida.time) ? true : false;

			if(g.partida.nBombs > 0 || g.RUBE.ragdollBody.LinearVelocity.Y > 0.1f) {
				g.partida.timeOutOfBombs = 0;
			} else {
				g.partida.timeOutOfBombs += g.tordeNoTime.secondsThisFrame;
				if(g.partida.timeOutOfBombs > 2)
					g.partida.freeFallMode = true;
			}

			if(g.partida.freeFallMode && g.partida.ingameMenuStatus != IngameMenuStatus.EndLevelMenu && g.partida.ingameMenuStatus != IngameMenuStatus.OnlineWaitEnd) {
				if(oneSec && stoppedCharacter()) {
					g.partida.playerIsDown = true;

					if(g.partida.isOnlineGame) {
						g.partida.ingameMenuStatus = IngameMenuStatus.OnlineWaitEnd;
						IngameMenu.initializeOnlineWaitEnd();
					} else {
						g.partida.ingameMenuStatus = IngameMenuStatus.EndLevelMenu;
						g.progress.__currentExperience += (int)getScore();
						IngameMenu.initializeEndLevelMenu();
					}
				}
			}

			if(g.partida.isOnlineGame) {
				if(g.partida.countDownMode && g.partida.countDownTime <= 0) {
					g.partida.freeFallMode = true;
					g.partida.playerIsDown = true;
					g.partida.ingameMenuStatus = IngameMenuStatus.OnlineWaitEnd;
					IngameMenu.initializeOnlineWaitEnd();
				}
			}

			if(!g.partida.isOnlineGame) {
				if((int)getScore() > g.progress.bestScore) {
					g.progress.bestScore = (int)getScore();
				}

				if(g.partida.maxHeight > g.progress.bestHeight) {
					g.progress.bestHeight = g.partida.maxHeight;
				}
			}

			if(oneSec) {
				lastSecondHeight.Add(g.RUBE.ragdollBody.Position.Y);
				if(lastSecondHeight.Count() > 4) {
					lastSecondHeight.RemoveAt(0);
				}
			}

			if(g.stats.offlineGamesPlayed == 1 && g.partida.nBombsExploded < 4 && !g.partida.isOnlineGame
				&& g.RUBE.ragdollBody.LinearVelocity.Y < 0f)
			{
				g.partida.ingameMenuStatus = IngameMenuStatus.StartTipMenu;
			}
		}

		private void gameOnlineTopLogic() {
		}

		/**
		 *	Add a star onto the game state
		 */
		public void addNewStar() {
			g.partida.nStars++;

			if(g.partida.nStars % 4 == 0) {
				g.partida.nBombs++;
				if(g.partida.nBombs > g.progress.getMaxBombs())
					g.partida.nBombs = g.progress.getMaxBombs();
			}
		}

		private void handleBack() {
			if(g.partida.ingameMenuStatus == IngameMenuStatus.EndLevelMenu
				|| g.partida.ingameMenuStatus == IngameMenuStatus.OnlineEndLevelMenu)
			{
				return;
			}

			if(g.partida.ingameMenuStatus == IngameMenuStatus.None
				|| g.partida.ingameMenuStatus == IngameMenuStatus.StartTipMenu)
			{
				g.partida.ingameMenuStatus = IngameMenuStatus.PauseMenu;
				g.pauseMode = true;
				g.backPressed = false;
			} else {
				g.partida.ingameMenuStatus = IngameMenuStatus.None;
				g.pauseMode = false;
				g.backPressed = false;
			}
		}

		/**
		 *	Get current score
		 */
		public float getScore() {
			return g.partida.rawScore + g.partida.maxHeight;
		}

		public void update(TordeNoTime kgt) {
			if(g.backPressed) {
				Sound.playSfx(Sound.back);
				handleBack();
			}

			if(g.partida.ingameMenuStatus == IngameMenuStatus.None
				|| g.partida.ingameMenuStatus == IngameMenuStatus.StartTipMenu)
			{
				Control.update();
				FarseerManager.update();
				TextManager.update();

				gameTopLogic();
			}

			IngameMenu.update();

			if(g.partida.isOnlineGame) {
				OnlineGame.update();
			}
		}

		private static Matrix[] transforms = new Matrix[64];

		private static System.Text.StringBuilder debugWorkSB = new System.Text.StringBuilder(128);

		public void draw(TordeNoTime kgt) {
			g.GraphicsDevice.DepthStencilState = DepthStencilState.Default;
			g.GraphicsDevice.BlendState = BlendState.NonPremultiplied;
			g.GraphicsDevice.RasterizerState = RasterizerState.CullCounterClockwise;
			g.GraphicsDevice.SamplerStates[0] = SamplerState.LinearWrap;

			realRender();
		}

		/**
		 *	Render a horizontal height stick
		 */
		void renderHeightBar(int height) {
			if(height <= 0)
				return;
			Vector2 line = FarseerManager.worldToScreen(new Vector2(0, height));
			int lineThickness = (int)(g.metersToPixels * 0.25f);

			RectangleDrawer.draw(g.guiSpriteBatch,
				new Rectangle(0, (int)line.Y - lineThickness, g.guiWidth, lineThickness), Color.Blue);
			g.defaultFont.print(g.guiSpriteBatch, 16, (int)line.Y, string.Format("{0} m.", height));
		}

		public void printOnlineScore() {
			g.defaultFont.setScale(0.7f);

			OnlineGame.sortPlayerListByScore();

			for(int i = 0; i < g.playerList.Count(); i++) {
				int yPos = 118 + i * 32;

				// Background bar
				RectangleDrawer.draw(g.guiSpriteBatch, new Rectangle(0, yPos + 5, 260, 28), new Color(0, 0, 0, 192));

				int score = g.playerList[i].score;
				g.defaultFont.setDefaultColor(Color.White);
				if(g.playerList[i].isDown)
					g.defaultFont.setDefaultColor(Color.Red);
				if(g.playerList[i].id == g.anonymousUserId)
					g.defaultFont.setDefaultColor(Color.Yellow);

				g.defaultFont.print(g.guiSpriteBatch, 100, yPos, string.Format("{0}", score), PrintFlags.NoScale | PrintFlags.RightAlign | PrintFlags.VerticallyCentered);
				g.defaultFont.print(g.guiSpriteBatch, 120, yPos, g.playerList[i].name, PrintFlags.NoScale | PrintFlags.VerticallyCentered);
			}

			if(!g.partida.playerIsDown && g.partida.countDownMode) {
				g.defaultFont.print(g.guiSpriteBatch, g.guiWidth / 2, g.guiHeight - 180 - 40, "TIME LEFT", PrintFlags.Centered);

				float cdt = g.partida.countDownTime;
				if(cdt < 0)
					cdt = 0;

				g.defaultFont.print(g.guiSpriteBatch, g.guiWidth / 2, g.guiHeight - 180, string.Format("{0:0.0}", cdt), PrintFlags.Centered);
			}
		}

		/**
		 *	Print number of bombs and stars
		 */
		void drawScoreboards() {
			int sY = 88;
			// The font keeps the colour of the last print: TextManager's fading one.
			g.defaultFont.setDefaultColor(Color.White);

			if(!g.partida.isOnlineGame) {
				g.defaultFont.setScale(0.7f);
				g.defaultFont.print(g.guiSpriteBatch, 32, sY, g.t("SCORE") + ": " + (int)getScore(), PrintFlags.Scale);
			} else {
				printOnlineScore();
			}

			// Draw bombs
			Rectangle bmrect = ObjectsGfx.bomb;
			Rectangle bombr = new Rectangle(g.guiWidth - 90, 80, (int)(bmrect.Width * 0.5f), (int)(bmrect.Height * 0.5f));
			g.guiSpriteBatch.Draw(ObjectsGfx.tex, bombr, bmrect, Color.White);
			int bombCx = bombr.X + bombr.Width / 2;
			g.defaultFont.setScale(0.9f);
			g.defaultFont.print(g.guiSpriteBatch, bombCx, 117, string.Format("{0}", g.partida.nBombs),
				PrintFlags.Centered | PrintFlags.Scale);

			for(int i = 0; i < g.partida.nStars % 4; i++) {
				Rectangle r = new Rectangle(g.guiWidth - 120, i * 34 + 80, 40, 40);
				g.guiSpriteBatch.Draw(ObjectsGfx.tex, r, ObjectsGfx.star1, Color.White);
			}

			if(g.partida.ingameMenuStatus == IngameMenuStatus.None && g.partida.freeFallMode) {
				g.defaultFont.setScale(1.2f);
				g.defaultFont.withMaxWidth(g.guiWidth).print(g.guiSpriteBatch, g.guiWidth / 2, 220, "FREE FALL!",
					PrintFlags.Centered | PrintFlags.Scale);
			}
		}

		private void realRender() {
			g.GraphicsDevice.Clear(Color.Gray);

			FarseerManager.decideScreenPosition();

			GTools.beginGuiSpriteBatch(SpriteSortMode.Deferred, BlendState.AlphaBlend);

			// Render height lines
			if(g.RUBE.ragdollBody != null) {
				int alignedHeight = (int)g.RUBE.ragdollBody.Position.Y;
				alignedHeight -= alignedHeight % 10;
				renderHeightBar(alignedHeight);
				renderHeightBar(alignedHeight + 10);
			}

			FarseerManager.draw();

			g.guiSpriteBatch.End();

			GTools.beginGuiSpriteBatch(SpriteSortMode.Deferred, null);
			TextManager.draw();
			// Scoreboard&stuff
			drawScoreboards();
			IngameMenu.draw();

			g.guiSpriteBatch.End();
		}
		
	}
}
