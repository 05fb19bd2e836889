/*
 * Wraps an AdMob interstitial behind the IntAdManagerImplementation3 contract and tracks its
 * progress in the inherited fetchStatus. fetchAd builds a fresh InterstitialAd for each request
 * and attaches a nested AdMobListener, which forwards SDK callbacks to OnAdLoaded,
 * OnAdFailedToLoad and OnAdClosed to move the status to Fetched, NoAd or Dismissed. getFetchStatus
 * also polls IsLoaded every 5000 ms while fetching. displayAd needs a prior fetchAd, since it
 * calls Show on the instance fetchAd creates, and it records whether this is an exit ad so that
 * closing it can end the app.
 */
using Android.Content;
using Android.Widget;
using Android.Runtime;
using Android.Gms.Ads;
using TordeNo;

namespace Snippets{
    class AdmobIntManager : IntAdManagerImplementation3
    {
        /// <summary>
        /// Replaced on every fetchAd; the previous instance is detached and disposed first.
        /// </summary>
        InterstitialAd interstitial;
        string adUnitID;
        /// <summary>
        /// Written by displayAd and read by the listener when the ad closes.
        /// </summary>
        bool isExitAd;
        public AdmobIntManager(string _adUnitID)
        {
            fetchStatus=FetchStatus.Initializing;
            // The constructor's id goes through B64.tryDec; an id from setConfiguration is stored
            // as given.
            adUnitID=B64.tryDec(_adUnitID,false);
        }

        public override string getManagerID()
        {
            // IntAdManager passes this same "g" to getManagerByShortName to find this provider.
            return "g";
        }

        public override void startServingAds()
        {
            fetchAd();
            isExitAd=false;
        }

        public override void stopServingAds()
        {
            
        }

        public override void setConfiguration(string key, string configuration)
        {
            if(key=="intg")
            {
                // An interstitial takes its unit id only once, so the new one is kept for the next
                // fetchAd.
                adUnitID=configuration;
            }
        }
        public void OnAdLoaded()
        {
            // A load reported after the status has moved on, for example to Displaying, or after
            // polling already set Fetched, leaves the status alone.
            if(fetchStatus==FetchStatus.Fetching)
            {
                fetchStatus=FetchStatus.Fetched;
            }
        }

        public void OnAdFailedToLoad(int errorCode)
        {
            // A failure only counts while fetching and is reported as NoAd.
            if(fetchStatus==FetchStatus.Fetching)
            {
                fetchStatus=FetchStatus.NoAd;
            }
        }

        public void OnAdClosed()
        {
            // Unconditional, so any close sets Dismissed whatever the previous status was.
            fetchStatus=FetchStatus.Dismissed;
            
        }

        /// <summary>
        /// Keeps a reference to its manager and forwards each SDK callback to it.
        /// </summary>
        class AdMobListener: AdListener
        {
            AdmobIntManager owner;
            public AdMobListener(AdmobIntManager _owner)
            {
                owner=_owner;
            }
            public override void OnAdLoaded()
            {
                owner.OnAdLoaded();
            }

            public override void OnAdFailedToLoad(int errorCode)
            {
                owner.OnAdFailedToLoad(errorCode);
            }

            public override void OnAdClosed()
            {
                owner.OnAdClosed();
                // Exit runs only after a display with isExitAd true while pcfg.exitAllowed holds,
                // and only after the owner's status is already Dismissed.
                if(owner.isExitAd && pcfg.exitAllowed)
                {
                	g.mainFSM.Exit();
                }
            }

            public override void OnAdLeftApplication()
            {
                // Leaving the app from the ad is logged as a click.
                TrackerManager.keepAlive("exited - AdMob");
                TrackerManager.trackEvent("ad","adMob","click");
            }
        }

        public override void fetchAd(bool isExitAd=false)
        {
            // The listener is cleared before Dispose, so the discarded ad no longer reaches this
            // manager through it.
            if(interstitial!=null)
            {
                interstitial.AdListener=null;
                interstitial.Dispose();
                
            }
            interstitial = new InterstitialAd(g.activity);
            interstitial.AdListener=new AdMobListener(this);
            interstitial.AdUnitId=adUnitID;
            
            // Set before LoadAd because OnAdLoaded and OnAdFailedToLoad only act while the status
            // is Fetching.
            fetchStatus=FetchStatus.Fetching;
            AdRequest adRequest = new AdRequest.Builder().AddTestDevice("TEST_DEVICE_ID").Build();
            interstitial.LoadAd (adRequest);
        }

        public override void displayAd(bool isExitAd=false)
        {
            this.isExitAd=isExitAd;
            // While Displaying, IntAdManager.adDisplayRequiresBlackScreen returns true, until
            // OnAdClosed sets Dismissed.
            fetchStatus=FetchStatus.Displaying;
            TrackerManager.trackEvent("ad","adMob","show");
            interstitial.Show();
        }
        
        /// <summary>
        /// Time in ms of the last IsLoaded poll. It starts at 0, so the first poll happens once
        /// totalMilis passes 5000.
        /// </summary>
        int lastIsReadyTest;
        public override FetchStatus getFetchStatus()
        {
            // This override replaces the base version, so the 40000 ms Fetching-to-NoAd timeout
            // there does not apply. Instead, IsLoaded is polled at most once per 5000 ms, for
            // example at 12000 and then not before 17001, so Fetched can be reached without the
            // callback.
            if(fetchStatus==FetchStatus.Fetching && g.tordeNoTime.totalMilis-lastIsReadyTest>5000)
            {
                lastIsReadyTest=g.tordeNoTime.totalMilis;
                if(interstitial.IsLoaded)
                {
                    fetchStatus=FetchStatus.Fetched;
                }
            }
            return fetchStatus;
        }
    }
}
