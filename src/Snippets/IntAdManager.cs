/*
 * Reports whether showing an interstitial needs a black screen: true only while the provider
 * registered under "g" exists and its status is Displaying.
 */
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework;
using TordeNo;

namespace Snippets
{
	class IntAdManager:IntAdManagerBase
	{
	   	public IntAdManager(ref AdvertManagerConfiguration _cfg):base(_cfg)	
	   	{
	   	}

	   	public override bool adDisplayRequiresBlackScreen()
	   	{
			IntAdManagerImplementation3 currentProvider=getManagerByShortName("g");
			if(currentProvider!=null&&currentProvider.getFetchStatus()==FetchStatus.Displaying)
			{
				return true;
			}
			return false;
	   	}
   }
}
