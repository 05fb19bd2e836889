/*
 * Times code by slot id: starting lazily creates and restarts a slot's stopwatch, and stopping
 * stores its elapsed milliseconds in lastMilis, optionally logging them.
 */
using System.Diagnostics;

namespace Snippets
{
	/// <summary>
	/// Numbered stopwatches; stopping one keeps its last time in milliseconds.
	/// </summary>
	public static class Profiler
	{
		/// <summary>
		/// Ids must lie in 0..7, and each id must be started before it is stopped.
		/// </summary>
		static Stopwatch[] watches = new Stopwatch[8];
		public static double[] lastMilis = new double[8];

		public static void startStopwatch(int id)
		{
			if (watches[id] == null)
				watches[id] = new Stopwatch();
			watches[id].Restart();
		}

		public static void stopStopwatch(int id, bool log = false)
		{
			watches[id].Stop();
			lastMilis[id] = watches[id].Elapsed.TotalMilliseconds;
			if (log)
				Debug.WriteLine("stopwatch {0}: {1:0.00} ms", id, lastMilis[id]);
		}
	}
}
