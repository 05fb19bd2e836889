/*
 * Abstract base for one menu screen: subclasses build their entries and draw, while the base
 * accumulates elapsed time and keeps pad-control state. That state is saved when the menu is left
 * going forward and restored when it is returned to through back.
 */
namespace Snippets
{
  abstract class GenericMenu
  {
    GenericMenuPadControlStatus padStatus;
    /// <summary>
    /// Seconds summed over every Update call; nothing here resets it.
    /// </summary>
    protected float menuTime;
    
    // Create our menu entries.
    public abstract void Initialize();

    public abstract void Draw(TordeNoTime gameTime);

    public virtual void OnActivated(bool activatedWithBackButton)
    {
      TordeNo.TrackerManager.update(true);

      if(activatedWithBackButton)
      {
        GenericMenuPadControl.loadPadControlStatus(padStatus);
      }
    }

    public virtual void OnDeactivated(bool activatedWithBackButton)
    {
      if(!activatedWithBackButton)
      {
        padStatus = GenericMenuPadControl.savePadControlStatus();
      }
    }

    public virtual void Update(TordeNoTime gameTime)
    {
      menuTime += gameTime.secondsThisFrame;
    }
  }
}
