/*
 * Plain data holders. GameConfig, Stats and GameProgress make up the saved state that GameStorage
 * serializes as the cfg, stats and progress nodes, while Partida holds the state of the current
 * match that game objects and sprites read and update each frame. GameProgress also turns upgrade
 * levels into gameplay values: bomb capacity, score multiplier and magnet reach.
 */
using Microsoft.Xna.Framework;
using Snippets;
using System.Collections.Generic;

namespace TordeNo
{
    public class Stats
    {
        public int milisPlayed;
        public int offlineGamesPlayed;
        public int onlineGamesPlayed;
    }

    public class GameProgress
    {
        /// <summary>
        /// One level per GameAttribute, indexed by its integer value; an index outside 0 to 3
        /// throws in getAttribute.
        /// </summary>
        public int[] attributeLevel = new int[4];
        public int bestScore;
        public float bestHeight;

        public int getAttribute(GameAttribute ga)
        {
            return attributeLevel[(int)ga];
        }

        public float getScoreMultiplier()
        {
            // Passes the Bonus level with bounds 1 to 1.5 over levels 0 to 8;
            // StarObject.convertToSprite multiplies each star's points by the result.
            return Tools.lerpWithSaturation(1, 1.5f, 0, 8, getAttribute(GameAttribute.Bonus));
        }

        public int getMaxBombs()
        {
            // Capacity grows by one per BackPack level, e.g. level 3 gives 13; BombSprite clamps
            // nBombs to this value.
            return 10 + getAttribute(GameAttribute.BackPack);
        }

        public float getMagnetDistance()
        {
            int a = getAttribute(GameAttribute.Magnet);
            // Level 0 returns 0, which turns the magnet off: nearMagnet compares distances with
            // this limit using <, and a distance is never below 0.
            if (a == 0)
                return 0;

            return Tools.lerpWithSaturation(1, 1.35f, 1, 8, a);
        }
       

        public int __currentExperience;
    }

    /// <summary>
    /// The defaults set here apply whenever no saved cfg node exists or it fails to deserialize.
    /// </summary>
    public class GameConfig
    {
        // adverts
        public AdvertManagerConfiguration adCfg = new AdvertManagerConfiguration();
        public AdvertManagerConfiguration intAdCfg = new AdvertManagerConfiguration();
        public OwnAdsConfig ownAdsConfig = new OwnAdsConfig();

        public string lastIP = "8.8.8.8";
        public string playerName;
        public string anonymousUserId;
        public int friendsWithScores;

        public int onlineID = -1;

        public string facebookId;      
        public string facebookAccessToken = "";
        public string country;
        public string selectedCountry;

        public int soundSetting = 2;
        public int musicSetting  = 2;

        public int logLevel;
        public int sessions;

        public string selectedLanguage;

        public int firstInstalledVersion = -1;
        public bool askedToRateUs;
        public bool ratedUs;
        public bool noMoreRatings;

        public bool crossPlatformBonus;
        public bool androidWiFiBonus;

        // iap
        public bool iapLogAll;
        public bool iapLogErrors;
        public int iapAcumulateErrors;

        public int cashBought = 0;                 // moedas compradas na livraria
        public int cashSpent = 0;                  // moedas gastas em ofertas e em itens geralmente
        public int cashFree = 5;                  // moedas de gratis que ganha se jogar

        public bool facebookLoginGift;
        public bool facebookLikeGift ;

        public bool blood = true;
        public bool dohs = true;
        public bool allowInApp = true;

        public bool gotPig = false;
        public bool gotRooster = false;
        public bool gotCat = false;

        public bool noAdvertsPurchased;      
    }

    public class Partida
    {
        public Microsoft.Xna.Framework.Vector2 screenPos;

        public bool endLevel;
        public IngameMenuStatus ingameMenuStatus;

        public Vector2 renderOffset;

        public Rectangle gameZone;

        public float time;
        public float maxHeight;

        /// <summary>
        /// Raised by BombSprite when a collected bomb finishes its slide, clamped to
        /// GameProgress.getMaxBombs.
        /// </summary>
        public int nBombs;
        public int nStars;
        public int nBombsExploded;
        /// <summary>
        /// Accumulated by TextSprite as each score popup arrives.
        /// </summary>
        public float rawScore;
        /// <summary>
        /// Each collected star raises this by one, up to 5, and outside free fall the star's points
        /// are 10 times this value.
        /// </summary>
        public int comboCount;
        public int diffLevel;

        public int nLevel;

        public float timeOutOfBombs;

        public List<GameObject> objectList = new List<GameObject>();

        /// <summary>
        /// In free-fall mode stars score a fixed 20 and show no star sprite, and collected bombs do
        /// not add to nBombs.
        /// </summary>
        public bool freeFallMode;
        public bool playerIsDown;

        public int lastFractureTime;

        public StaticLevelObject walls;
        public RagdollObject ragdoll;


        public bool isOnlineGame;
        public int onlineSeed;

 
        public bool countDownMode;
        public float countDownTime;        // 3-2-1 para comecar
       
    }
}
