using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using Android.App;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;
using TordeNo;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TordeNo.Tests
{
	/// <summary>
	/// The game, started once per test run as a user starts it (through the Android host, on a
	/// thread of its own, which is its main thread), with the game server stand-in on loopback
	/// behind http_proxy and a HOME of its own. Tests run their code on the game's thread between
	/// frames, through the activity's RunOnUiThread.
	/// </summary>
	static class App
	{
		public static readonly string home = Path.Combine(Path.GetTempPath(), "tordeno-tests-" + Environment.ProcessId);
		public static int serverPort;
		static Thread mainThread;
		static readonly object startLock = new object();

		public static void start()
		{
			lock (startLock)
			{
				if (mainThread != null)
					return;
				Directory.CreateDirectory(Path.Combine(home, "Documents"));
				Environment.SetEnvironmentVariable("HOME", home);
				startServer();
				mainThread = new Thread(() => AndroidHost.run(typeof(SplashScreen).Assembly, new[] { "--extra", "notId=7", "--referrer", "utm_source=tests" }));
				mainThread.IsBackground = true;
				mainThread.Start();
				waitUntil(() => g.status == FSMStatus.FSM_MENU && g.activity != null, 60);
				// The main menu first shows an interstitial, which covers the screen for a second.
				waitUntil(() => !run(() => g.intAdManager.adDisplayRequiresBlackScreen()));
			}
		}

		static void startServer()
		{
			TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			serverPort = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			string hello = Path.Combine(home, "hello.txt");
			File.WriteAllLines(hello, new[] { "country=PT", "logLevel=0", "acpb=true" });
			MethodInfo main = Assembly.Load("GameServer").EntryPoint;
			Thread server = new Thread(() => main.Invoke(null, new object[] { new[] { "--port", serverPort.ToString(), "--hello", hello } }));
			server.IsBackground = true;
			server.Start();
			Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:" + serverPort);
		}

		public static void waitUntil(Func<bool> condition, int seconds = 20)
		{
			DateTime end = DateTime.Now.AddSeconds(seconds);
			while (!condition())
			{
				Assert.True(DateTime.Now < end, "timed out waiting");
				Thread.Sleep(20);
			}
		}

		/// <summary>
		/// Runs the function on the game's thread between two frames and returns its result.
		/// </summary>
		public static T run<T>(Func<T> function)
		{
			T result = default(T);
			Exception error = null;
			ManualResetEventSlim done = new ManualResetEventSlim();
			g.activity.RunOnUiThread(() =>
			{
				try { result = function(); }
				catch (Exception e) { error = e; }
				done.Set();
			});
			Assert.True(done.Wait(30000), "the game thread did not answer");
			if (error != null)
				throw new Exception("on the game thread", error);
			return result;
		}

		public static void run(Action action)
		{
			run(() => { action(); return true; });
		}

		/// <summary>
		/// Starts the app if needed and puts it back on a fresh main menu, as after loading.
		/// </summary>
		public static void mainMenu()
		{
			start();
			run(() => g.mainFSM.initMainMenu(false));
			frames(3);
		}

		public static void frames(int count)
		{
			int target = g.nFrames + count;
			waitUntil(() => g.nFrames >= target);
		}

		internal static MethodInfo addEvent = typeof(TouchPanel).GetMethod("AddEvent", BindingFlags.NonPublic | BindingFlags.Static,
			null, new[] { typeof(int), typeof(TouchLocationState), typeof(Vector2) }, null);
		static int touchId = 1000;

		/// <summary>
		/// A finger put down and lifted at a GUI point (the screen is the GUI's 480x800 here), as the
		/// touch screen reports a quick tap between two frames; the game sees it on the next frame.
		/// </summary>
		public static void tap(int x, int y)
		{
			int id = Interlocked.Increment(ref touchId);
			Vector2 p = new Vector2(x, y);
			run(() =>
			{
				addEvent.Invoke(null, new object[] { id, TouchLocationState.Pressed, p });
				addEvent.Invoke(null, new object[] { id, TouchLocationState.Released, p });
			});
			frames(3);
		}

		/// <summary>
		/// Taps until the tap has done its work, five times at most. The work is checked once after
		/// each tap: the game may undo it a frame later (a bomb that reaches the counter after a tap
		/// used one), and that is not a tap that did nothing.
		/// </summary>
		public static void tap(Func<Vector2> at, Func<bool> done)
		{
			bool worked = run(done);
			for (int i = 0; i < 5 && !worked; i++)
			{
				Vector2 p = run(at);
				tap((int)p.X, (int)p.Y);
				worked = run(done);
			}
			Assert.True(worked, "the tap did nothing");
		}
	}
}
