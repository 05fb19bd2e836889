/*
 * Names which in-game menu, if any, is showing: none, end of level, pause, a start tip, waiting
 * for an online match to end, or the online end menu.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using Snippets;
using Snippets.Gamepads;

using FarseerPhysics;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Common;
using FarseerPhysics.Factories;
using TordeNo;
using TordeNo.Networking;
namespace TordeNo
{
    public enum IngameMenuStatus
    {
        /// <summary>
        /// None is 0, so it is the default value of this enum.
        /// </summary>
        None,
        EndLevelMenu,
        PauseMenu,
        StartTipMenu,
        OnlineWaitEnd,
        OnlineEndLevelMenu
    }
}
