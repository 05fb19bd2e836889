/*
 * Receives the install-referrer broadcast and adds its text to a static buffer. sendToServer later
 * sends the buffer, logs it as an event and then clears it. A null intent, null extras or an
 * exception is written into the buffer as text instead.
 */
using System;
using Android.App;
using Android.Content;
using Android.Gms.Analytics;
using Globals = TordeNo.g;
using TordeNo.Networking;
using Android.OS;

namespace TordeNo
{
    [BroadcastReceiver]
    [IntentFilter(new[] { "com.android.vending.INSTALL_REFERRER" })]
    public class ReferrerCatcher : BroadcastReceiver
    {
        static string referrerData = "";
        public override void OnReceive(Context context, Intent intent)
        {
            try
            {
                if (intent == null)
                {
                    referrerData += "intent was null\n";
                    return;
                }
                Bundle extras = intent.Extras;
                if (extras == null)
                {
                    referrerData += "extras were null\n";
                    return;
                }
                string raw = extras.GetString("referrer");
                if (string.IsNullOrEmpty(raw))
                    raw = "NO_REFERRER_SET";
                // These four characters are percent-encoded, so a=b&c becomes a%3db%26c.
                raw = raw.Replace("+", "%2b").
                    Replace("=", "%3d").
                    Replace("/", "%2f").
                    Replace("&", "%26");
                // Appends rather than replaces, so several broadcasts before a send accumulate.
                referrerData += raw;
            }catch(Exception e)
            {
                referrerData += "Exception was caught: " + e.Message;
            }
        }
        public static void sendToServer()
        {
            // Nothing is sent while the buffer is empty or only whitespace.
            if (string.IsNullOrWhiteSpace(referrerData))
                return;
            NetSend.sendReferrer(referrerData);
            TrackerManager.trackEvent("referrerData", referrerData, "");
            referrerData = "";
        }
    }
}
