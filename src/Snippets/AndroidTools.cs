using System;
using Android.App;
using Android.Util;

namespace Snippets
{
	public static class AndroidTools
	{
		/// <summary>
		/// A screen of 7 inches or more across is a tablet.
		/// </summary>
		public static bool isTablet(Activity activity)
		{
			DisplayMetrics dm = new DisplayMetrics();
			activity.WindowManager.DefaultDisplay.GetMetrics(dm);
			float dpi = 160 * dm.Density;
			double inches = Math.Sqrt(dm.WidthPixels * dm.WidthPixels + dm.HeightPixels * dm.HeightPixels) / dpi;
			return inches >= 7;
		}
	}
}
