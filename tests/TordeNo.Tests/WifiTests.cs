/*
 * Runs rooms over loopback to check the multiplayer message exchange, the lobby and online game
 * data. room makes and joins a room; send builds a kml message from name/value pairs and sends it
 * unreliably; receive polls a room until a message comes and returns its nm value. The lobby and
 * game tests put a room in g.room, drive the game's own update through until and play the peer
 * from a second room.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using Microsoft.Xna.Framework;
using Snippets;
using TordeNo.Menu;
using Xunit;

namespace TordeNo.Tests
{
	/// <summary>
	/// Rooms on the loopback interface only: nothing goes out of this machine's network card.
	/// </summary>
	public class WifiTests : IDisposable
	{
		/// <summary>
		/// Returns to the main menu after each test, since the lobby test leaves a game playing.
		/// </summary>
		public void Dispose()
		{
			App.mainMenu();
		}

		static MulticastRoom room()
		{
			// Every room is made with the same arguments, so rooms made in one test hear each
			// other.
			MulticastRoom r = new MultiplayerRoom_Generic(18051, 1, IPAddress.Loopback);
			r.joinRoom();
			return r;
		}

		/// <summary>
		/// Sends name/value pairs as the game's messages do.
		/// </summary>
		static void send(MulticastRoom r, params object[] p)
		{
			KMLWriter w = new KMLWriter(new MemoryStream());
			// p holds name, value pairs, so the loop steps by two; an int, float or byte array
			// picks its matching writer and anything else is written as a string.
			for (int i = 0; i < p.Length; i += 2)
			{
				string n = (string)p[i];
				if (p[i + 1] is int v) w.writeProperty(n, v);
				else if (p[i + 1] is float f) w.writeProperty(n, f);
				else if (p[i + 1] is byte[] b) w.writeBinaryProperty(n, b);
				else w.writeProperty(n, (string)p[i + 1]);
			}
			r.sendUnreliableMessage(w);
		}

		static string receive(MulticastRoom r)
		{
			byte[] m = null;
			// The room is updated before each read attempt, and the wait ends on the first message
			// read.
			App.waitUntil(() => { r.update(0); return (m = r.readMessageFromRoom()) != null; }, 5);
			return KMLTree.createKMLTree(m).getString("nm");
		}

		/// <summary>
		/// Runs one game-thread step a frame until the condition holds.
		/// </summary>
		static void until(Action step, Func<bool> condition)
		{
			// The step and the check run in one game-thread call, so the condition sees the state
			// the step just left.
			App.waitUntil(() => App.run(() => { step(); return condition(); }), 10);
		}

		[Fact]
		public void twoRoomsOnLoopbackExchangeAMessageBothWays()
		{
			MulticastRoom a = room(), b = room();
			send(a, "nm", "from a");
			Assert.Equal("from a", receive(b));
			send(b, "nm", "from b");
			// The sender gets its own message too.
			Assert.Equal("from a", receive(a));
			Assert.Equal("from b", receive(a));
		}

		[Fact]
		public void theLobbyListsPeersFlagsNewerVersionsAndStartsWithTheLowestMastersSeed()
		{
			App.mainMenu();
			MulticastRoom peer = room();
			MenuMultiplayer lobby = App.run(() =>
			{
				g.room = room();
				g.playerList = new List<OnlinePlayer>();
				g.onlineStatus = OnlineStatus.Initializing;
				// false first, so the assertion below shows a peer's keep-alive set it.
				g.cfg.androidWiFiBonus = false;
				return new MenuMultiplayer();
			});
			Action step = () => lobby.Update(g.tordeNoTime);

			// The keep-alive with v 2 sets requiresUpdate and is left out of the list, while v 1
			// is listed as BOB.
			send(peer, "a", "KA", "gid", 10, "v", 2, "uid", "newer", "nm", "NEW");
			send(peer, "a", "KA", "gid", 10, "v", 1, "uid", "peer", "nm", "BOB");
			until(step, () => OnlinePlayer.getPlayerByID("peer") != null);
			Assert.Equal("BOB", App.run(() => OnlinePlayer.getPlayerByID("peer").name));
			Assert.Null(App.run(() => OnlinePlayer.getPlayerByID("newer")));
			Assert.True((bool)typeof(MenuMultiplayer).GetField("requiresUpdate", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(lobby));
			Assert.True(App.run(() => g.cfg.androidWiFiBonus));

			// The first START prepares the game with seed 5; of the later m3 and m9 the game plays
			// with 3, whose master sorts lowest of m3, m5 and m9.
			send(peer, "a", "START", "gid", 10, "v", 1, "uid", "peer", "seed", 5, "master", "m5");
			until(step, () => g.onlineStatus == OnlineStatus.PreparingGame);
			Assert.Equal(5, App.run(() => g.partida.onlineSeed));
			send(peer, "a", "START", "gid", 10, "v", 1, "uid", "peer", "seed", 3, "master", "m3");
			send(peer, "a", "START", "gid", 10, "v", 1, "uid", "peer", "seed", 9, "master", "m9");
			until(step, () => g.status == FSMStatus.FSM_PLAYING);
			Assert.Equal(3, App.run(() => g.partida.onlineSeed));
			Assert.True(App.run(() => g.partida.isOnlineGame));
		}

		[Fact]
		public void onlineGameReadsAPeersTenPartsAndDropsStaleData()
		{
			App.mainMenu();
			MulticastRoom peer = room();
			OnlinePlayer a = new OnlinePlayer { id = "a" }, b = new OnlinePlayer { id = "b" };
			App.run(() =>
			{
				g.room = room();
				g.playerList = new List<OnlinePlayer> { a, b };
				OnlineGame.initialize();
			});
			// Floats 0 to 29 as bytes, read as ten parts of x, y and rotation, so part 9 is (27,
			// 28) with rotation 29.
			byte[] parts = Enumerable.Range(0, 30).SelectMany(i => BitConverter.GetBytes((float)i)).ToArray();
			Action<string, int, float> gameData = (id, ts, x) =>
				send(peer, "a", "GD", "gid", 10, "v", 1, "uid", id, "ts", ts, "x", x, "bdata", parts);

			gameData("a", 5000, 1f);
			until(OnlineGame.update, () => a.localTimestamp == 5000);
			Assert.Equal(1f, a.position.X);
			Assert.Equal(new Vector2(27, 28), a.bpd[9].position);
			Assert.Equal(29f, a.bpd[9].rotation);

			// Timestamp 4000 is older than the 5000 already read and is dropped; b's message
			// follows it, so waiting on b gives the stale one time to be handled.
			gameData("a", 4000, 99f);
			gameData("b", 1, 0f);
			until(OnlineGame.update, () => b.localTimestamp == 1);
			Assert.Equal(1f, a.position.X);
			Assert.Equal(5000, a.localTimestamp);
		}
	}
}
