using System;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Media;

namespace Snippets
{
	public static partial class Tools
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
	}
}
