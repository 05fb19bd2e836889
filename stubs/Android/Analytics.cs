// Stand-in for Google Play services' Analytics (Android.Gms.Analytics of
// Xamarin.GooglePlayServices.Analytics). No network: a tracker records the hits it is sent.
using System;
using System.Collections.Generic;
using Android.Content;

namespace Android.Gms.Analytics
{
	public class GoogleAnalytics
	{
		public static GoogleAnalytics GetInstance(Context context)
		{
			// Each call gives a new instance in this stub, unlike Google Play services, whose
			// GetInstance returns one shared instance for the app.
			return new GoogleAnalytics();
		}

		public Tracker NewTracker(string trackingId)
		{
			Tracker tracker = new Tracker();
			tracker.Set("&tid", trackingId);
			return tracker;
		}
	}

	public class Tracker
	{
		/// <summary>
		/// Every hit sent by any tracker, oldest first: the tracker's own values with the hit's over them.
		/// </summary>
		public static List<Dictionary<string, string>> sentHits = new List<Dictionary<string, string>>();

		Dictionary<string, string> values = new Dictionary<string, string>();

		public void Set(string key, string value)
		{
			values[key] = value;
		}

		public void Send(IDictionary<string, string> hit)
		{
			Dictionary<string, string> sent = new Dictionary<string, string>(values);
			foreach (KeyValuePair<string, string> kv in hit)
				sent[kv.Key] = kv.Value;
			lock (sentHits)
				sentHits.Add(sent);
		}
	}

	public class HitBuilders
	{
		public class HitBuilder<T> where T : HitBuilder<T>
		{
			protected Dictionary<string, string> values = new Dictionary<string, string>();

			public T Set(string key, string value)
			{
				values[key] = value;
				return (T)this;
			}

			public IDictionary<string, string> Build()
			{
				return new Dictionary<string, string>(values);
			}
		}

		public class EventBuilder : HitBuilder<EventBuilder>
		{
			public EventBuilder()
			{
				values["&t"] = "event";
			}

			public EventBuilder(string category, string action) : this()
			{
				SetCategory(category);
				SetAction(action);
			}

			public EventBuilder SetCategory(string category)
			{
				return Set("&ec", category);
			}

			public EventBuilder SetAction(string action)
			{
				return Set("&ea", action);
			}

			public EventBuilder SetLabel(string label)
			{
				return Set("&el", label);
			}
		}

		public class ScreenViewBuilder : HitBuilder<ScreenViewBuilder>
		{
			public ScreenViewBuilder()
			{
				values["&t"] = "screenview";
			}
		}
	}
}
