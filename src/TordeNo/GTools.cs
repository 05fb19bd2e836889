/*
 * Static helpers for a procedurally filled shadow texture, GUI, screen and game coordinate
 * conversions, a scaled GUI sprite batch, player name checks, ordinal suffixes and point
 * projection. The GUI conversions and the batch matrix use the same ratio of g.screenWidth/Height
 * to g.guiWidth/Height, so drawing through beginGuiSpriteBatch and mapping with guiToScreen agree.
 * Game-to-screen mapping is only a translation by g.partida.renderOffset.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Snippets;
using System.IO.Compression;
using Rectangle = Microsoft.Xna.Framework.Rectangle;

namespace TordeNo
{
    static class GTools
    {
        /// <summary>
        /// Gives 1 inside the central band; otherwise it gives the distance to the nearer edge
        /// divided by the border width. For size 128 and centre 96 the border is 16: pixels 17 to
        /// 111 give 1, pixel 8 gives 0.5, pixel 120 gives 8/16 = 0.5 and pixel 0 gives 0.
        /// </summary>
        static float getAlphaForShadowTexture(int textureSize, int currentPixel, int midaCentre)
        {
            int startMid = (textureSize - midaCentre) / 2;
            int endMid = (textureSize + midaCentre) / 2;

            if (currentPixel > startMid && currentPixel < endMid)
                return 1.0f;

            int sizePercent = (textureSize - midaCentre) / 2;

            int r;
            if (currentPixel < textureSize / 2)
                r = currentPixel;
            else
                r = textureSize - currentPixel;

            return (float)r / sizePercent;
        }

        public static Texture2D createShadowTexture()
        {
            int nMidaCentre = 24 * 4;
            int nMidaAreaLimpada = 24 * 4;

            int nWidth = 32 * 4;
            int nHeight = 32 * 4;

            Texture2D sombraTexture;

            sombraTexture = new Texture2D(g.GraphicsDevice, nWidth, nHeight);

            Color[] textureData = new Color[nWidth * nHeight];

            float factor;
            float factorX;

            for (int y = 0; y < nHeight; y++)
            {
                for (int x = 0; x < nWidth; x++)
                {
                    factorX = getAlphaForShadowTexture(nWidth, x, nMidaAreaLimpada);
                    // Alpha is the product of both axis ramps times 0.8, with a 16-pixel fade
                    // around a 96-pixel centre on each axis. The middle is 0.8 opaque black, the
                    // corners are 0, and pixel (8, 8) gets 0.5 * 0.5 * 0.8 = 0.2.
                    factor = getAlphaForShadowTexture(nHeight, y, nMidaCentre) * factorX;
                    textureData[x + y * nWidth] = new Color(0, 0, 0, factor * 0.8f);
                }
            }

            sombraTexture.SetData(textureData);
            return sombraTexture;
        }

        /// <summary>
        /// Reads the bit of data[index] chosen by mask, least significant bit first. The mask then
        /// doubles, and after 128 it wraps to 1 while index moves to the next byte. Reading past
        /// the array's end throws.
        /// </summary>
        static int popBit(ref byte[] data, ref int mask, ref int index)
        {
            int ret = 0;
            if ((data[index] & mask) != 0)
            {
                ret = 1;
            }
            mask <<= 1;
            if (mask > 128)
            {
                mask = 1;
                index++;
            }
            return ret;
        }

        /// <summary>
        /// Any number whose last two digits are 10 to 19 takes th (112th). Otherwise the last digit
        /// picks st, nd or rd for 1, 2 or 3 (21st, 102nd) and th for the rest.
        /// </summary>
        public static string getOrdinal(int number)
        {
            string s = string.Format("{0}", number);
            var x = number % 100;
            if ((x > 9 && x < 20))
                return s + "th";
            x = number % 10;
            if (x == 1)
                return s + "st";
            if (x == 2)
                return s + "nd";
            if (x == 3)
                return s + "rd";
            else
                return s + "th";
        }

        static int beginCrashCount = 0;
        /// <summary>
        /// Scales GUI units to screen pixels so callers can draw in GUI coordinates; a 1280x720 GUI
        /// on a 1920x1080 screen scales by 1.5. Null states default to non-premultiplied blending,
        /// linear clamp, no depth and no culling. An exception from Begin is swallowed and reported
        /// only on the 1st and 10th failure of the run.
        /// </summary>
        public static void beginGuiSpriteBatch(SpriteSortMode sortMode = SpriteSortMode.Deferred, BlendState blendState = null, SamplerState samplerState = null, DepthStencilState depthStencilState = null, RasterizerState rasterizerState = null)
        {
            Matrix cameraTrans = Matrix.Identity;
            cameraTrans *= Matrix.CreateScale(new Vector3(((float)g.screenWidth / g.guiWidth), ((float)g.screenHeight / g.guiHeight), 1));
            if (blendState == null) blendState = BlendState.NonPremultiplied;
            if (samplerState == null) samplerState = SamplerState.LinearClamp;
            if (depthStencilState == null) depthStencilState = DepthStencilState.None;
            if (rasterizerState == null) rasterizerState = RasterizerState.CullNone;
            try
            {
                g.guiSpriteBatch.Begin(sortMode, blendState, samplerState, depthStencilState, rasterizerState, null, cameraTrans);
            }
            catch (Exception ex)
            {
                beginCrashCount++;
                if (beginCrashCount == 1 || beginCrashCount == 10)
                    CrashReportHelper.reportUnhandledException(ex, string.Format("Crashed BeginGuiSpriteBatch. Crash count={0}", beginCrashCount));
            }
        }

        /// <summary>
        /// Applies the same ratio as beginGuiSpriteBatch, and screenToGui is its inverse. At a
        /// ratio of 1.5, GUI (100, 50) becomes screen (150, 75).
        /// </summary>
        public static Vector2 guiToScreen(Vector2 gui)
        {
            Vector2 ret = new Vector2();
            ret.X = gui.X * g.screenWidth / g.guiWidth;
            ret.Y = gui.Y * g.screenHeight / g.guiHeight;
            return ret;
        }

        public static Vector2 screenToGui(Vector2 screen)
        {
            Vector2 ret = new Vector2();
            ret.X = screen.X * g.guiWidth / g.screenWidth;
            ret.Y = screen.Y * g.guiHeight / g.screenHeight;
            return ret;
        }

        public delegate Vector2 GetWaitingDirtPositionFunc(int nPlayer);

        /// <summary>
        /// The prefix test is case-sensitive, so USER1 counts as set here even though
        /// isValidPlayerName rejects it.
        /// </summary>
        public static bool isUnsetPlayerName(string playerName)
        {
            if (String.IsNullOrEmpty(playerName)) return true;
            if (playerName.StartsWith("user") || playerName.StartsWith("User")) return true;
            if (playerName.StartsWith("player") || playerName.StartsWith("Player")) return true;
            return false;
        }

        /// <summary>
        /// Prefixes are compared in upper case, so UserX and PlayerOne fail, as do whitespace-only
        /// names.
        /// </summary>
        public static bool isValidPlayerName(string playerName)
        {
            if (String.IsNullOrEmpty(playerName) || playerName.ToUpper().StartsWith("PLAYER") ||
                 playerName.ToUpper().StartsWith("USER") ||
                 playerName.Trim().Length <= 0) return false;
            return true;
        }

        /// <summary>
        /// Expects the form x;y, so 1.5;2 gives (1.5, 2). Any other count of ';'-separated parts
        /// yields (0, 0).
        /// </summary>
        public static Vector2 stringToVector2(string str)
        {
            string[] arrayPos = str.Split(';');
            if (arrayPos.Length != 2) return new Vector2(0, 0);
            return new Vector2(cpp.atof(arrayPos[0], 0.0f), cpp.atof(arrayPos[1], 0.0f));
        }

        #region GameServices

        /// <summary>
        /// The match ignores case, and Enum.Parse throws for a name that matches no member.
        /// </summary>
        public static object getEnumValueFromString(Type enumType, string name)
        {
            return Enum.Parse(enumType, name, true);
        }
        #endregion

        public static void drawMenuBase(string title, int yOffset = 0)
        {
            g.defaultFont.setScale(0.8f);
            g.defaultFont.print(g.spriteBatch, g.guiWidth / 2, 60 + yOffset, title, PrintFlags.Scale | PrintFlags.HCenter);
        }

#region Project/Unproject
        /// <summary>
        /// float.Epsilon is the smallest positive float, so this holds only for values that are
        /// equal or all but equal.
        /// </summary>
        private static bool WithinEpsilon(float a, float b)
        {
            float num = a - b;
            return ((-float.Epsilon <= num) && (num <= float.Epsilon));
        }
        /// <summary>
        /// Divides by the homogeneous w, taken from the matrix's fourth column, unless w is 1. It
        /// then maps -1..1 to viewport pixels with Y flipped, so (0, 0) lands at the viewport
        /// centre and y = 1 on its top edge. Z is mapped into MinDepth..MaxDepth.
        /// </summary>
        public static Vector3 fastProject(ref Viewport vp, Vector3 source, ref Matrix worldViewProjectionMatrix)
        {
            Vector3 vector;
            Vector3.Transform(ref source, ref worldViewProjectionMatrix, out vector);
            float a = (((source.X * worldViewProjectionMatrix.M14) + (source.Y * worldViewProjectionMatrix.M24)) + (source.Z * worldViewProjectionMatrix.M34)) + worldViewProjectionMatrix.M44;
            if (!GTools.WithinEpsilon(a, 1f))
            {
                vector.X = vector.X / a;
                vector.Y = vector.Y / a;
                vector.Z = vector.Z / a;
            }
            vector.X = (((vector.X + 1f) * 0.5f) * vp.Width) + vp.X;
            vector.Y = (((-vector.Y + 1f) * 0.5f) * vp.Height) + vp.Y;
            vector.Z = (vector.Z * (vp.MaxDepth - vp.MinDepth)) + vp.MinDepth;
            return vector;
        }
#endregion

        #region gameToScreen(), screenToGame()
        public static Vector2 gameToScreen(Vector2 pos)
        {
            Vector2 ret = new Vector2();
            ret.X = g.partida.renderOffset.X + pos.X;
            ret.Y = g.partida.renderOffset.Y + pos.Y;
            return ret;
        }

        /// <summary>
        /// Built from the two converted corners. The int casts truncate, so offset X 10.5 with x1 0
        /// and x2 5 gives X 10 and width 5.
        /// </summary>
        public static Rectangle gameToScreen(RectangleF rect)
        {
            Vector2 pos = gameToScreen(new Vector2(rect.x1, rect.y1));
            Vector2 end = gameToScreen(new Vector2(rect.x2, rect.y2));
            return new Rectangle((int)pos.X, (int)pos.Y, (int)(end.X - pos.X), (int)(end.Y - pos.Y));
        }

        public static Rectangle gameToScreen(Rectangle rect)
        {
            Vector2 pos = gameToScreen(new Vector2(rect.X, rect.Y));
            Vector2 end = gameToScreen(new Vector2(rect.X + rect.Width, rect.Y + rect.Height));
            return new Rectangle((int)pos.X, (int)pos.Y, (int)(end.X - pos.X), (int)(end.Y - pos.Y));
        }
        #endregion
    }
}
