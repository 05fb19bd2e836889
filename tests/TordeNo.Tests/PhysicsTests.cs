/*
 * Drives the running game through App helpers to check a full round, pickups, platform hits and
 * pausing, and steps separate physics worlds to check the ragdoll's joints and the explosion push.
 * The round tests call play to reach a playing round, and most then call clearLevel so the objects
 * they add with place are the only ones met. tapBelow reads the bomb count, taps under the torso
 * and waits until that count has dropped, so each later step starts after a bomb is spent. Dispose
 * brings the game back to the main menu once each test ends.
 */
using System;
using System.IO;
using System.Reflection;
using FarseerPhysics.Collision;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Dynamics.Contacts;
using FarseerPhysics.Dynamics.Joints;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Snippets;
using Xunit;

namespace TordeNo.Tests
{
	public class PhysicsTests : IDisposable
	{
		/// <summary>
		/// xUnit makes a new instance for each test and disposes it afterwards, so every test ends
		/// on the main menu whatever state it left.
		/// </summary>
		public void Dispose()
		{
			App.mainMenu();
		}

		/// <summary>
		/// PLAY on the main menu, as a player who has played before (no tutorial stops mid-round).
		/// </summary>
		static void play()
		{
			App.mainMenu();
			// Math.Max turns a count of zero into one and leaves a higher count as it is.
			App.run(() => g.stats.offlineGamesPlayed = Math.Max(1, g.stats.offlineGamesPlayed));
			App.tap(() => new Vector2(240, 315), () => g.status == FSMStatus.FSM_PLAYING);
		}

		/// <summary>
		/// A tap one metre below the stickman's torso, which uses a bomb.
		/// </summary>
		static void tapBelow()
		{
			// The count is read before tapping so the condition below can tell when a bomb has
			// been spent.
			int bombs = App.run(() => g.partida.nBombs);
			// The target follows the torso: its world position is turned into screen space when
			// the tap is made and moved 96 pixels down.
			App.tap(() => FarseerManager.worldToScreen(g.RUBE.ragdollBody.Position) + new Vector2(0, 96), () => g.partida.nBombs < bombs);
		}

		/// <summary>
		/// Takes the generated stars, bombs and platforms out, so only what a test places is met.
		/// </summary>
		static void clearLevel()
		{
			App.frames(5);
			App.run(() =>
			{
				// Each object leaves the world before the list is emptied, so none keeps bodies in
				// the world once it is out of objectList.
				foreach (GameObject o in g.level.objectList)
					o.removeFromWorld();
				g.level.objectList.Clear();
			});
		}

		/// <summary>
		/// Creates one T with new T(), ties it to the pool and world position through setupInstance
		/// and adds it to objectList; the callers run it on the game thread through App.run.
		/// </summary>
		static T place<T>(ObjectPool pool, Vector2 pos) where T : GameObject, new()
		{
			T o = new T();
			o.setupInstance(pool, pos);
			g.level.objectList.Add(o);
			return o;
		}

		[Fact]
		public void aRoundPlayedWithTapsRisesFallsAndEndsInTheEndLevelMenuWithAScore()
		{
			play();
			// The round waits on StartTipMenu before the first tap, and the assertion after the
			// launch shows that tap closed it.
			Assert.Equal(IngameMenuStatus.StartTipMenu, App.run(() => g.partida.ingameMenuStatus));
			int exp = App.run(() => g.progress.__currentExperience);
			tapBelow();
			// Nine bombs left, out of ten, and the torso above y = 3 show the first tap launched
			// him; y grows upward in this world.
			App.waitUntil(() => App.run(() => g.partida.nBombs == 9 && g.RUBE.ragdollBody.Position.Y > 3));
			Assert.Equal(IngameMenuStatus.None, App.run(() => g.partida.ingameMenuStatus));
			// Bombs and stars he picks up on the way give more bombs. A star that reaches the counter
			// after free fall began still adds one, but from then on taps are ignored.
			App.waitUntil(() =>
			{
				// He is tapped only while bombs remain and free fall has not begun, because
				// tapBelow waits for the count to drop and would wait in vain once taps are
				// ignored.
				if (App.run(() => g.partida.nBombs > 0 && !g.partida.freeFallMode))
					tapBelow();
				return App.run(() => g.partida.freeFallMode);
			}, 60);
			App.waitUntil(() => App.run(() => g.partida.ingameMenuStatus == IngameMenuStatus.EndLevelMenu), 60);
			App.run(() =>
			{
				Assert.True(g.partida.maxHeight > 10, "height " + g.partida.maxHeight);
				// exp was read before the first tap, so the experience gained is the truncated
				// final score and nothing more.
				Assert.Equal(exp + (int)g.game.getScore(), g.progress.__currentExperience);
				Assert.True(g.progress.bestScore >= (int)g.game.getScore());
			});
		}

