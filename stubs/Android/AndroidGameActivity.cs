// Stand-in for MonoGame's Android Microsoft.Xna.Framework.AndroidGameActivity. Here the touch screen is
// the mouse, and the device's Back button is the keyboard's Escape key: SetContentView connects both to
// the running game.
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using Android.App;
using Android.Util;
using Android.Views;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;

namespace Microsoft.Xna.Framework
{
	public class AndroidGameActivity : Activity
	{
		/// <summary>
		/// The game connected by SetContentView; its Run() returns only when the game has ended.
		/// </summary>
		internal Game game;

		/// <summary>
		/// Connects the game already constructed (MonoGame's internal Game.Instance) to the screen. As
		/// on Android, its back buffer is the whole screen: here a window of the screen's size at its
		/// corner (MonoGame's full-screen mode needs a window manager, which Xvfb lacks). A component
		/// turns the mouse's left button into touches.
		/// </summary>
		public override void SetContentView(View view)
		{
			base.SetContentView(view);
			Game running = (Game)typeof(Game).GetProperty("Instance", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
			if (running == null)
				return;
			game = running;
			GraphicsDeviceManager graphics = (GraphicsDeviceManager)game.Services.GetService(typeof(IGraphicsDeviceManager));
			DisplayMetrics screen = new DisplayMetrics();
			WindowManager.DefaultDisplay.GetMetrics(screen);
			graphics.PreferredBackBufferWidth = screen.WidthPixels;
			graphics.PreferredBackBufferHeight = screen.HeightPixels;
			graphics.IsFullScreen = false;
			graphics.ApplyChanges();
			game.Window.Position = Point.Zero;
			game.Components.Add(new MouseTouchScreen(game));
		}
	}

	/// <summary>
	/// The left button pressed, held and moved, and released gives a touch Pressed, Moved and
	/// Released at the mouse's place in the window, through TouchPanel's internal
	/// AddEvent(int id, TouchLocationState state, Vector2 position), which also makes the gestures.
	/// While a dialog waits for its answer, the game gets no touches. Each frame it also runs what
	/// other threads posted to the UI thread. Escape is the device's Back button: MonoGame reads Back
	/// from the first game pad, so each time the key goes down, the Back button of an SDL virtual game
	/// controller is pressed for one frame.
	/// </summary>
	class MouseTouchScreen : GameComponent
	{
		const int SDL_JOYSTICK_TYPE_GAMECONTROLLER = 1, SDL_CONTROLLER_BUTTON_BACK = 4;

		[DllImport("libSDL2-2.0.so.0")]
		static extern int SDL_JoystickAttachVirtual(int type, int naxes, int nbuttons, int nhats);
		[DllImport("libSDL2-2.0.so.0")]
		static extern IntPtr SDL_JoystickOpen(int deviceIndex);
		[DllImport("libSDL2-2.0.so.0")]
		static extern int SDL_JoystickSetVirtualButton(IntPtr joystick, int button, byte value);

		static MethodInfo addEvent = typeof(TouchPanel).GetMethod("AddEvent", BindingFlags.NonPublic | BindingFlags.Static,
			null, new[] { typeof(int), typeof(TouchLocationState), typeof(Vector2) }, null);

		int touchId;
		bool down;
		Vector2 last;
		IntPtr pad = SDL_JoystickOpen(SDL_JoystickAttachVirtual(SDL_JOYSTICK_TYPE_GAMECONTROLLER, 6, 15, 0));
		bool escapeDown;

		public MouseTouchScreen(Game game) : base(game)
		{
		}

		public override void Update(GameTime gameTime)
		{
			AndroidHost.runPosted();
			MouseState mouse = Mouse.GetState();
			Vector2 position = new Vector2(mouse.X, mouse.Y);
			bool pressed = mouse.LeftButton == ButtonState.Pressed && !AlertDialog.isShowing();
			if (pressed && !down)
			{
				touchId++;
				touch(TouchLocationState.Pressed, position);
			}
			else if (pressed && position != last)
				touch(TouchLocationState.Moved, position);
			else if (!pressed && down)
				touch(TouchLocationState.Released, position);
			down = pressed;
			last = position;
			bool escape = Keyboard.GetState().IsKeyDown(Keys.Escape);
			SDL_JoystickSetVirtualButton(pad, SDL_CONTROLLER_BUTTON_BACK, (byte)(escape && !escapeDown ? 1 : 0));
			escapeDown = escape;
		}

		void touch(TouchLocationState state, Vector2 position)
		{
			addEvent.Invoke(null, new object[] { touchId, state, position });
		}
	}
}
