using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Snippets;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input.Touch;

namespace TordeNo
{
	//Finite State Machine
	//Manages state transitions and update/draw methods to execute at any given moment
	public class MainFSM
	{
		/// <summary>
		/// Created when FSM_LOAD_P1 runs and stepped once per Draw call while the status is
		/// FSM_LOAD_P2, so it must exist before that state is entered.
		/// </summary>
		private Coroutine<bool> loadingCoroutine;

		//Percentage of data loaded, used for the "L O A D I N G" screen
		int percentageLoaded = 0;
		/// <summary>
		/// Counts how many times the main menu asked for an interstitial; OnExiting resets it to
		/// zero.
		/// </summary>
		private int mainMenuInitializations = 0;

		//Delegate for receiving notifications
		public delegate void ExitFunction();
		//External exit function, just need to call this method to close the application
		public ExitFunction Exit;
		/// <summary>
		/// Publishes this instance through g.mainFSM so static helpers such as the activity exit
		/// path can reach the state machine.
		/// </summary>
		public MainFSM(ExitFunction exitFunction)
		{
			Exit = exitFunction;
			g.mainFSM = this;

		}

		//Initializes current gesture settings
		public void Initialize()
		{
			TouchPanel.EnabledGestures = GestureType.Tap | GestureType.Hold | GestureType.HorizontalDrag | GestureType.Pinch;
		}

		//Loads references to all the needed resources for our game
		public void LoadContent()
		{
			g.guiSpriteBatch = new SpriteBatch(g.GraphicsDevice);

			g.screenWidth = g.GraphicsDevice.PresentationParameters.BackBufferWidth;
			g.screenHeight = g.GraphicsDevice.PresentationParameters.BackBufferHeight;
			
			// The GUI is always laid out on a fixed 480x800 portrait canvas, whatever the back
			// buffer size.
			g.guiWidth = 480;
			g.guiHeight = 800;
		}

		//Increases/decreases the global game playing time
		void handleTimeCounter(TordeNoTime kgt)
		{
			// Truncates to whole milliseconds per frame, so at 60 fps each frame adds 16 rather
			// than 16.67.
			g.stats.milisPlayed += (int)(kgt.secondsThisFrame * 1000);
		}

		/// <summary>
		/// Create the menu, make active the FSM_MENU to process the next frame
		/// </summary>
		public void initMainMenu(bool allowInterstitial = true)
		{
			// Clearing first guarantees MenuMain is the only menu on the stack after re-entering
			// the menu.
			g.menuManager.clear();
			g.menuManager.addMenu(new Menu.MenuMain());

			g.status = FSMStatus.FSM_MENU;
			
			// Update re-opens the menu with the default argument when the menu stack empties, so
			// that path also asks for an interstitial.
			if (allowInterstitial)
				showInitialInterstitial();
			
		}
		void showInitialInterstitial()
		{
			mainMenuInitializations ++;
			// A purchase of no-adverts suppresses the interstitial even when an ad manager exists.
			if (!g.cfg.noAdvertsPurchased)
			{
				if (g.intAdManager != null)
				{
					g.intAdManager.maybeDisplayAd();
				}
			}
		}
		/// <summary>
		/// Initializes the match and makes FSM_PLAYING active to process the next frame
		/// </summary>
		public void initPlay()
		{
			// Forces a collection before the match starts so garbage from the menu is not
			// collected mid-game.
			GC.Collect();

			g.status = FSMStatus.FSM_PLAYING;
		}

		public void initPlayTombstone()
		{
		}

		void genericChecker()
		{
		}
		
		/// <summary>
		/// Greets the server, sets up the adverts and opens the main menu once loading is over
		/// </summary>
		private void endLoadingStartMenu()
		{

			// The greeting is queued before the adverts are configured and before the menu becomes
			// active.
			TordeNo.Networking.NetSend.hello();
			if (g.dorrarenAdvertManager != null)
				g.dorrarenAdvertManager.setAdvertConfiguration(g.cfg.adCfg.getAdvertString(), SetAdConf.Delayed);
			initMainMenu();
		}