		[Fact]
		public void starsAndABombInHisPathAreCollectedWithComboPointsAndFourStarsMakeABomb()
		{
			play();
			clearLevel();
			tapBelow();
			tapBelow();
			// Two taps leave 8 bombs; the wait ends once vertical speed is under 2, falling
			// included.
			App.waitUntil(() => App.run(() => g.partida.nBombs == 8 && g.RUBE.ragdollBody.LinearVelocity.Y < 2));
			// placed is filled inside the game-thread lambda, which captures the variable, and
			// read after it returns.
			GameObject[] placed = null;
			float score = App.run(() =>
			{
				Vector2 at = g.RUBE.ragdollBody.Position;
				placed = new GameObject[] { place<StarObject>(g.RUBE.starPool, at), place<StarObject>(g.RUBE.starPool, at),
					place<StarObject>(g.RUBE.starPool, at), place<StarObject>(g.RUBE.starPool, at), place<BombObject>(g.RUBE.bombPool, at) };
				// The baseline score is read in the same game-thread call that places the objects,
				// so no pickup can have scored before it.
				return g.partida.rawScore;
			});
			// The bomb flies to the counter (+1), the fourth star gives one more.
			App.waitUntil(() => App.run(() => g.partida.nStars == 4 && g.partida.nBombs == 10));
			// Combo 1 to 4: 10 + 20 + 30 + 40 points at least.
			App.waitUntil(() => App.run(() => g.partida.rawScore >= score + 100));
			// A collected object must be gone from objectList and its first body from the world.
			App.run(() => Assert.All(placed, o =>
			{
				Assert.DoesNotContain(o, g.level.objectList);
				Assert.DoesNotContain(o.instance.bodyList[0], g.world.BodyList);
			}));
		}

		[Fact]
		public void hittingAPlatformShowsTheHarmWithPointsAndScoresThem()
		{
			play();
			clearLevel();
			// The platform sits 2 units above the torso, so the launch from tapBelow drives him
			// into it.
			PlatformObject platform = App.run(() => place<PlatformObject>(g.RUBE.platformPool[0], g.RUBE.ragdollBody.Position + new Vector2(0, 2)));
			tapBelow();
			App.waitUntil(() => App.run(() => TextManager.textList.Count > 0));
			App.run(() =>
			{
				TextPrint t = TextManager.textList[0];
				Assert.Matches("^(BRUISED|BROKEN) ", t.text);
				// Substring(1) drops the first character of text2, so "+150" would parse as 150,
				// which rawScore must already include.
				Assert.True(g.partida.rawScore >= int.Parse(t.text2.Substring(1)) && g.partida.rawScore > 0);
				// Staying more than 0.1 below the platform shows the hit stopped him.
				Assert.True(g.RUBE.ragdollBody.Position.Y < platform.position.Y - 0.1f);
			});
		}

		[Fact]
		public void losingFocusOrBackPausesTheRoundAndContinueOrBackResumesIt()
		{
			play();
			tapBelow();
			// The file is deleted first, so its presence afterwards proves the deactivation saved
			// it.
			string save = Path.Combine(App.home, "Documents", "commonData.kml");
			File.Delete(save);
			// What the window does when it loses the focus.
			App.run(() => typeof(Microsoft.Xna.Framework.Game).GetMethod("OnDeactivated", BindingFlags.NonPublic | BindingFlags.Instance)
				.Invoke(XNAMain.getGameComponent(), new object[] { null, EventArgs.Empty }));
			Assert.True(File.Exists(save));
			// The position is taken right after the pause and compared five frames later: an
			// unchanged body shows the physics is not stepping.
			Vector2 p = App.run(() => g.RUBE.ragdollBody.Position);
			App.frames(5);
			App.run(() =>
			{
				Assert.Equal(IngameMenuStatus.PauseMenu, g.partida.ingameMenuStatus);
				Assert.Equal(p, g.RUBE.ragdollBody.Position);
			});
			App.tap(() => new Vector2(240, 365), () => g.partida.ingameMenuStatus == IngameMenuStatus.None && !g.pauseMode);
			// One back press pauses again and a second resumes; backPressed must read false again,
			// showing the game consumed the flag.
			App.run(() => g.backPressed = true);
			App.waitUntil(() => App.run(() => g.partida.ingameMenuStatus == IngameMenuStatus.PauseMenu && g.pauseMode));
			App.run(() => g.backPressed = true);
			App.waitUntil(() => App.run(() => g.partida.ingameMenuStatus == IngameMenuStatus.None && !g.backPressed));
		}

