/*
 * Tests engine helpers, both in the running game and on their own: the loading sequence, taps and
 * pinches on a resized window, coordinate conversion, text lookup, seeded level generation,
 * deterministic random numbers, saturated lerp, coroutines, polygon slicing and gamepad menu
 * control. AfterDraw joins the game's component list and runs a lambda on the game thread after
 * each frame is drawn, so a test can record state frame by frame. Tests add it through App.run and
 * remove it in finally blocks. Tests that resize the window or build a level put back 480x800 and
 * a fresh main menu afterwards. Pure helpers are called directly on the test thread.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;
using Snippets;
using Snippets.Gamepads;
using TordeNo.Menu;
using Xunit;

namespace TordeNo.Tests
{
	/// <summary>
	/// Runs an action on the game thread each time a frame has been drawn, before it is shown.
	/// </summary>
	class AfterDraw : DrawableGameComponent
	{
		Action action;
		/// <summary>
		/// The running Game comes from the non-public static Instance property, because a component
		/// has to be built with its game. Draw is only called once the component is added to
		/// Game.Components.
		/// </summary>
		public AfterDraw(Action action) : base((Game)typeof(Game).GetProperty("Instance", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)) { this.action = action; }
		public override void Draw(GameTime gameTime) { action(); }
	}

	public class LibraryTests
	{

		[Fact]
		public void loadingStepsItsCoroutineOnceAFrameFillingTheBarThenOpensTheMenu()
		{
			App.mainMenu();
			// The private loading percentage is both read and reset through this field.
			FieldInfo loaded = typeof(MainFSM).GetField("percentageLoaded", BindingFlags.NonPublic | BindingFlags.Instance);
			List<int> bar = new List<int>();
			AfterDraw probe = new AfterDraw(() =>
			{
				int p = (int)loaded.GetValue(g.mainFSM);
				// A value is recorded only while not on the menu and only when it changes, so each
				// step shows up once.
				if (g.status != FSMStatus.FSM_MENU && (bar.Count == 0 || bar.Last() != p))
					bar.Add(p);
			});
			// All in one call: no frame can pass between resetting the bar, hooking the probe and
			// restarting loading.
			App.run(() => { loaded.SetValue(g.mainFSM, 0); probe.Game.Components.Add(probe); g.status = FSMStatus.FSM_LOAD_P1; });
			App.waitUntil(() => App.run(() => g.status == FSMStatus.FSM_MENU));
			App.run(() => probe.Game.Components.Remove(probe));
			// One value per frame, 0 to 5, shows that the coroutine steps once a frame.
			Assert.Equal(new[] { 0, 1, 2, 3, 4, 5 }, bar);
			Assert.True(App.run(() => g.menuManager.getCurrentMenu() is MenuMain));
		}

		/// <summary>
		/// Resizes the game's window, as a device of another screen size has it.
		/// </summary>
		static void window(int width, int height)
		{
			// The preferred size takes effect only after ApplyChanges.
			App.run(() => { g.graphics.PreferredBackBufferWidth = width; g.graphics.PreferredBackBufferHeight = height; g.graphics.ApplyChanges(); });
		}

		[Fact]
		public void aTapOnAWindowOfAnotherSizeLandsOnTheButtonUnderIt()
		{
			App.mainMenu();
			try
			{
				window(360, 720);
				App.frames(3);
				// HELP is at 240,385 on the GUI: 0.75 and 0.9 of that on this window.
				App.tap(180, 347);
				App.waitUntil(() => App.run(() => g.menuManager.getCurrentMenu() is MenuHelp));
			}
			finally
			{
				window(480, 800);
				App.mainMenu();
			}
		}

		[Fact]
		public void aPinchOnAWindowOfAnotherSizeIsReportedInGUICoordinates()
		{
			App.mainMenu();
			List<GestureSample> pinches = new List<GestureSample>();
			// Pinch samples are collected from each frame's gesture list, since they last only one
			// frame.
			AfterDraw probe = new AfterDraw(() => pinches.AddRange(GestureManager.gestureList.Where(s => s.GestureType == GestureType.Pinch)));
			try
			{
				window(360, 720);
				App.run(() => probe.Game.Components.Add(probe));
				App.frames(3);
				// Two fingers spread apart by 30 pixels each: 40 GUI units on this window.
				touch(TouchLocationState.Pressed, 90, 270);
				touch(TouchLocationState.Moved, 60, 300);
				touch(TouchLocationState.Released, 60, 300);
				GestureSample pinch = App.run(() => pinches.Last());
				Assert.Equal(new Vector2(400, 400), pinch.Position2);
				Assert.Equal(new Vector2(40, 0), pinch.Delta2);
			}
			finally
			{
				App.run(() => probe.Game.Components.Remove(probe));
				window(480, 800);
				App.mainMenu();
			}
		}

		/// <summary>
		/// Two fingers on the screen at y 360, at x1 and x2, for a few frames.
		/// </summary>
		static void touch(TouchLocationState state, int x1, int x2)
		{
			App.run(() =>
			{
				// Ids 1 and 2 stay fixed, so all three calls move the same two fingers. App.tap's
				// ids count up from 1001 and don't collide with them.
				App.addEvent.Invoke(null, new object[] { 1, state, new Vector2(x1, 360) });
				App.addEvent.Invoke(null, new object[] { 2, state, new Vector2(x2, 360) });
			});
			App.frames(3);
		}

		[Fact]
		public void coordConvMapsALetterboxedRectangleOntoTheWholeGUI()
		{
			CoordConv c = new CoordConv();
			// A 360x600 rectangle at 60,100 scales by 0.75 both ways. (240,400) maps to
			// ((240-60)/0.75, (400-100)/0.75) = (240,400), and (420,700) maps to (480,800).
			c.setGUITransformationParameters(480, 800, new Rectangle(60, 100, 360, 600));
			Assert.Equal(Vector2.Zero, c.screenToGUI(new Vector2(60, 100)));
			Assert.Equal(new Vector2(240, 400), c.screenToGUI(new Vector2(240, 400)));
			Assert.Equal(new Vector2(480, 800), c.screenToGUI(new Vector2(420, 700)));
		}

		[Fact]
		public void aKeyWithNoTextShowsItselfAndYesNoComeFromEnXml()
		{
			App.start();
			Assert.Equal(new[] { "BEST SCORE", "Yes", "No", "YES" }, App.run(() => new[] { g.t("BEST SCORE"), g.t("yes"), g.t("no"), g.YES }));
		}

		static string level(int seed)
		{
			return App.run(() =>
			{
				// Builds an online level from the seed, runs generation twelve times, then lists
				// every live and stashed object, ordered by height, by type, by the index of its
				// pool in platformPool (-1 when not there) and by position.
				g.game.loadLevel();
				g.partida.isOnlineGame = true;
				g.partida.onlineSeed = seed;
				g.level.initializeLevel(false);
				for (int i = 0; i < 12; i++)
					LevelGeneration.update(100);
				return string.Join(" ", g.level.objectList.Concat(g.level.stashObjectList).OrderBy(o => o.position.Y).Select(o => o.GetType().Name + Array.IndexOf(g.RUBE.platformPool, o.pool) + o.position));
			});
		}

		[Fact]
		public void theSameSeedBuildsTheSameLevel()
		{
			App.mainMenu();
			try
			{
				string a = level(7);
				// The layout must hold both stars and platforms, so the equality below isn't
				// between two empty lists.
				Assert.Contains("StarObject", a);
				Assert.Contains("PlatformObject", a);
				Assert.Equal(a, level(7));
				Assert.NotEqual(a, level(8));
			}
			finally
			{
				App.mainMenu();
			}
		}

		[Fact]
		public void deterministicRandomGivesTheSameNumbersEverywhereAndChanceTakesAPercentage()
		{
			DeterministicRandom r = new DeterministicRandom();
			r.srand(1);
			// With seed 1, the first number from this range is fixed.
			Assert.Equal(1056f, r.fRandBetween(0, 16777216));
			int hits = 0;
			for (int i = 0; i < 1000; i++)
				hits += r.chance(25) ? 1 : 0;
			// About 250 of 1000 draws at 25 percent, with 50 either way allowed.
			Assert.InRange(hits, 200, 300);
		}

		[Fact]
		public void randBetweenNeverGivesItsUpperBound()
		{
			HashSet<int> seen = new HashSet<int>();
			for (int i = 0; i < 200; i++)
				seen.Add(cpp.randBetween(3, 5));
			// 200 draws from 3 to 5 give both 3 and 4, and never 5.
			Assert.Equal(new HashSet<int> { 3, 4 }, seen);
		}

		[Fact]
		public void lerpWithSaturationMapsAndHoldsWhicheverWayTheRangesRun()
		{
			// LevelGeneration: bomb chance from 20 at height 100 down to 5 at 800.
			Assert.Equal(20f, Tools.lerpWithSaturation(20, 5, 100, 800, 0));
			// 450 is halfway from 100 to 800: 20 + (5 - 20) x 0.5 = 12.5. Inputs outside the range
			// hold at the end value.
			Assert.Equal(12.5f, Tools.lerpWithSaturation(20, 5, 100, 800, 450));
			Assert.Equal(5f, Tools.lerpWithSaturation(20, 5, 100, 800, 900));
			// TextManager: an input range that runs downwards, from 0.5 s to 0.
			Assert.Equal(2f, Tools.lerpWithSaturation(1, 2, 0.5f, 0, -1));
			// 0.25 is halfway from 0.5 down to 0, giving 1.5. Past 0 gives 2 and past 0.5 gives 1.
			Assert.Equal(1.5f, Tools.lerpWithSaturation(1, 2, 0.5f, 0, 0.25f));
			Assert.Equal(1f, Tools.lerpWithSaturation(1, 2, 0.5f, 0, 3));
		}

		static IEnumerable<bool> twoSteps()
		{
			yield return true;
			yield return true;
		}

		[Fact]
		public void aCoroutineRunsOneStepACallAndThenReportsItHasFinished()
		{
			Coroutine<bool> c = new Coroutine<bool>(twoSteps());
			// True for each yielded step, then false from then on.
			Assert.True(c.executeStep());
			Assert.True(c.executeStep());
			Assert.False(c.executeStep());
			Assert.False(c.executeStep());
			// ThreadLoading hands over null when making its steps failed.
			Assert.False(new Coroutine<bool>(null).executeStep());
		}

		[Fact]
		public void polygonSlicerKeepsThePartOfASquareOnOneSideOfALine()
		{
			// A vertical cut along x = 1, running from y -5 to 5 and so crossing the whole square.
			Ray2D cut = new Ray2D(new Vector2(1, -5), new Vector2(0, 10));
			List<Vector2> square = new List<Vector2> { new Vector2(0, 0), new Vector2(2, 0), new Vector2(2, 2), new Vector2(0, 2) };
			// Vertices with a negative side are kept. The callback gives an edge's crossing with
			// the cut and false when there is none. This keeps the half from x 0 to 1.
			List<Vector2> left = PolygonSlicer.slicePolygon(square, v => Geom2D.sideOfALine(cut, v) < 0, (Ray2D s, out Vector2 p) =>
			{
				Vector2? hit = Geom2D.segmentToSegmentIntersection(s, cut);
				p = hit ?? Vector2.Zero;
				return hit.HasValue;
			});
			Assert.Equal(new[] { new Vector2(0, 0), new Vector2(1, 0), new Vector2(1, 2), new Vector2(0, 2) }, left);
		}

		/// <summary>
		/// A pad whose next key is pressed once.
		/// </summary>
		class Pad : IGamepad
		{
			public PadKey? next;
			public void update(float deltaTime) { }
			public bool buttonDown(PadKey key) { return false; }
			/// <summary>
			/// Reports the key once and then clears it, so each key a test sets acts as one press.
			/// </summary>
			public bool buttonJustPressed(PadKey key) { if (next != key) return false; next = null; return true; }
			public bool buttonJustReleased(PadKey key) { return false; }
			public bool IsConnected { get { return true; } }
			public bool HasBeenUsed { get { return true; } }
			public PadType getPadType() { return PadType.GenericPad; }
			public Vector2 getThumbstick(PadThumbstick thumbstick, PadState padState) { return Vector2.Zero; }
		}

		[Fact]
		public void aPadMovesTheMenuCursorAndChoosesAnOption()
		{
			App.mainMenu();
			Pad fake = new Pad();
			MultipleControlledGamepad pad = new MultipleControlledGamepad();
			pad.setControllers(new List<IGamepad> { fake });
			// One update before install, so the fake pad has been read before the game uses it.
			pad.update(0);
			App.run(() => g.pad = pad);
			try
			{
				// At rest the cursor slides to the option nearest to it: PLAY, then HELP below it.
				App.waitUntil(() => App.run(() => GenericMenuPadControl.getMenuPadPosition().Center.Y) == 315);
				App.run(() => fake.next = PadKey.Down);
				App.waitUntil(() => App.run(() => GenericMenuPadControl.getMenuPadPosition().Center.Y) == 385);
				App.run(() => fake.next = PadKey.X);
				App.waitUntil(() => App.run(() => g.menuManager.getCurrentMenu() is MenuHelp));
			}
			finally
			{
				// Removes the pad even on failure, so later tests go back to touch only.
				App.run(() => g.pad = null);
				App.mainMenu();
			}
		}
	}
}
