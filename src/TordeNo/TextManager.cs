/*
 * Shows short animated captions from a queue. addText and addGoal append TextPrint entries that
 * live 1 second, and only the first two entries are ever updated or drawn. While a second entry
 * waits, draw pushes the head into its fade-out, so a new caption cuts the current one short, and
 * update removes the head once its time runs out.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Snippets;
using Microsoft.Xna.Framework;
		
namespace TordeNo
{
    static class TextManager
    {
        public static List<TextPrint> textList = new List<TextPrint>();

        public static void clear()
        {
            TextManager.textList.Clear();
        }

        public static void addGoal()
        {
            TextPrint t = new TextPrint();
            t.baseScale = 1.5f;
            t.initialScale = 4.0f;
            t.text = "GOAL";
            t.timeToScale = 0.1f;
            t.timeToLive = 1.0f;
            t.timeToFadeOut = 0.1f;
            t.parseParameters();
            TextManager.textList.Add(t);
        }

        public static TextPrint addText(string text1, string text2)
        {
            TextPrint t = new TextPrint();
            t.baseScale = 1.5f;
            t.initialScale = 4.0f;
            t.text = text1;
            t.text2 = text2;
            t.timeToScale = 0.1f;
            t.timeToLive = 1.0f;
            t.timeToFadeOut = 0.1f;
            t.parseParameters();
            TextManager.textList.Add(t);
            return t;
        }

        public static void update()
        {
            if (TextManager.textList.Count() > 0)
            {
                TextManager.textList[0].update();
                // When the head finishes, the next entry takes its place and is advanced once in
                // the same frame. The entry behind it is then advanced too.
                if (TextManager.textList[0].finished())
                {
                    TextManager.textList.RemoveAt(0);
                    if (TextManager.textList.Count() > 0)
                    {
                        TextManager.textList[0].update();
                    }
                }
            }
            if (TextManager.textList.Count() > 1)
            {
                TextManager.textList[1].update();
            }
        }
        public static void draw()
        {
            if (TextManager.textList.Count() > 1)
            {
                TextManager.textList[0].forceStartFadeout();
            }
            if (TextManager.textList.Count() > 0)
            {
                TextManager.textList[0].draw();
            }
            if (TextManager.textList.Count() > 1)
            {
                TextManager.textList[1].draw();
            }
        }
    }

    class TextPrint
    {
        public string text;
        public string text2;
        public float currentTime;
        public float timeToLive;
        public float baseScale;
        public float initialScale;
        public float timeToScale;
        public float timeToFadeOut;

        public void parseParameters()
        {
        }

        public bool finished()
        {
            return this.currentTime >= this.timeToLive;
        }

        public void update()
        {
            this.currentTime += g.tordeNoTime.secondsThisFrame;
        }

        /// <summary>
        /// Moves time forward to the start of the fade-out, never backward. With timeToLive 1.0 and
        /// timeToFadeOut 0.1, a currentTime of 0.3 becomes 0.9.
        /// </summary>
        public void forceStartFadeout()
        {
            float fadeTime = this.timeToLive - this.timeToFadeOut;
            if (this.currentTime < fadeTime)
            {
                this.currentTime = fadeTime;
            }
        }

        public void draw()
        {
            int ypos = g.guiHeight - 100;
            float horizontalSqueeze = 1;
            // Width is measured at baseScale. Text wider than the GUI is squeezed horizontally, so
            // 1600 units on a 1280-wide GUI gives a factor of 0.8.
            int larg = (int)g.defaultFont.getTextWidth(text, PrintFlags.Scale, new Vector2(baseScale));
            if (larg > g.guiWidth)
            {
                horizontalSqueeze = (float)g.guiWidth / larg;
            }
            float scale = baseScale;
            // During the first timeToScale seconds, the scale is interpolated between initialScale
            // and baseScale.
            if (currentTime < this.timeToScale)
            {
                scale = Tools.lerpWithSaturation(baseScale, initialScale, timeToScale, 0, currentTime);
            }

            ypos -= g.defaultFont.getFontHeight(new Vector2(scale, scale)) / 2;

            float alpha = 1.0f;
            // In the last timeToFadeOut seconds, alpha is interpolated from the fade start to
            // timeToLive.
            if (this.timeToLive - this.currentTime < this.timeToFadeOut)
            {
                alpha = Tools.lerpWithSaturation(0, 1f, this.timeToLive, this.timeToLive - this.timeToFadeOut, currentTime);
            }

            g.defaultFont.setDefaultColor(new Color(1f, 1f, 1f, alpha));
            g.defaultFont.setScale(new Vector2(scale * horizontalSqueeze, scale));
            // The text slides down as it fades, by up to 60 units, so alpha 0.5 moves it 30 units.
            ypos += (int)((1 - alpha) * 60);
            g.defaultFont.print(g.guiSpriteBatch, g.guiWidth / 2, ypos, text, PrintFlags.Scale | PrintFlags.HCenter | PrintFlags.VCenter);
            // text2 is drawn 40 units below text, with the same color and scale.
            g.defaultFont.print(g.guiSpriteBatch, g.guiWidth / 2, ypos + 40, text2, PrintFlags.Scale | PrintFlags.HCenter | PrintFlags.VCenter);
        }
    }
}
