/*
 * Hosts the XNA game loop and forwards each stage to the shared MainFSM held in g, along with the
 * device, content manager and screen metrics it publishes there. The constructor calls subclass
 * hooks around the graphics and FSM setup. Initialize and LoadContent hand over to the FSM, and
 * activation, deactivation and exit events are relayed to it. Update and Draw run Update2 and
 * Draw2 inside handlers that report exceptions and keep the game running until the fourth one.
 * Device resets are only flagged and handled at the next Draw2, and two letterbox helpers let a
 * subclass render Draw2 offscreen and place it centred on the back buffer.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System;

namespace TordeNo
{
    public class BaseXNAMain : Game
    {    
        // --------------------------
        // Plumbering
        // --------------------------
        private Boolean deviceResetFlag;
        /// <summary>
        /// Counts exceptions caught by Update and Draw together; nothing in this class resets it,
        /// so the fourth caught exception in total ends the game.
        /// </summary>
        private int crashCount;
        /// <summary>
        /// Holds the GameTime from whichever of Update2 or Draw2 ran last.
        /// </summary>
        public GameTime xnaGameTime;
        public int activations;
        /// <summary>
        /// Game clock time of the latest activation, in tordeNoTime milliseconds.
        /// </summary>
        public int lastActivationTimestamp;
        /// <summary>
        /// Offscreen target shared by both letterbox helpers. letterboxRenderHelper rebuilds it
        /// whenever the size it needs changes, while the pixel-art helper rebuilds it only when it
        /// is missing or disposed.
        /// </summary>
        protected RenderTarget2D rt2dLetterbox;

        // --------------------------
        // CONSTRUCTOR I/III
        // --------------------------
        public virtual void preConstructor() { }
       
        /// <summary>
        /// Runs after the FSM exists but before ApplyChanges, so graphics preferences set here take
        /// effect during construction.
        /// </summary>
        public virtual void postConstructor() { }

        /// <summary>
        /// Called after each caught exception has been reported and before the crash limit is
        /// checked.
        /// </summary>
        public virtual void OnGameCrash(Exception e) { }

        /// <summary>
        /// When this returns true, Draw2 dims the whole GUI area after the FSM has drawn.
        /// </summary>
        public virtual Boolean areControlsLocked() { return false; }

        public BaseXNAMain()
        {
            // Thread tools are set up before any subclass hook or other construction step runs.
            Snippets.PlatformThreadTools.initialize();

            preConstructor();
            Initialization.preInitialize();

            // The GraphicsDeviceManager has to be created in the Game constructor, but the device
            // itself exists only later, which is why g.GraphicsDevice is filled in Initialize.
            g.graphics = new GraphicsDeviceManager(this);
            g.graphics.PreferMultiSampling = false;

            Content.RootDirectory = "Content";

            // With a variable time step XNA calls Update once per frame, and ElapsedGameTime holds
            // the real frame length, which Update2 and Draw2 pass on to tordeNoTime.
            IsFixedTimeStep = false;            
            TargetElapsedTime = TimeSpan.FromSeconds(1.0f / 60.0f); // 60 FPS game update loop. Draw is different and is as fast as it can afford it.
           
            g.graphics.DeviceReset += OnDeviceReset;
            // The FSM gets a callback for closing the game: it runs the exit notifications first,
            // waits 500 ms, then asks XNA to exit.
            g.mainFSM = new MainFSM(delegate() 
            {
                this.OnExiting(this, null); 
                Snippets.cpp.sleep(500);
                this.Exit();
            }
            ); // Initialize Main FSM

            postConstructor();
            // Applied last so that preferences set in postConstructor are included.
            g.graphics.ApplyChanges();
        }

        // --------------------------
        // Overriden Game methods
        // --------------------------        
        protected override void Initialize()
        {
            // The device and content manager are published to g before the FSM initializes.
            // base.Initialize then triggers LoadContent, which loads the FSM's content.
            g.GraphicsDevice = GraphicsDevice;
            g.Content = Content;
            g.mainFSM.Initialize();
            base.Initialize();
        }

        protected override void LoadContent()
        {
            g.mainFSM.LoadContent();
        }

        protected override void UnloadContent()
        {
        }

        /// <summary>
        /// Called whenever the graphics device is reset.  Most of the time this doesn't
        /// actually reset the device, so the device may well still be good.  But since the
        /// GraphicsDeviceManager fires this event on both device resets and the changing
        /// of device preferences, we can use it to trigger the regeneration of ContentManager
        /// textures.
        /// </summary>
        public void OnDeviceReset(object sender, EventArgs e)
        {            
            // Only a flag is set here. Draw2 clears it and calls mainFSM.OnDeviceReset at the
            // start of the next frame it draws, so the FSM reacts once per reset, inside the draw
            // pass.
            deviceResetFlag = true;
        }


        /// <summary>
        /// Called when the game gets the focus back from the user.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="args">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        protected override void OnActivated(object sender, EventArgs args)
        {
            activations++;
            lastActivationTimestamp = g.tordeNoTime.totalMilis;
            // Guards against an activation arriving while no FSM is set.
            if (g.mainFSM != null)
            {
                g.mainFSM.OnActivated();
            }

            // The timestamp is refreshed only when more than 180 minutes have passed. A value 181
            // minutes old is replaced; one 179 minutes old is kept.
            if (DateTime.Now.Subtract(g.sentHelloTimestamp).TotalMinutes > 180)
            {
                g.sentHelloTimestamp = DateTime.Now;
            }
            
            base.OnActivated(sender, args);            
        }

        /// <summary>
        /// Called when the game loses focus from the user (home pressed, incoming call, screen locked, ...)
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="args">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        protected override void OnDeactivated(object sender, EventArgs args)
        {
            g.mainFSM.OnDeactivated();
            base.OnDeactivated(sender, args);
        }

        /// <summary>
        /// Called when the game is exiting (back key pressed, home pressed, power button pressed...)
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="args">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        protected override void OnExiting(object sender, ExitingEventArgs args)
        {
            g.mainFSM.OnExiting();
            base.OnExiting(sender, args);
        }


        // --------------------------
        // Plumbering methods :\ 
        // --------------------------
        protected override void Update(GameTime gameTime)
        {
            try
            {
                // Any exception from the frame's update is reported and swallowed, so the game
                // keeps running after a failed frame.
                Update2(gameTime);
            }
            catch (Exception e)
            {
                crashCount++;
                Snippets.CrashReportHelper.reportUnhandledException(e);
                OnGameCrash(e);

                // The counter is shared with Draw. After three caught exceptions in total, the
                // next one makes the FSM exit and the exception propagates to XNA.
                if (crashCount > 3)
                {
                    g.mainFSM.Exit();
                    throw e;
                }
            }
        }

        // As the MainFSM is dependent on XNA GameTime we break the flow of the execution within the Draw method
        protected override void Draw(GameTime gameTime)
        {
            // The back buffer size and a GUI mapping over the full viewport are refreshed every
            // frame before drawing, so GUI coordinates follow resolution changes; the letterbox
            // helpers replace this mapping with their own rectangle.
            g.screenWidth = g.GraphicsDevice.PresentationParameters.BackBufferWidth;
            g.screenHeight = g.GraphicsDevice.PresentationParameters.BackBufferHeight;
            g.coordConv.setGUITransformationParameters(g.guiWidth, g.guiHeight, new Rectangle(0, 0, g.GraphicsDevice.Viewport.Width, g.GraphicsDevice.Viewport.Height));
            try
            {
                Draw2(gameTime);
            }
            catch (Exception e)
            {
                crashCount++;
                Snippets.CrashReportHelper.reportUnhandledException(e);
                OnGameCrash(e);

                if (crashCount > 3)
                {
                    g.mainFSM.Exit();
                    throw;
                }
            }
            
            // Also reached after a caught exception, so the base drawing still happens.
            base.Draw(gameTime);
        }        
 
        // --------------------------
        // Draw2/Update2
        // --------------------------
        private void Update2(GameTime gameTime)
        {
            xnaGameTime = gameTime;
            // The true flag marks the update pass; Draw2 passes false with its own GameTime.
            g.tordeNoTime.getDataFromTimespans(gameTime.ElapsedGameTime, gameTime.TotalGameTime, true);
                
            g.mainFSM.Update(g.tordeNoTime);
            
            base.Update(gameTime);
        }
        protected void Draw2(GameTime gameTime)
        {
            xnaGameTime = gameTime;
            // The flag is cleared before the FSM is notified, so one reset gives one OnDeviceReset
            // call.
            if (deviceResetFlag)
            {
                deviceResetFlag = false;
                g.mainFSM.OnDeviceReset();
            }
            g.tordeNoTime.getDataFromTimespans(gameTime.ElapsedGameTime, gameTime.TotalGameTime, false);
            
            g.mainFSM.Draw(g.tordeNoTime);

            // Draw semitransparent black overlay if needed.
            if (areControlsLocked())
            {
                // Alpha 192 of 255 makes the black about 75% opaque. It is drawn after the FSM, so
                // it covers the whole frame.
                GTools.beginGuiSpriteBatch();
                Snippets.RectangleDrawer.draw(g.guiSpriteBatch, new Rectangle(0,0, g.guiWidth, g.guiHeight), new Color(0, 0, 0, 192));
                g.guiSpriteBatch.End();
            }            
        }

        /// <summary>
        /// Draws the frame directly when the aspect ratio of the area below any top advert strip
        /// lies between the two ratios. Otherwise it renders Draw2 into rt2dLetterbox at a fitted
        /// size, centres it in the free area and draws the optional background texture behind it.
        /// </summary>
        protected void letterboxRenderHelper(GameTime gameTime, float minAspectRatio, float maxAspectRatio, Texture2D bgTex, Rectangle srcRect, Color clearColor, int spaceForTopAdvert = 0)
        {
            int letterboxWidth, letterboxHeight;
            bool fullScreenRender = false;
            // A zero-width srcRect selects the whole background texture.
            if (srcRect.Width == 0 && bgTex != null)
            {
                srcRect = new Rectangle(0, 0, bgTex.Width, bgTex.Height);
            }
            // Swapping makes the order of the two ratio arguments irrelevant.
            if (maxAspectRatio < minAspectRatio)
            {
                Snippets.Tools.swap(ref minAspectRatio, ref maxAspectRatio);
            }
           
            Viewport vp = g.GraphicsDevice.Viewport;
            int cx = vp.Width;
            int cy = vp.Height;
            // The aspect ratio is measured on the area below the advert strip; the strip height is
            // added back to the vertical offset later.
            cy -= spaceForTopAdvert;
            float fAspectRatio = (float)cx / cy;
            if (fAspectRatio < minAspectRatio || fAspectRatio > maxAspectRatio)
            {
                fullScreenRender = true;
            }

            if (fullScreenRender)
            {
                // Example: a 1280x720 viewport with ratios 0.5 and 0.75 has aspect 1.78, above the
                // maximum, so the target is 720 high and 720*0.5 = 360 wide.
                if (fAspectRatio > maxAspectRatio) // screen is TOO horizontal
                {                    
                    letterboxHeight = cy;
                    letterboxWidth = (int)(letterboxHeight * minAspectRatio);
                    // Rounds the width up to a multiple of 4, so 361 becomes 364.
                    for (; (letterboxWidth % 4) != 0; letterboxWidth++) { }
                }
                else
                {
                    letterboxWidth = cx;
                    // Example: a 480x1000 viewport has aspect 0.48, below 0.5, so the target is
                    // 480 wide and 480/0.75 = 640 high.
                    letterboxHeight = (int)(letterboxWidth / maxAspectRatio);
                }

                // The target is rebuilt only when it is missing, disposed or the wrong size, and
                // the old one is disposed first to release its GPU memory. Depth and stencil are
                // included so that Draw2 can use them.
                if (rt2dLetterbox == null || rt2dLetterbox.IsDisposed || rt2dLetterbox.Width != letterboxWidth || rt2dLetterbox.Height != letterboxHeight)
                {
                    if (rt2dLetterbox != null)
                    {
                        rt2dLetterbox.Dispose();
                    }
                    rt2dLetterbox = new RenderTarget2D(
                        g.GraphicsDevice,
                        letterboxWidth, letterboxHeight,
                        false,
                        SurfaceFormat.Color,
                        DepthFormat.Depth24Stencil8 );
                }
                // Centring offsets: the 360x720 target on a 1280x720 viewport gets X 460 and Y 0
                // plus the advert height.
                int screenOffsetX = (cx - rt2dLetterbox.Width) / 2;
                int screenOffsetY = ((cy - rt2dLetterbox.Height) / 2) + spaceForTopAdvert;

                // GUI coordinates are mapped to the rectangle the target will occupy on screen, so
                // the screen-to-GUI conversion matches the letterboxed picture.
                g.coordConv.setGUITransformationParameters(g.guiWidth, g.guiHeight, new Rectangle(screenOffsetX, screenOffsetY, rt2dLetterbox.Width, rt2dLetterbox.Height));
                g.GraphicsDevice.SetRenderTarget(rt2dLetterbox);
                Draw2(gameTime);
                // Switches back to the back buffer, where the frame is composited from here on.
                g.GraphicsDevice.SetRenderTarget(null);
                
                g.GraphicsDevice.Clear(clearColor);
                g.spriteBatch.Begin(SpriteSortMode.Deferred, null, null, null, null, null, null);
                if (bgTex != null)
                {
                    // The background is stretched over cx by cy from the top-left corner,
                    // underneath the letterboxed frame.
                    g.spriteBatch.Draw(bgTex, new Rectangle(0,0,cx,cy), srcRect, Color.White);
                }
               
                Rectangle drect = new Rectangle(screenOffsetX, screenOffsetY, rt2dLetterbox.Width, rt2dLetterbox.Height);
                g.spriteBatch.Draw(rt2dLetterbox, drect, Color.White);
                g.spriteBatch.End();
            }
            else
            {                                
                // In range: GUI space is mapped to the viewport below the advert strip, and the
                // frame is drawn without an offscreen target.
                g.coordConv.setGUITransformationParameters(g.guiWidth, g.guiHeight, new Rectangle(0, spaceForTopAdvert, cx, cy));
                Draw2(gameTime);
            }            
        }

        /// <summary>
        /// Pixel-art variant: it always renders Draw2 into a fixed 480x800 target, scales that
        /// uniformly to the largest size that fits, and centres it as letterboxRenderHelper does.
        /// </summary>
        protected void letterboxRenderHelperPixelArt(GameTime gameTime, float minAspectRatio, float maxAspectRatio, Texture2D bgTex, Rectangle srcRect, Color clearColor, int spaceForTopAdvert = 0)
        {	
            int letterboxWidth, letterboxHeight;
          
            if (srcRect.Width == 0 && bgTex != null)
            {
                srcRect = new Rectangle(0, 0, bgTex.Width, bgTex.Height);
            }
            if (maxAspectRatio < minAspectRatio)
            {
                Snippets.Tools.swap(ref minAspectRatio, ref maxAspectRatio);
            }
           

            // Created at 480x800 only when missing or disposed; its size never changes here.
            if (rt2dLetterbox == null || rt2dLetterbox.IsDisposed)
            {
                rt2dLetterbox = new RenderTarget2D(g.GraphicsDevice, 480,800);
            }
            
            Viewport vp = g.GraphicsDevice.Viewport;
            int cx = vp.Width;
            int cy = vp.Height;
            cy -= spaceForTopAdvert;

            float sx = cx / 480.0f;
            float sy = cy / 800.0f;
            // Taking the smaller scale keeps the whole frame visible. Example: 1080x1920 gives sx
            // 2.25 and sy 2.4, so the frame is 1080x1800, offset 0 horizontally and 60 vertically.
            float scale = Math.Min(sx, sy);
            letterboxWidth = (int)Math.Round(480.0f * scale);
            letterboxHeight = (int)Math.Round(800.0f * scale);

            int screenOffsetX = (cx - letterboxWidth) / 2;
            int screenOffsetY = ((cy - letterboxHeight) / 2) + spaceForTopAdvert;

            // As in the other helper, GUI coordinates follow the on-screen rectangle of the scaled
            // frame.
            g.coordConv.setGUITransformationParameters(g.guiWidth, g.guiHeight, new Rectangle(screenOffsetX, screenOffsetY, letterboxWidth, letterboxHeight));
            g.GraphicsDevice.SetRenderTarget(rt2dLetterbox);
            Draw2(gameTime);
            g.GraphicsDevice.SetRenderTarget(null);

            g.GraphicsDevice.Clear(clearColor);
            g.spriteBatch.Begin(SpriteSortMode.Deferred, null, null, null, null, null, null);
            if (bgTex != null)
            {
                g.spriteBatch.Draw(bgTex, new Rectangle(0, 0, cx, cy), srcRect, Color.White);
            }

            Rectangle drect = new Rectangle(screenOffsetX, screenOffsetY, letterboxWidth, letterboxHeight);
            g.spriteBatch.Draw(rt2dLetterbox, drect, Color.White);
            g.spriteBatch.End();
              
        }
    }



} // /namespace
