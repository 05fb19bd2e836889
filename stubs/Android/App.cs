// Stand-in for Xamarin.Android's Android.App: the manifest attributes, Activity and Application.
// The host (AndroidHost.cs) creates the activities and calls their lifecycle methods.
using System;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Android.App
{
	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ActivityAttribute : Attribute
	{
		public string Label { get; set; }
		public bool MainLauncher { get; set; }
		public string Icon { get; set; }
		public string Theme { get; set; }
		public ScreenOrientation ScreenOrientation { get; set; }
		public ConfigChanges ConfigurationChanges { get; set; }
		public LaunchMode LaunchMode { get; set; }
		public bool AlwaysRetainTaskState { get; set; }
		public bool NoHistory { get; set; }
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class BroadcastReceiverAttribute : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class IntentFilterAttribute : Attribute
	{
		public IntentFilterAttribute(string[] actions)
		{
			Actions = actions;
		}

		public string[] Actions { get; private set; }
	}

	public enum Result
	{
		Canceled = 0,
		FirstUser = 1,
		Ok = -1,
	}

	public class Activity : Context
	{
		public Intent Intent { get; set; }

		public IWindowManager WindowManager
		{
			get { return new DefaultWindowManager(); }
		}

		/// <summary>
		/// Runs the action on the main thread, which is the UI thread here (MonoGame's game loop owns it).
		/// </summary>
		public void RunOnUiThread(Action action)
		{
			AndroidHost.post(action);
		}

		public virtual void SetContentView(View view)
		{
		}

		protected virtual void OnCreate(Bundle savedInstanceState)
		{
		}

		protected virtual void OnStart()
		{
		}

		protected virtual void OnResume()
		{
		}

		protected virtual void OnPause()
		{
		}

		protected virtual void OnStop()
		{
		}

		protected virtual void OnDestroy()
		{
		}

		protected virtual void OnSaveInstanceState(Bundle outState)
		{
		}

		protected virtual void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
		{
		}

		// The host's calls into the lifecycle.
		internal void create() { OnCreate(null); }
		internal void start() { OnStart(); }
		internal void resume() { OnResume(); }
		internal void pause() { OnPause(); }
		internal void stop() { OnStop(); }
		internal void destroy() { OnDestroy(); }
	}

	public class Application
	{
		/// <summary>
		/// The running activity, or the app's own context before the first one starts.
		/// </summary>
		public static Context Context
		{
			get { return AndroidHost.context(); }
		}
	}
}
