/*
 * Draws and handles the overlay shown over a running match: pause, end-of-level results, start
 * tip, online wait and online results screens. draw picks the screen from
 * g.partida.ingameMenuStatus. The option ids given to the drawn buttons are the same strings that
 * update switches on after MenuGenerator.RtUpdate returns a choice. initializeEndLevelMenu must
 * run before the end-level screen is drawn, because it sets the experience range that
 * updateEndMenu then animates once per draw. A back press is turned into a forced "levelUp" or
 * "menu" choice, so it goes through the same switch as a tap.
 */
using System;
using System.Linq;
using Lang = Snippets.Lang;
using Color = Microsoft.Xna.Framework.Color;
using Vector2 = Microsoft.Xna.Framework.Vector2;
using Snippets;
using Globals = TordeNo.g;
using FarseerPhysics.Common;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Android.Gms.Analytics;
using TordeNo.Networking;
using TordeNo.Menu;

namespace TordeNo
{
    static class IngameMenu
    {
        /// <summary>
        /// Experience before this match's score was added; the animation starts here.
        /// </summary>
        static int expAtStart;
        /// <summary>
        /// Experience after this match, read from ExperienceManager; the animation stops here.
        /// </summary>
        static int expAtEnd;
        /// <summary>
        /// Experience value currently shown. It moves from expAtStart to expAtEnd in 150 equal
        /// steps, one per draw of the end-level menu.
        /// </summary>
        static float shownExp;
        /// <summary>
        /// Set once shownExp reaches expAtEnd. Until then the MENU button is held back unless a
        /// level-up is pending or the level cap is reached.
        /// </summary>
        static bool finishedAnim = false;
        /// <summary>
        /// Extra font scale added to the LEVEL label. It is set to 2 when a level boundary is
        /// crossed and decays by 7 per second, so the pop lasts about 0.29 s.
        /// </summary>
        static float levelTextResize = 0;

        public static void update()
        {
            // Back does not act directly. It forces the level-up option when that option exists,
            // else the menu option, and the switch below handles it like a tap.
            if (g.backPressed)
            {
                g.backPressed = false;
                if(MenuGenerator.optionExists("levelUp"))
                    MenuGenerator.setForcedNextOptionIfAvailable("levelUp");
                else
                    MenuGenerator.setForcedNextOptionIfAvailable("menu");
            }
            string option;
            // RtUpdate returns true with the chosen option id when a choice was made this frame.
            if (MenuGenerator.RtUpdate(out option))
            {
                switch (option)
                {
                    case "menu":
                        Sound.playSfx(Sound.accept);
                        g.mainFSM.initMainMenu(true);
                        break;
                    case "wifiPlay":
                        Sound.playSfx(Sound.accept);
                        g.mainFSM.initMainMenu(true);
                        // Goes back to the main menu first, then pushes the multiplayer menu on
                        // top of it.
                        g.menuManager.addMenu(new MenuMultiplayer());
                        break;
                    case "levelUp":
                        Sound.playSfx(Sound.accept);
                        g.mainFSM.initMainMenu(false);
                        g.menuManager.addMenu(new MenuLevelUp());
                        // The rate-us menu is pushed after the level-up menu. The session flag
                        // keeps it to at most one ask per session.
                        if(canRateUs())
                        {
                            g.askedToRateUsThisSession = true;
                            g.menuManager.addMenu(new MenuRateUs());
                        }
                        // The level is sent as the event action text.
                        TrackerManager.trackEvent("levelUp", ExperienceManager.getCurrentLevel().ToString(), "");
                        break;
                    case "resume":
                        // Resume does not close the overlay here. It sets the back flag again for
                        // whatever reads it next.
                        g.backPressed = true;
                        break;
                }
            }
        }
        /// <summary>
        /// Returns true only when the player has not rated, has not opted out, was not asked this
        /// session and has played at least two offline games. For example, with offlineGamesPlayed
        /// at 1 it returns false.
        /// </summary>
        static bool canRateUs()
        {
            if (g.cfg.ratedUs)
                return false;
            if (g.cfg.noMoreRatings)
                return false;
            if (g.askedToRateUsThisSession)
                return false;
            if (g.stats.offlineGamesPlayed < 2)
                return false;
            return true;
        }

