/*
 * Draws a filled button 32 pixels high, centred on x, with centred yellow text, and returns its
 * width. The width is the text width plus 12 unless forcedWidth is given. No hit area is
 * registered here.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Snippets;


namespace TordeNo.Gui{
class Button1{

    public static Color[] buttonBaseColor={
	    new Color(5,97,80),
	    new Color(131,71,6),
	    new Color(18,109,143),
	    new Color(170,47,47),
	    new Color(140,120,17)
    };

    public static int drawButton(string menuID, string text, int x, int y, int color=0,int forcedWidth=-1,bool centered=true, float xScale=1.0f)
    {
        int width=forcedWidth;

        KFont4 f=g.defaultFont;
        if(width==-1){
            // Example: text 100 px wide gives a width of 112, and x then moves 56 px left so the
            // button is centred on the given x.
            width=(int)f.getTextWidth(text,PrintFlags.None)+12;
        }

        x-=width/2;

        // color indexes buttonBaseColor, so it must be 0 to 4; any other value throws.
        RectangleDrawer.draw(g.spriteBatch,new Rectangle(x,y,width,32),buttonBaseColor[color],-1);
        f.setDefaultColor(Color.Yellow);
        
        f.print(g.spriteBatch,x+(width/2)+1,y+7,text,PrintFlags.Centered);

        return width;
    }

}}
