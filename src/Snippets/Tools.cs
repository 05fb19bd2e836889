using System;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Media;
using Android.App;
using Android.Content;

namespace Snippets
{
	public static class Tools
	{
		public static Vector2 clamp(Vector2 v, Vector2 min, Vector2 max)
		{
			return Vector2.Clamp(v, min, max);
		}

		public static float clampF(float v, float min, float max)
		{
			return MathHelper.Clamp(v, min, max);
		}

		public static float sqr(float v)
		{
			return v * v;
		}

		public static void swap<T>(ref T a, ref T b)
		{
			T t = a;
			a = b;
			b = t;
		}

		public static float lerpWithSaturation(float a, float b, float t)
		{
			return Lerp.lerp(a, b, clampF(t, 0, 1));
		}

		/// <summary>
		/// Maps x from inA..inB onto outA..outB and holds it at the ends; either range may run
		/// downwards.
		/// </summary>
		public static float lerpWithSaturation(float outA, float outB, float inA, float inB, float x)
		{
			return lerpWithSaturation(outA, outB, (x - inA) / (inB - inA));
		}

		public static void forceExit(string message)
		{
			Log.log("forced exit: " + message);
			TordeNo.g.mainFSM.Exit();
		}

		public static bool gameHasMediaPlayerControl()
		{
			return MediaPlayer.GameHasControl;
		}

		public static string getGameExtendedVersion()
		{
			return string.Format("{0} {1}", PlatformInfo.getPlatform(), TordeNo.g.packageVersion);
		}

		public static string getUniqueIdentifier()
		{
			return Guid.NewGuid().ToString("N");
		}

		/// <summary>
		/// Loads Content/name.ogg; null when that fails.
		/// </summary>
		public static Song safeLoadSong(string name)
		{
			try
			{
				string path = Path.Combine(AppContext.BaseDirectory, "Content", name + ".ogg");
				return Song.FromUri(name, new Uri(path));
			}
			catch (Exception)
			{
				return null;
			}
		}

		/// <summary>
		/// Loads Content/name.wav; null when that fails (for instance with no sound device).
		/// </summary>
		public static SoundEffect safeLoadSoundEffect(string name)
		{
			try
			{
				MemoryStream ms = FileIO.readContentFile(name + ".wav");
				if (ms == null)
					return null;
				return SoundEffect.FromStream(ms);
			}
			catch (Exception)
			{
				return null;
			}
		}

		/// <summary>
		/// An Android dialog with one OK button, shown on the UI thread.
		/// </summary>
		public static void asyncMessageBox(string title, string text)
		{
			PlatformThreadTools.runOnUIThread(() =>
				new AlertDialog.Builder(TordeNo.g.activity).SetTitle(title).SetMessage(text).SetPositiveButton("OK", (s, e) => { }).Show());
		}

		/// <summary>
		/// An Android dialog with a yes and a no button; the answer is handed to callback. The
		/// dialog belongs to context, or to the game's activity when that is null.
		/// </summary>
		public static void asyncMessageQuestion(string title, string text, string yes, string no, Action<bool> callback, Context context)
		{
			Context owner = context ?? TordeNo.g.activity;
			PlatformThreadTools.runOnUIThread(() =>
				new AlertDialog.Builder(owner).SetTitle(title).SetMessage(text).SetCancelable(false)
					.SetPositiveButton(yes, (s, e) => callback(true))
					.SetNegativeButton(no, (s, e) => callback(false)).Show());
		}

		/// <summary>
		/// Opens the store page of the package named, or of this app when the name is empty.
		/// </summary>
		public static void rateGame(string packageName)
		{
			if (string.IsNullOrEmpty(packageName))
				packageName = TordeNo.g.androidPackageName;
			Intent intent = new Intent(Intent.ActionView, Android.Net.Uri.Parse("market://details?id=" + packageName));
			PlatformThreadTools.runOnUIThread(() => TordeNo.g.activity.StartActivity(intent));
		}
	}
}
