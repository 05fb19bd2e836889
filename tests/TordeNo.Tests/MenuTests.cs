/*
 * Drives the menus by tapping their GUI positions, and checks the settings, progress, stats and
 * dialogs that result. The constructor swaps g.cfg, g.progress and g.stats for new objects that
 * keep only the two player ids, and clears askedToRateUsThisSession. Dispose puts the game's own
 * objects back. tap retries a tap until its condition holds, and tapForDialog waits for a new
 * entry in AlertDialog.shown. levelUpAfterRound plays up to the end-level menu with a chosen
 * amount of experience and taps through it. Several tests read private fields by reflection, so
 * they depend on those field names.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Android.App;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Media;
using TordeNo.Menu;
using TordeNo.Networking;
using Xunit;

namespace TordeNo.Tests
{
	/// <summary>
	/// The menus, tapped at their buttons (GUI positions as drawn); dialogs answered as the user
	/// would. Each test runs on fresh settings (same player ids), progress and stats, and the
	/// game's own are put back afterwards.
	/// </summary>
	public class MenuTests : IDisposable
	{
		GameConfig cfg;
		GameProgress progress;
		Stats stats;

		public MenuTests()
		{
			App.mainMenu();
			App.run(() =>
			{
				cfg = g.cfg; progress = g.progress; stats = g.stats;
				// Only the two ids carry over; every other setting starts at GameConfig's
				// defaults.
				g.cfg = new GameConfig { anonymousUserId = cfg.anonymousUserId, onlineID = cfg.onlineID }; g.progress = new GameProgress(); g.stats = new Stats();
				// Without this, an earlier test could have used up the session's one rate-us
				// offer.
				g.askedToRateUsThisSession = false;
			});
		}

		public void Dispose()
		{
			App.run(() => { g.cfg = cfg; g.progress = progress; g.stats = stats; });
			App.mainMenu();
		}

		static void tap(int x, int y, Func<bool> done)
		{
			// App.tap taps at most five times and fails if done never becomes true.
			App.tap(() => new Vector2(x, y), done);
		}

		static bool on<T>()
		{
			return g.menuManager.getCurrentMenu() is T;
		}

		static AlertDialog tapForDialog(int x, int y)
		{
			// The count is taken before the tap, so a dialog from earlier isn't taken for the new
			// one.
			int n = App.run(() => AlertDialog.shown.Count);
			tap(x, y, () => AlertDialog.shown.Count > n);
			return App.run(() => AlertDialog.shown.Last());
		}

		static void answer(AlertDialog dialog, bool yes)
		{
			dialog.click(yes);
			// Three frames let the game act on the answer before the test checks it.
			App.frames(3);
		}

		/// <summary>
		/// PLAY, then the round ends with the experience given; LEVEL UP is tapped.
		/// </summary>
		static void levelUpAfterRound(int experience)
		{
			tap(240, 315, () => g.status == FSMStatus.FSM_PLAYING);
			App.run(() =>
			{
				// Experience is set directly, and the end-level menu opened as at the end of a
				// round.
				g.progress.__currentExperience = experience;
				g.partida.ingameMenuStatus = IngameMenuStatus.EndLevelMenu;
				IngameMenu.initializeEndLevelMenu();
			});
			App.frames(2);
			// The LEVEL UP button; the tap counts as done once the game is back in menu status.
			tap(240, 665, () => g.status == FSMStatus.FSM_MENU);
		}

		[Fact]
		public void helpShowsItsPageAndContinueReturns()
		{
			tap(240, 385, on<MenuHelp>);
			tap(240, 755, on<MenuMain>);
		}

		[Fact]
		public void optionsCycleToggleResetNameAndAreSaved()
		{
			App.run(() => g.cfg.playerName = "BOB");
			tap(240, 455, on<MenuOptions>);
			// Music cycles through its settings: 3 sets the volume to 0.75 (checked to two
			// decimals), and the next tap wraps to 0 and silence.
			tap(240, 375, () => g.cfg.musicSetting == 3);
			Assert.Equal(0.75f, App.run(() => MediaPlayer.Volume), 2);
			tap(240, 375, () => g.cfg.musicSetting == 0);
			Assert.Equal(0f, App.run(() => MediaPlayer.Volume));
			tap(240, 455, () => g.cfg.soundSetting == 3);
			tap(240, 515, () => !g.cfg.blood);
			tap(240, 575, () => !g.cfg.dohs);
			// Resetting the name clears it, and after two frames the option is gone from the menu.
			tap(240, 635, () => g.cfg.playerName == null);
			App.frames(2);
			Assert.False(App.run(() => Snippets.MenuGenerator.optionExists("resetName")));
			tap(240, 755, on<MenuMain>);

			// Saves, wipes cfg and loads again, so the check below reads values from storage.
			App.run(() => { g.mainFSM.saveGameStatus(); g.cfg = new GameConfig(); GameStorage.loadData(); });
			Assert.Equal("0 3 False False", App.run(() => $"{g.cfg.musicSetting} {g.cfg.soundSetting} {g.cfg.blood} {g.cfg.dohs}"));
		}

		static int hidden(Type type, string name)
		{
			// Reads a private static int by name, which throws if the field is renamed.
			return App.run(() => (int)type.GetField(name, BindingFlags.NonPublic | BindingFlags.Static).GetValue(null));
		}

		[Fact]
		public void noBloodAndNoGroansInPlayWhenOff()
		{
			App.run(() => { g.cfg.blood = false; g.cfg.dohs = false; });
			tap(240, 315, () => g.status == FSMStatus.FSM_PLAYING);
			int particles = hidden(typeof(BloodManager), "maxUsedParticle"), groan = hidden(typeof(Sound), "lastDohTime");
			// Both calls are made with blood and groans off, the groan at a time 5000 past the
			// last one recorded. Unchanged counters show that nothing was produced.
			App.run(() => { BloodManager.generateBlood(g.RUBE.ragdollBody.Position, Vector2.Zero, 20); Sound.playDoh(groan + 5000, 1); });
			Assert.Equal(particles, hidden(typeof(BloodManager), "maxUsedParticle"));
			Assert.Equal(groan, hidden(typeof(Sound), "lastDohTime"));
		}

		[Fact]
		public void levelUpAsksRaisesOnYesKeepsOnNoAndLeaves()
		{
			levelUpAfterRound(2000);
			Assert.True(App.run(on<MenuLevelUp>));
			// 240,440 is the MAGNET attribute, which is attributeLevel[1].
			AlertDialog question = tapForDialog(240, 440);
			Assert.Equal("Do you want to level up 'MAGNET'?", question.message);
			answer(question, false);
			Assert.Equal(0, App.run(() => g.progress.attributeLevel[1]));
			answer(tapForDialog(240, 440), true);
			Assert.Equal(1, App.run(() => g.progress.attributeLevel[1]));
			// Once the level is raised, the game leaves for the main menu on its own.
			App.frames(3);
			Assert.True(App.run(on<MenuMain>));
		}

		[Fact]
		public void theEndLevelBarOfEachLevelRunsFromItsThresholdToTheNext()
		{
			for (int level = 0; level <= 32; level++)
			{
				// The thresholds of each level from 0 to 32: the lower one is that level and the
				// upper one the next, capped at 32.
				ExperienceManager.getInfoForLevel(level, out int min, out int max);
				Assert.Equal(level, ExperienceManager.getCurrentLevel(min));
				Assert.Equal(Math.Min(level + 1, 32), ExperienceManager.getCurrentLevel(max));
			}
		}

		class CountedMenu : Snippets.GenericMenu
		{
			public static int activations;
			public override void Initialize() { }
			public override void Draw(Snippets.TordeNoTime gameTime) { }
			public override void OnActivated(bool activatedWithBackButton) { activations++; base.OnActivated(activatedWithBackButton); }
		}

		[Fact]
		public void backOffTheOnlyMenuOrAnEmptyStackOpensTheMainMenuOnce()
		{
			// A manager of its own whose main menu type is CountedMenu, so the test leaves the
			// game's menus alone.
			Snippets.GenericMenuManager menus = new Snippets.GenericMenuManager(typeof(CountedMenu));
			App.run(() =>
			{
				menus.addMenu(new CountedMenu());
				CountedMenu.activations = 0;
				// Back from the only menu opens the main menu type once.
				Assert.True(menus.back());
				Assert.Equal(1, CountedMenu.activations);
				menus.clear();
				// On an empty stack, back also opens a CountedMenu.
				Assert.True(menus.back());
				Assert.IsType<CountedMenu>(menus.getCurrentMenu());
			});
		}

		[Fact]
		public void aSkillAtEightIsAlreadyAtItsMaximum()
		{
			App.run(() => g.progress.attributeLevel[0] = 8);
			// 62000 experience gives a level up, even with this attribute at 8.
			levelUpAfterRound(62000);
			AlertDialog message = tapForDialog(240, 300);
			Assert.Equal("This attribute is already at its maximum", message.message);
			// A plain message: no negative button, and the level stays at 8.
			Assert.Null(message.negativeText);
			Assert.Equal(8, App.run(() => g.progress.attributeLevel[0]));
		}

		[Fact]
		public void skillsActInPlay()
		{
			App.run(() => { g.progress.attributeLevel[3] = 2; g.progress.attributeLevel[2] = 8; });
			tap(240, 315, () => g.status == FSMStatus.FSM_PLAYING);
			// With attributeLevel[3] at 2, a round starts with 12 bombs.
			Assert.Equal(12, App.run(() => g.partida.nBombs));
			// Clears the body's velocity, sets off a bomb one unit from it and returns the speed
			// it gets, so only the attribute level differs between calls.
			Func<int, float> kick = (level) => App.run(() =>
			{
				g.progress.attributeLevel[0] = level;
				g.RUBE.ragdollBody.LinearVelocity = Vector2.Zero;
				FarseerManager.manBomberExplosion(g.RUBE.ragdollBody.Position - new Vector2(0, 1));
				return g.RUBE.ragdollBody.LinearVelocity.Length();
			});
			// Level 8 kicks 1.5 times as hard as level 0, to two decimals.
			Assert.Equal(1.5f, kick(8) / kick(0), 2);
		}

		[Fact]
		public void rateUsAfterALevelUpOpensTheStoreAndGivesExperience()
		{
			// With one offline game played, rate-us is offered after the level-up round.
			App.run(() => g.stats.offlineGamesPlayed = 1);
			levelUpAfterRound(2000);
			Assert.True(App.run(on<MenuRateUs>));
			// URLs are counted first, so exactly one new URL must be opened by this tap.
			int opened = AndroidHost.opened.Count;
			tap(240, 585, () => g.cfg.ratedUs);
			Assert.Equal("market://details?id=" + g.androidPackageName, AndroidHost.opened.Skip(opened).Single());
			// Rating raised experience from the 2000 set to 12000.
			Assert.Equal(12000, App.run(() => ExperienceManager.getExp()));
			App.frames(3);
			Assert.True(App.run(on<MenuLevelUp>));
		}

		[Fact]
		public void rateUsLaterClosesAndNeverAgainStopsTheOffers()
		{
			App.run(() => g.stats.offlineGamesPlayed = 1);
			levelUpAfterRound(2000);
			// Later closes to the level-up menu and sets neither flag.
			tap(240, 665, on<MenuLevelUp>);
			Assert.False(App.run(() => g.cfg.ratedUs || g.cfg.noMoreRatings));

			// Clears the session flag so rate-us may be offered again.
			App.run(() => { g.askedToRateUsThisSession = false; g.mainFSM.initMainMenu(false); });
			levelUpAfterRound(2000);
			tap(240, 745, () => g.cfg.noMoreRatings);
			App.run(() => { g.askedToRateUsThisSession = false; g.mainFSM.initMainMenu(false); });
			levelUpAfterRound(2000);
			// With noMoreRatings set, the round leads straight to level up.
			Assert.True(App.run(on<MenuLevelUp>));
		}

		static string typed()
		{
			// The private currentName of the MenuEnterName on screen.
			return App.run(() => (string)typeof(MenuEnterName).GetField("currentName", BindingFlags.NonPublic | BindingFlags.Instance)
				.GetValue(g.menuManager.getCurrentMenu()));
		}

		static void type(int x, int y)
		{
			string before = typed();
			// Taps up to five times, until the text changes. It asserts nothing, so a key that is
			// refused just uses up the five tries.
			for (int i = 0; i < 5 && typed() == before; i++)
				App.tap(x, y);
		}

		[Fact]
		public void enterNameTypesUpToTenDeletesAndOkStores()
		{
			tap(240, 525, on<MenuEnterName>);
			for (int i = 0; i < 10; i++)
				type(72, 505);
			// An eleventh key is refused: the name stays at ten characters.
			type(120, 505);
			Assert.Equal("2222222222", typed());
			// The first tap deletes the last 2; the second types A.
			type(456, 645);
			type(24, 645);
			// OK stores the name and returns to the multiplayer menu.
			tap(120, 433, on<MenuMultiplayer>);
			Assert.Equal("222222222A", App.run(() => g.cfg.playerName));
		}

		[Fact]
		public void enterNameReturnStoresAndCancelDrops()
		{
			tap(240, 525, on<MenuEnterName>);
			type(24, 575);
			// Return also stores the name.
			tap(408, 715, on<MenuMultiplayer>);
			Assert.Equal("Q", App.run(() => g.cfg.playerName));

			App.run(() => { g.cfg.playerName = null; g.menuManager.addMenu(new MenuEnterName()); });
			type(24, 575);
			// Cancel leaves playerName null.
			tap(360, 433, on<MenuMultiplayer>);
			Assert.Null(App.run(() => g.cfg.playerName));
		}

		[Fact]
		public void serverMessagesShowAsDialogs()
		{
			int n = App.run(() => AlertDialog.shown.Count);
			App.run(() => NetSend.setOnlineName("BOB"));
			// The name change gets its answer later, hence the wait for a new dialog.
			App.waitUntil(() => App.run(() => AlertDialog.shown.Count > n));
			Assert.Equal("Name changed", App.run(() => AlertDialog.shown.Last().message));

			MemoryStream reply = new MemoryStream();
			new Snippets.KMLWriter(reply).writeProperty("msg", "Hello from the bears");
			// A hello reply holding only a msg property is passed to the private processHello,
			// which shows the message as a dialog.
			App.run(() => typeof(NetTools).GetMethod("processHello", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { reply.ToArray() }));
			Assert.Equal("Hello from the bears", App.run(() => AlertDialog.shown.Last().message));
		}
	}
}
