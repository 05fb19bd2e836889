/*
 * Registers a tap rectangle with MenuGenerator under menuID, either from coordinates or from a
 * Rectangle. It draws nothing unless draw is true, in which case the area is shown as a
 * translucent magenta box.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Snippets;


namespace TordeNo.Gui{
class InvisibleButton{

    public static void place(string menuID, int x, int y, int width, int height, bool draw=false)
    {
        MenuGenerator.addRectangle(new Rectangle(x,y,width,height),menuID);
        if(draw)
        {
            RectangleDrawer.draw(g.spriteBatch,new Rectangle(x,y,width,height),new Color(255,0,255,192));
        }
    }

    public static void place(string menuID, Rectangle rect, bool draw=false)
    {
        MenuGenerator.addRectangle(rect, menuID);
        if(draw)
        {
            RectangleDrawer.draw(g.spriteBatch,rect,new Color(255,0,255,192));
        }
    }
}
}
