/*
 * Options screen. Draw lays out the option buttons every frame, which registers their hit areas,
 * and Update maps a tapped id to a change in g.cfg. The "back" button only sets g.backPressed, so
 * the back check at the top of the next Update plays the sound and leaves the menu.
 */
using Microsoft.Xna.Framework;
using Snippets;
using TordeNo;
using TordeNo.Gui;

namespace TordeNo.Menu{
class MenuOptions:GenericMenu{
    public override void Initialize()
    {
        
    }
    public override void Update(TordeNoTime gt)
    {
        // Handles both the hardware back and the "back" button set on a previous frame.
        if(g.backPressed)
        {
            Sound.playSfx(Sound.back);
            g.backPressed=false;
            g.menuManager.back();
            return;
        }
        string id;

        if(MenuGenerator.RtUpdate(out id))
        {
	        // Back
	        if(id=="back")
	        {
                // Deferred: the back check above performs the navigation on the next Update.
                g.backPressed=true;
                return ;
	        }
	        
	        if(id=="blood")
	        {	
                Sound.playSfx(Sound.accept);
                g.cfg.blood=!g.cfg.blood;
                return ;
	        }
	        
	        if(id=="dohs")
	        {	
                Sound.playSfx(Sound.accept);
                g.cfg.dohs=!g.cfg.dohs;
                return ;
	        }
	        
	        if(id=="music")
            {
                Sound.playSfx(Sound.accept);
                // Cycles 0 to 3, so 3 wraps to 0. changeSongVolume then applies the new setting.
                g.cfg.musicSetting=(g.cfg.musicSetting+1)%4;
                Music.changeSongVolume();
                return ;
	        }
	        
	        if(id=="sfx")
	        {	
                // Cycles 0 to 3 like music, but the setting changes before the sound plays.
                g.cfg.soundSetting=(g.cfg.soundSetting+1)%4;
                Sound.playSfx(Sound.accept);
                return ;
	        }
            
            
	        if(id=="resetName")
	        {	
                Sound.playSfx(Sound.accept);
                // Once cleared, MenuMultiplayer.getPlayerName sends "Unnamed", and the reset
                // button below disappears.
                g.cfg.playerName=null;
                return ;
            }
        }	
    }

    public override void Draw(TordeNoTime gt)
    {
        int x=g.guiWidth/2;
        
        MenuMain.drawBackground(true);
        MenuGenerator.RtDraw();
        // Labels show the current setting out of 3, matching the % 4 cycle in Update.
        OptionButton.drawButton("music",g.t("MUSIC")+":"+g.cfg.musicSetting+"/3",x,340);
        g.defaultFont.setScale(0.5f);
        g.defaultFont.print(g.guiSpriteBatch,g.guiWidth/2,400,"Music by Deceased Superior Technician",PrintFlags.CenteredScale);
        OptionButton.drawButton("sfx",g.t("SFX")+":"+g.cfg.soundSetting+"/3",x,420);
        OptionButton.drawButton("blood",g.t("BLOOD")+":"+(g.cfg.blood?g.YES:g.NO),x,480);
        OptionButton.drawButton("dohs","DUH!"+":"+(g.cfg.dohs?g.YES:g.NO),x,540);
        if(!string.IsNullOrEmpty(g.cfg.playerName))
        {
            OptionButton.drawButton("resetName","RESET WIFI NAME",x,600);
        }
        OptionButton.drawButton("back","BACK",x,720);
        
    }
}}
