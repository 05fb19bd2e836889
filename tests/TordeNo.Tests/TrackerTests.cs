/*
 * Checks the hits the analytics tracker sends. hitsOf notes how many hits Tracker.sentHits holds,
 * runs the action on the game thread and returns only the hits added after that count, read under
 * the list's lock. The keep-alive test builds a tracker with its own clock function, so time moves
 * only when the test changes it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Gms.Analytics;
using Snippets;
using Xunit;

namespace TordeNo.Tests
{
	public class TrackerTests
	{
		/// <summary>
		/// The hits the action sends, read on the game thread.
		/// </summary>
		static List<Dictionary<string, string>> hitsOf(Action action)
		{
			return App.run(() =>
			{
				int n = Tracker.sentHits.Count;
				action();
				lock (Tracker.sentHits)
					return Tracker.sentHits.Skip(n).ToList();
			});
		}

		[Fact]
		public void aSessionSendsItsStartEventsKeepAlivesAndExitWithTheUserId()
		{
			App.mainMenu();
			List<Dictionary<string, string>> hits = hitsOf(() =>
			{
				TrackerManager.initialize();
				TrackerManager.trackEvent("levelUp", "3");
				TrackerManager.keepAlive("menu");
				TrackerManager.keepAlive("exit");
				TrackerManager.trackEvent("rateUs", "yes");
			});
			// The game goes on: a new session for it.
			App.run(TrackerManager.initialize);
			// Five hits: the start screen view, the event, two keep-alives and the end; rateUs,
			// sent after exit, adds none.
			Assert.Equal(new[] { "screenview", "event", "screenview", "screenview", "screenview" }, hits.Select(h => h["&t"]));
			Assert.Equal("start", hits[0]["&sc"]);
			Assert.Equal(new[] { "levelUp", "3", "" }, new[] { hits[1]["&ec"], hits[1]["&ea"], hits[1]["&el"] });
			Assert.Equal(new[] { "menu", "exit" }, new[] { hits[2]["&cd"], hits[3]["&cd"] });
			// "exit" ends the session: nothing after the end.
			Assert.Equal("end", hits[4]["&sc"]);
			string userId = App.run(() => g.anonymousUserId);
			Assert.All(hits, h => Assert.Equal(userId, h["&uid"]));
		}

		[Fact]
		public void aKeepAliveIsRequiredOnceItsIntervalHasPassed()
		{
			int now = 1000;
			// The clock reads now, starting at 1000.
			GoogleTracker tracker = new GoogleTracker("UA-1", "app", "1", () => false, () => now);
			// 59999 after creation no keep-alive is due; one more makes 60000 and it is, and
			// sending one restarts the count.
			now += 59999;
			Assert.False(tracker.requiresKeepAlive());
			now += 1;
			Assert.True(tracker.requiresKeepAlive());
			tracker.keepAlive("menu");
			Assert.False(tracker.requiresKeepAlive());
		}

		[Fact]
		public void nothingIsSentWhileTheAppIsExiting()
		{
			App.mainMenu();
			// The request worker also stops on exit: let it finish first.
			App.waitUntil(Networking.NetThread.isIdle);
			List<Dictionary<string, string>> hits = hitsOf(() =>
			{
				g.exitMode = true;
				try
				{
					TrackerManager.trackEvent("levelUp", "3");
					TrackerManager.keepAlive("menu");
					TrackerManager.update(true);
				}
				finally
				{
					// Clearing exitMode in finally keeps a failed call from leaving the game
					// exiting.
					g.exitMode = false;
				}
			});
			Assert.Empty(hits);
		}
	}
}
