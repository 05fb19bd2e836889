using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Snippets;
using TordeNo;
using TordeNo.Gui;

namespace TordeNo.Menu{
    /// <summary>
    /// Rating prompt with three buttons. Each choice sets g.backPressed, so the next Update leaves
    /// the menu through the back path with its sound. "rate" opens Tools.rateGame and sets ratedUs,
    /// "never" sets noMoreRatings, and "later" only records the event.
    /// </summary>
    class MenuRateUs:GenericMenu{
        public override void Initialize()
        {
            
        }
        public override void Update(TordeNoTime gt)
        {
             if(g.backPressed)
             {
                Sound.playSfx(Sound.back);
                g.backPressed=false;
                g.menuManager.back();
                return ;
             }

             string choosenOption;
             if(MenuGenerator.RtUpdate(out choosenOption))
             {
 	            // Back
 	            if(choosenOption=="later")
 	            {
                    // Plays no accept sound; only the back sound plays on the next frame.
                    g.backPressed=true;
                    TrackerManager.trackEvent("rateUs","no","");
                    return ;
 	            }
 	            if(choosenOption=="rate")
 	            {
                    Sound.playSfx(Sound.accept);
                    Tools.rateGame("");
                    g.cfg.ratedUs=true;
                    TrackerManager.trackEvent("rateUs","yes","");
                    g.backPressed=true;
 	                return ;
 	            }
 	            if(choosenOption=="never")
 	            {   
                    Sound.playSfx(Sound.accept);
                    g.cfg.noMoreRatings=true;
                    g.backPressed=true;
                    return;
                }
             }
        }

        public override void Draw(TordeNoTime gt)
        {
            MenuMain.drawBackground(true);
            // guiSpriteBatch is ended before MenuGenerator.RtDraw and begun again afterward
            // through GTools.beginGuiSpriteBatch, so the text and buttons below go into a new
            // batch.
            g.guiSpriteBatch.End();
            MenuGenerator.RtDraw();
            GTools.beginGuiSpriteBatch(SpriteSortMode.Deferred,null,SamplerState.LinearWrap,null,null);
            g.defaultFont.setScale(0.7f);
            g.defaultFont.setDefaultColor(Color.White);
            string text=g.t("rate_text_ios");
            // Uses "rate_text" when g.sobRateUs is set, otherwise "rate_text_ios".
            if(g.sobRateUs)
            {
                text=g.t("rate_text");
            }
            // Lines are 50 px apart from y 250, so a seventh line would reach y 550, where the
            // RATE US button starts.
            string[] lines=text.Split('\n');
            for(int i=0;i<lines.Length;i++)
            {
                g.defaultFont.print(g.guiSpriteBatch,g.guiWidth/2,250+i*50,lines[i],PrintFlags.CenteredScale);
            }
            
            // These ids are the ones Update checks for.
            OptionButton.drawButton("rate","RATE US",g.guiWidth/2,550,Color.Yellow,-1);
            OptionButton.drawButton("later","LATER",g.guiWidth/2,630,Color.Gray,-1);
            OptionButton.drawButton("never","NEVER AGAIN",g.guiWidth/2,710,Color.Gray,-1);
        }
    }
}
