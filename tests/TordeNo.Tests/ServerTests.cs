/*
 * Checks the requests the game sends and how it applies replies: hello, retries through an
 * unreachable proxy, a crash report split into parts and the install referrer. requests swaps
 * Console output for a StringWriter while the action runs, then repeatedly keeps the lines naming
 * the php with ?data=, decrypts each with NetThread's private password and parses it with read
 * into name/value maps until the caller's condition holds. Console output is set back in finally
 * even when the wait fails.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using Android.App;
using Android.Content;
using Android.Gms.Analytics;
using Microsoft.Xna.Framework;
using Snippets;
using TordeNo.Networking;
using Xunit;

namespace TordeNo.Tests
{
	public class ServerTests
	{
		[Fact]
		public void helloRepliesAreAppliedAndTheQueueEmpties()
		{
			App.mainMenu();
			App.run(() =>
			{
				// Values the reply must change, so each assertion below shows the hello reply
				// wrote it.
				g.cfg.onlineID = -1;
				g.cfg.country = null;
				g.cfg.logLevel = 9;
				g.allowCrossPlayBonus = false;
				NetSend.hello();
			});
			// The reply arrives from the network thread, so the test polls until onlineID changes.
			App.waitUntil(() => App.run(() => g.cfg.onlineID == 1000));
			Assert.Equal("PT", App.run(() => g.cfg.country));
			Assert.Equal(0, App.run(() => g.cfg.logLevel));
			Assert.True(App.run(() => g.allowCrossPlayBonus));
			App.waitUntil(NetThread.isIdle);
		}

		[Fact]
		public void aFailedRequestIsRequeuedWithItsRetriesCounted()
		{
			App.mainMenu();
			// Waiting for idle first keeps earlier requests from going through the broken proxy.
			App.waitUntil(NetThread.isIdle);
			IWebProxy proxy = WebRequest.DefaultWebProxy;
			// A proxy where nothing listens: the server can't be reached.
			WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:1");
			try
			{
				// The queued message is returned, so its retry counters can be read once the
				// network thread is done.
				NetMessage nm = App.run(() => NetThread.addMessageToRequestQueue("game.php", "SET_COUNTRY", new KMLWriter(new MemoryStream())));
				App.waitUntil(NetThread.isIdle);
				// Tried again after each failure until it has 5 retries; then it waits for a later start.
				Assert.Equal(5, nm.nRetries);
				Assert.Equal(5, nm.nGlobalRetries);
			}
			finally
			{
				// The default proxy is process-wide, so it is restored for the tests that follow.
				WebRequest.DefaultWebProxy = proxy;
			}
		}

		/// <summary>
		/// Removes itself before throwing, so the exception comes from one Update only; the 2000 x
		/// characters make a report long enough for several parts.
		/// </summary>
		class Thrower : GameComponent
		{
			public Thrower(Game game) : base(game) { }

			public override void Update(GameTime gameTime)
			{
				Game.Components.Remove(this);
				throw new Exception("boom " + new string('x', 2000));
			}
		}

		[Fact]
		public void aCrashInUpdateReachesTheServerInParts()
		{
			App.mainMenu();
			List<Dictionary<string, string>> parts = requests("debugLog.php", l => l.Any(p => p.ContainsKey("isLastPart")),
				() => App.run(() => XNAMain.instance.Components.Add(new Thrower(XNAMain.instance))));
			Assert.All(parts, p => Assert.Equal("CRASH_LOG", p["action"]));
			Assert.Equal("1000", parts[0]["id"]);
			// Numbered parts of 1500 characters; only the last says so.
			Assert.True(parts.Count > 1);
			Assert.Equal(Enumerable.Range(0, parts.Count).Select(i => i.ToString()), parts.Select(p => p["part"]));
			Assert.Equal(1500, Convert.FromBase64String(parts[0]["msg"]).Length);
			Assert.Equal(parts.Count - 1, parts.FindIndex(p => p.ContainsKey("isLastPart")));
			// The parts joined give the crash report, whose stack trace holds the exception.
			byte[] report = Encoding.UTF8.GetBytes(string.Concat(parts.Select(p => Encoding.UTF8.GetString(Convert.FromBase64String(p["msg"])))));
			// The stackTrace value inside the report is itself Base64.
			string stackTrace = Encoding.UTF8.GetString(Convert.FromBase64String(read(report)["stackTrace"]));
			Assert.Contains("boom xxx", stackTrace);
		}

		[Fact]
		public void theInstallReferrerIsSentAndTracked()
		{
			App.mainMenu();
			// The host delivered --referrer utm_source=tests at start.
			lock (Tracker.sentHits)
				Assert.Contains(Tracker.sentHits, h => h.GetValueOrDefault("&ec") == "referrerData" && h["&ea"] == "utm_source%3dtests");
			List<Dictionary<string, string>> sent = requests("genericLog.php", l => l.Count > 0, () => App.run(() =>
			{
				// The broadcast is handed straight to a new ReferrerCatcher, then sendToServer
				// makes the request the wait looks for.
				new ReferrerCatcher().OnReceive(Application.Context, new Intent(AndroidHost.ReferrerAction).PutExtra("referrer", "a=b"));
				ReferrerCatcher.sendToServer();
			}));
			Assert.Equal("referrer", sent[0]["action"]);
			Assert.Equal("a%3db", sent[0]["msg"]);
		}

		/// <summary>
		/// Does the action and returns the payloads of the requests for php that the server stand-in
		/// prints, decrypted as the server does, once they satisfy done.
		/// </summary>
		static List<Dictionary<string, string>> requests(string php, Func<List<Dictionary<string, string>>, bool> done, Action action)
		{
			string password = (string)typeof(NetThread).GetField("password", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
			StringWriter output = new StringWriter();
			TextWriter console = Console.Out;
			Console.SetOut(output);
			List<Dictionary<string, string>> sent = null;
			try
			{
				action();
				App.waitUntil(() =>
				{
					// Console's writer is synchronized on itself.
					string text;
					lock (Console.Out)
						text = output.ToString();
					// Everything after ?data= is unescaped, trimmed of the line end, decrypted
					// with the password and read.
					sent = text.Split('\n').Where(l => l.Contains("/" + php + "?data=")).Select(l =>
					{
						bool ok;
						byte[] data = new Encryption().decryptToArray(Uri.UnescapeDataString(l.Substring(l.IndexOf("?data=") + 6).Trim()), password, out ok);
						return read(data);
					}).ToList();
					return done(sent);
				});
			}
			finally
			{
				Console.SetOut(console);
			}
			return sent;
		}

		/// <summary>
		/// Reads top-level properties as strings until readHeader stops returning OK; a repeated
		/// name keeps its last value.
		/// </summary>
		static Dictionary<string, string> read(byte[] kml)
		{
			Dictionary<string, string> properties = new Dictionary<string, string>();
			KMLReader reader = new KMLReader(new MemoryStream(kml));
			string name;
			int size;
			while (reader.readHeader(out name, out size) == KMLReaderStatus.OK)
				properties[name] = reader.readString();
			return properties;
		}
	}
}
