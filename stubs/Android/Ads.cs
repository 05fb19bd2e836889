// Stand-in for Google Play services' Mobile Ads SDK before v20 (Android.Gms.Ads of
// Xamarin.GooglePlayServices.Ads). No network: an interstitial reports loaded as soon as it is asked
// to load and, once shown, closed a second later on the main thread (as if the user closed it); a
// banner records whether it is shown.
using System;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Views;

namespace Android.Gms.Ads
{
	public class AdListener
	{
		public virtual void OnAdLoaded()
		{
		}

		public virtual void OnAdFailedToLoad(int errorCode)
		{
		}

		public virtual void OnAdClosed()
		{
		}

		public virtual void OnAdLeftApplication()
		{
		}
	}

	public class AdRequest
	{
		public class Builder
		{
			public Builder AddTestDevice(string deviceId)
			{
				return this;
			}

			public AdRequest Build()
			{
				return new AdRequest();
			}
		}
	}

	public class AdSize
	{
		public static readonly AdSize Banner = new AdSize(320, 50);
		public static readonly AdSize FullBanner = new AdSize(468, 60);
		public static readonly AdSize Leaderboard = new AdSize(728, 90);

		public AdSize(int width, int height)
		{
			Width = width;
			Height = height;
		}

		public int Width { get; private set; }
		public int Height { get; private set; }
	}

	public class InterstitialAd : IDisposable
	{
		public InterstitialAd(Context context)
		{
		}

		public string AdUnitId { get; set; }
		public AdListener AdListener { get; set; }
		public bool IsLoaded { get; private set; }

		public void LoadAd(AdRequest request)
		{
			IsLoaded = true;
			if (AdListener != null)
				AdListener.OnAdLoaded();
		}

		public void Show()
		{
			if (!IsLoaded)
				return;
			IsLoaded = false;
			Console.WriteLine("Interstitial ad " + AdUnitId + " shown");
			Task.Delay(1000).ContinueWith(t => AndroidHost.post(() =>
			{
				if (AdListener != null)
					AdListener.OnAdClosed();
			}));
		}

		public void Dispose()
		{
		}
	}

	/// <summary>
	/// A banner: shown while its Visibility is Visible (View.IsShown).
	/// </summary>
	public class AdView : View
	{
		public AdView(Context context) : base(context)
		{
		}

		public string AdUnitId { get; set; }
		public AdSize AdSize { get; set; }

		public void LoadAd(AdRequest request)
		{
		}
	}
}
