/*
 * Checks that the saved file and the message formats come back as written and that damaged data is
 * caught. withSavedState keeps cfg, stats and progress on the game thread while a test swaps them,
 * then puts them back and saves again. The file tests write through GameStorage and read back
 * through loadData; the queue test saves and reloads NetThread's important messages under the
 * queue's lock; the rest check written values through KMLTree, JSON reading and Encryption.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using Snippets;
using TordeNo.Networking;
using Xunit;

namespace TordeNo.Tests
{
	public class SavingTests
	{
		/// <summary>
		/// saveData writes to this path, as the first test shows by deleting the file and finding
		/// it again.
		/// </summary>
		static readonly string commonData = Path.Combine(App.home, "Documents", "commonData.kml");

		/// <summary>
		/// Runs the body on the game thread and puts the game's own cfg, stats and progress (and
		/// their file) back afterwards.
		/// </summary>
		static void withSavedState(Action body)
		{
			App.mainMenu();
			App.run(() =>
			{
				GameConfig cfg = g.cfg;
				Stats stats = g.stats;
				GameProgress progress = g.progress;
				// The finally block puts the three references back even when an assertion in body
				// throws, and saving then rewrites the file with them.
				try { body(); }
				finally
				{
					g.cfg = cfg;
					g.stats = stats;
					g.progress = progress;
					GameStorage.saveData();
				}
			});
		}

		[Fact]
		public void progressOptionsAndNameComeBackFromTheSavedFile()
		{
			withSavedState(() =>
			{
				// The name holds =, braces and a newline, characters of the file's own text
				// syntax, to check they survive saving.
				g.cfg = new GameConfig { playerName = "Zé=1{x}\n2", musicSetting = 3, blood = false };
				g.stats = new Stats { offlineGamesPlayed = 7 };
				g.progress = new GameProgress { attributeLevel = new[] { 2, 1, 0, 3 }, bestScore = 1234, bestHeight = 56.78f, __currentExperience = 4321 };
				File.Delete(commonData);
				GameStorage.saveData();
				Assert.True(File.Exists(commonData));
				// The score's digits don't appear as plain text in the file.
				Assert.DoesNotContain("1234", Encoding.UTF8.GetString(File.ReadAllBytes(commonData)));

				// Fresh objects replace the saved ones, so every value asserted below must come
				// from loadData.
				g.cfg = new GameConfig();
				g.stats = new Stats();
				g.progress = new GameProgress();
				GameStorage.loadData();

				Assert.Equal("Zé=1{x}\n2", g.cfg.playerName);
				Assert.Equal(3, g.cfg.musicSetting);
				Assert.False(g.cfg.blood);
				// onlineID was never set before saving and comes back as -1.
				Assert.Equal(-1, g.cfg.onlineID);
				Assert.Equal(7, g.stats.offlineGamesPlayed);
				Assert.Equal(new[] { 2, 1, 0, 3 }, g.progress.attributeLevel);
				Assert.Equal(1234, g.progress.bestScore);
				Assert.Equal(56.78f, g.progress.bestHeight);
				Assert.Equal(4321, g.progress.__currentExperience);
			});
		}

		[Fact]
		public void aDamagedFileStartsProgressAfreshAndKeepsTheOptionsInMemory()
		{
			withSavedState(() =>
			{
				g.progress = new GameProgress { bestScore = 99 };
				GameStorage.saveData();
				byte[] data = File.ReadAllBytes(commonData);
				// XOR with 0x20 flips one bit of the middle byte, byte 50 of a 100-byte file, and
				// that one bit must make the whole file unreadable.
				data[data.Length / 2] ^= 0x20;
				File.WriteAllBytes(commonData, data);
				// The reference is kept so Assert.Same can show loading left the options object in
				// place instead of replacing it.
				GameConfig cfg = g.cfg;

				GameStorage.loadData();

				Assert.Equal(0, g.progress.bestScore);
				Assert.Same(cfg, g.cfg);
			});
		}

		[Fact]
		public void aSectionThatDoesNotFitIsReplacedAndTheOthersAreRead()
		{
			withSavedState(() =>
			{
				// Text in the file's syntax is passed through getEncryptedMemoryStream with the
				// file name, so loadData can read it; bestScore=lots is no number.
				MemoryStream ms = new MemoryStream(Encoding.UTF8.GetBytes("progress{\n\tbestScore=lots\n}\nstats{\n\tofflineGamesPlayed=3\n}\n"));
				FileIO.writeRoamingFile("commonData.kml", MemoryStreamEncryption.getEncryptedMemoryStream(ms, "commonData.kml"));
				// Setting 99 first shows the unreadable progress section is replaced by a new one,
				// while stats still gets its 3.
				g.progress = new GameProgress { bestScore = 99 };

				GameStorage.loadData();

				Assert.Equal(0, g.progress.bestScore);
				Assert.Equal(3, g.stats.offlineGamesPlayed);
			});
		}

		/// <summary>
		/// Builds a queued message whose kml payload holds one msg property, so a reloaded payload
		/// can be compared by content.
		/// </summary>
		static NetMessage message(string dataType, NetFlags flags, int globalRetries)
		{
			KMLWriter kml = new KMLWriter(new MemoryStream());
			kml.writeProperty("msg", dataType + " payload");
			// 5 retries: the network thread leaves it alone while the test looks at the queue.
			return new NetMessage { dataType = dataType, phpFile = "genericLog.php", kmlData = kml, flags = flags, nRetries = 5, nGlobalRetries = globalRetries };
		}

		[Fact]
		public void importantUnsentMessagesAreStoredAndQueuedAgainWithTheirGlobalRetries()
		{
			App.start();
			// requestList is private and static, so reflection reaches the list the network thread
			// sends from.
			List<NetMessage> queue = (List<NetMessage>)typeof(NetThread).GetField("requestList", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
			List<NetMessage> loaded = App.run(() =>
			{
				// Holding the queue's lock keeps the network thread from sending what is loaded.
				lock (queue)
				{
					// The queue's messages are set aside and restored at the end, so the network
					// thread's work is left as it was found.
					List<NetMessage> before = new List<NetMessage>(queue);
					queue.Clear();
					// Three cases: important with 7 global retries, not important, and important
					// with 16; only KEEP comes back.
					queue.Add(message("KEEP", NetFlags.IsImportant, 7));
					queue.Add(message("PLAIN", NetFlags.NONE, 0));
					queue.Add(message("GIVEN_UP", NetFlags.IsImportant, 16));
					MemoryStream ms = new MemoryStream();
					// Saving and loading go through memory streams, so no file is touched.
					NetThread.saveImportantMessages(new KMLWriter(ms));
					queue.Clear();

					NetThread.loadImportantMessages(new KMLReader(new MemoryStream(ms.ToArray())));

					List<NetMessage> result = new List<NetMessage>(queue);
					queue.Clear();
					queue.AddRange(before);
					return result;
				}
			});

			NetMessage nm = Assert.Single(loaded);
			Assert.Equal("KEEP", nm.dataType);
			Assert.Equal("genericLog.php", nm.phpFile);
			Assert.Equal(NetFlags.IsImportant, nm.flags);
			Assert.Equal(7, nm.nGlobalRetries);
			// nRetries comes back as 0 though 5 were set, while nGlobalRetries keeps its 7.
			Assert.Equal(0, nm.nRetries);
			Assert.Equal("KEEP payload", KMLTree.createKMLTree((nm.kmlData.getStream() as MemoryStream).ToArray()).getString("msg"));
		}

		[Fact]
		public void aWiFiMessageIsReadBackFieldByField()
		{
			// Bytes at both ends of the range check that binary values pass through unchanged.
			byte[] blob = { 0, 1, 2, 250, 255 };
			KMLWriter wr = new KMLWriter(new MemoryStream());
			wr.writeProperty("a", "GD");
			// =, braces, a newline and a backslash all have to survive escaping.
			wr.writeProperty("nm", "Zé = {x}\n\\2");
			wr.writeProperty("ts", -123456);
			wr.writeProperty("x", 1.2345678f);
			wr.writeProperty("down", true);
			wr.writeBinaryProperty("bdata", blob);
			wr.writeBinaryProperty("text", "añb");
			// A null string reads back as missing, so getString gives the default.
			wr.writeProperty("none", (string)null);

			KMLTree tree = KMLTree.createKMLTree((wr.getStream() as MemoryStream).ToArray());

			Assert.Equal("GD", tree.getString("a", ""));
			Assert.Equal("Zé = {x}\n\\2", tree.getString("nm"));
			Assert.Equal(-123456, tree.getInt("ts", 0));
			Assert.Equal(1.2345678f, tree.getFloat("x", 0));
			Assert.True(tree.getBool("down", false));
			Assert.Equal(blob, tree.getBytes("bdata"));
			Assert.Equal("añb", Encoding.UTF8.GetString(tree.getBytes("text")));
			Assert.Equal("def", tree.getString("none", "def"));
			Assert.Equal(5, tree.getInt("missing", 5));
			// "a" holds GD, which is no float, so the default 2.5 comes back instead of an
			// exception.
			Assert.Equal(2.5f, tree.getFloat("a", 2.5f));
			Assert.Null(tree.getBytes("missing"));
			Assert.Null(KMLTree.createKMLTree(null));
		}

		[Fact]
		public void aJsonDocumentIsReadAsTheSameTree()
		{
			string json = "{\"gravity\":{\"x\":0,\"y\":-9.8},\"body\":[{\"name\":\"Head\",\"bullet\":true,\"image\":null},{\"name\":\"Torso\"}]}";

			KMLTree tree = KMLTree.createFromJSON(new MemoryStream(Encoding.UTF8.GetBytes(json)));

			Assert.Equal(-9.8f, tree.getChild("gravity").getFloat("y", 0));
			// A JSON array's elements become the children of its node.
			List<KMLTree> bodies = tree.getChild("body").children;
			Assert.Equal(2, bodies.Count);
			Assert.Equal("", bodies[0].name);
			Assert.Equal("Head", bodies[0].getString("name"));
			Assert.True(bodies[0].getBool("bullet", false));
			// A JSON null reads like an absent key and gives the default.
			Assert.Equal("none", bodies[0].getString("image", "none"));
			Assert.Equal("Torso", bodies[1].getString("name"));
		}

		[Fact]
		public void encryptedDataOpensOnlyWithItsKeyAndUndamaged()
		{
			Encryption e = new Encryption();
			byte[] data = Encoding.UTF8.GetBytes("action=HELLO\n");
			string sealedText = e.encryptToBase64(data, "key");
			bool ok;

			Assert.Equal(data, e.decryptToArray(sealedText, "key", out ok));
			Assert.True(ok);
			e.decryptToArray(sealedText, "other", out ok);
			Assert.False(ok);
			byte[] raw = Convert.FromBase64String(sealedText);
			// One flipped bit at offset 40 of the decoded bytes must make the check fail, as must
			// a wrong key or text that is not Base64.
			raw[40] ^= 1;
			e.decryptToArray(Convert.ToBase64String(raw), "key", out ok);
			Assert.False(ok);
			e.decryptToArray("not base64!", "key", out ok);
			Assert.False(ok);
			// The stream form given the same damaged bytes returns null.
			Assert.Null(MemoryStreamEncryption.getDecryptedMemoryStream(new MemoryStream(raw), "key"));
		}
	}
}
