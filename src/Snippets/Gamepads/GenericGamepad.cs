/**
 * 	Generic gamepad : Xbox and PlayStation compatible.
 * 	
 * 	This class represents a xbox or playstation compliant gamepad. It is not platform specific.
 *  
 *  Currently just a wrapper around XNA In-built gamepad class.
 * 	
 */

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
namespace Snippets.Gamepads
{
    /// <summary>
    /// Adapts one XNA gamepad slot to IGamepad and keeps two snapshots so that presses and releases
    /// can be detected. Each update moves the current snapshot to the previous one and reads a new
    /// one through readCurrentState. That method maps XNA buttons to PlayStation names, turns the
    /// triggers into booleans and latches the used flag. buttonDown, buttonJustPressed and
    /// buttonJustReleased compare the two snapshots, so update has to run once per frame before
    /// they are called. Before the first update both snapshots are defaults, so every query returns
    /// false or zero.
    /// </summary>
    public class GenericGamepad : IGamepad
    {

        private GenericGamepadState lastPadState = new GenericGamepadState();
        private GenericGamepadState currentPadState = new GenericGamepadState();

        /// <summary>
        /// Cached pad kind: set back to Unknown whenever the pad is disconnected, and set to
        /// GenericPad by the first call that sees it connected.
        /// </summary>
        private PadType padType = PadType.Unknown;
        private int playerIndex;
        /// <summary>
        /// Set by readCurrentState the first time a D-pad, face, shoulder, Start or Select button
        /// reads as pressed; triggers and sticks do not count, and nothing in this class clears it.
        /// </summary>
        public bool inputHappened = false;

        public bool IsConnected
        {
            get { return currentPadState.isConnected; }
        }

        public bool HasBeenUsed
        {
            get { return inputHappened; }
        }

        public GenericGamepad(int _playerIndex)
        {

            // The index is cast to XNA PlayerIndex on every read, where 0 to 3 stand for
            // PlayerIndex.One to Four.
            this.playerIndex = _playerIndex;
            lastPadState = new GenericGamepadState();
            currentPadState = new GenericGamepadState();
        }

        public PadType getPadType()
        {
            // While disconnected the cache is reset, so a pad plugged in again gets its kind
            // worked out anew.
            if (!currentPadState.isConnected)
            {
                padType = PadType.Unknown;
                return padType;
            }

            if (padType != PadType.Unknown)
                return padType;

			padType = PadType.GenericPad;
			return padType;

        }
        public int getIndex()
        {
            return playerIndex;
        }

        public void update(float deltaTime)
        {
            //store two frames
            lastPadState = currentPadState;
            // The copy has to come first so the previous frame survives for the edge queries;
            // assigning the struct copies the whole snapshot.
            currentPadState = readCurrentState(playerIndex);

        }

