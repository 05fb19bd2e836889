/*
 * Reports platform facts: Android and the store name are fixed, while the rest is read at run
 * time, with the machine name as manufacturer, the process architecture as model, and the current
 * UI culture's two-letter code as language.
 */
using System;
using System.Globalization;
using System.Runtime.InteropServices;

namespace Snippets
{
	public static class PlatformInfo
	{
		public static GamePlatformEnum getPlatform()
		{
			return GamePlatformEnum.Android;
		}

		public static string getPhoneManufacturer()
		{
			return Environment.MachineName;
		}

		public static string getPhoneModel()
		{
			return RuntimeInformation.ProcessArchitecture.ToString();
		}

		public static string getOSVersion()
		{
			return Environment.OSVersion.VersionString;
		}

		/// <summary>
		/// The store this build is published in (Google Play).
		/// </summary>
		public static string getStoreSmallName()
		{
			return "gp";
		}

		public static string getTwoLetterLanguage()
		{
			return CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;
		}
	}
}
