/*
 * Collects crash reports. initialize hooks the app domain's unhandled-exception event, whose
 * handler reports the exception and then saves game status. reportUnhandledException writes
 * version, device, session and memory properties into a KMLWriter over a memory stream. It then
 * lets an optional callback add more properties, appends a capped message and stack trace, and
 * sends the UTF-8 text through NetSend.logCrash once g.loadPassed is true. handleException counts
 * caught exceptions, reports each one and asks the caller to quit from the fifth on.
 */
using System;
using System.Diagnostics;
using System.Text;
using System.IO;
using TordeNo;
using TordeNo.Networking;

namespace Snippets
{
    static class CrashReportHelper {
        /// <summary>
        /// Callback that receives the report's writer after the standard properties and before the
        /// stack trace, so it can add its own properties.
        /// </summary>
        public delegate void AddExtraDataToCrashReport(KMLWriter kml);

        /// <summary>
        /// Counts exceptions passed to handleException across the whole process; nothing resets it.
        /// </summary>
        static int handledExceptionCount = 0;

        private static bool initialized = false;
        public static void initialize() {
            // Guard so repeated calls subscribe the handler only once; a second subscription would
            // report each crash twice.
            if (initialized) return;
            initialized = true;

            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
        }

        static void CurrentDomain_UnhandledException(object sender,UnhandledExceptionEventArgs e)
        {
            reportUnhandledException(e.ExceptionObject as Exception, "");
            // Saving comes after reporting, so the report is already built even if saving throws.
            TordeNo.g.mainFSM.saveGameStatus();
        }

        // return true if we want to continue or false if we want to quit the game
        private static bool handleException(Exception e, string str = "") {
            // With a debugger attached it breaks and returns true without counting or reporting.
            if (Debugger.IsAttached) {
                Debugger.Break();
                return true;
            }
            handledExceptionCount++;
            // Counts 1 to 4 are reported as HANDLED and return true; the fifth and later are
            // reported as QUITTING, call OnExiting and return false.
            if (handledExceptionCount < 5) {
                reportUnhandledException(e, str + string.Format(":: EXCEPTION #{0} (HANDLED )", handledExceptionCount));
                return true;
            } else {
                reportUnhandledException(e, str + string.Format(":: EXCEPTION #{0} (QUITTING)", handledExceptionCount));
                TordeNo.g.mainFSM.OnExiting();
                return false;
            }
        }

        public static void reportUnhandledException(Exception ex, string message = "",AddExtraDataToCrashReport extraReportFunc = null) {
            MemoryStream ms = new MemoryStream();
            KMLWriter kml = new KMLWriter(ms);
            kml.writeProperty("versio", Tools.getGameExtendedVersion());
            kml.writeProperty("hw", PlatformInfo.getPlatform().ToString());
            kml.writeProperty("uid", TordeNo.g.anonymousUserId);
            kml.writeProperty("timestamp", ServerTime.getServerTimeAsSQLString());
            kml.writeProperty("customAppString", TordeNo.MainFSM.getCrashAppString());
            kml.writeProperty("totalTime", TordeNo.MainFSM.getTotalTimePlayed());
            kml.writeProperty("sessions", TordeNo.g.cfg.sessions);
            kml.writeProperty("secondsRunning", TordeNo.g.tordeNoTime.totalMilis / 1000);
            kml.writeProperty("activations", TordeNo.XNAMain.instance.activations);
            kml.writeProperty("lastAct", TordeNo.XNAMain.instance.lastActivationTimestamp / 1000);
            kml.writeProperty("man", PlatformInfo.getPhoneManufacturer());
            kml.writeProperty("dev", PlatformInfo.getPhoneModel());
            kml.writeProperty("os", PlatformInfo.getOSVersion());
            // Managed heap size in whole megabytes; integer division, so 15.9 MB is reported as
            // 15.
            kml.writeProperty("memNow", GC.GetTotalMemory(false) / (1024L * 1024L));
            if (extraReportFunc != null) {
                extraReportFunc(kml);
            }

            string stackTrace = message + "\n";
            if (ex != null) {
                stackTrace += getStackTrace(ex);
            }

            // Caps the text: anything over 20000 characters is cut to its first 19999.
            if (stackTrace.Length > 20000) {
                stackTrace = stackTrace.Substring(0, 19999);
            }

            kml.writeBinaryProperty("stackTrace", Encoding.UTF8.GetBytes(stackTrace));

            byte[] buffer = ms.ToArray();

            string kmlContents = Encoding.UTF8.GetString(buffer, 0, buffer.Length);
            // Before g.loadPassed is set the report is built but never sent.
            if (TordeNo.g.loadPassed) {
                NetSend.logCrash(kmlContents);
            }
        }

        public static string getStackTrace(Exception e) {
            string stacktrace = "";
            if (e != null)
                stacktrace += e.Message + "\r\n";
            if (e != null)
                stacktrace += e.StackTrace;
            return stacktrace;
        }

        static string getStackTraceFromExceptionOrCurrentLocation(Exception e) {
            var stacktrace = "";
            string seg = "";
            StackTrace st;
            if (e == null) {
                // Skipping one frame drops this method's own frame, so the trace starts at its
                // caller.
                st = new StackTrace(1);
            } else {
                st = new StackTrace(e);
            }
            foreach (StackFrame f in st.GetFrames()) {
                seg = "at " + f.GetMethod().Module.Name + "." + f.GetMethod().ReflectedType.Name + "." + f.GetMethod().Name;
                // GetILOffset returns -1 when the offset is unknown, and the hex suffix is then
                // left out.
                if (f.GetILOffset() != -1) {
                    seg += "  (0x" + f.GetILOffset().ToString("x") + ")";
                }
                stacktrace += seg + "\r\n";
            }
            return stacktrace;
        }

    };
}
