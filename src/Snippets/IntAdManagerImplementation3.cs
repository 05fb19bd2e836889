using TordeNo;

namespace Snippets{
    abstract class IntAdManagerImplementation3
    {
        public abstract string getManagerID();
        
        public void setOwner(IntAdManagerBase _owner)
        {
            owner=_owner;
        }
        
        // Common variables
        FetchStatus _fetchStatus;
        int lastStatusChangeTimestamp;
        
        /// <summary>
        /// Every status change records the time, which getMilisSinceLastStatusChange reads.
        /// </summary>
        protected FetchStatus fetchStatus
        {
            get{
                return _fetchStatus;
            }
            set{
                _fetchStatus=value;
                lastStatusChangeTimestamp=g.tordeNoTime.totalMilis;
            }
        }
        

        public int getMilisSinceLastStatusChange()
        {
            return g.tordeNoTime.totalMilis-lastStatusChangeTimestamp;
        }
        
        protected int maxShownAds=99999999; // By default, no max ad shown
        protected int shownAds;
        protected int adFails;
        protected int fetchingStart;
        protected IntAdManagerBase owner;
        
        /// <summary>
        /// A provider must be changed once shown ads reach the maximum; the default limit is
        /// effectively never.
        /// </summary>
        public bool mustChangeProvider()
        {
            if(shownAds>=maxShownAds)
            {
                return true;
            }
            return false;
        }
        
        public abstract void setConfiguration(string key, string configuration);
        
        // Load it and ready it
        public abstract void startServingAds();

        // stop loading, pre-load ad is possible
        public abstract void stopServingAds();
        
        // actually fetch it from ad service
        public abstract void fetchAd(bool isExitAd=false);

        //Display ad if prepared
        public abstract void displayAd(bool isExitAd=false);
        
        // Ready to display?
        public virtual FetchStatus getFetchStatus()
        {
            // A fetch running over 40000 ms is reported as NoAd without changing the stored
            // status.
            if(fetchStatus==FetchStatus.Fetching && g.tordeNoTime.totalMilis-fetchingStart>40000){
                return FetchStatus.NoAd;
            }
            return fetchStatus;
        }

        public virtual void initializeAdvertSpace()
        {
            // This function may be safely ignored. Only implemented for providers in ad space that needs special designs (ExitActions)
        }
        
        public void resetCounters()
        {
            shownAds=0;
        }
    }
}