		/// <summary>
		/// Fits the image callback RUBELoader takes but leaves tex and atlas untouched and returns
		/// the file name unchanged, so the worlds load without images.
		/// </summary>
		static string noImage(string file, ref Texture2D tex, ref AtlasInfo atlas)
		{
			return file;
		}

		[Fact]
		public void theRagdollFallsHeldByItsJointsThroughADisabledContactOntoTheGroundAndComesToRest()
		{
			App.start();
			App.run(() =>
			{
				World world = null;
				// loadWorld fills world by reference; mergeData adds the ragdoll at (1, 3) and the
				// platform at (1, 2) and returns what each file brought in.
				RUBELoader.loadWorld(ref world, @"rube\levelTest.json", noImage, null);
				RUBEFile ragdoll = RUBELoader.mergeData(world, @"rube\ragdoll2.json", noImage, new Vector2(1, 3), null);
				RUBEFile platform = RUBELoader.mergeData(world, @"rube\platform1.json", noImage, new Vector2(1, 2), null);
				float impulse = 0, gap = 0;
				bool passed = false;
				// Any contact whose first fixture is on a platform body is disabled before
				// solving, so the ragdoll falls through it; passed records that one happened.
				world.ContactManager.PreSolve += (Contact c, ref Manifold m) =>
				{
					if (platform.contains(c.FixtureA.Body))
					{
						passed = true;
						c.Enabled = false;
					}
				};
				// Keeps the largest normal impulse at the first point of any contact, proving the
				// ragdoll struck something after passing the platform.
				world.ContactManager.PostSolve += (c, v) => impulse = Math.Max(impulse, v.points[0].normalImpulse);
				// 600 steps of 1/60 s simulate ten seconds, and the widest anchor gap seen on any
				// ragdoll joint is kept.
				for (int i = 0; i < 600; i++)
				{
					world.Step(1f / 60);
					foreach (Joint j in ragdoll.jointList)
						gap = Math.Max(gap, Vector2.Distance(j.WorldAnchorA, j.WorldAnchorB));
				}
				Assert.True(passed);
				Assert.True(impulse > 0.1f);
				Assert.True(gap < 0.05f, "joint gap " + gap);
				Assert.All(ragdoll.bodyList, b =>
				{
					Assert.Equal(Vector2.Zero, b.LinearVelocity);
					// Resting bodies lie between y 0 and 1, below the 3 they started from.
					Assert.InRange(b.Position.Y, 0, 1);
				});
			});
		}

		[Fact]
		public void aLameExplosionPushesBodiesAwayWeakerFartherAndNotBeyondItsRadius()
		{
			// No gravity, so only the explosion moves the balls. near is 1 from the centre and far
			// is 2, both inside radius 2.5; outside is about 2.83 away. Half the distance giving
			// four times the speed shows the push falls with the square of distance.
			World world = new World(Vector2.Zero);
			Body near = FarseerTools.addBall(world, null, 0.1f, new Vector2(-1, 0));
			Body far = FarseerTools.addBall(world, null, 0.1f, new Vector2(0, 2));
			Body outside = FarseerTools.addBall(world, null, 0.1f, new Vector2(2, -2));
			FarseerTools.addLameExplosion(world, Vector2.Zero, 2.5f, 1);
			Assert.True(near.LinearVelocity.X < 0 && near.LinearVelocity.Y == 0);
			Assert.True(far.LinearVelocity.Y > 0 && far.LinearVelocity.X == 0);
			Assert.Equal(4, near.LinearVelocity.Length() / far.LinearVelocity.Length(), 3);
			Assert.Equal(Vector2.Zero, outside.LinearVelocity);
		}
	}
}
