/*
 * Static global state shared by the whole game: graphics objects and GUI size, the saved cfg,
 * stats and progress that GameStorage replaces on load and writes on save, the current match in
 * partida, the physics world and RUBE object pools, timing, ads and network session data. Other
 * classes read and assign these fields directly, so each field holds whatever was last assigned to
 * it. It also keeps a short rolling debug log and wraps Lang text lookups.
 */
using Android.Content;
using Android.Content.Res;
using Android.OS;
using FarseerPhysics;
using FarseerPhysics.Dynamics;
using TordeNo.Menu;
using TordeNo.Networking;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Snippets;
using Snippets.Gamepads;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TordeNo
{
    static class g
    {
        public const int gameID = 10;
        public const string appGenericName = "stickBomb";
        public const int OnlineCountDownTime = 15;

        // integrando snippets
        public static GraphicsDevice GraphicsDevice;
        public static GraphicsDeviceManager graphics;
        public static ContentManager Content;
        public static SpriteBatch guiSpriteBatch;
        /// <summary>
        /// An alias for guiSpriteBatch, so code using either name draws into the same batch.
        /// </summary>
        public static SpriteBatch spriteBatch {
            get { return guiSpriteBatch; }
        }
        public static int guiWidth;
        public static int guiHeight;
        public static int screenWidth;
        public static int screenHeight;
        public static OwnAdsControlHelper ownAdsControl;

        public static DateTime sentHelloTimestamp;

        public static MainActivity activity;
        public static AssetManager AndroidAssets;

        public static GameFont ingameFont;
        
        public static Song currentSong;

        public static bool askedToRateUsThisSession;

        public static Level level;

        /// <summary>
        /// Reads through cfg on each access, so it follows the GameConfig object that loadData
        /// installs.
        /// </summary>
        public static string anonymousUserId {
            get { return cfg.anonymousUserId; }
        }

        static int value = 0;
        public static List<string> logText = new List<string>();
        /// <summary>
        /// Keeps only the newest 16 entries, each prefixed with a running counter; e.g. the 17th
        /// call, numbered 16, drops the entry numbered 0.
        /// </summary>
        public static void log(string str)
        {
            string txt = string.Format("{0}:", value);
            logText.Add(txt + str);
            if (logText.Count() > 16)
                logText.RemoveAt(0);

            value++;
        }

        /// <summary>
        /// Localized text lookup by key; tUP and tLOW return the same text upper- or lower-cased
        /// with invariant culture rules.
        /// </summary>
        public static string t(string key)
        {
            return Lang.getText(key);
        }
        public static string tUP(string key)
        {
            return Lang.getText(key).ToUpperInvariant();
        }
        public static string tLOW(string key)
        {
            return Lang.getText(key).ToLowerInvariant();
        }

        public static KFont4 defaultFont {
            get { return ingameFont; }
        }

        public static MainFSM mainFSM = null;
        public static GameClass game = null;

        public static int nFrames = 0;


        public static CoordConv coordConv = new CoordConv();
        public static bool exitMode = false;

        public static bool gameIsDeactivated = false;

        public static AdvertManager3 dorrarenAdvertManager = null;
        public static IntAdManager intAdManager = null;

        public static OwnAds ownAds = new OwnAds(gameID, OwnAdsAgeRating.Age12);



        public static int minutesPlayedThisSession = 0;

        public static bool backPressed = false;
        /// <summary>
        /// saveData writes nothing while this is false.
        /// </summary>
        public static bool loadPassed = false;

        public static string androidApplicationKey = "YOUR_GOOGLE_PLAY_LICENSE_KEY";
        public static string packageVersion = null;
        public static string androidPackageName = "com.mimevik.stickBomb";
      
        public static FSMStatus status = FSMStatus.FSM_INITIALIZE;
        /// <summary>
        /// These defaults are what saveData writes and what loadData keeps when the saved file
        /// lacks the matching node.
        /// </summary>
        public static Stats stats = new Stats();
        public static GameConfig cfg = new GameConfig();
        public static GameProgress progress = new GameProgress();

        /// <summary>
        /// Current match state, read and changed by game objects and sprites during play.
        /// </summary>
        public static Partida partida = new Partida();
        public static GenericMenuManager menuManager = new GenericMenuManager(typeof(MenuMain));
        public static IGamepad pad = null;

        public static TordeNoTime tordeNoTime = new TordeNoTime(100000, 100000);
        public static bool pauseMode = false;

        /// <summary>
        /// The two factors must stay reciprocal: 64 pixels per meter and 1/64 meter per pixel.
        /// </summary>
        public static float metersToPixels = 64;
        public static float pixelsToMeters = 1 / 64f;

        public static bool allowUpdate=true;        // para debugar
        public static bool stepUpdate = false;
        public static bool drawWireframe = false;
        public static bool allowCrossPlayBonus = false;
      
        public static bool sobRateUs = false;

       
     
        public static string no = "No";
        public static string yes = "Yes";
        public static string NO = "NO";
        public static string YES = "YES";
     

        /// <summary>
        /// Physics scene handles: ragdollBody is the body that magnet checks and star attraction
        /// measure against, and bombPool and starPool supply instances through
        /// GameObject.setupInstance.
        /// </summary>
        public static class RUBE
        {
            public static RUBEFile level;
            public static RUBEFile ragdoll;
            public static Body ragdollBody;
            public static ObjectPool bombPool;
            public static ObjectPool starPool;
            public static ObjectPool[] platformPool;
        }

        public static class tex
        {
            public static Texture2D line2Texture;
        }

        /// <summary>
        /// The physics world from which GameObject.removeFromWorld removes an object's instance.
        /// </summary>
        public static World world;

        // rede
        public static MulticastRoom room;
        public static int roomPort = 8051;
        public static OnlineStatus onlineStatus;
        public static List<OnlinePlayer> playerList;
    }
}
