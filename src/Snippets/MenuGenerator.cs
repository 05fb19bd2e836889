/*
 * Collects the menu rectangles drawn each frame and works out which one the player picks. RtDraw
 * starts a frame by clearing the option list and the pad control's disabled options. Drawing code
 * then calls addRectangle for each option, and RtUpdate checks a forced choice first, then the
 * gamepad, then tap gestures from GestureManager. Option objects come from a fixed pool that is
 * reused each frame.
 */
using System.Collections.Generic;
using System.Diagnostics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;


namespace Snippets
{
	[DebuggerDisplay("{id} {rect}")]
	public class RtMenuOption
	{
		public Rectangle rect;
		public string id;

		/// <summary>
		/// Integer division rounds the centre down: rect (10,20,5,5) gives (12,22). vCenter uses
		/// the same integer maths.
		/// </summary>
		public Point center
		{
			get
			{
				return new Point(rect.X + rect.Width / 2, rect.Y + rect.Height / 2);
			}
		}

		public Vector2 vCenter
		{
			get
			{
				return new Vector2(rect.X + rect.Width / 2, rect.Y + rect.Height / 2);
			}
		}

		public Vector2 vSize
		{
			get
			{
				return new Vector2(rect.Width, rect.Height);
			}
		}
	}


	internal class MenuGenerator
	{
		private const int MaxMenuOptions = 128;

		public static bool EnabledInteraction = true;
		private static List<RtMenuOption> optionList = new List<RtMenuOption>();
		private static string forcedNextOption;
		private static RtMenuOption[] rtMenuOptionPool;
		private static int currentMenuOptionPool;

		public static void setForcedNextOptionIfAvailable(string str)
		{
			foreach (RtMenuOption o in optionList)
			{
				if (o.id == str)
				{
					forcedNextOption = str;
					return;
				}
			}
		}

		public static int getNumAvailableOptions()
		{
			return optionList.Count;
		}

		/// <summary>
		/// Takes the next pooled object, so at most 128 options may be added after each RtDraw. A
		/// reference kept from an earlier frame sees its values overwritten.
		/// </summary>
		public static void addRectangle(Rectangle rect,string id)
		{
			RtMenuOption mo = rtMenuOptionPool[currentMenuOptionPool++];
			mo.rect = rect;
			mo.id = id;
			optionList.Add(mo);
		}

		public static void RtDraw()
		{
			if (rtMenuOptionPool == null)
			{
				rtMenuOptionPool = new RtMenuOption[MaxMenuOptions];
				for (int i = 0; i < MaxMenuOptions; i++)
				{
					rtMenuOptionPool[i] = new RtMenuOption();
				}
			}
			optionList.Clear();
			currentMenuOptionPool = 0;
			GenericMenuPadControl.clearUnselectableOptions();
		}

		/// <summary>
		/// A forced option is returned once, even while interaction is disabled. The tap hit test
		/// includes all four edges of each rectangle.
		/// </summary>
		public static bool RtUpdate(out string choosenOption)
		{
			if(forcedNextOption != null)
			{
				choosenOption = forcedNextOption;
				forcedNextOption = null;
				return true;
			}
			choosenOption = null;
			if(EnabledInteraction == false)return false;

			if (TordeNo.g.pad != null)
			{
				RtMenuOption ret = GenericMenuPadControl.update(TordeNo.g.pad, optionList);
				if (ret != null)
				{
					choosenOption = ret.id;
					return true;
				}
			}

			foreach(GestureSample g in GestureManager.gestureList)
			{
				if (g.GestureType == GestureType.Tap)
				{
					foreach (RtMenuOption rect in optionList)
					{
						if (rect.rect.X <= g.Position.X && rect.rect.Y <= g.Position.Y &&
							rect.rect.X + rect.rect.Width >= g.Position.X && rect.rect.Y + rect.rect.Height >= g.Position.Y)
						{
							choosenOption = rect.id;
							return true;
						}
					}
				}
			}
			return false;
		}

		public static bool optionExists(string opt)
		{
			foreach (RtMenuOption o in optionList)
			{
				if (o.id == opt)
				{
					return true;
				}
			}
			return false;
		}
	}
}
