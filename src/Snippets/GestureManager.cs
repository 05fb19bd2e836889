/*
 * Collects touch-panel gestures once per frame and converts them from screen to GUI coordinates,
 * so menu code can hit-test taps in the same space it lays options out in. Update must run each
 * frame with the current coordinate converter before gestureList is read. It empties the list,
 * drains every pending gesture and caches the raw touch state.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Graphics;
using System.Xml.Linq;

namespace Snippets
{
	internal static class GestureManager
	{
		public static List<GestureSample> gestureList = new List<GestureSample>();
		private static bool _hasTouchPanelBeenUsed = false;

		private static TouchCollection currentTouchState;
		private static CoordConv _coordConv;

		private static int extraYOffset = 0;

		/// <summary>
		/// Converts a displacement rather than a point: subtracting where the origin maps cancels
		/// any constant offset that screenToGUI adds.
		/// </summary>
		private static Vector2 screenDeltaToGame(Vector2 screenPos)
		{
			Vector2 gp0 = _coordConv.screenToGUI(Vector2.Zero);
			Vector2 gp1 = _coordConv.screenToGUI(screenPos);
			return gp1 - gp0;
		}

		public static bool hasTouchPanelBeenUsed()
		{
			return _hasTouchPanelBeenUsed;
		}

		public static void ClearGestures()
		{
			while (TouchPanel.IsGestureAvailable)
			{
				TouchPanel.ReadGesture();
			}

		}

		private static void receiveTouchPanelGestures()
		{
			while (TouchPanel.IsGestureAvailable)
			{
				GestureSample gs = TouchPanel.ReadGesture();

				// Both positions are mapped to GUI space, and the deltas are scaled to it.
				gs = new GestureSample(gs.GestureType, gs.Timestamp,
					_coordConv.screenToGUI(new Vector2(gs.Position.X ,gs.Position.Y)) + new Vector2(0,extraYOffset),
					_coordConv.screenToGUI(gs.Position2) + new Vector2(0,extraYOffset),
					screenDeltaToGame(gs.Delta),
					screenDeltaToGame(gs.Delta2));

				gestureList.Add(gs);
				_hasTouchPanelBeenUsed = true;
			}
		}

		private static void updateForTouchControl()
		{
			receiveTouchPanelGestures();
			currentTouchState = TouchPanel.GetState();
		}

		public static void Update(TordeNoTime gt, CoordConv coordConv)
		{
			_coordConv = coordConv;
			try
			{
				// Any exception is swallowed, so gestureList may then hold only the gestures read
				// before the exception.
				gestureList.Clear();
				updateForTouchControl();
			}
			catch
			{

			}
		}

		public static TouchCollection getTouchState()
		{
			return currentTouchState;
		}

	}

}
