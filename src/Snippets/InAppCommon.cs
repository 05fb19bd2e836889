/*
 * Defines the data types and the shared base for in-app purchases. A platform subclass of
 * InAppWrapperBase supplies purchaseProduct and isAppInTrialMode. The base keeps the product
 * catalogue, a manual product list and the purchased list, and raises purchase and refresh events
 * to the handlers registered in initialize. Product ids may carry an identifier header, which is
 * stripped before ids are stored or reported, and most lookups compare in lower case. Numbered
 * products of the form base.0, base.1 and so on are handled by helpers that count them or find the
 * first one not yet bought.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace Snippets
{
	/// <summary>
	/// Every method is an empty virtual, so the base logs nothing; a subclass overrides the ones it
	/// needs.
	/// </summary>
	public class InAppLoggerBase
	{
		public virtual void logInfo(string msg)
		{
		}

		public virtual void logError(string msg)
		{
		}

		public virtual void log(string msg)
		{

		}

		public virtual void logLocal(string msg)
		{
		}

		public virtual void addToBdLog(string a, string b=null, string c=null)
		{

		}
	}

	[DebuggerDisplay("{name} {productID} {formattedPrice}")]
	public class InAppInfo
	{
		public string formattedPrice;
		public string productID;
		public string name;
		public object product;
		public bool isConsumable = false;
        public string currencyCode;
        public string currencySymbol;
        /// <summary>
        /// Prefers the symbol when the font can draw all of its characters. Otherwise it falls back
        /// to the code with a leading space, then to an empty string.
        /// </summary>
        public string getPrintableCurrencyName(KFont4 font)
        {
            if (currencySymbol != null && font.allCharactersPrintable(currencySymbol))
            {
                return currencySymbol;
            }
            if (currencyCode != null)
            {
                return " "+currencyCode;
            }
            return "";
        }

	};

	[DebuggerDisplay("{productID} {description}")]
	public class ManualInAppInfo
	{
		public string productID;
		public string description;
		public bool consumable = false;
	};

	public class PurchaseInfo
	{
		public string productID;
		public object purchase;
		public bool isConsumable;

	}

	public class InAppPurchasedEventArgs : EventArgs
	{
		public string productID;
		public object purchaseExtraInfo;
	}

	/**
	 *  This is the class that you need to retrieve and implement for each platform specific in app purchase
	 */

	public abstract class InAppWrapperBase
	{
		/**
		 * to be set by whoever developed the platform specific class
		 */
		public bool isAvailable = false;

		/**
		 * true when we are connected to backend
		 */
		protected bool isConnected = false;

		/**
		 * essentially, the same as above but the event has been retrieved
		 * and we're ready to work with it
		 */
		protected bool isInitialized = false;

		/**
		 * List of inapp products
		 */ 
		protected List<InAppInfo> inAppList = null;

		protected InAppLoggerBase logger;

		public string inAppIdentifierHeader { get; protected set; }
		/**
		 * called by the game at initialization to provide the wrapper with a "hook"
		 * for notifying in-app purchases back to the app.
		 */ 
		public virtual void initialize(InAppPurchasedHandler purchaseHandler, InAppPurchasesRefreshedHandler inAppRefreshHandler,InAppLoggerBase logger = null)
		{
			this.logger = logger;
			// Replacing a null header with an empty one keeps the StartsWith calls on it from
			// receiving null.
			if (inAppIdentifierHeader == null) inAppIdentifierHeader = "";
				OnInAppsRefreshed += inAppRefreshHandler;
			OnInAppPurchased += purchaseHandler;
			inAppList = new List<InAppInfo>();
		}

		public void setInAppCodeHeader(string _inAppHeader)
		{
			inAppIdentifierHeader = _inAppHeader;
		}

		public delegate void InAppPurchasedHandler(object sender, InAppPurchasedEventArgs args);
		public delegate void InAppPurchasesRefreshedHandler(object sender,EventArgs args);

		private event InAppPurchasedHandler OnInAppPurchased;
		private event InAppPurchasesRefreshedHandler OnInAppsRefreshed;


		/// <summary>
		/// Strips the identifier header from the id before raising OnInAppPurchased; initialize
		/// must have attached a handler first.
		/// </summary>
		protected void notifyPurchaseToApp(string productID, object purchaseExtraInfo)
		{
			Log.log("notify purchase to app " + productID);
			InAppPurchasedEventArgs e = new InAppPurchasedEventArgs();
			if (productID.StartsWith(inAppIdentifierHeader)) productID = productID.Substring(inAppIdentifierHeader.Length);
			e.productID = productID;
			e.purchaseExtraInfo = purchaseExtraInfo;
			OnInAppPurchased(this, e);
		}

		protected List<PurchaseInfo> purchasedItems = new List<PurchaseInfo>();

		/// <summary>
		/// Raises the refresh event only when the platform reports that purchases are available.
		/// </summary>
		public virtual void refreshPurchasedItems()
		{
			if (!isAvailable) return;
			OnInAppsRefreshed(this, EventArgs.Empty);
		}

		protected List<ManualInAppInfo> productListIDs = null;

		/// <summary>
		/// Lower-cases each id in place on the passed objects, so getInfoFromManualProductList can
		/// match ids without regard to case.
		/// </summary>
		public void setProductListIDs(List<ManualInAppInfo> prodList)
		{
			productListIDs = new List<ManualInAppInfo>();
			foreach (ManualInAppInfo inap in prodList)
			{
				inap.productID = inap.productID.ToLower();
				productListIDs.Add(inap);
			}
		}

		protected List<string> getProductIDsAsStringList()
		{
			List<string> ret = new List<string>();
			foreach (ManualInAppInfo inap in productListIDs)
			{
                ret.Add(inap.productID);
			}
			return ret;
		}

		public ManualInAppInfo getInfoFromManualProductList(string id)
		{
			if (id == null) return null;
			if (productListIDs == null) return null;
			id = id.ToLower();
			for (int i = 0; i < productListIDs.Count(); i++)
			{
				if (productListIDs[i].productID == id)
				{
                    return productListIDs[i];
				}
			}
			return null;
		}

		/// <summary>
		/// Stores the id with the header removed but in its given case. Adding the same id again is
		/// ignored, so the first purchase object is kept.
		/// </summary>
		public void addToPurchasedList(string id, object purchaseObject)
		{
			if (purchasedItems == null) purchasedItems = new List<PurchaseInfo>();
			if (id.StartsWith(inAppIdentifierHeader)) id = id.Substring(inAppIdentifierHeader.Length);
			foreach (PurchaseInfo i in purchasedItems)
			{
				if (i.productID == id)
				{
					return;
				}
			}
			PurchaseInfo toI = new PurchaseInfo();
			toI.productID = id;
			toI.purchase = purchaseObject;
			purchasedItems.Add(toI);
		}

		public void setComprats(List<PurchaseInfo> llistaComprats)
		{
			if (llistaComprats == null)
			{
				purchasedItems = new List<PurchaseInfo>();
				return;
			}
			purchasedItems = llistaComprats;
		}

		public List<PurchaseInfo> getLlistaComprats()
		{
			return purchasedItems;
		}

		/// <summary>
		/// Matches against the purchased list without regard to case, and returns false while
		/// isAvailable is unset.
		/// </summary>
		public virtual bool isPurchased(string productName)
		{
			if (!isAvailable) return false;
			productName = productName.ToLower();
			foreach (PurchaseInfo i in purchasedItems)
			{
				if (i.productID.ToLower() == productName)
				{
					return true;
				}
			}
			return false;
		}

		public List<InAppInfo> getInAppPurchaseList()
		{
			return inAppList;
		}

		public InAppInfo getInAppByID(string id)
		{
			if (String.IsNullOrEmpty(id)) return null;
			id = id.ToLower();
			if (inAppList == null) return null;
			for (int i = 0; i < inAppList.Count; i++)
			{
				if (inAppList[i].productID.ToLower() == id)
				{
					return inAppList[i];
				}
			}
			return null;
		}

		/// <summary>
		/// Counts purchased items in order from start.0 upward and stops at the first gap, with a
		/// cap of 99. If start.0 and start.1 are purchased but start.2 is not, the result is 2 even
		/// when start.3 is owned.
		/// </summary>
		public int countPurchasedItemsStartingWith(string start)
		{
			int max;
			for(max=0; max<99; max++)
			{
				string productname = String.Format("{0}.{1}", start, max);
				if (!isPurchased(productname)) return max;
			}
			return max;
		}

		/// <summary>
		/// Counts catalogue entries whose id begins with start plus a dot, case-sensitively. The
		/// start "coins" becomes "coins.", so "coinsx.1" does not count.
		/// </summary>
		public int countAvailableItemsStartingWith(string start)
		{
			int max = 0;
			List<InAppInfo> inaps = getInAppPurchaseList();
			if (!start.EndsWith(".")) start = start + ".";
			foreach (InAppInfo i in inaps)
			{
				if (i.productID.StartsWith(start))
				{
					max++;
				}
			}
			return max;
		}

		/// <summary>
		/// Returns the lowest-numbered base.N, in lower case and with N below 99, that is not yet
		/// purchased and appears in the manual product list, or null if there is none.
		/// </summary>
		public string getFirstAvailableOf(string baseText)
		{
			baseText = baseText.ToLower();
			for(int i=0; i<99; i++)
			{
				string productName = String.Format("{0}.{1}", baseText, i);
				if (isPurchased(productName)) continue;
				if (getInfoFromManualProductList(productName) == null) continue;
				return productName;
			}
			return null;
		}

		public bool isInAppAvailable(string baseText)
		{
			if (getFirstAvailableOf(baseText) == null) return false;
			return true;
		}

		public abstract void purchaseProduct(string productName, PurchaseCompletionCallback callback = null);

		public delegate void PurchaseCompletionCallback(string purchasedProductId, bool wasPurchased);

		public abstract bool isAppInTrialMode();

	}
}
