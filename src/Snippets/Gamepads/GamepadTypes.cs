/*
 * Describes pad input apart from any hardware. A snapshot struct holds the D-pad,
 * PlayStation-named buttons, two thumbsticks and a connection flag. Enums select a key, the
 * current or previous snapshot, a stick, and the kind of pad.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
namespace Snippets.Gamepads
{
	/// <summary>
	/// A default value reads as disconnected, with nothing pressed and both sticks at zero.
	/// </summary>
	struct GenericGamepadState
    {
        public _DPad DPad;
        public _Buttons Buttons;
        public _ThumbSticks ThumbSticks;
        public bool isConnected;

        public struct _DPad
        {
            public bool Up;
            public bool Down;
            public bool Left;
            public bool Right;
        }
        public struct _Buttons
        {
            public bool X;
            public bool O;
            public bool Square;
            public bool Triangle;
			public bool L1;
			public bool R1;
			/// <summary>
			/// The triggers are stored as booleans; GenericGamepad sets them when the analog value
			/// is above 0.5.
			/// </summary>
			public bool L2;
			public bool R2;
			public bool Start;
			public bool Select;
        }
        public struct _ThumbSticks
        {
            public Vector2 Left;
            public Vector2 Right;
        }
    }

    public enum PadKey
    {
        Up,
        Down,
        Left,
        Right,
        Square,
        X,
        O,
        Triangle,
        L1,
        L2,
        R1,
        R2,
        Start,
        Select
    }
    public enum PadState
    {
        CurrentPadState,
        PreviousPadState
    }
    public enum PadThumbstick
    {
        Left,
        Right
    }
	public enum PadType
	{
		Unknown,
		GenericPad,
		AppleRemote,
		MultipleController
	}
	
}
