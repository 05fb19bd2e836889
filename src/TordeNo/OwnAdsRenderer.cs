/*
 * Full-screen own-ad overlay. startDisplayAd builds a renderer, which counts the showing, and
 * stores it in Globals.ownAdsControl; dismissAd clears that reference again. Draw paints the menu
 * background, a half-transparent black layer and the MenuGenerator content. It then adds the ad
 * image and the try, more games, and back or exit buttons.
 */
using Vector2 = Microsoft.Xna.Framework.Vector2;
using Color = Microsoft.Xna.Framework.Color;
using Rectangle = Microsoft.Xna.Framework.Rectangle;
using Snippets;
using Globals = TordeNo.g;
using Lang = Snippets.Lang;
using Microsoft.Xna.Framework.Graphics;
using TordeNo.Menu;
using Android.App;

namespace TordeNo
{
    class OwnAdsRenderer : OwnAdsControlHelper
    {
        bool dummySentException = false;
        public OwnAdsRenderer(AdElement ad, bool _isExitAd)
        {
            this.ad = ad;
            this.isExitAd = _isExitAd;
            adShownCount++;
        }
        protected override void playBackSound()
        {
            Sound.playSfx(Sound.back);
        }
        public static OwnAdsRenderer startDisplayAd(AdElement ad, bool isExitAd)
        {
            OwnAdsRenderer rtn = new OwnAdsRenderer(ad, isExitAd);
            Globals.ownAdsControl = rtn;
            return rtn;
        }
        protected override void dismissAd()
        {
            Globals.ownAdsControl = null;
        }
        private void renderOptions(TordeNoTime gameTime)
        {
            // Buttons stack downward from y 560 in steps of 75.
            int screenMiddleDif = 75;
            int screenMiddle = 560;
            if(ad.tex != null)
            {
                // The image and its invisible button share the try id, so a tap on the image acts
                // like the TRY button.
                Rectangle r = new Rectangle(44, 105, 392, 392);
                Globals.guiSpriteBatch.Draw(ad.tex, r, Microsoft.Xna.Framework.Color.White);
                TordeNo.Gui.InvisibleButton.place("try", r);
            }
            int xx = Globals.guiWidth / 2;
            Globals.defaultFont.setDefaultColor(Color.White);
            TordeNo.Gui.OptionButton.drawExpandedButton("try", "TRY OUR FREE GAME", xx, screenMiddle, 478);
            TordeNo.Gui.OptionButton.drawExpandedButton("moreGames", "MORE GAMES", xx, screenMiddle + screenMiddleDif, 360);
            // An exit ad offers EXIT in the third slot instead of the decline button.
            if (!isExitAd)
                TordeNo.Gui.OptionButton.drawExpandedButton("back", "NO, THANKS", xx, screenMiddle + screenMiddleDif * 2, 360);
            else
                TordeNo.Gui.OptionButton.drawExpandedButton("exit", "EXIT", xx, screenMiddle + screenMiddleDif * 2, 360);
        }
        public override void Draw(TordeNoTime gt)
        {
            GTools.beginGuiSpriteBatch();
            MenuMain.drawBackground(true);
            RectangleDrawer.draw(Globals.guiSpriteBatch, new Rectangle(0, 0, Globals.guiWidth, Globals.guiHeight), new Color(0x00, 0x00, 0x00, 128));
            MenuGenerator.RtDraw();
            renderOptions(gt);
            Globals.spriteBatch.End();
        }
    }
}
