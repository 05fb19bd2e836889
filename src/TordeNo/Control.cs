using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Input;
using Snippets;

namespace TordeNo
{
	/// <summary>
	/// Handles the gathering of user-inputted Control information and its translation
	/// into usable messages for the game itself
	/// </summary>
    static class Control
    {
        // --------------------------
        // STATIC MEMBERS
        // --------------------------
        public static int nFrame;

        // --------------------------
        // PUBLIC STATIC METHODS
        // --------------------------

        public static void initialize()
        {
        }

        /// <summary>
        /// Each delta is clamped to -1..1; when both are nonzero, both become zero, so diagonal
        /// moves are dropped.
        /// </summary>
        static void adjustDeltas(ref int deltaX, ref int deltaY)
        {
            // limint the movements to longitudinal, non-diagonal
            if (deltaX < -1) deltaX = -1;
            if (deltaX >  1) deltaX =  1;
            if (deltaY < -1) deltaY = -1;
            if (deltaY >  1) deltaY =  1;
            if (deltaX != 0 && deltaY != 0) deltaX = deltaY = 0; 
        }

        public static void update()
        {            
            nFrame++;
            
            foreach (GestureSample gs in GestureManager.gestureList)
            {
                // Taps are ignored in free-fall mode, when no bombs remain, and on the left and
                // right screen edges.
                if (gs.GestureType == GestureType.Tap && !g.partida.freeFallMode)
                {
                    if(g.partida.nBombs <= 0)
                        continue;                        
                    if (gs.Position.X <= 0 || gs.Position.X >= g.guiWidth )
                        continue;

                    if (g.partida.ingameMenuStatus == IngameMenuStatus.StartTipMenu)
                    {
                        // advance physics one frame so the bombs fall still and our first explosion doesn't 
                        // make bodies fly all around.
                        // NOTE: We can't do this somewhere else as it'll make the bodies fly all around 
                        // between level reload and new bomb introduced action.
                        // The call to step sets all bodies on a "FALLING" mode. A little bit of a hack.
                        g.world.Step(0.01f);

                        // the tip menu isn't visible anymore
                        g.partida.ingameMenuStatus = IngameMenuStatus.None;

                    }

                    Vector2 pos = FarseerManager.screenToWorld(gs.Position);
					FarseerManager.manBomberExplosion(pos);
                    // Each bomb resets the combo count.
                    g.partida.nBombs--;
                    g.partida.nBombsExploded++;
                    g.partida.comboCount = 0;
                    Sound.playSfx(Sound.explosion);
                    
                    ExplosionSprite sprite = new ExplosionSprite(1.0f);
                    sprite.position = pos;
                    g.level.spriteList.Add(sprite);
                }
            }
        }
    }
} // /namespace
