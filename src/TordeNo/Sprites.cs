/*
 * Short-lived screen animations drawn through the GUI sprite batch. Each sprite advances its own
 * state inside draw, so animation time only passes while something keeps drawing it, and once
 * mustBeRemoved is set draw returns immediately. Bomb, star and text popups share one pattern:
 * pulse in place for 0.3 s, then slide linearly to a HUD position over 0.3 s, and only on arrival
 * apply their effect on the match by adding a bomb, a star or score. ExplosionSprite instead plays
 * the explosion frames from a world-space position and removes itself after the last frame.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Snippets;
using System;

namespace TordeNo
{
    /// <summary>
    /// Created by BombObject.convertToSprite at the bomb's screen position; the bomb count goes up
    /// only when this sprite finishes its slide.
    /// </summary>
    class BombSprite : GameSprite
    {
        enum SpriteStatus
        {
            Pulsing,
            ToScore,
            Die,
        }

        SpriteStatus status;
        float statusTime;
        Vector2 initialPos;
        float baseScale;

        float PulseTime = 0.3f;
        float ToScoreTime = 0.3f;

        public BombSprite(float _baseScale)
        {
            baseScale = scale = _baseScale;
            status = SpriteStatus.Pulsing;
            statusTime = 0;
        }

        void update()
        {
            float dt = g.tordeNoTime.secondsThisFrame;
            switch (status)
            {
                case SpriteStatus.Pulsing:
                    {
                        statusTime += dt;
                        // Resetting statusTime drops the rest of this frame's time, and initialPos
                        // is captured now so the slide starts from wherever the sprite was at the
                        // switch.
                        if (statusTime >= PulseTime)
                        {
                            status = SpriteStatus.ToScore;
                            statusTime = 0;
                            initialPos = position;
                            scale = baseScale;
                        }
                        else
                        {
                            // Sine over half a period adds 0 rising to 1 and back to 0, e.g. base
                            // 0.3 peaks at 1.3 halfway through, at 0.15 s.
                            scale = baseScale + (float)Math.Sin(statusTime / PulseTime * MathHelper.Pi);
                        }
                    }
                    break;
                case SpriteStatus.ToScore:
                    {
                        statusTime += dt;
                        // Recomputed every frame from guiWidth, so the target follows a change of
                        // GUI width during the slide.
                        Vector2 finalPos = new Vector2(g.guiWidth - 50, 130);

                        if(g.partida.freeFallMode)
                            finalPos = new Vector2(220, 110);

                        float p = statusTime / ToScoreTime;
                        // p is clamped so the last frame lands exactly on the target even when
                        // statusTime overshoots; the Die state has no case, so nothing more
                        // happens in update.
                        if (p >= 1)
                        {
                            p = 1;
                            mustBeRemoved = true;
                            status = SpriteStatus.Die;
                            
                            if(!g.partida.freeFallMode)
                            {
                                // Capped at getMaxBombs, e.g. with capacity 10 a bomb arriving at
                                // 10 leaves the count at 10.
                                g.partida.nBombs++;
                                if (g.partida.nBombs > g.progress.getMaxBombs())
                                    g.partida.nBombs = g.progress.getMaxBombs();
                            }                            
                        }

                        // Linear interpolation, e.g. p 0.5 puts the sprite halfway from initialPos
                        // to finalPos.
                        position = initialPos + (finalPos - initialPos) * p;
                    }
                    break;
            }
        }
        public override void draw()
        {
            if (mustBeRemoved) return;
            update();
            Vector2 origin = new Vector2(rect.Width / 2, rect.Height / 2);
            g.guiSpriteBatch.Draw(ObjectsGfx.tex, position, rect, Color.White, 0, origin, scale, SpriteEffects.None,1);
        }
    }

    /// <summary>
    /// Its position is in physics world units and is converted to screen space on every draw,
    /// unlike the other sprites, whose positions are already screen coordinates.
    /// </summary>
    class ExplosionSprite : GameSprite
    {
        float statusTime;
        float baseScale;

        public ExplosionSprite(float _baseScale)
        {
            baseScale = scale = _baseScale;
            statusTime = 0;
        }

        void update()
        {
            float dt = g.tordeNoTime.secondsThisFrame;
            statusTime += dt;
        }
        public override void draw()
        {
            if (mustBeRemoved) return;
            update();

            const float frameTime = 0.1f; // cada frame deve ser apresentado por 100 milissegundos
            // Frame index from elapsed time, e.g. 0.25 s gives frame 2; with four frames the
            // sprite removes itself once 0.4 s have passed.
            int frame=(int)(statusTime/frameTime);
            if (frame >= IngameGfx.explosions.Length)
            {
                mustBeRemoved = true;
                return;
            }

            Rectangle r =  IngameGfx.explosions[frame];
            Vector2 origin = new Vector2(r.Width / 2, r.Height / 2);
            Vector2 worldPos = FarseerManager.worldToScreen(position);
            g.guiSpriteBatch.Draw(IngameGfx.tex, worldPos, r, Color.White, 0, origin, scale, SpriteEffects.None, 1);
        }
    }


    /// <summary>
    /// Draws rect from the objects atlas centred on position at the given scale; subclasses
    /// override draw to advance their animation first.
    /// </summary>
    public class GameSprite
    {
        public Vector2 position;
        public float scale = 1;
        public Rectangle rect;
        public bool mustBeRemoved=false;

        public virtual void draw()
        {
            // Integer division of the size puts the origin at the centre, rounding down for odd
            // sizes.
            Vector2 origin = new Vector2(rect.Width / 2, rect.Height / 2);
            g.guiSpriteBatch.Draw(ObjectsGfx.tex, position, rect, Color.White, 0, origin, scale, SpriteEffects.None,1);
        }
    }

    /// <summary>
    /// Same pulse-and-slide pattern as BombSprite; StarObject.convertToSprite creates it only
    /// outside free-fall mode.
    /// </summary>
    class StarSprite : GameSprite
    {
        enum SpriteStatus
        {
            Pulsing,
            ToScore,
            Die,
        }

        SpriteStatus status;
        float statusTime;
        Vector2 initialPos;
        float baseScale;

        float PulseTime = 0.3f;
        float ToScoreTime = 0.3f;

        public StarSprite(float _baseScale)        
        {
            baseScale = scale = _baseScale;
            status = SpriteStatus.Pulsing;
            statusTime = 0;
        }

        void update()
        {         
            float dt = g.tordeNoTime.secondsThisFrame;
            switch(status)
            {
                case SpriteStatus.Pulsing:
                    {
                        statusTime += dt;
                        if(statusTime>=PulseTime)
                        {
                            status = SpriteStatus.ToScore;
                            statusTime = 0;
                            initialPos = position;
                            scale = baseScale;
                        }
                        else
                        {
                            scale = baseScale + (float)Math.Sin(statusTime/PulseTime*MathHelper.Pi);
                        }
                    }
                    break;
                case SpriteStatus.ToScore:
                    {
                        statusTime += dt;
                        // These targets differ from BombSprite's, so the two kinds of sprite end
                        // at different points.
                        Vector2 finalPos = new Vector2(g.guiWidth-100,120);

                        if (g.partida.freeFallMode)
                            finalPos = new Vector2(220, 120);

                        float p = statusTime / ToScoreTime;
                        if(p>=1)
                        {
                            p = 1;
                            mustBeRemoved = true;
                            status = SpriteStatus.Die;
                            // The star is counted through g.game only when the slide ends, not
                            // when the star object is collected.
                            g.game.addNewStar();
                        }

                        position = initialPos + (finalPos - initialPos) * p;
                    }
                    break;
            }
        }

        public override void draw()
        {
            if (mustBeRemoved) return;
            update();

            Vector2 origin = new Vector2(rect.Width / 2, rect.Height / 2);
            g.guiSpriteBatch.Draw(ObjectsGfx.tex, position, rect, Color.White, 0, origin, scale, SpriteEffects.None,1);
        }
    }

    /// <summary>
    /// Score popup: the text and the points are passed separately, so what is shown and what is
    /// added can differ.
    /// </summary>
    class TextSprite : GameSprite
    {
        enum SpriteStatus
        {
            Pulsing,
            ToScore,
            Die,
        }

        SpriteStatus status;
        float statusTime;
        string text;
        int scorePlus;
        Vector2 initialPos;
        float baseScale;

        float PulseTime = 0.3f;
        float ToScoreTime = 0.3f;

        public TextSprite(string _text, int _scorePlus, float _baseScale)
        {
            scorePlus = _scorePlus;
            text = _text;
            baseScale = scale = _baseScale;
            status = SpriteStatus.Pulsing;
            statusTime = 0;
        }

        void update()
        {
            float dt = g.tordeNoTime.secondsThisFrame;
            switch (status)
            {
                case SpriteStatus.Pulsing:
                    {
                        statusTime += dt;
                        if (statusTime >= PulseTime)
                        {
                            status = SpriteStatus.ToScore;
                            statusTime = 0;
                            initialPos = position;
                            scale = baseScale;
                        }
                        else
                        {
                            scale = baseScale + (float)Math.Sin(statusTime / PulseTime * MathHelper.Pi);
                        }
                    }
                    break;
                case SpriteStatus.ToScore:
                    {
                        statusTime += dt;
                        // Unlike the other popups, the target is fixed and does not depend on
                        // free-fall mode.
                        Vector2 finalPos = new Vector2(200,110);
                      
                        float p = statusTime / ToScoreTime;
                        if (p >= 1)
                        {
                            p = 1;
                            mustBeRemoved = true;                          
                            status = SpriteStatus.Die;
                            // Points reach rawScore only on arrival, so a popup that is never
                            // drawn to the end adds nothing.
                            g.partida.rawScore += scorePlus;
                        }

                        position = initialPos + (finalPos - initialPos) * p;
                    }
                    break;
            }
        }

        public override void draw()
        {
            if (mustBeRemoved) return;
            update();

            // The pulse is applied through the shared font's scale, which is set before each
            // print.
            g.defaultFont.setScale(scale);
            g.defaultFont.print(g.guiSpriteBatch, (int)position.X, (int)position.Y, text, PrintFlags.Middle| PrintFlags.Center);
        }
    }
}