        /// <summary>
        /// Alpha of the dark blue backdrop. It is reset to 0 while no menu or only the start tip
        /// shows; otherwise it rises by 1 per second and stops at 0.85, a fade-in of 0.85 s.
        /// </summary>
        static float fadeValue = 0;
        public static void draw()
        {
            // MenuGenerator content is drawn first, so the backdrop and the status screen are
            // drawn over it.
            MenuGenerator.RtDraw();
            if (g.partida.ingameMenuStatus == IngameMenuStatus.None || g.partida.ingameMenuStatus == IngameMenuStatus.StartTipMenu)
                fadeValue = 0;
            else
            {
                // Uses frame time, so the fade speed does not depend on frame rate.
                fadeValue += g.tordeNoTime.secondsThisFrame * 1;
                if (fadeValue > 0.85f)
                    fadeValue = 0.85f;
                RectangleDrawer.draw(g.guiSpriteBatch, new Microsoft.Xna.Framework.Rectangle(0, 0, Globals.guiWidth, Globals.guiHeight), new Color(0.00f, 0.00f, 0.50f, fadeValue));
            }

            // Statuses are tested one by one and only the matching screen is drawn. Drawing the
            // end-level screen also advances its animation.
            if (g.partida.ingameMenuStatus == IngameMenuStatus.PauseMenu)
                drawPauseMenu();
            if (g.partida.ingameMenuStatus == IngameMenuStatus.EndLevelMenu)
                drawEndLevelMenu();
            if (g.partida.ingameMenuStatus == IngameMenuStatus.StartTipMenu)
                drawStartTipMenu();
            if (g.partida.ingameMenuStatus == IngameMenuStatus.OnlineWaitEnd)
                drawOnlineWaitEnd();
            if (g.partida.ingameMenuStatus == IngameMenuStatus.OnlineEndLevelMenu)
                drawOnlineEndLevelMenu();
        }
        static void drawPauseMenu()
        {
            // Two buttons centered horizontally, starting at y 330 and 134 units apart.
            int vx = Globals.guiWidth / 2;
            int vy = 330;
            int dvy = 134;
            TordeNo.Gui.OptionButton.drawButton("resume", "CONTINUE", vx, vy);
            TordeNo.Gui.OptionButton.drawButton("menu", "MENU", vx, vy + dvy);
        }
        public static void initializeEndLevelMenu()
        {
            finishedAnim = false;
            levelTextResize = 0;
            // The stored experience already includes this match's score, so the start is found by
            // subtracting it. For example, exp 1200 after a score of 300 animates from 900 to
            // 1200.
            expAtEnd = ExperienceManager.getExp();
            shownExp = expAtStart = expAtEnd - (int)g.game.getScore();
        }
        public static void initializeOnlineWaitEnd()
        {
            // The countdown starts only once. A second call while countDownMode is set keeps the
            // running time instead of restarting it.
            if(g.partida.countDownMode == false)
            {
                g.partida.countDownMode = true;
                g.partida.countDownTime = g.OnlineCountDownTime;
            }
        }
        static void updateEndMenu()
        {
            // The level is read before and after the step so that a crossed boundary can be
            // detected.
            int oldLevel = ExperienceManager.getCurrentLevel((int)shownExp);
            levelTextResize -= g.tordeNoTime.secondsThisFrame * 7;
            if (levelTextResize < 0)
                levelTextResize = 0;

            // Each call adds a fixed 1/150 of the gain, so the count takes 150 draws whatever the
            // frame time; a gain of 300 adds 2 per draw. With zero gain shownExp already equals
            // expAtEnd, and the first call ends the animation.
            shownExp += (expAtEnd - expAtStart) / 150.0f;
            if(shownExp >= expAtEnd)
            {
                shownExp = expAtEnd;
                finishedAnim = true;
            }

            // When the step crosses a level boundary, the LEVEL label pops and a sound plays.
            if(oldLevel != ExperienceManager.getCurrentLevel((int)shownExp))
            {
                levelTextResize = 2;
                Sound.playSfx(Sound.live);
            }
        }
        /// <summary>
        /// Prints the score at y. 45 units lower it prints either a blinking best-score banner,
        /// when the score ties or beats the stored best, or the stored best in a smaller font.
        /// </summary>
        static void endlevelPrintScoreData(int y, float scale)
        {
            g.defaultFont.setScale(scale);
            string scoreText = string.Format("{1}: {0}", (int)g.game.getScore(), g.t("SCORE"));
            g.defaultFont.print(g.guiSpriteBatch, g.guiWidth / 2, y, scoreText, PrintFlags.Centered | PrintFlags.ScaleWithFont);
            if (g.game.getScore() >= g.progress.bestScore)
            {
                // The colour toggles every half second: yellow for the first 500 ms of each
                // second, white for the rest.
                if (g.tordeNoTime.totalMilis % 1000 < 500)
                    g.defaultFont.setDefaultColor(Color.Yellow);
                else
                    g.defaultFont.setDefaultColor(Color.White);
                g.defaultFont.print(g.guiSpriteBatch, g.guiWidth / 2, y + 45, g.t("BEST SCORE") + "!",
                    PrintFlags.Colorize | PrintFlags.Centered | PrintFlags.ScaleWithFont);
            }
            else
            {
                g.defaultFont.setScale(0.50f);
                g.defaultFont.print(g.guiSpriteBatch, g.guiWidth / 2, y + 45, string.Format("{1}:{0}", g.progress.bestScore, g.t("BEST")),
                    PrintFlags.Centered | PrintFlags.ScaleWithFont);
            }
        }
        /// <summary>
        /// Same layout as the score block, but for the maximum height in metres with two decimals;
        /// a height of 12.5 prints as 12.50m.
        /// </summary>
        static void endlevelPrintHeightData(int y, float scale)
        {
            g.defaultFont.setScale(scale);
            string text = string.Format("{1}: {0:0.00}m", g.partida.maxHeight, g.t("HEIGHT"));
            g.defaultFont.print(g.guiSpriteBatch, g.guiWidth / 2, y, text, PrintFlags.Centered | PrintFlags.ScaleWithFont);
            if (g.partida.maxHeight >= g.progress.bestHeight)
            {
                if (g.tordeNoTime.totalMilis % 1000 < 500)
                    g.defaultFont.setDefaultColor(Color.Yellow);
                else
                    g.defaultFont.setDefaultColor(Color.White);
                g.defaultFont.print(g.guiSpriteBatch, g.guiWidth / 2, y + 45, g.t("BEST HEIGHT") + "!",
                    PrintFlags.Colorize | PrintFlags.Centered | PrintFlags.ScaleWithFont);
            }
            else
            {
                g.defaultFont.setScale(0.50f);
                g.defaultFont.print(g.guiSpriteBatch, g.guiWidth / 2, y + 45, string.Format("{1}:{0:0.00}m", g.progress.bestHeight, g.t("BEST")),
                    PrintFlags.Centered | PrintFlags.ScaleWithFont);
            }
        }
        static void drawStartTipMenu()
        {
            // Draws nothing for the first half of every second, so the hint blinks once per
            // second.
            if (g.tordeNoTime.totalMilis % 1000 < 500)
                return;
            // The hint follows the ragdoll body's screen position. It is drawn 40 units left of
            // that point and 60 units below it, since screen y grows downward.
            Vector2 center = FarseerManager.worldToScreen(g.RUBE.ragdollBody.Position);
            g.guiSpriteBatch.Draw(IngameGfx.tex, center - new Vector2(40, -60), IngameGfx.clickHere, Color.White);
        }
        static void drawOnlineWaitEnd()
        {
            g.defaultFont.fixedFontSize = 20;
            float timeLeft = g.partida.countDownTime;
            // While time remains, the countdown shows with one decimal; at zero only the waiting
            // text shows. The online score prints in both cases.
            if(timeLeft > 0)
            {
                g.defaultFont.print(g.guiSpriteBatch, g.guiWidth / 2, 400, "WAITING GAME END",
                    PrintFlags.Centered);
                g.defaultFont.print(g.guiSpriteBatch, g.guiWidth / 2, 440, string.Format("{0:0.0}", timeLeft),
                    PrintFlags.Centered | PrintFlags.BorderOut);
            }else
                g.defaultFont.print(g.guiSpriteBatch, g.guiWidth / 2, 400, "WAITING OTHER PLAYERS",
                    PrintFlags.Centered);
            g.game.printOnlineScore();
        }
        static void drawOnlineEndLevelMenu()
        {
            // The list is sorted on every draw, so index 0 is the leader. The local player wins
            // only when that entry's id is its own.
            OnlineGame.sortPlayerListByScore();
            if(g.playerList[0].id == g.anonymousUserId)
                g.defaultFont.print(g.guiSpriteBatch, g.guiWidth / 2, 200, "YOU WIN!",
                    PrintFlags.Centered);
            else
                g.defaultFont.print(g.guiSpriteBatch, g.guiWidth / 2, 200, "YOU LOSE",
                    PrintFlags.Centered);
            for(int i = 0; i < g.playerList.Count(); i++)
            {
                // Rows are 60 units tall from y 300, red for even indices and blue for odd ones.
                // The local player's name and score print in yellow.
                int liney = 300 + i * 60;
                Color color = new Microsoft.Xna.Framework.Color(255, 32, 32, 192);
                if((i % 2) == 1)
                    color = new Microsoft.Xna.Framework.Color(32, 32, 255, 192);
                g.defaultFont.setDefaultColor(Color.White);
                if (g.playerList[i].id == g.anonymousUserId)
                    g.defaultFont.setDefaultColor(Color.Yellow);
                RectangleDrawer.draw(g.guiSpriteBatch, new Microsoft.Xna.Framework.Rectangle(0, liney, Globals.guiWidth, 60), color);

                // The name is limited to 230 units and laid out left of the centre line; the score
                // prints 32 units right of it.
                g.defaultFont.withMaxWidth(230).print(g.guiSpriteBatch, g.guiWidth / 2, liney, g.playerList[i].name,
                    PrintFlags.Colorize | PrintFlags.LayoutNameLeft);
                g.defaultFont.print(g.guiSpriteBatch, g.guiWidth / 2 + 32, liney, g.playerList[i].score.ToString(),
                    PrintFlags.Colorize);
            }
            // These ids match the "menu" and "wifiPlay" cases in update.
            TordeNo.Gui.OptionButton.drawButton("menu", "MENU", g.guiWidth / 2, 735);
            TordeNo.Gui.OptionButton.drawButton("wifiPlay", "PLAY AGAIN", g.guiWidth / 2, 680);
        }
        static void drawEndLevelMenu()
        {
            int vx = Globals.guiWidth / 2;
            const int vy = 220;
            const int altury = 440;
            int expx = Globals.guiWidth / 2;
            const int expwidth = 300;
            const int maxLevel = 32;
            int nextLevel;
            int prevLevel;
            
            int expx2 = Globals.guiWidth / 2;
            // The animation step runs before any layout, so every value below uses the updated
            // shownExp.
            updateEndMenu();
            int currentLevel = ExperienceManager.getCurrentLevel((int)shownExp);
            // Gets the experience bounds of the current level, which are used for the bar fill and
            // the points still needed.
            ExperienceManager.getInfoForLevel(currentLevel, out prevLevel, out nextLevel);
                
            g.defaultFont.setScale(0.7f);
            g.defaultFont.fixedFontSize = 38;
            string s = string.Format(g.t("EXPERIENCE:{0}"), (int)shownExp);
            // From level index 32 up, the number is replaced by the maximum text, and the bar and
            // next-level line are hidden.
            if (currentLevel >= maxLevel)
                s = "EXPERIENCE: MAXIMUM!";
            g.defaultFont.print(g.guiSpriteBatch, expx2, altury, s,
                PrintFlags.Centered | PrintFlags.ScaleWithFont | PrintFlags.BorderOut);

            if (currentLevel < maxLevel)
            {
                Rectangle rect = new Rectangle(Globals.guiWidth / 2 - expwidth / 2, altury + 40, expwidth, 36);
                RectangleDrawer.draw(g.guiSpriteBatch, rect, Microsoft.Xna.Framework.Color.Black);
                rect.Inflate(-4, -4);

                RectangleDrawer.draw(g.guiSpriteBatch, rect, Microsoft.Xna.Framework.Color.Red);

                // Fill fraction within the level. With bounds 1000 and 1500 and shownExp 1250 it
                // gives 0.5, so the yellow part covers half of the 292-unit inner width, 146
                // units.
                float p = (shownExp - prevLevel) / ((float)nextLevel - prevLevel);
                rect.Width = (int)(rect.Width * p);
                RectangleDrawer.draw(g.guiSpriteBatch, rect, Microsoft.Xna.Framework.Color.Yellow);

            }

            g.defaultFont.setScale(0.7f + levelTextResize);
            // Shown as the index plus one, so index 0 reads LEVEL 1. The label also carries the
            // pop scale.
            g.defaultFont.print(g.guiSpriteBatch, expx, altury + 84, string.Format(g.t("LEVEL {0}"), currentLevel + 1),
                PrintFlags.Centered | PrintFlags.ScaleWithFont);
            if (currentLevel < maxLevel)
            {
                g.defaultFont.setScale(0.5f);
                g.defaultFont.print(g.guiSpriteBatch, expx, altury + 124, string.Format(g.t("({0} to next level)"), (int)(nextLevel - shownExp)),
                    PrintFlags.Centered | PrintFlags.ScaleWithFont);
            }
            endlevelPrintScoreData(vy - 80, 0.95f);
            endlevelPrintHeightData(vy + 50, 0.95f);
            // A pending level-up shows its button at once. Otherwise MENU appears only after the
            // count ends or at the level cap.
            if (ExperienceManager.needsLevelUp())
            {
                TordeNo.Gui.OptionButton.drawButton("levelUp", "LEVEL UP", vx, 630);
            }else if (finishedAnim || currentLevel >= maxLevel)
            {
                TordeNo.Gui.OptionButton.drawButton("menu", "MENU", vx, 630);
            }
        }
    }
}
