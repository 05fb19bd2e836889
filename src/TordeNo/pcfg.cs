// A class the encapsulates the configuration of what is 
// allowable on this platform.
//============ FLAGS IN GLOBALS THAT DETERMINE WHAT IS ALLOWED ========
namespace TordeNo
{
	/// <summary>
	/// Static flags describing what this platform allows; the values here are the Android settings.
	/// </summary>
	public static class pcfg
	{
		// Is the primary device type landscape.
		public static bool isLandscape = false;
		// Are we a platform that allows advertising
 		public static bool platformAllowsAds = true;
		// Are we capable of exiting the application without ambiguity of how to do it.
        // For advertising this is important since it can determine if our box ad is produceable.
        public static bool exitAllowed = false;
        // Are we capable of Tombstones in our game.  Normally this is true unless the platform does not have FileIO capabilities.
        public static bool plaformAllowsTombstone = true;
        // Are we TVOS 
        public static bool isTVOS = false;
        // When a credits package is purchased does it get consumed.  If not then we 
        //  account for that amount of credits to be applied to the next level up, but don't actually
        //  give the user the increased credits bump amount (applies when purchasing a larger credit package vs the one
        //  they are currently in)
        public static bool creditsAreConsumable = false;
        // The webservice platform string.
        public static string webServicePlatform = "and";

	}
	//============ END: FLAGS IN GLOBALS THAT DETERMINE WHAT IS ALLOWED ========


}
