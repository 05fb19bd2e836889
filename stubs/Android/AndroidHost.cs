// Stand-in for the Android system that launches an app: it delivers the install-referrer broadcast,
// starts the [Activity] marked MainLauncher and runs the activities' lifecycles on the main thread.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Android.Content;

namespace Android.App
{
	public static class AndroidHost
	{
		public const string ReferrerAction = "com.android.vending.INSTALL_REFERRER";

		/// <summary>
		/// The addresses view intents asked to open, oldest first.
		/// </summary>
		public static List<string> opened = new List<string>();

		static Assembly app;
		static Context appContext = new HostContext();
		static Activity current;
		static BlockingCollection<Action> mainThreadWork = new BlockingCollection<Action>();
		static bool ended;
		static int mainThreadId = -1;

		class HostContext : Context
		{
		}

		/// <summary>
		/// Runs the app on the calling (main) thread and returns when its game has ended.
		/// Options: "--extra NAME=VALUE" (repeatable) puts an extra in the launch intent, as an int when
		/// VALUE is a number; "--referrer TEXT" first delivers an INSTALL_REFERRER broadcast with that
		/// referrer to the app's receivers.
		/// </summary>
		public static void run(Assembly appAssembly, string[] args)
		{
			app = appAssembly;
			mainThreadId = Environment.CurrentManagedThreadId;
			// Android gives each app a files folder that exists (MyDocuments there); here it is
			// $HOME/Documents, which .NET reports as "" (the current folder) until it exists.
			Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments, Environment.SpecialFolderOption.Create);
			Intent launch = new Intent();
			string referrer = null;
			for (int i = 0; i + 1 < args.Length; i++)
			{
				if (args[i] == "--extra")
				{
					string[] nameValue = args[++i].Split('=', 2);
					int number;
					if (int.TryParse(nameValue[1], out number))
						launch.PutExtra(nameValue[0], number);
					else
						launch.PutExtra(nameValue[0], nameValue[1]);
				}
				else if (args[i] == "--referrer")
					referrer = args[++i];
			}

			if (referrer != null)
			{
				foreach (Type t in app.GetTypes())
				{
					if (t.GetCustomAttribute<BroadcastReceiverAttribute>() == null)
						continue;
					if (!t.GetCustomAttributes<IntentFilterAttribute>().Any(f => f.Actions.Contains(ReferrerAction)))
						continue;
					BroadcastReceiver receiver = (BroadcastReceiver)Activator.CreateInstance(t);
					receiver.OnReceive(Application.Context, new Intent(ReferrerAction).PutExtra("referrer", referrer));
				}
			}

			launch.component = app.GetTypes().First(t => typeof(Activity).IsAssignableFrom(t)
				&& t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
			mainThreadWork.Add(() => launchActivity(launch));
			while (!ended)
				mainThreadWork.Take()();
		}

		/// <summary>
		/// Queued for the main thread (callers may be on any thread): MonoGame and SDL must run there.
		/// The previous activity is paused and stopped first, and destroyed when it is NoHistory. An
		/// activity whose OnCreate ran a game returns from it only when the game has ended: then it is
		/// paused, stopped and destroyed, and the app ends.
		/// </summary>
		static void launchActivity(Intent intent)
		{
			Activity previous = current;
			if (previous != null)
			{
				previous.pause();
				previous.stop();
				if (previous.GetType().GetCustomAttribute<ActivityAttribute>()?.NoHistory == true)
					previous.destroy();
			}
			Activity activity = (Activity)Activator.CreateInstance(intent.component);
			activity.Intent = intent;
			current = activity;
			activity.create();
			if ((activity as Microsoft.Xna.Framework.AndroidGameActivity)?.game != null)
			{
				activity.pause();
				activity.stop();
				activity.destroy();
				ended = true;
				return;
			}
			activity.start();
			activity.resume();
		}

		internal static void startActivity(Intent intent)
		{
			if (intent.component != null)
			{
				mainThreadWork.Add(() => launchActivity(intent));
				return;
			}
			Console.WriteLine("Opening " + intent.Data);
			lock (opened)
				opened.Add(intent.Data.ToString());
		}

		/// <summary>
		/// Runs the action on the main thread, as Android's UI thread looper does: at once when called
		/// there (or when no host runs), else queued for the host's loop or, while a game runs, for
		/// its next frame.
		/// </summary>
		internal static void post(Action action)
		{
			if (mainThreadId == -1 || Environment.CurrentManagedThreadId == mainThreadId)
				action();
			else
				mainThreadWork.Add(action);
		}

		internal static void runPosted()
		{
			Action action;
			while (mainThreadWork.TryTake(out action))
				action();
		}

		internal static Context context()
		{
			return current ?? appContext;
		}

		/// <summary>
		/// The app's assembly: the one the host runs, or the context's own when no host runs (tests).
		/// The package name is its name in lower case, the version name its version.
		/// </summary>
		internal static Assembly appAssembly(Context context)
		{
			return app ?? context.GetType().Assembly;
		}
	}
}
