// Stand-in for MonoGame's Android Microsoft.Xna.Framework.AndroidGameActivity. Here the touch screen is
// the mouse: SetContentView connects it to the running game.
using System.Reflection;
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
	/// other threads posted to the UI thread.
	/// </summary>
	class MouseTouchScreen : GameComponent
	{
		static MethodInfo addEvent = typeof(TouchPanel).GetMethod("AddEvent", BindingFlags.NonPublic | BindingFlags.Static,
			null, new[] { typeof(int), typeof(TouchLocationState), typeof(Vector2) }, null);

		int touchId;
		bool down;
		Vector2 last;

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
		}

		void touch(TouchLocationState state, Vector2 position)
		{
			addEvent.Invoke(null, new object[] { touchId, state, position });
		}
	}
}
