using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework.Graphics;
using Android.Content;
using TordeNo;
using TordeNo.Networking;

namespace Snippets
{
	/// <summary>
	/// The house ads string last sent by the server (the "oai" of hello), saved with GameConfig.
	/// One ad a line: "id;imageUrl;storePackage;minAge[;countries]", countries a comma list (none:
	/// every country).
	/// </summary>
	public class OwnAdsConfig
	{
		public string configString;
	}

	class AdElement
	{
		public Texture2D tex;
		public int id;
		public string imageUrl;
		public string storePackage;

		/// <summary>
		/// A downloaded file is saved under the last segment of its URL, without the query.
		/// </summary>
		public string getFileName()
		{
			string name=imageUrl.Substring(imageUrl.LastIndexOf('/')+1);
			int iParam=name.IndexOf('?');
			if(iParam!=-1)
			{
				name=name.Substring(0,iParam);
			}
			return name;
		}
	}

	/// <summary>
	/// The house ads that can be shown: the other games of the configuration, within the age rating.
	/// </summary>
	class OwnAds
	{
		OwnAdsAgeRating ageRating;
		List<AdElement> elements=new List<AdElement>();
		int nextAd;

		// The id of the game to leave out comes again with every reload.
		public OwnAds(int gameId, OwnAdsAgeRating _ageRating)
		{
			ageRating=_ageRating;
		}

		public void setConfigurationString(string s)
		{
			g.cfg.ownAdsConfig.configString=s;
		}

		/// <summary>
		/// Tells the server which string we hold; 0 for none.
		/// </summary>
		public int getCurrentStringChecksum()
		{
			int sum=0;
			string s=g.cfg.ownAdsConfig.configString;
			if(s!=null)
			{
				foreach(char c in s)
				{
					sum=sum*31+c;
				}
			}
			return sum;
		}

		/// <summary>
		/// Rebuilds the ad list from the saved string. Textures already loaded are kept; missing
		/// images are loaded from local storage or downloaded (they are picked up by getNextAd).
		/// </summary>
		public void reloadOwnAdInformation(int gameId, string country)
		{
			List<AdElement> list=new List<AdElement>();
			string s=g.cfg.ownAdsConfig.configString;
			if(s!=null)
			{
				foreach(string line in s.Split('\n'))
				{
					string[] f=line.Trim().Split(';');
					int id,minAge;
					if(f.Length<4||!int.TryParse(f[0],out id)||!int.TryParse(f[3],out minAge))
					{
						continue;
					}
					if(id==gameId||minAge>(int)ageRating)
					{
						continue;
					}
					if(f.Length>4&&f[4]!=""&&Array.IndexOf(f[4].Split(','),country)<0)
					{
						continue;
					}
					AdElement e=new AdElement();
					e.id=id;
					e.imageUrl=f[1];
					e.storePackage=f[2];
					foreach(AdElement old in elements)
					{
						if(old.imageUrl==e.imageUrl)
						{
							e.tex=old.tex;
						}
					}
					if(e.tex==null&&!loadTexture(e))
					{
						NetSend.downloadFile(e.imageUrl);
					}
					list.Add(e);
				}
			}
			elements=list;
		}

		bool loadTexture(AdElement e)
		{
			MemoryStream ms=FileIO.readLocalFile(e.getFileName());
			if(ms==null)
			{
				return false;
			}
			try
			{
				e.tex=Texture2D.FromStream(g.GraphicsDevice,ms);
			}
			catch(Exception)
			{
				// A damaged (e.g. half written) file is downloaded again on the next reload.
			}
			return e.tex!=null;
		}

		/// <summary>
		/// The next ad with an image, in turn; null when none has one.
		/// </summary>
		public AdElement getNextAd()
		{
			for(int i=0;i<elements.Count;i++)
			{
				AdElement e=elements[(nextAd+i)%elements.Count];
				if(e.tex!=null||loadTexture(e))
				{
					nextAd=(nextAd+i+1)%elements.Count;
					return e;
				}
			}
			return null;
		}
	}

	/// <summary>
	/// Interstitial provider of house ads: fetched when an ad has its image, shown by OwnAdsRenderer,
	/// dismissed when the renderer is closed.
	/// </summary>
	class OwnAdsIntManager : IntAdManagerImplementation3
	{
		AdElement ad;
		OwnAdsControlHelper renderer;

		public OwnAdsIntManager()
		{
			fetchStatus=FetchStatus.Initializing;
		}

		public override string getManagerID()
		{
			return "o";
		}

		public override void setConfiguration(string key, string configuration)
		{
		}

		public override void startServingAds()
		{
			fetchAd();
		}

		public override void stopServingAds()
		{
		}

		public override void fetchAd(bool isExitAd=false)
		{
			ad=g.ownAds.getNextAd();
			fetchStatus=ad!=null?FetchStatus.Fetched:FetchStatus.NoAd;
		}

		public override void displayAd(bool isExitAd=false)
		{
			fetchStatus=FetchStatus.Displaying;
			TrackerManager.trackEvent("ad","ownAds","show");
			renderer=OwnAdsRenderer.startDisplayAd(ad,isExitAd);
		}

		public override FetchStatus getFetchStatus()
		{
			if(fetchStatus==FetchStatus.Displaying&&g.ownAdsControl!=renderer)
			{
				fetchStatus=FetchStatus.Dismissed;
			}
			return fetchStatus;
		}
	}

	/// <summary>
	/// Input of a house ad on screen: "try" (and the image) opens the ad's game in the store,
	/// "moreGames" the maker's games, "back" (and the device Back) closes it, "exit" closes it and the
	/// game. Drawing is left to the derived class, which places those buttons.
	/// </summary>
	class OwnAdsControlHelper
	{
		protected AdElement ad;
		protected bool isExitAd;
		public static int adShownCount;

		protected virtual void playBackSound()
		{
		}

		protected virtual void dismissAd()
		{
		}

		public virtual void Draw(TordeNoTime gt)
		{
		}

		public void Update(TordeNoTime gt)
		{
			string option;
			if(g.backPressed)
			{
				g.backPressed=false;
				option="back";
			}
			else if(!MenuGenerator.RtUpdate(out option))
			{
				return;
			}
			switch(option)
			{
				case "try":
					TrackerManager.trackEvent("ad","ownAds","click");
					Tools.rateGame(ad.storePackage);
					dismissAd();
					break;
				case "moreGames":
					// The maker's games: a store search for the package prefix this game shares.
					string maker=g.androidPackageName;
					int dot=maker.LastIndexOf('.');
					if(dot>0)
					{
						maker=maker.Substring(0,dot);
					}
					Intent intent=new Intent(Intent.ActionView,Android.Net.Uri.Parse("market://search?q="+maker));
					PlatformThreadTools.runOnUIThread(() => g.activity.StartActivity(intent));
					break;
				case "back":
					playBackSound();
					dismissAd();
					break;
				case "exit":
					dismissAd();
					g.mainFSM.Exit();
					break;
			}
		}
	}
}