		//Main update
		public void Update(TordeNoTime kgt)
		{
			// Uses the time stored by the previous Draw call, not the kgt argument, so Update
			// always lags one frame behind Draw.
			handleTimeCounter(g.tordeNoTime);
			GestureManager.Update(g.tordeNoTime, g.coordConv);
			Networking.NetTools.processInmenuMessages();
			TrackerManager.update(false);
			if (GamePad.GetState(PlayerIndex.One).Buttons.Back == ButtonState.Pressed)
			{
				g.backPressed = true;
			}
			if (g.ownAdsControl != null)
			{
				g.ownAdsControl.Update(g.tordeNoTime);
			}
			else
			{
				// Adverts are not updated during any loading state, because their configuration is
				// only set in endLoadingStartMenu.
				if (g.status != FSMStatus.FSM_INITIALIZE && g.status != FSMStatus.FSM_LOAD_P1 && g.status != FSMStatus.FSM_LOAD_P2 && g.status != FSMStatus.FSM_LOAD_END)
				{
					if (g.dorrarenAdvertManager != null)
					{
						g.dorrarenAdvertManager.update(g.tordeNoTime, g.cfg.noAdvertsPurchased);
					}
					if (g.intAdManager != null)
					{
						g.intAdManager.update(g.tordeNoTime, g.cfg.noAdvertsPurchased);
					}
				}
				// Room messages are processed in every state, including loading.
				if (g.room != null)
					g.room.update(g.tordeNoTime.secondsThisFrame);
				switch (g.status)
				{
					case FSMStatus.FSM_INITIALIZE:

						percentageLoaded = 0;
						Initialization.initialize();
						// Each loading step advances the status itself, so every state runs once
						// and hands over on the next frame.
						g.status = FSMStatus.FSM_LOAD_P1;
						break;
					case FSMStatus.FSM_LOAD_P1:
						Initialization.loadP1();
						// Only the coroutine is created here; its steps are executed from Draw,
						// one per frame.
						loadingCoroutine = new Coroutine<bool>(ThreadLoading.secondLoadObject());

						g.status = FSMStatus.FSM_LOAD_P2;
						break;
					case FSMStatus.FSM_LOAD_END:
						endLoadingStartMenu();
						break;
					case FSMStatus.FSM_MENU:
						genericChecker();
						g.menuManager.Update(g.tordeNoTime);

						// If the last menu closes itself, a fresh main menu is built on the next
						// frame instead of leaving nothing to draw.
						if (g.menuManager.getCurrentMenu() == null)
							initMainMenu();

						break;
					case FSMStatus.FSM_PLAYING:
						

						Profiler.startStopwatch(1);
						g.game.update(g.tordeNoTime);
						Profiler.stopStopwatch(1);
					
					break;
					default:
						break;

				}
			}
		}

		void drawLoadingScreen()
		{
			const int width = 340;
			GTools.beginGuiSpriteBatch(SpriteSortMode.Deferred);
			Menu.MenuMain.drawBackground(false);
			g.defaultFont.print(g.guiSpriteBatch, g.guiWidth / 2, g.guiHeight / 2 - 20, "LOADING", PrintFlags.Centered);
			Rectangle r = new Rectangle(g.guiWidth / 2 - width / 2, g.guiHeight / 2 + 40, width, 32);
			RectangleDrawer.draw(g.guiSpriteBatch, r, Color.Red);

			// The bar fills after five coroutine steps; for example at percentageLoaded 2 its
			// width is 340*2/5 = 136. Past five steps it overflows the red track.
			r.Width = width * percentageLoaded / 5;
			RectangleDrawer.draw(g.guiSpriteBatch, r, Color.Green);
			g.guiSpriteBatch.End();
		}

		/// <summary>
		/// Main draw, executed after the update has been processed
		/// </summary>

		public void Draw(TordeNoTime kgt)
		{
			bool dontDrawBackground = false;
			// Draw stores the frame time that the next Update reads, so Draw must keep setting it.
			g.tordeNoTime = kgt;
			g.nFrames ++;

			if (g.ownAdsControl != null)
			{
				g.ownAdsControl.Draw(g.tordeNoTime);
			}
			else
			{
				var adRequiresBlackscreen = g.intAdManager?.adDisplayRequiresBlackScreen();
				// The nullable comparison makes a missing interstitial manager count as false.
				if (adRequiresBlackscreen == true)
				{
					g.GraphicsDevice.Clear(Color.Black);
					return;
				}
				else
				{
					if (!dontDrawBackground)
					{
						switch (g.status)
						{
							case FSMStatus.FSM_LOAD_P1:
								drawLoadingScreen();
								break;
							case FSMStatus.FSM_LOAD_P2:
								// Loading advances here in Draw so the loading screen is redrawn
								// between steps; executeStep returns false once the coroutine has
								// finished.
								var terminado = !loadingCoroutine.executeStep();
								percentageLoaded++;

								if (terminado)
									g.status = FSMStatus.FSM_LOAD_END;
								drawLoadingScreen();
								break;
							case FSMStatus.FSM_LOAD_END:
								drawLoadingScreen();
								break;
							case FSMStatus.FSM_MENU:
								{
									g.GraphicsDevice.Clear(new Microsoft.Xna.Framework.Color(0, 0, 0));
									GTools.beginGuiSpriteBatch(SpriteSortMode.Deferred);
									g.menuManager.Draw(g.tordeNoTime);

									g.guiSpriteBatch.End();
									break;
								}
							case FSMStatus.FSM_PLAYING:
								{
									Profiler.startStopwatch(0);
									g.game.draw(g.tordeNoTime);
									Profiler.stopStopwatch(0, true);
									break;
								}
							default:
								break;
						}


					}
				}
				// Adverts are drawn over whatever the current state drew, so this must stay last.
				renderAdverts();
				

			}

		}
		
