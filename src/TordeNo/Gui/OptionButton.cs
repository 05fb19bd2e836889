/*
 * Draws grey menu buttons centred on x with translated text and registers a matching invisible hit
 * area under menuID, so that MenuGenerator.RtUpdate can report taps by that id. drawExpandedButton
 * uses a caller-given width and registers the area without drawing a box.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Snippets;


namespace TordeNo.Gui{
class OptionButton{

    public static int drawButton(string menuID, string text, int x, int y)
    {
        return drawButton(menuID,text,x,y,Color.White,-1);
    }


    public static int drawButton(string menuID, string text, int x, int y,Color color, int _width=-1)
    {
        text=g.t(text);
        KFont4 f=g.defaultFont;
        f.setScale(0.9f);
        // The scaled text width plus 30, with a minimum of 220. Text 150 px wide gives 180, which
        // is raised to 220.
        int width=(int)f.getTextWidth(text,PrintFlags.Scale)+30;
        if(width<220)
        {
            width=220;
        }

        x-=width/2;

        // The box starts 10 px below y. The hit area below matches it except that it is 8 px
        // narrower.
        Rectangle rect=new Rectangle(x,y+10,width,50);
        RectangleDrawer.draw(g.guiSpriteBatch,rect,new Color(96,96,96), -1);

        f.setDefaultColor(color);
        
        
        // The text goes to g.spriteBatch, while the box goes to g.guiSpriteBatch.
        f.print(g.spriteBatch,x+(width/2),y+9,text,PrintFlags.CenteredScale|PrintFlags.Shadow);

        InvisibleButton.place(menuID,x,y+10,width-8,rect.Height,false);
        
        return width;

    }

    /// <summary>
    /// The text is not passed through g.t here, and the hit area is 56 px high starting at y itself
    /// rather than y+10.
    /// </summary>
    public static int drawExpandedButton(string menuID, string text, int x, int y,int _width)
    {
	    KFont4 f=g.defaultFont;
	    int width=_width;
	    x-=width/2;

	    f.setScale(0.9f);
	    f.print(g.spriteBatch,x+(width/2)+1,y+9,text,PrintFlags.CenteredScale|PrintFlags.Shadow);

        InvisibleButton.place(menuID,x,y,width-8,56,false);
        
	    return width;

    }
}}
