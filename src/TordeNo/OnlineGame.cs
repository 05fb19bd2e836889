/*
 * Keeps an online match in sync. update sends this player's ragdoll state as an unreliable KML
 * message, drains incoming messages into the matching OnlinePlayer in g.playerList, and runs the
 * end-of-round countdown. A packet is applied only when its game id, uid, timestamp and version
 * all pass the checks below.
 */
using System;
using System.Linq;
using Snippets;
using Microsoft.Xna.Framework;
using System.Collections.Generic;
using System.IO;
using FarseerPhysics.Common;

namespace TordeNo 
{
	static class OnlineGame
	{
		public static int sentPackets, receivedPackets;
		static int lastSentTimestamp;
		static float onlineEndCount;

		public static void initialize()
		{
			sentPackets = receivedPackets = 0;
			lastSentTimestamp = 0;
			foreach(OnlinePlayer i in g.playerList)
			{
				i.lastComms = 0;
				i.localTimestamp = 0;
			}
		}

		public const int OnlineVersion = 1;

		/// <summary>
		/// The body block holds 12 bytes per body (X, Y and rotation as floats) for each ragdoll
		/// image with an attached body. Receivers accept it only at exactly 120 bytes, which is ten
		/// bodies.
		/// </summary>
		static void sendMyData()
		{
			if (g.room == null) return;
			KMLWriter wr = new KMLWriter(new MemoryStream());

			wr.writeProperty("a", "GD");
			wr.writeProperty("gid", g.gameID);
			wr.writeProperty("v", OnlineVersion);
			wr.writeProperty("uid", g.anonymousUserId);
			wr.writeProperty("st", 3);

			wr.writeProperty("ts", g.tordeNoTime.totalMilis);

			wr.writeProperty("x", g.RUBE.ragdollBody.Position.X);
			wr.writeProperty("y", g.RUBE.ragdollBody.Position.Y);
			wr.writeProperty("down", g.partida.playerIsDown);

			MemoryStream ms = new MemoryStream();
			BinaryWriter bw = new BinaryWriter(ms);
			for (int i = 0; i < g.RUBE.ragdoll.imageList.Count(); i++)
			{
				FarseerPhysics.Dynamics.Body b = g.RUBE.ragdoll.imageList[i].attachedBody;
				if (b == null) continue;
				bw.Write(b.Position.X);
				bw.Write(b.Position.Y);
				bw.Write(b.Rotation);
			}

			wr.writeBinaryProperty("bdata", ms.ToArray());

			wr.writeProperty("score", (int)g.game.getScore());
			wr.writeProperty("height", g.partida.maxHeight);

			g.room.sendUnreliableMessage(wr);

			sentPackets++;			
		}

		static List<int> timestampEvents = new List<int>();
		static void processGameData(KMLTree tree, OnlinePlayer player)
		{
			int ts = tree.getInt("ts", 0);

			// The timestamp is recorded even when the packet is then rejected.
			timestampEvents.Add(ts);

			// Packets older than the last accepted one are dropped, while equal timestamps pass.
			if (ts < player.localTimestamp) return;

			if (tree.getInt("v", 0) != OnlineVersion) return;

			player.platform = tree.getString("pl", "");
			player.score = tree.getInt("score", 0);
			player.maxHeight = tree.getFloat("height", 0);
			player.position.X = tree.getFloat("x", 0);
			player.position.Y = tree.getFloat("y", 0);
			player.isDown = tree.getBool("down", false);

			player.lastComms = g.tordeNoTime.totalMilis;
			player.localTimestamp = ts;

			byte[] bytes = tree.getBytes("bdata");
			if (bytes == null) return;
			// The fields above are already applied by this point; a missing or wrongly sized body
			// block skips only the body poses.
			if (bytes.Count() != 10 * (3 * 4)) return;
			BinaryReader reader = new BinaryReader(new MemoryStream(bytes));
			for (int i = 0; i < bytes.Count(); i += 3 * 4)
			{
				player.bpd[i / (3 * 4)].position.X = reader.ReadSingle();
				player.bpd[i / (3 * 4)].position.Y = reader.ReadSingle();
				player.bpd[i / (3 * 4)].rotation = reader.ReadSingle();
			}
		}

		static void processReceivedData(byte[] data)
		{
			receivedPackets++;
			KMLTree tree = KMLTree.createKMLTree(data);

			if (tree.getInt("gid", 0) != g.gameID) return;

			string action = tree.getString("a", "");

			string id = tree.getString("uid");
			if (id == null) return;

			OnlinePlayer player = OnlinePlayer.getPlayerByID(id);
			if (player == null) return;


			// A packet carrying this client's own uid only refreshes the local entry from local
			// game state.
			if (id == g.anonymousUserId)
			{
				player.score = (int)g.game.getScore();
				player.isDown = g.partida.playerIsDown;
				return;
			}

			if (action == "GD")
			{
				processGameData(tree, player);
				return;
			}
		}

		public static void update()
		{
			if (g.partida.ingameMenuStatus == IngameMenuStatus.OnlineEndLevelMenu)
			{
				onlineEndCount += g.tordeNoTime.secondsThisFrame;
				// Three seconds after the end menu opens, this stops sending and receiving.
				if (onlineEndCount > 3.0f) return;
			}

			// If the last send was at 1000 ms, the next goes out once total time passes 1080 ms.
			if (lastSentTimestamp + 80 < g.tordeNoTime.totalMilis)
			{
				sendMyData();
				lastSentTimestamp = g.tordeNoTime.totalMilis;
			}

			while (true)
			{
				byte[] data = g.room.readMessageFromRoom();
				if (data == null) break;
				processReceivedData(data);
			}

			if(g.partida.countDownMode)
				g.partida.countDownTime -= g.tordeNoTime.secondsThisFrame;
			// The first player found down starts a 14-second countdown, which is decremented from
			// the next update on.
			if (g.partida.countDownMode == false)
			{
				for (int i = 0; i < g.playerList.Count(); i++) if (g.playerList[i].isDown)
					{
						g.partida.countDownMode = true;
						g.partida.countDownTime = 14; //temporize
					}
			}

			if (g.partida.countDownMode && g.partida.ingameMenuStatus == IngameMenuStatus.OnlineWaitEnd)
			{
				bool countAll = true;
				for (int i = 0; i < g.playerList.Count(); i++) if (!g.playerList[i].isDown) countAll = false;
				// The round ends when every player is down, or 3 seconds after the countdown
				// passes zero, about 17 seconds after the first fall.
				if (countAll || g.partida.countDownTime < -3)
				{
					initializeOnlineEnd();
				}
			}
		}

		static void initializeOnlineEnd()
		{
			g.partida.ingameMenuStatus = IngameMenuStatus.OnlineEndLevelMenu;
			onlineEndCount = 0;
		}


		public static void sortPlayerListByScore()
		{
			// Sorts by score, highest first.
			g.playerList.Sort((OnlinePlayer p1, OnlinePlayer p2) => p2.score.CompareTo(p1.score));
		}
	}

	class OnlinePlayer
	{
		public static OnlinePlayer getPlayerByID(string id)
		{
			for (int i = 0; i < g.playerList.Count(); i++)
				if (g.playerList[i].id == id) return g.playerList[i];
			return null;
		}

		public int lastComms;
		public int localTimestamp;
		public string id;
		public string name;
		public string platform;
		public int score;

		public float maxHeight;
		public Vector2 position;
		public bool isDown;

		public OnlineBodyPartData[] bpd = new OnlineBodyPartData[10];
	}
}
