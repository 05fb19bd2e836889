using System;
using System.Globalization;

namespace Snippets
{
	/// <summary>
	/// Keeps the difference between the server's clock and this device's.
	/// </summary>
	public static class ServerTime
	{
		const string sqlFormat = "yyyy-MM-dd HH:mm:ss";
		static TimeSpan offset = TimeSpan.Zero;

		public static void setServerTime(string sqlTime)
		{
			DateTime t;
			if (DateTime.TryParseExact(sqlTime, sqlFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out t))
				offset = t - DateTime.UtcNow;
		}

		public static string getServerTimeAsSQLString()
		{
			return (DateTime.UtcNow + offset).ToString(sqlFormat, CultureInfo.InvariantCulture);
		}
	}
}
