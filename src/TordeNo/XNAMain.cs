/*
 * Plugs the game into the BaseXNAMain hooks. Before construction it publishes the instance
 * statically and resets the status. After construction it sets fullscreen portrait and a variable
 * time step. On exit it deactivates, stops music, resets the status and lets MainFSM save.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Snippets;
using Android.OS;
using Android;
using Android.App;
using Android.Widget;
using Android.Util;
using TordeNo;
using TordeNo.Networking;

namespace TordeNo
{
	public class XNAMain : BaseXNAMain
	{
		public const int gameVersion = 1;
		public static XNAMain instance = null; 
		public override void preConstructor()
		{
			instance = this;
			g.status = FSMStatus.FSM_INITIALIZE;
		}

		public override void postConstructor()
		{
			g.graphics.SupportedOrientations = Microsoft.Xna.Framework.DisplayOrientation.Portrait;
			g.graphics.IsFullScreen = true;
			// Variable time step: each frame's length is passed on through TordeNoTime instead of
			// fixed ticks.
			this.IsFixedTimeStep = false;
			this.IsMouseVisible = true;
		}
		protected override void OnExiting(object sender, ExitingEventArgs args)
		{
			OnDeactivated(sender, args);
			Music.stopSong();
			// Because status is reset first, MainFSM.OnExiting's save never sees FSM_PLAYING, so
			// it does not set pauseMode.
			g.status = FSMStatus.FSM_INITIALIZE;
			g.mainFSM.OnExiting();
			base.OnExiting(sender, args);
		}

        public static Game getGameComponent()
        {
            return instance;
        }

        public static string getGoogleTrackerID()
        {
            return "UA-00000000-0";
        }
	}

}
