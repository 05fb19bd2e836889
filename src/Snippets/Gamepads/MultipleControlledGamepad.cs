/**
 	Multiple controlled gamepad.
 	
 	But it's not a multiple gamepad per se. 
 	Instead, you tag other physical pads as "used by this virtual controller", 
 	and treat them as a single pad with the values computed for you.
	
	Like :
		- if any pad is pressed, button is pressed
		- The thumbsticks are added together
		and treated as a controlled multiple gamepad.
 	
 	Very handy for developping split keyboard/touch controls methods.
 */
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Snippets.Gamepads;

namespace Snippets.Gamepads
{
	/// <summary>
	/// This is a virtual pad that merges the pads it has been given: a button is down if any
	/// connected pad has it down, and the thumbsticks are added together.
	/// </summary>
	public class MultipleControlledGamepad: IGamepad
	{
		private List<IGamepad> gamepadList = new List<IGamepad>();
		private List<IGamepad>updatedGamepadList;

		public MultipleControlledGamepad ()
		{

		}

		/// <summary>
		/// A list given to setControllers takes effect here, before the child pads update, so the
		/// swap always happens at a frame boundary.
		/// </summary>
		public void update(float deltaTime)
		{

			//change pad list before update does happen
			if (updatedGamepadList != null)
			{
				// The list is used as given and not copied, so later changes the caller makes to
				// it also change this pad.
				gamepadList = updatedGamepadList;
				updatedGamepadList = null;
			}

			for (int  i = 0; i < gamepadList.Count; i++)
				gamepadList[i].update (deltaTime);

		}
		
		public PadType getPadType()
		{
			return PadType.MultipleController;
		}
		
		public bool IsConnected
		{
			get
			{
				for (int i = 0; i < gamepadList.Count; i++)
				{
					if (gamepadList[i].IsConnected)
						return true;
				}
				return false;
			}
		}

		public bool HasBeenUsed
		{
			get { 
					for (int i = 0; i < gamepadList.Count; i++)
					{
						if (gamepadList[i].HasBeenUsed)
							return true;
					}
					return false;
				}
		}
		
		/// <summary>
		/// controllerList must not be null, because update would then keep it and the loops would
		/// fail when they read its Count.
		/// </summary>
		public void setControllers(List<IGamepad> controllerList)
		{//the pad goes into another list before being effective

			updatedGamepadList = controllerList;
              
		}

		/// <summary>
		/// Disconnected pads are skipped, and the summed value is clamped to [-1, 1] per axis. For
		/// example, 0.7 plus 0.6 on X gives 1.0, not 1.3.
		/// </summary>
		private Vector2 computeCollectiveThumbstick(PadThumbstick thumbstick, PadState padState)
		{
			Vector2 returned = Vector2.Zero;
			
			for (int i = 0; i < gamepadList.Count; i++)
			{
				if (gamepadList[i].IsConnected)
					returned += gamepadList[i].getThumbstick(thumbstick, padState);
			}

            return Tools.clamp(returned, new Vector2(-1), new Vector2(1));
		}
		
		public Vector2 getThumbstick(PadThumbstick thumbstick, PadState padState)
		{
			switch (thumbstick)
			{
				case PadThumbstick.Left: return computeCollectiveThumbstick(thumbstick, padState);
				case PadThumbstick.Right: return computeCollectiveThumbstick(thumbstick, padState);
				default: return Vector2.Zero;
			}
			
		}
		
		public bool buttonDown(PadKey key)
		{
			bool returned = false;
			
			for (int i = 0; i < gamepadList.Count; i++)
			{
				if (gamepadList[i].IsConnected)
					returned |= gamepadList[i].buttonDown(key);
			}

			return returned;

		}
		
		/// <summary>
		/// With no pads, or no connected pads, this and the other button queries return false.
		/// </summary>
		public bool buttonJustPressed(PadKey key)
		{
			bool returned = false;
			
			for (int i = 0; i < gamepadList.Count; i++)
			{
				if (gamepadList[i].IsConnected)
					returned |= gamepadList[i].buttonJustPressed(key);
			}
			
			return returned;
			
			
		}

		public bool buttonJustReleased(PadKey key)
		{
            bool returned = false;

            for (int i = 0; i < gamepadList.Count; i++)
            {
                if (gamepadList[i].IsConnected)
                    returned |= gamepadList[i].buttonJustReleased(key);
            }

            return returned;
		}
		
	}
	
}