        private GenericGamepadState readCurrentState(int playerIndex)
        {
            GenericGamepadState returned = new GenericGamepadState();

            GamePadState XnaPadState = Microsoft.Xna.Framework.Input.GamePad.GetState((PlayerIndex)playerIndex);

            returned.isConnected = XnaPadState.IsConnected;
            returned.DPad.Up = (XnaPadState.DPad.Up == ButtonState.Pressed);
            returned.DPad.Down = (XnaPadState.DPad.Down == ButtonState.Pressed);
            returned.DPad.Left = (XnaPadState.DPad.Left == ButtonState.Pressed);
            returned.DPad.Right = (XnaPadState.DPad.Right == ButtonState.Pressed);

            // Xbox face letters are matched to PlayStation names by position: X becomes Square, A
            // becomes X (cross), B becomes O and Y becomes Triangle.
            returned.Buttons.Square = (XnaPadState.Buttons.X == ButtonState.Pressed);
            returned.Buttons.X = (XnaPadState.Buttons.A == ButtonState.Pressed);
            returned.Buttons.O = (XnaPadState.Buttons.B == ButtonState.Pressed);
            returned.Buttons.Triangle = (XnaPadState.Buttons.Y == ButtonState.Pressed);
            returned.Buttons.L1 = (XnaPadState.Buttons.LeftShoulder == ButtonState.Pressed);
            returned.Buttons.R1 = (XnaPadState.Buttons.RightShoulder == ButtonState.Pressed);
            // A trigger counts as pressed only when it is strictly above half travel, so exactly
            // 0.5 reads as released.
            returned.Buttons.L2 = (XnaPadState.Triggers.Left > 0.5f);
            returned.Buttons.R2 = (XnaPadState.Triggers.Right > 0.5f);
            returned.Buttons.Start = (XnaPadState.Buttons.Start == ButtonState.Pressed);
            // The XNA Back button is reported as Select.
            returned.Buttons.Select = (XnaPadState.Buttons.Back == ButtonState.Pressed);

            returned.ThumbSticks.Left.X = XnaPadState.ThumbSticks.Left.X;
            returned.ThumbSticks.Left.Y = XnaPadState.ThumbSticks.Left.Y;
            returned.ThumbSticks.Right.X = XnaPadState.ThumbSticks.Right.X;
            returned.ThumbSticks.Right.Y = XnaPadState.ThumbSticks.Right.Y;

            // Once the flag is set this check is skipped; it is tested against the new reading
            // before that reading becomes the current snapshot.
            if (!HasBeenUsed)
            {
                inputHappened |= returned.DPad.Up || returned.DPad.Down || returned.DPad.Left || returned.DPad.Right;
                inputHappened |= returned.Buttons.Square || returned.Buttons.O || returned.Buttons.Triangle || returned.Buttons.X;
                inputHappened |= returned.Buttons.L1 || returned.Buttons.R1 || returned.Buttons.Start || returned.Buttons.Select;
            }

            return returned;
        }

        public Vector2 getThumbstick(PadThumbstick thumbstick, PadState padState)
        {
            GenericGamepadState ggs;

            // Any value other than PreviousPadState reads the current snapshot.
            if (padState == PadState.PreviousPadState)
                ggs = lastPadState;
            else
                ggs = currentPadState;

            switch (thumbstick)
            {
                case PadThumbstick.Left: return ggs.ThumbSticks.Left;
                case PadThumbstick.Right: return ggs.ThumbSticks.Right;
                default: return Vector2.Zero;
            }

        }


        /// <summary>
        /// Passing by ref avoids copying the snapshot struct on every query.
        /// </summary>
        private bool buttonDown(ref GenericGamepadState state, PadKey key)
        {
            return __buttonDown(ref state, key);
        }
        /// <summary>
        /// A key with no mapping returns false instead of throwing.
        /// </summary>
        private bool __buttonDown(ref GenericGamepadState state, PadKey key)
        {

            switch (key)
            {
                case PadKey.Up: return state.DPad.Up;
                case PadKey.Down: return state.DPad.Down;
                case PadKey.Left: return state.DPad.Left;
                case PadKey.Right: return state.DPad.Right;
                case PadKey.Square: return state.Buttons.Square;
                case PadKey.X: return state.Buttons.X;
                case PadKey.O: return state.Buttons.O;
                case PadKey.Triangle: return state.Buttons.Triangle;
                case PadKey.L1: return state.Buttons.L1;
                case PadKey.L2: return state.Buttons.L2;
                case PadKey.R1: return state.Buttons.R1;
                case PadKey.R2: return state.Buttons.R2;
                case PadKey.Start: return state.Buttons.Start;
                case PadKey.Select: return state.Buttons.Select;
                default: return false;
            }

        }

        public bool buttonDown(PadKey key)
        {
            return buttonDown(ref currentPadState, key);
        }

        public bool buttonJustPressed(PadKey key)
        {

            // Example: pressed now and up last frame gives true; held across both frames gives
            // false.
            if (buttonDown(ref currentPadState, key) && !buttonDown(ref lastPadState, key))
                return true;

            return false;

        }

        public bool buttonJustReleased(PadKey key)
        {

            // True only on the frame the button goes up: up now and pressed in the previous
            // snapshot.
            if (!buttonDown(ref currentPadState, key) && buttonDown(ref lastPadState, key))
                return true;

            return false;

        }



    }
}
