/**
 * 	Apple Remote.
 */
using System.Runtime.CompilerServices;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
namespace Snippets.Gamepads
{
    /// <summary>
    /// Holds settings for a remote-style pad: how directions are read from its axes, and dead,
    /// movement and sliding zones stored as 2D vectors. The interface exposes flip flags, the
    /// direction mode and the zones. The default implementation reports no flipping, prefers the Y
    /// axis and uses zones of 128, 512 and 580 on both axes.
    /// </summary>
    enum AppleRemoteDirectionConfiguration
    {
        MultiDirection,
        XAxisPreference,
        YAxisPreference,
        XAxisOnly,
        YAxisOnly
    }

	struct AppleRemoteConfiguration
	{
		public Vector2 deadZone;
		public Vector2 movementZone;
		public Vector2 slidingZone;

        //old style value
        //same value on X & Y
        public AppleRemoteConfiguration(float deadZoneValue, float movementZoneValue, float slidingZoneValue)
		{
			deadZone = new Vector2(deadZoneValue);
			movementZone = new Vector2(movementZoneValue);
			slidingZone = new Vector2(slidingZoneValue);
		}

	}

	interface IAppleRemoteConfiguration
	{
		
		bool FlippedPad ();
		bool FlippedButtons ();
		AppleRemoteDirectionConfiguration getDirectionConfiguration ();
		AppleRemoteConfiguration getConfiguration ();

	}

	class DefaultAppleRemoteConfiguration : IAppleRemoteConfiguration
	{
		/// <summary>
		/// Built once per instance; because it is a struct, each getConfiguration call returns a
		/// copy, and callers cannot change this field through that copy.
		/// </summary>
		private AppleRemoteConfiguration cfg = new AppleRemoteConfiguration (128f, 512f, 580f);

		public bool FlippedPad()
		{
			return false;
		}
		public bool FlippedButtons()
		{
			return false;
		}
		public AppleRemoteDirectionConfiguration getDirectionConfiguration()
		{
			return AppleRemoteDirectionConfiguration.YAxisPreference;
		}
		public AppleRemoteConfiguration getConfiguration()
		{
			return cfg;
		}

	}

}
