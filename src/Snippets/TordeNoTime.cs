using System;

namespace Snippets
{
	/// <summary>
	/// The game's clock. It starts at the given milliseconds, so timestamps still at 0 read as
	/// long past.
	/// </summary>
	public class TordeNoTime
	{
		public float secondsThisFrame;
		public int totalMilis;
		int startMilis;

		public TordeNoTime(int _totalMilis, int _startMilis)
		{
			totalMilis = _totalMilis;
			startMilis = _startMilis;
		}

		public void getDataFromTimespans(TimeSpan elapsed, TimeSpan total, bool fromUpdate)
		{
			secondsThisFrame = (float)elapsed.TotalSeconds;
			totalMilis = startMilis + (int)total.TotalMilliseconds;
		}
	}
}
