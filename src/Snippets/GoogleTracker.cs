/*
 * Sends one run's Google Analytics hits through a single tracker whose app name and version are
 * set once at construction. Start and events go through canSend, which blocks them once the run
 * has ended or isExiting reports true. The caller polls requiresKeepAlive and then calls keepAlive
 * with a screen name; while exiting, only "exit" passes. trackEnd sends once, and the ended flag
 * then blocks every later hit.
 */
using System;
using Android.App;
using Android.Gms.Analytics;

namespace Snippets
{
	/// <summary>
	/// Google Analytics session of one run: start, events, screen views as keep-alives, end. Once the
	/// app is exiting only the "exit" keep-alive and the end go out, and nothing after the end.
	/// </summary>
	class GoogleTracker
	{
		const int keepAliveMilis=60000;

		Tracker tracker;
		Func<bool> isExiting;
		Func<int> nowMillis;
		int lastKeepAlive;
		bool ended;

		public GoogleTracker(string trackingId, string appName, string version, Func<bool> _isExiting, Func<int> _nowMillis)
		{
			isExiting=_isExiting;
			nowMillis=_nowMillis;
			tracker=GoogleAnalytics.GetInstance(Application.Context).NewTracker(trackingId);
			tracker.Set("&an",appName);
			tracker.Set("&av",version);
			// Starting the clock here makes the first keep-alive due a full minute after
			// construction, not at once.
			lastKeepAlive=nowMillis();
		}

		bool canSend()
		{
			return !ended&&!isExiting();
		}

		public void setUserID(string id)
		{
			tracker.Set("&uid",id);
		}

		public void trackStart()
		{
			if(!canSend())
			{
				return;
			}
			tracker.Set("&cd","start");
			tracker.Send(new HitBuilders.ScreenViewBuilder().Set("&sc","start").Build());
			lastKeepAlive=nowMillis();
		}

		public void trackEvent(string category, string action, string label)
		{
			if(!canSend())
			{
				return;
			}
			tracker.Send(new HitBuilders.EventBuilder().SetCategory(category).SetAction(action).SetLabel(label).Build());
		}

		public bool requiresKeepAlive()
		{
			// Example: lastKeepAlive 1000 and now 61000 gives 60000, which is due.
			return canSend()&&nowMillis()-lastKeepAlive>=keepAliveMilis;
		}

		public void keepAlive(string screen)
		{
			// canSend is not used here, so the "exit" screen can still be sent while exiting.
			if(ended||(isExiting()&&screen!="exit"))
			{
				return;
			}
			tracker.Set("&cd",screen);
			tracker.Send(new HitBuilders.ScreenViewBuilder().Build());
			lastKeepAlive=nowMillis();
		}

		public void trackEnd()
		{
			if(ended)
			{
				return;
			}
			// isExiting is not checked, so the end is sent even during exit.
			tracker.Send(new HitBuilders.ScreenViewBuilder().Set("&sc","end").Build());
			ended=true;
		}
	}
}
