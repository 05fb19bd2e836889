/*
 * Starts up the game in two stages. preInitialize registers the file and gzip services, loads
 * stored data, gives the config an anonymous id if it has none, starts the network thread and the
 * tracker, loads language text and finally sets the load flag. initialize runs further loading,
 * refreshes own-ad information, builds the banner and interstitial ad managers from the stored
 * config, then creates the game object. loadP1 counts a session and refreshes own-ad information
 * again.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;
using FarseerPhysics.Factories;
using Dictionary = System.Collections.Generic.Dictionary<string, object>;
using Globals = TordeNo.g;
using Snippets;
using TordeNo.Gui;
using TordeNo.Networking;
using Vector2 = Microsoft.Xna.Framework.Vector2;
using Android.Content;
using Android.Content.PM;
using Android.Gms.Analytics;
using Android.Gms.Ads;

namespace TordeNo
{
    static class Initialization
    {
        public static void preInitialize()
        {
            ServiceManager.AddService<IFileIO>(new ImplFileIO());
            ServiceManager.AddService<IGZipTools>(new ImplGZipTools());
            GameStorage.loadData();
            GameStorage.loadNetworkThreadData();
            // Runs after loading, so a stored id is kept. Only a null, empty or whitespace id is
            // replaced by a new one.
            if (string.IsNullOrWhiteSpace(g.cfg.anonymousUserId))
                g.cfg.anonymousUserId = Snippets.Tools.getUniqueIdentifier();

            TordeNo.Networking.NetThread.initialize();
            TrackerManager.initialize();
            reloadLanguageData();
            // Set last, after language text is ready.
            Globals.loadPassed = true;
            
        }
        public static void reloadLanguageData()
        {
            // The language file is text/ plus the device's two-letter code plus .xml, with
            // text/en.xml passed as the default; code de loads text/de.xml.
            string twoLetterLanguage = PlatformInfo.getTwoLetterLanguage();
            string defLangFile = "text/en.xml";
            string loadedLangFile = "text/" + twoLetterLanguage + ".xml";

            Lang.initializeXML(defLangFile, loadedLangFile, twoLetterLanguage);
            Globals.yes = Lang.getText("yes");
            Globals.no = Lang.getText("no");
            // Upper-case copies are kept next to the original words.
            Globals.YES = Globals.yes.ToUpper();
            Globals.NO = Globals.no.ToUpper();
        }

        static private void initializeAdverts()
        {
            string advert = "YOUR_BASE64_ADVERT_CONFIG";
            string admobToken = "YOUR_BASE64_ADMOB_BANNER_ID";
            
            // The default banner config is set before the manager is built from that same config
            // object, which is passed by ref.
            g.cfg.adCfg.setDefaultAdvertString(B64.dec(advert, true));
            Globals.dorrarenAdvertManager = new AdvertManager3(ref g.cfg.adCfg);
            // The advert area is set in 480x80 GUI units.
            Vector2 sizes = new Vector2(480, 80);
            Globals.dorrarenAdvertManager.setAdvertPosition(new Rectangle(0, 0, (int)sizes.X, (int)sizes.Y));
            var admobSize = Android.Gms.Ads.AdSize.Banner;
            // Tablets get a larger banner: a full banner below a screen width of 1200 and a
            // leaderboard at 1200 or more. Other devices keep the standard banner.
            if (AndroidTools.isTablet(Globals.activity))
            {
                if (Globals.screenWidth < 1200)
                    admobSize = Android.Gms.Ads.AdSize.FullBanner;
                else
                    admobSize = Android.Gms.Ads.AdSize.Leaderboard;
            }
            Globals.dorrarenAdvertManager.registerAdvertType(new AdMobManager(B64.dec(admobToken, false), admobSize, false));
            if (Globals.dorrarenAdvertManager != null)
                Globals.dorrarenAdvertManager.setAdvertConfiguration(Globals.cfg.adCfg.getAdvertString());
        }

        static private void initializeInterstitials()
        {
            Globals.cfg.intAdCfg.setDefaultAdvertString("{intOrder}g,g\n");
            Globals.intAdManager = new IntAdManager(ref Globals.cfg.intAdCfg);
            Globals.intAdManager.registerAdvertType(new OwnAdsIntManager());
            Globals.intAdManager.registerAdvertType(new AdmobIntManager("YOUR_BASE64_ADMOB_INTERSTITIAL_ID"));
            if (Globals.intAdManager != null)
            {
                // A gap of 240 is set between interstitials, then the stored config is applied and
                // one update runs with the no-ads purchase flag.
                Globals.intAdManager.setTimeBetweenAds(240);
                Globals.intAdManager.setAdvertConfiguration(Globals.cfg.intAdCfg.getAdvertString());
                Globals.intAdManager.update(Globals.tordeNoTime, Globals.cfg.noAdvertsPurchased);
            }
        }
        static void OnDorrarenAdsClicked(int advertID)
        {
            // A click is recorded both as a tracker event and through NetSend, using the advert
            // id.
            TrackerManager.trackEvent("dorrarenAds", "ad_id_" + advertID, "");
            NetSend.logClick("KAKAD", advertID, "0");
        }

        /// <summary>
        /// Passed to the tracker as a callback, so the exit flag is read at the moment of each
        /// call.
        /// </summary>
        public static bool isAppExiting() { return Globals.exitMode; }
        public static void initialize()
        {
            ThreadLoading.firstLoadObject();           
            g.ownAds.reloadOwnAdInformation(g.gameID, g.cfg.country);
            initializeAdverts();
            initializeInterstitials();
            Globals.game = new GameClass();
        }

        public static void loadP1()
        {
            // Only replaced while still -1, so the first recorded value is kept across sessions.
            g.cfg.sessions++;
            if (g.cfg.firstInstalledVersion == -1)
                g.cfg.firstInstalledVersion = 1;
            g.ownAds.reloadOwnAdInformation(g.gameID, g.cfg.country);
        }
    }

}
