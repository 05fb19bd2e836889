/*
 * Tests the game's adverts (the advert configuration parser, the banner, and interstitials from
 * house ads and AdMob) by driving the running game through App on its own thread. The constructor
 * keeps the game's interstitial manager and exit function and puts a counter in place of the exit.
 * Dispose restores both and clears the house-ad overlay, the purchase flag and the house-ad
 * configuration. interstitials installs a new manager and waits until it has an ad. The tests then
 * read the black-screen flag, the overlay in g.ownAdsControl, the URLs the host opened and the
 * exit count.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Android.App;
using Android.Gms.Ads;
using Microsoft.Xna.Framework.Graphics;
using Snippets;
using Xunit;

namespace TordeNo.Tests
{
	/// <summary>
	/// Each test gets an interstitial manager of its own, set up as Initialization does, and the
	/// game's exit replaced by a counter; both are put back afterwards.
	/// </summary>
	public class AdTests : IDisposable
	{
		/// <summary>
		/// The manager in place before the test, which Dispose puts back.
		/// </summary>
		IntAdManager original;
		MainFSM.ExitFunction exit;
		/// <summary>
		/// Counts calls of the replacement exit, so a test can tell that the game would have left
		/// without ending the test run.
		/// </summary>
		int exits;

		public AdTests()
		{
			// Starts the game on first use and returns it to a fresh main menu, so each test
			// begins on the same screen.
			App.mainMenu();
			App.run(() =>
			{
				original = g.intAdManager;
				exit = g.mainFSM.Exit;
				g.mainFSM.Exit = () => exits++;
			});
		}

		public void Dispose()
		{
			App.run(() =>
			{
				g.intAdManager = original;
				g.mainFSM.Exit = exit;
				// Closes any house ad still shown and drops the test's house-ad entry, then
				// reloads with the same arguments interstitials uses so the next test starts
				// without it.
				g.ownAdsControl = null;
				g.cfg.noAdvertsPurchased = false;
				g.ownAds.setConfigurationString(null);
				g.ownAds.reloadOwnAdInformation(10, "PT");
			});
		}

		/// <summary>
		/// House ads first, then AdMob's; with houseAd one house ad whose image is already stored.
		/// </summary>
		static void interstitials(bool houseAd)
		{
			App.run(() =>
			{
				if (houseAd)
				{
					MemoryStream png = new MemoryStream();
					// A 2x2 PNG is saved locally under the file name that the configured URL ends
					// in.
					new Texture2D(g.GraphicsDevice, 2, 2).SaveAsPng(png, 2, 2);
					FileIO.writeLocalFile("testAd.png", png);
					g.ownAds.setConfigurationString("20;http://online.game-server.example/files/testAd.png;com.example.other;0");
				}
				g.ownAds.reloadOwnAdInformation(10, "PT");
				// Built on g.cfg.intAdCfg by reference, so its state lives in the game's
				// configuration.
				IntAdManager m = new IntAdManager(ref g.cfg.intAdCfg);
				m.registerAdvertType(new OwnAdsIntManager());
				// Also kept in the static admob field, which admobUnit reads.
				m.registerAdvertType(admob = new AdmobIntManager("unit"));
				m.setTimeBetweenAds(3);
				// "o" before "g": a stored house ad is offered first and AdMob's interstitial
				// after it.
				m.setAdvertConfiguration("{intOrder}o,g\n");
				g.intAdManager = m;
			});
			// Polls from the test thread, with each check run on the game thread, until an ad is
			// ready or App.waitUntil's 20 seconds run out.
			App.waitUntil(() => App.run(() => g.intAdManager.isAdAvailable()));
		}

		static AdmobIntManager admob;

		static string admobUnit()
		{
			// Reads the private interstitial field by reflection to get the unit id of the ad the
			// manager currently holds.
			return App.run(() => ((InterstitialAd)typeof(AdmobIntManager).GetField("interstitial", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(admob)).AdUnitId);
		}

		static bool blackScreen()
		{
			// Tests take this flag as the sign that an interstitial is covering the screen.
			return App.run(() => g.intAdManager.adDisplayRequiresBlackScreen());
		}

		static AdView banner()
		{
			// Returns the first AdView among the layout's children, or null when there is none.
			return App.run(() => Enumerable.Range(0, g.activity.getLayout().ChildCount).Select(g.activity.getLayout().GetChildAt).OfType<AdView>().FirstOrDefault());
		}

		[Fact]
		public void anAdvertConfigurationIsTakenOnlyWhenItParses()
		{
			AdvertManagerConfiguration c = new AdvertManagerConfiguration();
			// The default is returned until a string that parses has been set.
			c.setDefaultAdvertString("{intOrder}g,g\n");
			Assert.Equal("{intOrder}g,g\n", c.getAdvertString());
			Assert.True(c.setAdvertString("{intOrder}o,g\n{intg}unit\n"));
			// Neither an empty string nor one without braces is accepted, and the string set
			// before is kept.
			Assert.False(c.setAdvertString(""));
			Assert.False(c.setAdvertString("intOrder=o"));
			Assert.Equal("{intOrder}o,g\n{intg}unit\n", c.getAdvertString());
		}

		[Fact]
		public void theConfiguredBannerIsAnAdViewShownOverTheGame()
		{
			App.run(() => g.dorrarenAdvertManager.setAdvertConfiguration("{order}g\n"));
			App.frames(2);
			Assert.True(banner().IsShown);
		}

		[Fact]
		public void theMainMenuShowsAnInterstitialAtMostOncePerTimeBetweenAdsOnABlackScreen()
		{
			// No house ad: AdMob's, next in the order, is shown.
			interstitials(false);
			App.run(() => g.mainFSM.initMainMenu());
			Assert.True(blackScreen());
			// Closed, the game goes on and fetches another, with the unit id configured meanwhile.
			App.run(() => g.intAdManager.setAdvertConfiguration("{intg}configured\n"));
			App.waitUntil(() => !blackScreen() && App.run(() => g.intAdManager.isAdAvailable()));
			Assert.Equal("configured", admobUnit());
			App.run(() => g.mainFSM.initMainMenu());
			// A second main menu this soon falls within the time between ads, so no interstitial
			// is shown.
			Assert.False(blackScreen());
		}

		[Fact]
		public void backOnTheMainMenuShowsAnAvailableInterstitialInsteadOfExiting()
		{
			interstitials(false);
			// On the main menu, back leaves the game when no interstitial is available, as the
			// last test shows.
			App.run(() => g.backPressed = true);
			App.frames(2);
			Assert.True(blackScreen());
			Assert.Equal(0, exits);
		}

		[Fact]
		public void aHouseAdOpensItsGameOrTheMakersGamesAndClosesOrExits()
		{
			interstitials(true);
			App.run(() => g.mainFSM.initMainMenu());
			Assert.IsType<OwnAdsRenderer>(App.run(() => g.ownAdsControl));
			// This point opens the ad's own game and closes the overlay.
			App.tap(240, 585);
			Assert.Null(App.run(() => g.ownAdsControl));
			Assert.Contains("market://details?id=com.example.other", App.run(() => AndroidHost.opened.ToList()));

			// Called with false, the overlay only closes; with true, as below, closing also calls
			// the exit.
			App.run(() => OwnAdsRenderer.startDisplayAd(g.ownAds.getNextAd(), false));
			App.frames(2);
			// This point opens a search for the maker's games and leaves the overlay open; 735
			// closes it.
			App.tap(240, 660);
			Assert.NotNull(App.run(() => g.ownAdsControl));
			Assert.Contains(App.run(() => AndroidHost.opened.ToList()), u => u.StartsWith("market://search?q="));
			App.tap(240, 735);
			Assert.Null(App.run(() => g.ownAdsControl));

			App.run(() => OwnAdsRenderer.startDisplayAd(g.ownAds.getNextAd(), true));
			App.frames(2);
			App.tap(240, 735);
			Assert.Null(App.run(() => g.ownAdsControl));
			Assert.Equal(1, exits);
		}

		[Fact]
		public void noAdvertsPurchasedHidesTheBannerAndShowsNoInterstitial()
		{
			interstitials(true);
			App.run(() =>
			{
				g.dorrarenAdvertManager.setAdvertConfiguration("{order}g\n");
				g.cfg.noAdvertsPurchased = true;
			});
			App.frames(2);
			App.run(() => g.mainFSM.initMainMenu());
			// The banner may not exist at all, hence the null-conditional access compared with
			// true.
			Assert.False(banner()?.IsShown == true);
			Assert.False(blackScreen());
			Assert.Null(App.run(() => g.ownAdsControl));
			// Back finds no interstitial and leaves the game.
			App.run(() => g.backPressed = true);
			// Three frames give the game time to handle back and reach its exit.
			App.frames(3);
			Assert.Null(App.run(() => g.ownAdsControl));
			Assert.Equal(1, exits);
		}
	}
}
