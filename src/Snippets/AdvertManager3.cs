using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Android.Gms.Ads;
using Android.Views;
using TordeNo;

namespace Snippets
{
	/// <summary>
	/// Banner rotation in the advert band: the first registered provider named by {order} is shown,
	/// the others are hidden, and all are hidden when no-adverts was bought.
	/// </summary>
	class AdvertManager3
	{
		Dictionary<string,AdMobManager> providers=new Dictionary<string,AdMobManager>();
		AdMobManager current;
		Rectangle position;
		string delayedConfiguration;

		// The configuration's string is handed in through setAdvertConfiguration.
		public AdvertManager3(ref AdvertManagerConfiguration _cfg)
		{
		}

		public void setAdvertPosition(Rectangle r)
		{
			position=r;
		}

		public void registerAdvertType(AdMobManager provider)
		{
			provider.setPosition(position);
			providers[provider.getManagerID()]=provider;
		}

		public void setAdvertConfiguration(string s)
		{
			setAdvertConfiguration(s,SetAdConf.SetConfigurationImmediately);
		}

		/// <summary>
		/// Delayed keeps the string until the next update. An unparsable string changes nothing.
		/// </summary>
		public void setAdvertConfiguration(string s, SetAdConf mode)
		{
			if(mode==SetAdConf.Delayed)
			{
				delayedConfiguration=s;
				return;
			}
			List<KeyValuePair<string,string>> pairs=AdvertManagerConfiguration.parse(s);
			if(pairs==null)
			{
				return;
			}
			current=null;
			foreach(KeyValuePair<string,string> kv in pairs)
			{
				if(kv.Key!="order")
				{
					continue;
				}
				foreach(string id in kv.Value.Split(','))
				{
					if(providers.TryGetValue(id.Trim(),out current))
					{
						break;
					}
				}
			}
		}

		public void update(TordeNoTime time, bool noAdsPurchased)
		{
			if(delayedConfiguration!=null)
			{
				string s=delayedConfiguration;
				delayedConfiguration=null;
				setAdvertConfiguration(s,SetAdConf.SetConfigurationImmediately);
			}
			foreach(AdMobManager p in providers.Values)
			{
				p.setVisible(p==current&&!noAdsPurchased);
			}
		}

		/// <summary>
		/// The AdMob banner is an Android view over the game: nothing is drawn in the game's batch.
		/// </summary>
		public void draw(TordeNoTime time, bool noAdsPurchased)
		{
		}
	}

	/// <summary>
	/// AdMob banner: an AdView added once to the activity's layout, over the advert band, and
	/// loaded when first shown.
	/// </summary>
	class AdMobManager
	{
		string adUnitId;
		AdSize adSize;
		bool testMode;
		Rectangle position;
		AdView adView;
		bool visible;

		public AdMobManager(string _adUnitId, AdSize _adSize, bool _testMode)
		{
			adUnitId=_adUnitId;
			adSize=_adSize;
			testMode=_testMode;
		}

		public string getManagerID()
		{
			return "g";
		}

		public void setPosition(Rectangle r)
		{
			position=r;
		}

		/// <summary>
		/// Acts only on a change; the view is touched on the UI thread.
		/// </summary>
		public void setVisible(bool show)
		{
			if(show==visible)
			{
				return;
			}
			visible=show;
			PlatformThreadTools.runOnUIThread(() => {
				// The first change is always to shown.
				if(adView==null)
				{
					adView=new AdView(g.activity);
					adView.AdSize=adSize;
					adView.AdUnitId=adUnitId;
					// The band is given in GUI units; the view takes its size in screen pixels, at the
					// top left of the layout where the band starts.
					Vector2 size=GTools.guiToScreen(new Vector2(position.Width,position.Height));
					ViewGroup.LayoutParams lp=new ViewGroup.LayoutParams((int)size.X,(int)size.Y);
					g.activity.getLayout().AddView(adView,lp);
					AdRequest.Builder builder=new AdRequest.Builder();
					if(testMode)
					{
						builder.AddTestDevice("TEST_DEVICE_ID");
					}
					adView.LoadAd(builder.Build());
				}
				adView.Visibility=show?ViewStates.Visible:ViewStates.Gone;
			});
		}
	}
}
