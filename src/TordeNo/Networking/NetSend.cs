/*
 * Builds server requests and queues them. Most methods write fields into a fresh KMLWriter over a
 * MemoryStream and hand it to NetThread's request queue, together with a PHP script name and a
 * message type. logClick instead sends one space-separated text line as raw bytes. hello bundles
 * game id, version, device, OS, store, language, ad checksum and play stats. debugLog splits long
 * text into numbered chunks, and downloadFile passes the work to NetDownloadFile.
 */
using System.IO;
using Snippets;

namespace TordeNo.Networking
{
    /// <summary>
    /// Has specialized methods to invocate the server files and wrap the information to send in a KMLWrite<>
    /// </summary>
    class NetSend
    {
        public static void setOnlineName(string newName)
        {
            KMLWriter kml = new KMLWriter(new MemoryStream());
            kml.writeProperty("newName", newName);
            NetThread.addMessageToRequestQueue("game.php", "SET_NAME", kml,NetFlags.IsImportant);
        }
        public static void setOnlineFlag(string country)
        {
            KMLWriter kml = new KMLWriter(new MemoryStream());
            kml.writeProperty("newCountry", country);
            // The chosen country is stored locally at once, before the queued request reaches the
            // server.
            g.cfg.selectedCountry=country;
            NetThread.addMessageToRequestQueue("game.php", "SET_COUNTRY", kml,NetFlags.IsImportant);
        }

        /// <summary>
        /// Minutes played use integer division, so 119999 ms gives 1; the session count and offline
        /// games follow.
        /// </summary>
        private static void writeStats(ref KMLWriter kml)
        {
            
            kml.writeProperty("minPl",g.stats.milisPlayed /1000/60);
            kml.writeProperty("ses",g.cfg.sessions);
            kml.writeProperty("offgames",g.stats.offlineGamesPlayed);
            
        }
        
        public static void hello()
        {
            KMLWriter kml = new KMLWriter(new MemoryStream());
            kml.writeProperty("gameID", g.gameID);
            kml.writeProperty("version", XNAMain.gameVersion);
            kml.writeProperty("device", string.Format("{0} {1}", PlatformInfo.getPhoneManufacturer(), PlatformInfo.getPhoneModel()));
            kml.writeProperty("osVer", PlatformInfo.getOSVersion());
	    kml.writeProperty("sto", PlatformInfo.getStoreSmallName());
            kml.writeProperty("lang", PlatformInfo.getTwoLetterLanguage());
            kml.writeProperty("oac", g.ownAds.getCurrentStringChecksum());
            writeStats(ref kml);
            // Queued without IsImportant, unlike the name, country, log and referrer requests in
            // this class.
            NetThread.addMessageToRequestQueue("hello.php", "HELLO", kml);
            
        }
        public static void downloadFile(string url)
        {
            NetDownloadFile.downloadAndWriteFile(url);
        }
        public static void logCrash(string message)
        {
            debugLog(-1, message, "CRASH_LOG");
        }
	public static void logClick(string clickType, int clickedGame, string count)
	{
		const int NORMAL_CLICK = 0;

		// The fields are, in order: click type, constant 0, this game's id, clicked game id, count
		// and anonymous user id.
		string msg = string.Format("{0} {1} {2} {3} {4} {5}",clickType, NORMAL_CLICK, g.gameID,  clickedGame, count, g.anonymousUserId);
		// Sent as raw bytes to a full log URL instead of a script name from the request queue.
		NetThread.addRawDataMessage("http://online.game-server.example/logs/log2.php", cpp.stringToBytes(msg), NetFlags.RawDataSend);
	}
    public static void debugLog(int logLevel, string message,string messageType= "DEBUG_LOG")
        {
        
            
            int part = 0;
            const int lenGETmessage = 1500;

            // Messages whose level is above the configured logLevel are dropped; logCrash uses -1,
            // so it passes whenever logLevel is -1 or higher.
            if (logLevel > g.cfg.logLevel)
                return;

            // Example with 3200 characters: part 0 holds characters 0–1499 and part 1 holds
            // 1500–2999. The last part, part 2, holds the remaining 200 characters plus the
            // version and isLastPart=1. Text of 1500 characters or fewer goes out as a single part
            // 0.
            while (message.Length > lenGETmessage)
            {

                string part2 = message.Substring(lenGETmessage);
                message = message.Substring(0, lenGETmessage);
                KMLWriter kml2 = new KMLWriter(new MemoryStream());
                kml2.writeProperty("part", part);
                kml2.writeBinaryProperty("msg", message);
                NetThread.addMessageToRequestQueue("debugLog.php", messageType, kml2, NetFlags.IsImportant);
                message = part2;
                part++;
            }
            KMLWriter kml = new KMLWriter(new MemoryStream());
            kml.writeProperty("part", part);
            kml.writeProperty("versio", Snippets.Tools.getGameExtendedVersion());
            kml.writeProperty("isLastPart", 1);


            kml.writeBinaryProperty("msg", message);
            NetThread.addMessageToRequestQueue("debugLog.php", messageType, kml, NetFlags.IsImportant);
        }

	public static void sendReferrer(string msg)
	{
            KMLWriter kml = new KMLWriter(new MemoryStream());
		kml.writeProperty("versio", Snippets.Tools.getGameExtendedVersion());
		kml.writeProperty("msg", msg);
            NetThread.addMessageToRequestQueue("genericLog.php", "referrer", kml, NetFlags.IsImportant);
        }

    }
}
