// Stand-in for Xamarin.Android's Android.Content (Context, Intent, BroadcastReceiver),
// Android.Content.PM, Android.Content.Res, Android.OS.Bundle, Android.Net.Uri,
// Android.Runtime.GeneratedEnumAttribute and Android.Util.DisplayMetrics.
using System;
using System.Collections.Generic;
using System.IO;
using Android.App;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;

namespace Android.Content
{
	public abstract class Context
	{
		public PackageManager PackageManager
		{
			get { return new PackageManager(this); }
		}

		public string PackageName
		{
			get { return AndroidHost.appAssembly(this).GetName().Name.ToLowerInvariant(); }
		}

		public AssetManager Assets
		{
			get { return new AssetManager(); }
		}

		/// <summary>
		/// An intent for an activity class starts that activity (on the main thread, see AndroidHost);
		/// a view intent prints and records the address it was asked to open.
		/// </summary>
		public void StartActivity(Intent intent)
		{
			AndroidHost.startActivity(intent);
		}
	}

	public class Intent
	{
		public const string ActionView = "android.intent.action.VIEW";

		internal Type component;

		public Intent()
		{
		}

		public Intent(Context packageContext, Type type)
		{
			component = type;
		}

		public Intent(string action)
		{
			Action = action;
		}

		public Intent(string action, Android.Net.Uri uri)
		{
			Action = action;
			Data = uri;
		}

		public string Action { get; private set; }
		public Android.Net.Uri Data { get; private set; }

		/// <summary>
		/// Null while no extra has been put, as on Android.
		/// </summary>
		public Bundle Extras { get; private set; }

		public Intent PutExtra(string name, string value)
		{
			put(name, value);
			return this;
		}

		public Intent PutExtra(string name, int value)
		{
			put(name, value);
			return this;
		}

		void put(string name, object value)
		{
			if (Extras == null)
				Extras = new Bundle();
			Extras.values[name] = value;
		}

		public int GetIntExtra(string name, int defaultValue)
		{
			object v;
			if (Extras != null && Extras.values.TryGetValue(name, out v) && v is int)
				return (int)v;
			return defaultValue;
		}
	}

	public abstract class BroadcastReceiver
	{
		public abstract void OnReceive(Context context, Intent intent);
	}

	public class DialogClickEventArgs : EventArgs
	{
		public DialogClickEventArgs(int which)
		{
			Which = which;
		}

		public int Which { get; private set; }
	}
}

namespace Android.Content.PM
{
	public enum ScreenOrientation
	{
		Unspecified = -1,
		Landscape = 0,
		Portrait = 1,
	}

	[Flags]
	public enum ConfigChanges
	{
		Keyboard = 0x10,
		KeyboardHidden = 0x20,
		Orientation = 0x80,
		ScreenSize = 0x400,
	}

	public enum LaunchMode
	{
		Multiple = 0,
		SingleTop = 1,
	}

	[Flags]
	public enum PackageInfoFlags
	{
		None = 0,
	}

	public class PackageInfo
	{
		public string PackageName { get; internal set; }
		public string VersionName { get; internal set; }
	}

	public class PackageManager
	{
		Context context;

		internal PackageManager(Context context)
		{
			this.context = context;
		}

		/// <summary>
		/// The app's package: the name asked for, the version of the app's assembly.
		/// </summary>
		public PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags)
		{
			return new PackageInfo { PackageName = packageName, VersionName = AndroidHost.appAssembly(context).GetName().Version.ToString() };
		}
	}
}

namespace Android.Content.Res
{
	public class AssetManager
	{
		/// <summary>
		/// The app's assets are its files in the program's output folder, e.g. "Content/text/en.xml".
		/// </summary>
		public Stream Open(string fileName)
		{
			return File.OpenRead(Path.Combine(AppContext.BaseDirectory, fileName));
		}
	}
}

namespace Android.OS
{
	public class Bundle
	{
		internal Dictionary<string, object> values = new Dictionary<string, object>();

		public string GetString(string key)
		{
			object v;
			values.TryGetValue(key, out v);
			return v as string;
		}
	}
}

namespace Android.Net
{
	public class Uri
	{
		string text;

		public static Uri Parse(string uriString)
		{
			return new Uri { text = uriString };
		}

		public override string ToString()
		{
			return text;
		}
	}
}

namespace Android.Runtime
{
	[AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
	public sealed class GeneratedEnumAttribute : Attribute
	{
	}
}

namespace Android.Util
{
	public class DisplayMetrics
	{
		public int WidthPixels { get; set; }
		public int HeightPixels { get; set; }
		public float Density { get; set; }
	}
}