		void renderAdverts()
		{
			// Paints a grey band over the top 80 GUI units, converted to screen pixels, as a
			// backdrop for the banner.
			if (!g.cfg.noAdvertsPurchased)
			{
				g.spriteBatch.Begin();
				Vector2 endPoint = GTools.guiToScreen(new Vector2(480, 80));
				RectangleDrawer.draw(g.spriteBatch, new Rectangle(0, 0, (int)endPoint.X, (int)endPoint.Y), new Color(64, 64, 64));
				g.spriteBatch.End();
			}
			if (!g.cfg.noAdvertsPurchased)
			{
				// In the menu and in play this black rectangle is given in raw pixels, not GUI
				// units, so its size depends on the screen resolution.
				if (g.status == FSMStatus.FSM_MENU || g.status == FSMStatus.FSM_PLAYING)
				{
					g.spriteBatch.Begin();
					RectangleDrawer.draw(g.spriteBatch, new Rectangle(0, 0, 480, 80), Color.Black);
					g.spriteBatch.End();
				}
			}
			if (g.dorrarenAdvertManager != null)
			{
				GTools.beginGuiSpriteBatch(SpriteSortMode.Deferred);
				g.dorrarenAdvertManager.draw(g.tordeNoTime, g.cfg.noAdvertsPurchased);
				g.guiSpriteBatch.End();

			}
		}
		
		//Android - activated, called when using the device buttons to go back to the game
		public void OnActivated()
		{
			g.gameIsDeactivated = false;
			Networking.NetThread.restartIfNotRunning();
			
		}
		//Android - device, called when using the device buttons to minimize the application
		public void OnDeactivated()
		{
			// Only an unpaused match is switched to the pause menu, so an open in-game menu is
			// kept as it is.
			if (g.status == FSMStatus.FSM_PLAYING && g.partida.ingameMenuStatus == IngameMenuStatus.None)
			{
				g.partida.ingameMenuStatus = IngameMenuStatus.PauseMenu;
				g.pauseMode = true;
			}
			// Progress is saved on every deactivation, whatever the state.
			saveGameStatus();
			g.gameIsDeactivated = true;

		}

		public void saveGameStatus()
		{
			if (g.status == FSMStatus.FSM_PLAYING)
			{
				g.pauseMode = true;
			}
			// Game data is written before the network thread data.
			GameStorage.saveData();
			GameStorage.saveNetworkThreadData();
		}
		
		//Android - exiting, called when invoked finish on MainActivity
		public void OnExiting()
		{
			saveGameStatus();
			g.exitMode = true;
			mainMenuInitializations = 0;
		}

		//Android - recreate/execute when window size gets changed or variations to the resolution happens
		//Also once with the "main" resolution at the beginning of the game, hence the first time needs to be discarted
		//(Would never work before the content was initialized)
		public void OnDeviceReset()
		{
			// The rectangle texture is rebuilt because device resources are lost on reset.
			RectangleDrawer.createTexture(g.GraphicsDevice);
			switch (g.status)
			{
				case FSMStatus.FSM_MENU:
					break;
				case FSMStatus.FSM_PLAYING:
					break;
				default:
					break;
			}
			GC.Collect();
		}

		//Returns debug information about the platform, used for crash messages 
		public static string getCrashAppString()
		{
			return "st " + g.status;
		}

		public static string getTotalTimePlayed()
		{
			// Whole minutes, rounded down; 119999 ms gives "1 min.".
			return "" + g.stats.milisPlayed / 60000 + " min.";
		}

		
	}
}
