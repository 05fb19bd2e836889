/*
 * Drives a gamepad selection cursor over a list of rectangular menu options and returns the option
 * the player confirms. Two interpolators hold the cursor's centre and size. A directional input
 * picks a new target option, first through registered hints and then by the nearest centre in that
 * direction, and the cursor glides there over a quarter second. update is meant to run once per
 * frame with the current option list: it applies any pending forced selection, handles pad input,
 * then either advances the glide or, once settled, snaps to the nearest option so the cursor
 * follows a changed layout. getMenuPadPosition gives the animated rectangle for drawing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Snippets.Gamepads;
using Microsoft.Xna.Framework;

namespace Snippets
{
	public static class GenericMenuPadControl
	{
		private static VectorInterpolator vPos;
		private static VectorInterpolator vSize;
		/// <summary>
		/// A pending selection from setSelectedOption or setSelectedOptionIndex. update clears it
		/// only once the option is found, so a request made before the option exists waits for a
		/// later frame.
		/// </summary>
		private static string forcedOption;
		/// <summary>
		/// -1 means no index request is pending.
		/// </summary>
		private static int forcedOptionIndex;
		private static bool forcedImmediateSet;
		public static bool RenderDisabled { get; set; }

		private static bool _allowThumbstickNavigation;
		private static bool enabled;
		private static List<PadKey> acceptPadKeyList;
		private static List<PadKey> cancelPadKeyList;
		/// <summary>
		/// Option ids the cursor must skip. clearUnselectableOptions empties this list, and
		/// MenuGenerator.RtDraw calls it each frame, so disabling has to be repeated every frame.
		/// </summary>
		private static List<string> disabledOptionsViaPad;
		static GenericMenuPadControl()
		{
			vPos = new VectorInterpolator();
			vSize = new VectorInterpolator();
			forcedOption = null;
			forcedOptionIndex = -1;
			forcedImmediateSet = false;
			_allowThumbstickNavigation = false;
			enabled = true;
			hintList = new List<MovementHint>();
			// An empty handler is attached so ChangedSelection can be raised without a null check.
			ChangedSelection += (s, e) => { };
			acceptPadKeyList = new List<PadKey>()
			{
				PadKey.X
			};
			cancelPadKeyList = new List<PadKey>()
			{
				PadKey.O
			};
			disabledOptionsViaPad = new List<string>();
		}

		public static void enable()
		{
			enabled = true;
		}

		public static void disable()
		{
			enabled = false;
		}

		public static void allowThumbstickNavigation(bool enable)
		{
			_allowThumbstickNavigation = enable;
		}

		public static void setAcceptPadKeyList(List<PadKey> _acceptPadKeyList)
		{
			acceptPadKeyList = _acceptPadKeyList;
		}

		public static void setCancelPadKeyList(List<PadKey> _cancelPadKeyList)
		{
			cancelPadKeyList = _cancelPadKeyList;
			// A null list becomes empty so the foreach in updatePad still runs.
			if (cancelPadKeyList == null) cancelPadKeyList = new List<PadKey>();
		}

		internal static void clearUnselectableOptions()
		{
			disabledOptionsViaPad.Clear();
		}

		public static void disableOptionViaPad(string option)
		{
			disabledOptionsViaPad.Add(option);
		}

		public static RtMenuOption update(IGamepad pad, List<RtMenuOption> options)
		{
			if (pad == null) return null;
			if (!enabled) return null;
			// A name request takes priority over an index request when both are pending. If the
			// lookup fails, neither is cleared and the request is retried on the next frame.
			if (forcedOption != null || forcedOptionIndex != -1)
			{
				RtMenuOption selOption;
				if (forcedOption != null)
				{
					selOption = getMenuOptionByName(options, forcedOption);
				}
				else
				{
					selOption = getMenuOptionByIndex(options, forcedOptionIndex); 
				}
				if (selOption != null)
				{
					// An immediate set uses a duration of zero, which makes the next updateD call
					// jump straight to the target.
					vPos.setNewTargetD(selOption.vCenter, forcedImmediateSet ? 0 : 0.25);
					vSize.setNewTargetD(selOption.vSize, forcedImmediateSet ? 0 : 0.25);
					forcedOption = null;
					forcedOptionIndex = -1;
				}
			}
			// Input is handled before movement, so a confirm press returns the option at the
			// current target even while the cursor is still gliding toward it.
			RtMenuOption ret = updatePad(pad, options);
			if (ret != null) return ret;

			// Once settled, the cursor re-centres on the nearest enabled option; this keeps it
			// attached when options move or the list changes between frames.
			if (vPos.isAtTarget())
			{
				RtMenuOption nearestItem = getNearestMenuItem(vPos.currentPosition, options);
				if (nearestItem != null)
				{
					Vector2 target = nearestItem.vCenter;
					if (vPos.currentPosition != target)
					{
						vPos.setNewTargetD(target,0.25);
						vSize.setNewTargetD(nearestItem.vSize,0.25);
					}
				}
			}
			else
			{
				vPos.updateD(TordeNo.g.tordeNoTime.secondsThisFrame);
				vSize.updateD(TordeNo.g.tordeNoTime.secondsThisFrame);
			}
			return null;
		}

		public static GenericMenuPadControlStatus savePadControlStatus()
		{
			// Saves targets rather than current positions, so a restore lands where the cursor was
			// heading.
			return new GenericMenuPadControlStatus { pos = vPos.getTarget(),
				size = vSize.getTarget()};
		}

		public static void loadPadControlStatus(GenericMenuPadControlStatus status)
		{
			// A duration of zero means the next update snaps straight to the saved values.
			vPos.setNewTargetD(status.pos,0);
			vSize.setNewTargetD(status.size,0);
		}

		public static event EventHandler<EventArgs> ChangedSelection;

		private static RtMenuOption getMenuOptionByName(List<RtMenuOption> options, string name)
		{
			for(int i=0; i<options.Count(); i++)
			{
				if (options[i].id == name)
				{
					return options[i];
				}
			}
			return null;
		}

		private static RtMenuOption getMenuOptionByIndex(List<RtMenuOption> options, int index)
		{
			if (index < 0 || index >= options.Count)
				return null;
			return options[index];
		}

		private static RtMenuOption getMenuOptionByPosition(List<RtMenuOption> options, Vector2 pos)
		{
			for (int i = 0; i < options.Count(); i++)
			{
				// The position is truncated to integers before the hit test.
				if (options[i].rect.Contains((int)pos.X, (int)pos.Y))
				{
					return options[i];
				}
			}
			return null;
		}

		private static bool checkGamepadDirection(IGamepad pad, PadKey key)
		{
			// A thumbstick move counts only on the frame it crosses the threshold, as a button
			// press would. For Up, a previous Y of 0.5 and a current Y of 0.8 fire; holding at 0.8
			// on the next frame does not fire again.
			float threshold = 0.75f;
			if (pad.buttonJustPressed(key)) return true;
			if (!_allowThumbstickNavigation) return false;
			Vector2 lastThumbstickPosition = pad.getThumbstick(PadThumbstick.Left, PadState.PreviousPadState);
			Vector2 thumbstickPosition = pad.getThumbstick(PadThumbstick.Left, PadState.CurrentPadState);
			switch (key)
			{
				case PadKey.Up: if (lastThumbstickPosition.Y<threshold && thumbstickPosition.Y>threshold ) return true; break;
				case PadKey.Down: if (lastThumbstickPosition.Y > -threshold && thumbstickPosition.Y < -threshold ) return true; break;
				case PadKey.Left: if (lastThumbstickPosition.X > -threshold && thumbstickPosition.X < -threshold) return true; break;
				case PadKey.Right: if (lastThumbstickPosition.X < +threshold && thumbstickPosition.X > threshold) return true; break;
				default: break;
			}
			return false;
		}

		private static RtMenuOption updatePad(IGamepad pad, List<RtMenuOption> options)
		{
			// All four directions search from the same starting target. If several fire in one
			// frame, the last one that finds an option sets the target.
			Vector2 pos = vPos.getTarget();
			if (checkGamepadDirection(pad, PadKey.Up))
			{
				RtMenuOption choosenOption = findOptionInDirection(options, PadKey.Up, pos);
				retargetMovementIfPossible(choosenOption);
			}
			if (checkGamepadDirection(pad, PadKey.Down))
			{
				RtMenuOption choosenOption = findOptionInDirection(options, PadKey.Down, pos);
				retargetMovementIfPossible(choosenOption);
			}
			if (checkGamepadDirection(pad, PadKey.Left))
			{
				RtMenuOption choosenOption = findOptionInDirection(options, PadKey.Left, pos);
				retargetMovementIfPossible(choosenOption);
			}
			if (checkGamepadDirection(pad, PadKey.Right))
			{
				RtMenuOption choosenOption = findOptionInDirection(options, PadKey.Right, pos);
				retargetMovementIfPossible(choosenOption);
			}
			foreach (PadKey key in acceptPadKeyList)
			{
				// Confirming returns the option nearest the cursor's target, not the animated
				// position.
				if (pad.buttonJustPressed(key)) return getNearestMenuItem(vPos.getTarget(), options);
			}
			foreach (PadKey key in cancelPadKeyList)
			{
				// Cancel returns nothing; it only raises the global back flag for other code to
				// act on.
				if (pad.buttonJustPressed(key)) TordeNo.g.backPressed = true;
			}
			return null;
		}

		/// <summary>
		/// Returns true when the option's centre lies outside the 45-degree cone around the
		/// movement axis. For Up or Down with pos (0,0), a centre at (10,-30) has |dx| 10 &lt; |dy|
		/// 30, so it returns false and stays a candidate. A centre at (40,-30) returns true and is
		/// skipped. With checkAllPoints, a corner inside the cone also keeps the option.
		/// </summary>
		private static bool allPointsAreMoreThan45Degrees(Vector2 pos, Rectangle rect, bool upDown, bool checkAllPoints = false)
		{
			RectangleF r = RectangleF.fromRectangle(rect);
			if (upDown == true)
			{
				if (checkAllPoints)
				{
					if (Math.Abs(pos.X - r.x1) < Math.Abs(pos.Y - r.y1)) return false;
					if (Math.Abs(pos.X - r.x2) < Math.Abs(pos.Y - r.y1)) return false;
					if (Math.Abs(pos.X - r.x1) < Math.Abs(pos.Y - r.y2)) return false;
					if (Math.Abs(pos.X - r.x2) < Math.Abs(pos.Y - r.y2)) return false;
				}
				if (Math.Abs(pos.X - r.centerX) < Math.Abs(pos.Y - r.centerY)) return false;
			}
			else
			{
				if (checkAllPoints)
				{
					if (Math.Abs(pos.X - r.x1) > Math.Abs(pos.Y - r.y1)) return false;
					if (Math.Abs(pos.X - r.x2) > Math.Abs(pos.Y - r.y1)) return false;
					if (Math.Abs(pos.X - r.x1) > Math.Abs(pos.Y - r.y2)) return false;
					if (Math.Abs(pos.X - r.x2) > Math.Abs(pos.Y - r.y2)) return false;
				}
				if (Math.Abs(pos.X - r.centerX) > Math.Abs(pos.Y - r.centerY)) return false;
			}
			return true;
		}
		/// <summary>
		/// Chooses the nearest option whose centre lies strictly beyond pos in the pressed
		/// direction, and a matching hint wins outright. The first pass skips options outside the
		/// 45-degree cone. If none remain, a second pass runs without the cone, and null is
		/// returned only when that also finds nothing. On a tie, the earlier option in the list is
		/// kept.
		/// </summary>
		private static RtMenuOption findOptionInDirection(List<RtMenuOption> options, PadKey dir,Vector2 pos, bool discard45degrees = true)
		{
			int i;
			float lowestDistance = 0;
			int actualIndex = -1;

			RtMenuOption actualCandidate = checkHints(options, dir, pos);
			if (actualCandidate != null) return actualCandidate;


			for (i = 0; i < options.Count(); i++)
			{
				RtMenuOption menu = options[i];
				// An option with a null id ends the scan, so later entries are never considered;
				// getNearestMenuItem does the same.
				if (menu.id == null) break;
				if (disabledOptionsViaPad.Contains(menu.id)) continue;
				Vector2 menuPos = menu.vCenter;
				// Strict comparisons exclude options level with pos on the movement axis,
				// including the current option.
				if (dir == PadKey.Up && pos.Y <= menuPos.Y) continue;
				if (dir == PadKey.Down && pos.Y >= menuPos.Y) continue;
				if (dir == PadKey.Left && pos.X <= menuPos.X) continue;
				if (dir == PadKey.Right && pos.X >= menuPos.X) continue;
				if (discard45degrees)
				{
					if (allPointsAreMoreThan45Degrees(pos, menu.rect, dir == PadKey.Up || dir == PadKey.Down)) continue;
				}
				float distance = Vector2.Distance(pos, menuPos);
				if (actualIndex == -1 || distance < lowestDistance)
				{
					actualIndex = i;
					lowestDistance = distance;
				}
			}
			if (actualIndex == -1)
			{
				if (discard45degrees == false) return null;
				return findOptionInDirection(options, dir, pos, false);
			}
			return options[actualIndex];
		}

		private static void retargetMovementIfPossible(RtMenuOption choosenOption)
		{
			// The event fires only when the target actually changes, so pressing toward the option
			// already targeted raises nothing.
			if (choosenOption!=null && choosenOption.vCenter != vPos.getTarget())
			{
				vPos.setNewTargetD(choosenOption.vCenter, 0.25);
				vSize.setNewTargetD(choosenOption.vSize, 0.25);

				ChangedSelection(null, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Compares squared distances, which rank options the same way as true distances without a
		/// square root. Returns null when the scan finds no enabled option.
		/// </summary>
		private static RtMenuOption getNearestMenuItem(Vector2 p,List<RtMenuOption> options)
		{
			int i;
			int choosenOption = -1;
			float minDist = 0;
			for (i = 0; i < options.Count(); i++)
			{
				if (options[i].id == null) break;
				if (disabledOptionsViaPad.Contains(options[i].id)) continue;
				Vector2 menuOption = options[i].vCenter;
				float dist = Tools.sqr(menuOption.X - p.X) + Tools.sqr(menuOption.Y - p.Y);
				if (choosenOption == -1 || dist < minDist)
				{
					minDist = dist;
					choosenOption = i;
				}
			}
			if (choosenOption == -1) return null;
			return options[choosenOption];
		}

		/// <summary>
		/// The request takes effect on the next update call, not here; immediateSet skips the
		/// glide.
		/// </summary>
		public static void setSelectedOption(string option,bool immediateSet = false)
		{
			forcedOption = option;
			forcedImmediateSet = immediateSet;
		}

		public static void setSelectedOptionIndex(int index, bool immediateSet = false)
		{
			forcedOptionIndex = index;
			forcedImmediateSet = immediateSet;
		}

		public static Rectangle getMenuPadPosition()
		{
			// Builds a rectangle centred on the animated position. A position of (100,50) with a
			// size of (40,20) gives (80,40,40,20).
			return new Rectangle((int)(vPos.currentPosition.X - vSize.currentPosition.X / 2),
					(int)(vPos.currentPosition.Y - vSize.currentPosition.Y / 2), (int)vSize.currentPosition.X, (int)vSize.currentPosition.Y);
		}

		/// <summary>
		/// Forces a specific destination when its direction is pressed while the cursor sits on the
		/// source option.
		/// </summary>
		struct MovementHint
		{
			public string sourceOption;
			public PadKey direction;
			public string targetOption;
		};

		private static List<MovementHint> hintList;

		public static void clearHints()
		{
			hintList.Clear();
		}

		/// <summary>
		/// With addReciprocal the reverse move is also registered: A Right to B adds B Left to A. A
		/// key other than the four directions leaves the reverse direction as Up.
		/// </summary>
		public static void addHint(string src, PadKey dir, string dst, bool addReciprocal = false)
		{
			hintList.Add(new MovementHint { sourceOption = src, direction = dir, targetOption = dst });
			if (addReciprocal)
			{
				PadKey reciprocalDir = PadKey.Up;
				switch(dir)
				{
					case PadKey.Up: reciprocalDir = PadKey.Down; break;
					case PadKey.Down: reciprocalDir = PadKey.Up; break;
					case PadKey.Left: reciprocalDir = PadKey.Right; break;
					case PadKey.Right: reciprocalDir = PadKey.Left; break;
				}
				hintList.Add(new MovementHint { sourceOption = dst, direction = reciprocalDir, targetOption = src });
			}
		}

		/// <summary>
		/// Finds the option whose rectangle contains pos and returns the target of the first hint
		/// for that option and direction. A target id that is not in the list yields null, which
		/// lets findOptionInDirection fall back to the geometric search.
		/// </summary>
		private static RtMenuOption checkHints(List<RtMenuOption> options, PadKey dir,Vector2 pos)
		{
			int i;
			RtMenuOption thisOption = getMenuOptionByPosition(options, pos);
			if (thisOption == null) return null;
			for (i = 0; i < hintList.Count; i++)
			{
				if (hintList[i].direction != dir) continue;
				if (hintList[i].sourceOption != thisOption.id) continue;
				return getMenuOptionByName(options, hintList[i].targetOption);
			}
			return null;
		}
	}
}
