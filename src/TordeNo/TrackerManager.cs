/*
 * Wraps a single GoogleTracker for analytics, so initialize must run before any other call.
 * initialize creates the tracker with the exit check and a clock callback, sets the anonymous user
 * id and records a start. update sends a keep-alive when the tracker asks for one or when forced,
 * and names the screen from the current FSM status. keepAlive with "exit" also records the session
 * end.
 */
using Android.Gms.Analytics;
using Snippets;
using Globals = TordeNo.g;

namespace TordeNo
{
    class TrackerManager
    {
        private static GoogleTracker googleTracker;
        public static void initialize()
        {
            googleTracker = new GoogleTracker(XNAMain.getGoogleTrackerID(), "stickmanBomb", Tools.getGameExtendedVersion(),
                Initialization.isAppExiting, () => { return Globals.tordeNoTime.totalMilis; });
            googleTracker.setUserID(Globals.anonymousUserId);
            googleTracker.trackStart();
        }
        public static void update(bool forceNotify = false)
        {
            if(googleTracker.requiresKeepAlive() || forceNotify)
                googleNotify();
        }

        public static void trackEvent(string category, string action, string label = "")
        {
            googleTracker.trackEvent(category, action, label);
        }
        public static void keepAlive(string screen)
        {
            googleTracker.keepAlive(screen);
            if(screen == "exit")
            {
                googleTracker.trackEnd();
            }
        }
        private static void googleNotify()
        {
            // Menu and playing states map to fixed screen names, with online and offline play told
            // apart. Any other status uses its enum name.
            switch (Globals.status)
            {
                case FSMStatus.FSM_MENU:
                    keepAlive("menu");
                    break;
                case FSMStatus.FSM_PLAYING:
                    if (Globals.partida.isOnlineGame)
                        keepAlive("play_wifi");
                    else
                        keepAlive("play_offline");
                    break;
                default:
                    keepAlive(Globals.status.ToString());
                    break;
            }
        }
    }
}
