/*
 * Lists the top-level game states: initialization, two loading phases, load end, menu and play.
 */
namespace TordeNo
{
    public enum FSMStatus
    {
        FSM_INITIALIZE,
        FSM_LOAD_P1,
        FSM_LOAD_P2,
        FSM_LOAD_END,
        FSM_MENU,
        FSM_PLAYING
    }
}
