/*
 * Runs asset loading in two stages. firstLoadObject builds the in-game font and the rectangle
 * texture at once, while secondLoadObject yields after each step of music, sounds and graphics so
 * the caller can spread the work across calls. thisObj is the single shared instance that these
 * static entry points use.
 */
using System;
using System.Xml.XPath;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using System.Linq;

namespace TordeNo
{
    class ThreadLoading
    {
        static ThreadLoading thisObj = new ThreadLoading(); //A little weird, but works!

        public static void firstLoadObject()
        {
            thisObj.firstLoadObj();
        }

        /// <summary>
        /// Steps secondLoadObj as the caller enumerates this, so the try sees each step's
        /// exceptions.
        /// </summary>
        public static IEnumerable<bool> secondLoadObject()
        {
            // C# forbids yield return inside a try that has a catch, so MoveNext runs inside the
            // try and the value is yielded outside it. An exception from any step exits the game
            // with its message.
            IEnumerator<bool> steps = thisObj.secondLoadObj().GetEnumerator();
            while (true)
            {
                try
                {
                    if (!steps.MoveNext())
                        yield break;
                }
                catch (Exception ex)
                {
                    Snippets.Tools.forceExit(ex.Message);
                    yield break;
                }
                yield return steps.Current;
            }
        }

        public void firstLoadObj()
        {
            g.ingameFont = new GameFont().initialize();
            Snippets.RectangleDrawer.createTexture(g.GraphicsDevice);
        }

        private IEnumerable<bool> secondLoadObj()
        {
            Music.loadSong(-1);
            yield return true;
            Sound.loadSounds();
            yield return true;
            IngameGfx.initialize();
            ObjectsGfx.initialize();
            yield return true;
            yield return true;
        }

        /// <summary>
        /// Sets each pixel's alpha to its brightest channel, so black becomes fully transparent and
        /// (200, 50, 10) gets alpha 200.
        /// </summary>
        void blackTextureToTransparent(ref Texture2D tex)
        {
            int maxColor;
            Color[] colors = new Color[tex.Width * tex.Height];
            tex.GetData(colors);
            for (int i = 0; i < colors.Count(); i++)
            {
                maxColor = Math.Max(colors[i].R, colors[i].G);
                maxColor = Math.Max(colors[i].B, maxColor);
                colors[i] = new Color(colors[i].R, colors[i].G, colors[i].B, maxColor);
            }
            tex.SetData(colors);
        }
    }
}
