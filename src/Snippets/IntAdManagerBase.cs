using System.Collections.Generic;
using TordeNo;

namespace Snippets
{
	/// <summary>
	/// Interstitial rotation: providers are registered by their id and tried in the configured
	/// {intOrder}; the first one with a fetched ad is shown, at most once per time between ads.
	/// </summary>
	class IntAdManagerBase
	{
		// A provider without an ad asks again after this long.
		const int noAdRetryMilis=30000;

		protected AdvertManagerConfiguration cfg;
		Dictionary<string,IntAdManagerImplementation3> providers=new Dictionary<string,IntAdManagerImplementation3>();
		List<IntAdManagerImplementation3> order=new List<IntAdManagerImplementation3>();
		int timeBetweenAds;
		int lastAdTimestamp;
		bool adShown;
		bool noAds;

		public IntAdManagerBase(AdvertManagerConfiguration _cfg)
		{
			cfg=_cfg;
		}

		public virtual bool adDisplayRequiresBlackScreen()
		{
			return false;
		}

		protected IntAdManagerImplementation3 getManagerByShortName(string id)
		{
			IntAdManagerImplementation3 rtn;
			providers.TryGetValue(id,out rtn);
			return rtn;
		}

		public void registerAdvertType(IntAdManagerImplementation3 provider)
		{
			providers[provider.getManagerID()]=provider;
			provider.setOwner(this);
		}

		public void setTimeBetweenAds(int seconds)
		{
			timeBetweenAds=seconds*1000;
		}

		/// <summary>
		/// {intOrder} is a comma list of provider ids (unknown ones are skipped); every other key is
		/// handed to all providers. An unparsable string changes nothing.
		/// </summary>
		public void setAdvertConfiguration(string s)
		{
			List<KeyValuePair<string,string>> pairs=AdvertManagerConfiguration.parse(s);
			if(pairs==null)
			{
				return;
			}
			foreach(KeyValuePair<string,string> kv in pairs)
			{
				if(kv.Key=="intOrder")
				{
					List<IntAdManagerImplementation3> newOrder=new List<IntAdManagerImplementation3>();
					foreach(string id in kv.Value.Split(','))
					{
						IntAdManagerImplementation3 p=getManagerByShortName(id.Trim());
						if(p!=null)
						{
							newOrder.Add(p);
						}
					}
					foreach(IntAdManagerImplementation3 p in order)
					{
						if(!newOrder.Contains(p))
						{
							p.stopServingAds();
						}
					}
					order=newOrder;
				}
				else
				{
					foreach(IntAdManagerImplementation3 p in providers.Values)
					{
						p.setConfiguration(kv.Key,kv.Value);
					}
				}
			}
		}

		/// <summary>
		/// Starts the providers of the order and fetches again after an ad was closed, or a while
		/// after none was found.
		/// </summary>
		public void update(TordeNoTime time, bool noAdsPurchased)
		{
			noAds=noAdsPurchased;
			if(noAdsPurchased)
			{
				return;
			}
			foreach(IntAdManagerImplementation3 p in order)
			{
				FetchStatus st=p.getFetchStatus();
				if(st==FetchStatus.Initializing)
				{
					p.startServingAds();
				}
				else if(st==FetchStatus.Dismissed||(st==FetchStatus.NoAd&&p.getMilisSinceLastStatusChange()>noAdRetryMilis))
				{
					p.fetchAd();
				}
			}
		}

		public bool isAdAvailable()
		{
			return getAvailableProvider()!=null;
		}

		public void maybeDisplayAd()
		{
			doDisplayAd();
		}

		/// <summary>
		/// Shows the first fetched ad of the order; without bypassChance only once the time between
		/// ads has passed since the last one shown.
		/// </summary>
		public void doDisplayAd(bool bypassChance=false)
		{
			if(!bypassChance&&adShown&&g.tordeNoTime.totalMilis-lastAdTimestamp<timeBetweenAds)
			{
				return;
			}
			IntAdManagerImplementation3 p=getAvailableProvider();
			if(p==null)
			{
				return;
			}
			adShown=true;
			lastAdTimestamp=g.tordeNoTime.totalMilis;
			p.displayAd();
		}

		IntAdManagerImplementation3 getAvailableProvider()
		{
			if(noAds)
			{
				return null;
			}
			foreach(IntAdManagerImplementation3 p in order)
			{
				if(p.getFetchStatus()==FetchStatus.Fetched)
				{
					return p;
				}
			}
			return null;
		}
	}
}
