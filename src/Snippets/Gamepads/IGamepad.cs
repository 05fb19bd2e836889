/*
 * Every pad source offers this contract: a per-frame update, button state and edge queries,
 * connection and first-use flags, the pad kind, and thumbsticks read from either snapshot.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
namespace Snippets.Gamepads
{
public interface IGamepad
{

		void update (float deltaTime);

        bool buttonDown(PadKey key);
        bool buttonJustPressed(PadKey key);
        bool buttonJustReleased(PadKey key);

        bool IsConnected { get; }
		bool HasBeenUsed { get; }

		PadType getPadType ();
        /// <summary>
        /// A caller that leaves out padState gets the current snapshot.
        /// </summary>
        Vector2 getThumbstick(PadThumbstick thumbstick, PadState padState = PadState.CurrentPadState);

	}

}
