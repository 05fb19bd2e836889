/*
 * An immediate-mode GUI in which the item list is rebuilt every frame. Menu.startDraw moves last
 * frame's items into prevMenu, so searchPreviousItemByID can find them by id, and opens a root
 * Container. Items are appended in draw order, and pushContainer offsets each new container by the
 * current open one. popContainer closes a container by appending a width -1 marker that
 * getCurrentContainerRect counts while walking backward. RtUpdate hit-tests taps against items
 * that are not containers and have an id.
 */
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using Snippets;
using System;
using System.Collections.Generic;


namespace TordeNo.Gui2{

public abstract class GuiElement
{
    public string elementID;
    public Rectangle rect;
    public abstract void draw(SpriteBatch batch);

    public virtual void onMouseOver()
    {
        
    }

    public virtual void update()
    {
        
    }
}

/// <summary>
/// Draws nothing unless debugDraw is set.
/// </summary>
class Container:GuiElement
{
    public bool debugDraw;
    public override void draw(SpriteBatch batch)
    {
        if(debugDraw)
        {
            RectangleDrawer.draw(batch,new Rectangle(rect.X,rect.Y,rect.Width,rect.Height),new Color(255,0,255,128));
        }
    }

    public int Width
    {
        get{ return rect.Width; }
    }

    public int Height
    {
        get{ return rect.Height; }
    }
}

class MenuItems
{
    public List<GuiElement> itemList=new List<GuiElement>();

    public void Clear()
    {
        itemList.Clear();
    }

    public void Add(GuiElement elem)
    {
        itemList.Add(elem);
    }
}

static class Menu
{
    /// <summary>
    /// Set by startDraw and used by draw for every item.
    /// </summary>
    internal static SpriteBatch currentBatch;
    private static MenuItems currentMenu=new MenuItems();
    private static MenuItems prevMenu=new MenuItems();
    public static Container startDraw(SpriteBatch batch, int x=0,int y=0,int guiWidth=-1, int guiHeight=-1)
    {
        currentBatch=batch;
        if(guiWidth==-1)
        {
            guiWidth=g.guiWidth;
        }
        if(guiHeight==-1)
        {
            guiHeight=g.guiHeight;
        }
        // prevMenu receives the same element objects, not copies, before the current list is
        // cleared.
        prevMenu.Clear();
        // Copy menu
        foreach(var i in currentMenu.itemList)
        {
            prevMenu.Add(i);
        }
        currentMenu.Clear();
        // With the list just cleared, getCurrentContainerRect returns an empty rectangle, so the
        // root is not offset.
        return pushContainer(new Rectangle(x,y,guiWidth,guiHeight));
    }

    public static MenuItems getCurrentMenuItems()
    {
        return currentMenu;
    }

    /// <summary>
    /// The newest container that no pop marker has closed is the current parent; with none, an
    /// empty rectangle at 0,0 is returned.
    /// </summary>
    public static Rectangle getCurrentContainerRect()
    {
        // Walks from the newest item backward. Each marker raises pops, and each real container
        // either cancels one pop or, when pops is 0, is returned. Example: for [A, B, marker], the
        // marker gives pops 1, B lowers it to 0, and A is returned.
        int pops=0;
        for(int i=currentMenu.itemList.Count()-1;i>=0;i--)
        {
            if(currentMenu.itemList[i] is Container)
            {
                Rectangle r=(currentMenu.itemList[i] as Container).rect;
                // Width -1 identifies a marker. Any container pushed with width -1 is treated as
                // one.
                if(r.Width==-1)
                    pops++;
                else if(pops>0)
                    pops--;
                else
                    return r;
            }
        }
        return new Rectangle();
    }

    public static Container pushContainer(Rectangle containerRect, bool debugDraw=false)
    {
        var currentRect=getCurrentContainerRect();
        Container c=new Container();
        c.rect=containerRect;
        // Positions are relative to the open container: a parent at (100,50) and a push of (10,20)
        // give (110,70).
        c.rect.X+=currentRect.X;
        c.rect.Y+=currentRect.Y;
        c.debugDraw=debugDraw;
        currentMenu.Add(c);
        return c;
    }

    public static void popContainer()
    {
        // Pops by pushing a -1 marker container, which closes the newest open container, so its
        // parent is the current one again.
        pushContainer(new Rectangle(-1,-1,-1,-1));
    }

    public static GuiElement searchPreviousItemByID(string id)
    {
        foreach(var i in prevMenu.itemList)
        {
            if(i.elementID==id)
            {
                return i;
            }
        }
        return null;
    }

    public static void addMenuItem(GuiElement item){
        currentMenu.Add(item);
    }
    
    public static void draw()
    {
        foreach(var i in currentMenu.itemList)
        {
            i.draw(currentBatch);
        }
    }

    /// <summary>
    /// The first matching item in insertion order wins. Edges are inclusive, and containers and
    /// items with empty ids are skipped.
    /// </summary>
    private static string scanItemListForPosition(float x, float y){
        foreach(GuiElement g in currentMenu.itemList)
        {
            if(!(g is Container) && !string.IsNullOrEmpty(g.elementID) && x>=g.rect.X && y>=g.rect.Y && x<=(g.rect.X+g.rect.Width) && y<=(g.rect.Y+g.rect.Height))
            {
                return g.elementID;
            }
        }
        return null;
    }

	/// <summary>
	/// Returns true with the id for the first tap that hits an item. Otherwise it returns false
	/// with null.
	/// </summary>
	public static bool RtUpdate(out string choosenOption)
	{
        choosenOption=null;
        foreach(GestureSample sample in GestureManager.gestureList)
        {
            if(sample.GestureType==GestureType.Tap)
            {
                string item=scanItemListForPosition(sample.Position.X,sample.Position.Y);
                if(item!=null)
                {
                    choosenOption=item;
                    return true;
                }
            }
        }
        return false;
	}
}
}
