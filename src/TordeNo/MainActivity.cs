/*
 * Hosts the game on Android. On creation it copies package version and name into shared globals,
 * resets the state machine to its initialize state and clears services. It then hands the
 * activity, its assets and a UI-thread dispatcher to shared code. Next it builds an XNAMain game,
 * puts the View that game registers as a service into a FrameLayout, and shows that layout. It
 * reports the splash notification id and the install referrer, then starts the game loop. The
 * lifecycle overrides only forward to the base class.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Util;
using Microsoft.Xna.Framework.Media;
using Snippets;
using TordeNo;

namespace TordeNo
{
	[Activity(Label = "Stickman VS Bombs"
		, MainLauncher = false, Icon = "@drawable/ic_launcher",
		Theme = "@android:style/Theme.NoTitleBar"
       , ScreenOrientation = ScreenOrientation.Portrait
       , ConfigurationChanges = ConfigChanges.Keyboard | ConfigChanges.KeyboardHidden | ConfigChanges.Orientation | ConfigChanges.ScreenSize,
        LaunchMode = LaunchMode.SingleTop,
        AlwaysRetainTaskState=true
	)]
	public class MainActivity : Microsoft.Xna.Framework.AndroidGameActivity
	{

		private Android.Widget.FrameLayout layout;
		public Android.Widget.FrameLayout getLayout() { return layout; }
		/// <summary>
		/// Builds wrap-content RelativeLayout parameters that carry one vertical and one horizontal
		/// alignment rule.
		/// </summary>
		private Android.Widget.RelativeLayout.LayoutParams getLayoutParams(Android.Widget.LayoutRules vertical, Android.Widget.LayoutRules horizontal)
		{
			var l = new RelativeLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
			l.AddRule(vertical);
			l.AddRule(horizontal);
			return l;
		}

		/// <summary>
		/// Lets shared code post work to the Android UI thread through PlatformThreadTools.
		/// </summary>
		private void myRunOnUIThread(System.Action act)
		{
			this.RunOnUiThread(act);
		}

		protected override void OnCreate(Bundle bundle)
		{

			//Get the package information, used for statistics
			PackageInfo info = PackageManager.GetPackageInfo(this.PackageName, 0);
			// Version and package name are copied only when package info came back; otherwise the
			// globals keep their earlier values.
			if (info != null)
			{
				g.packageVersion = info.VersionName;
				g.androidPackageName = info.PackageName;
			}

			// Status is reset and services are cleared before base.OnCreate, so a re-created
			// activity begins again at the first loading step of MainFSM.Update.
			g.status = FSMStatus.FSM_INITIALIZE;
			ServiceManager.ClearServices();

			base.OnCreate(bundle);

			g.AndroidAssets = Assets;
			g.activity = this;
			PlatformThreadTools.setUIFunc(myRunOnUIThread);
			DisplayMetrics displaymetrics = new DisplayMetrics();
			WindowManager.DefaultDisplay.GetMetrics(displaymetrics);


			var gameView = new XNAMain();
			var layoutParams = getLayoutParams(LayoutRules.AlignParentTop, LayoutRules.AlignParentLeft);
			layout = new FrameLayout(this);

			// The game publishes its Android View as a service keyed by typeof(View), and that
			// view fills the layout.
			layout.AddView((View)gameView.Services.GetService(typeof(View)), layoutParams);

			SetContentView(layout);

			//Track the notification of the server unlocking the "next episodes" LE
			if (SplashScreen.notificationID >= 0)
			{
				TrackerManager.trackEvent("notId", SplashScreen.notificationID.ToString(), "");
			}
			
			ReferrerCatcher.sendToServer();

			// Run comes last, so globals, the UI dispatcher and the content view are all in place
			// before the game loop starts.
			gameView.Run();


		}
		protected override void OnStart()
		{
			base.OnStart();
		}
		protected override void OnStop()
		{
			base.OnStop();
		}

		protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
		{
			base.OnActivityResult(requestCode, resultCode, data);
		}

		protected override void OnResume()
		{
			base.OnResume();
		}

		protected override void OnSaveInstanceState(Bundle outState)
		{
			base.OnSaveInstanceState(outState);
		}

		protected override void OnPause()
		{
			base.OnPause();
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
		}
	}
}
