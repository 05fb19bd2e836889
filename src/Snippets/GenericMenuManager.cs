using System;
using Microsoft.Xna.Framework;

namespace Snippets
{
  class GenericMenuManager
  {
    const int MaxStackedMenus=16;

    GenericMenu[] menuStack=new GenericMenu[MaxStackedMenus];
    int currentMenu=0;

    Type mainMenuType;

    /// <summary>
    /// Must be a GenericMenu type with a public parameterless constructor, since back() builds it
    /// with Activator.
    /// </summary>
    public GenericMenuManager(Type mainMenuType)
    {
      this.mainMenuType=mainMenuType;

      Type baseType=typeof(GenericMenu);
      baseType.IsAssignableFrom(mainMenuType);
    }

    public void clear()
    {
      currentMenu=0;
    }

    /// <summary>
    /// Silently ignores the menu when the stack already holds 16 entries.
    /// </summary>
    public void addMenu(GenericMenu menu)
    {
      if(currentMenu>=MaxStackedMenus)
      {
        return;
      }

      if(currentMenu>0)
      {
        menuStack[currentMenu-1].OnDeactivated(false);
      }

      menuStack[currentMenu++]=menu;

      menu.Initialize();
      menu.OnActivated(false);
    }

    /// <summary>
    /// Replacement menus get Initialize but not OnActivated, unlike addMenu.
    /// </summary>
    public void replaceMenu(GenericMenu menu)
    {
      if(currentMenu>MaxStackedMenus)
      {
        return;
      }
      if(currentMenu<=0)
      {
        addMenu(menu);          // Just add...
        return;
      }

      currentMenu--;
      menuStack[currentMenu].OnDeactivated(false);

      menuStack[currentMenu++]=menu;
      menu.Initialize();
    }

    // Pop the back menu, go back to the previous one
    // Or if no previous one this was the start menu, so add the main menu.
    // returns false if leaving menu system (back off start screen) 
    public bool back()
    {
      GenericMenu mainMenu=null;

      // Special case for going back off the start menu
      if(currentMenu<=1)
      {
        mainMenu=(GenericMenu)Activator.CreateInstance(mainMenuType);
        if(mainMenu==null)
        {
          return(false);
        }
      }

      // An empty stack has nothing to pop: the main menu is added alone.
      if(currentMenu>0)
      {
        currentMenu--;
        menuStack[currentMenu].OnDeactivated(true);
      }

      if(currentMenu==0)      // Only true if we just popped the start menu, or the stack was empty
      {
        // The new main menu becomes the only entry and is activated by addMenu, so it must not be
        // activated again below.
        addMenu(mainMenu);
      }
      else if(currentMenu>0)
      {
        menuStack[currentMenu-1].OnActivated(true);
      }

      // False only if the main menu could not be created.
      return(currentMenu>0);
    }

    public GenericMenu getCurrentMenu()
    {
      if(currentMenu<=0)
      {
        return(null);
      }
      // The top of the stack is at currentMenu-1; currentMenu counts entries.
      return(menuStack[currentMenu-1]);
    }

    // make sure there are zero or 1 add/back events in a given frame
    // or things will get ornery.
    public void Update(TordeNoTime gameTime)
    {
      if(currentMenu>0)
      {
        menuStack[currentMenu-1].Update(gameTime); 
      }
    }

    public void Draw(TordeNoTime gameTime)
    {
      if(currentMenu>0)
      {
        menuStack[currentMenu-1].Draw(gameTime); 
      }
    }
  }
}
