using System.Linq;
#if IPHONE
using MonoTouch.CoreFoundation;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Factories;
using FarseerPhysics.Common;
using FarseerPhysics.Dynamics.Contacts;
#elif ANDROID
using FarseerPhysics.Dynamics;
using FarseerPhysics.Factories;
using FarseerPhysics.Common;
using FarseerPhysics.Dynamics.Contacts;
#else
using FarseerPhysics.Dynamics;
using FarseerPhysics.Factories;
using FarseerPhysics.Common;
using FarseerPhysics.Dynamics.Contacts;
#endif
using Microsoft.Xna.Framework;
using FarseerPhysics.Dynamics.Joints;
using Snippets;
using System.Collections.Generic;
using FarseerPhysics.Collision;
using Microsoft.Xna.Framework.Graphics;
using System;

namespace TordeNo {
	static class FarseerManager {
		private static int impactTimestamp;
		private static string impactText = null;
		private static float impactScore = -1f;

		private static void initializeImpactDetector() {
		}

		/**
		 *	Process text popup for fractures
		 */
		private static void processImpactDetection() {
			if(impactScore <= 0f)
				return;

			if(impactTimestamp + 100 > g.tordeNoTime.totalMilis)
				return;
			
			g.partida.lastFractureTime = g.tordeNoTime.totalMilis;

			int uScore = (int)(impactScore * g.progress.getScoreMultiplier());

			TextPrint tp = TextManager.addText(impactText, string.Format("+{0}", uScore));
			g.partida.rawScore += uScore;
			tp.baseScale = 1f;
			impactScore = -1;
		}

		public static void initializeLevel() {
			g.world.ContactManager.PreSolve += PreSolve;
			g.world.ContactManager.PostSolve += PostSolve;

			Snippets.FarseerDebugRender.screenToWorld = FarseerManager.screenToWorld;
			Snippets.FarseerDebugRender.worldToScreen = FarseerManager.worldToScreen;

			impactScore = -1;
		}

		private static void PreSolve(Contact contact, ref Manifold oldManifold) {
			FarseerExtraInfo fA = contact.FixtureA.Body.UserData as FarseerExtraInfo;
			FarseerExtraInfo fB = contact.FixtureB.Body.UserData as FarseerExtraInfo;

			if(fA == null || fB == null)
				return;

			GameObject aA = fA.owner as GameObject;
			GameObject aB = fB.owner as GameObject;

			if(aA == null || aB == null)
				return;

			if(aA is RagdollObject && aB is RagdollObject)
				return;
			if(aA == aB)
				return;

			if(aA is BombObject && aB is RagdollObject)
				preSolveRagdollBomb(contact, aB as RagdollObject, aA as BombObject);
			if(aB is BombObject && aA is RagdollObject)
				preSolveRagdollBomb(contact, aA as RagdollObject, aB as BombObject);

			if(aA is StarObject && aB is RagdollObject)
				preSolveRagdollStar(contact, aB as RagdollObject, aA as StarObject);
			if(aB is StarObject && aA is RagdollObject)
				preSolveRagdollStar(contact, aA as RagdollObject, aB as StarObject);
		}

		/**
		 *	Post solver
		 */
		private static void PostSolve(Contact contact, ContactVelocityConstraint impulse) {
			FarseerExtraInfo fA = contact.FixtureA.Body.UserData as FarseerExtraInfo;
			FarseerExtraInfo fB = contact.FixtureB.Body.UserData as FarseerExtraInfo;
			if(fA == null || fB == null)
				return;

			GameObject aA = fA.owner as GameObject;
			GameObject aB = fB.owner as GameObject;

			if(aA == null || aB == null)
				return;

			if(aA == aB)
				return;

			g.partida.comboCount = 0;

			if(aA is RagdollObject) {
				postSolveRagdoll(contact, impulse, aA as RagdollObject, aB, fA);
			} else if(aB is RagdollObject) {
				postSolveRagdoll(contact, impulse, aB as RagdollObject, aA, fB);
			}
		}

		/**
		 *	Calculate maximum impulse from an impulse
		 */
		private static float calculateImpulse(Contact contact, ContactVelocityConstraint impulse) {
			float result = 0;
			int count = contact.Manifold.PointCount;
			for(int i = 0; i < count; ++i) {
				result = Math.Max(result, impulse.points[i].normalImpulse);
			}
			return result;
		}

		private static void postSolveRagdoll(Contact contact, ContactVelocityConstraint impulse, RagdollObject ragdoll, GameObject other, FarseerExtraInfo part) {
			float maxImpulse = calculateImpulse(contact, impulse);

			Vector2 normal;
			FarseerPhysics.Common.FixedArray2<Vector2> points;
			contact.GetWorldManifold(out normal, out points);
			BloodManager.generateBlood(points[0], Vector2.Zero, maxImpulse * 16);

			if(maxImpulse > 0.1f) {
				if(other is StaticLevelObject || other is PlatformObject) {
					Sound.playDoh(g.tordeNoTime.totalMilis, maxImpulse);
				}
			}

			if(maxImpulse > 0.5f) {
				int antiSpamWindow = 800;
				if(maxImpulse > 2f)
					antiSpamWindow = 200;
				if(g.tordeNoTime.totalMilis - g.partida.lastFractureTime > antiSpamWindow) {
					string damageText;
					float damageScore;
					decideHarm(maxImpulse, part, out damageText, out damageScore);
					if(damageScore > impactScore) {
						impactScore = damageScore;
						impactText = damageText;
						impactTimestamp = g.tordeNoTime.totalMilis;
					}
				}
			}
		}

		/**
		 *	Decide what damage
		 */
		private static void decideHarm(float impulse, FarseerExtraInfo part, out string text1, out float score) {
			score = 10f;

			BodyParts bodyPart;
			BodyParts[] locParts;
			switch(part.name) {
				case "RLeg2":
				case "LLeg2":
					locParts = BodyPartData.leg2Data;
					break;
				case "RLeg1":
				case "LLeg1":
					locParts = BodyPartData.leg1Data;
					break;

				case "RArm2":
				case "LArm2":
					locParts = BodyPartData.arm2Data;
					break;
				case "RArm1":
				case "LArm1":
					locParts = BodyPartData.arm1Data;
					break;

				case "Head":
					locParts = BodyPartData.headData;
					break;

				case "Torso":
					locParts = BodyPartData.torsoData;
					break;

				default:
					text1 = "??";
					return;
			}

			// Select body part and make damage
			bodyPart = locParts[Snippets.cpp.randBetween(0, locParts.Length)];

			string harmName;
			string bodyPartInfo = bodyPart.name;
			score = bodyPart.baseScore;

			if(impulse > 2f) {
				harmName = "BROKEN";
				score *= 2;
			} else {
				harmName = "BRUISED";
			}

			if(g.partida.freeFallMode) {
				score *= 2;
			}

			text1 = string.Format("{0} {1}", harmName, bodyPartInfo);
			text1 = g.t(text1);
		}

		private static void preSolveRagdollBomb(Contact contact, RagdollObject ragdoll, BombObject bomb) {
			if(ragdoll == null || bomb == null)
				return;

			contact.Enabled = false;
			if(!bomb.removeFromGameFlag && contact.IsTouching) {
				bomb.convertToSprite();
				Sound.playSfx(Sound.star);
			}
		}

		private static void preSolveRagdollStar(Contact contact, RagdollObject ragdoll, StarObject star) {
			if(ragdoll == null || star == null)
				return;

			contact.Enabled = false;
			if(!star.removeFromGameFlag && contact.IsTouching) {
				star.convertToSprite();
				Sound.playSfx(Sound.live);
			}
		}

		public static Vector2 worldToScreen(Vector2 world) {
			float x = (world.X - g.partida.screenPos.X) * g.metersToPixels + g.guiWidth * 0.5f;

			float y = -world.Y - g.partida.screenPos.Y;
			y *= g.metersToPixels;

			return new Vector2(x, y);
		}

		public static Vector2 screenToWorld(Vector2 screen) {
			float x = (screen.X - g.guiWidth * 0.5f) * g.pixelsToMeters + g.partida.screenPos.X;

			float y = screen.Y;
			y *= g.pixelsToMeters;
			y += g.partida.screenPos.Y;
			y = -y;

			return new Vector2(x, y);
		}

		public static void update() {
			if(g.partida.ingameMenuStatus != IngameMenuStatus.None)
				return;

			initializeImpactDetector();

			int i;

			float dt = g.tordeNoTime.secondsThisFrame / 1.5f;

			if(g.allowUpdate) {
				int divs = 4;
				for(i = 0; i < divs; i++)
					g.world.Step(dt / divs);
			} else {
				if(g.stepUpdate)
					g.world.Step(1f/90f);
				g.stepUpdate = false;
			}

			processImpactDetection();

			for(i = 0; i < g.level.objectList.Count(); i++) {
				g.level.objectList[i].update();
			}

			for(i = g.level.objectList.Count() - 1; i >= 0; i--) {
				if(g.level.objectList[i].removeFromGameFlag) {
					g.level.objectList[i].removeFromWorld();
					g.level.objectList.RemoveAt(i);
				}
			}

			BloodManager.update();
		}

		public static void manBomberExplosion(Vector2 pos) {
			for(int k = 0; k < g.world.BodyList.Count(); k++) {
				Body b = g.world.BodyList[k];

				FarseerExtraInfo fexInfo = b.UserData as FarseerExtraInfo;
				if(fexInfo == null)
					continue;

				if(fexInfo.name != "Torso")
					continue;

				Vector2 dir = b.Position - pos;
				dir.Normalize();
				float power = 6f;
				
				power -= b.LinearVelocity.Y / 2f;

				if(power > 10f)
					power = 10f;
				if(power < 1f)
					power = 1f;

				power *= Snippets.Tools.lerpWithSaturation(1f, 1.5f, g.progress.getAttribute(GameAttribute.BlastPower) / 8f);
				power *= Snippets.Tools.lerpWithSaturation(1f, 0.7f, 500f, 1000f, g.partida.maxHeight);

				dir *= power;
				b.ApplyLinearImpulse(dir);
			}
		}

		public static void decideScreenPosition() {
			g.partida.screenPos.X = 0;
			g.partida.screenPos.Y = -5.5f;

			if(g.RUBE.ragdollBody == null)
				return;

			g.partida.screenPos.X = 0;
			g.partida.screenPos.Y -= g.RUBE.ragdollBody.Position.Y;
		}

		/**
		 *	Render left and right walls, and water
		 */
		public static void renderWalls() {
			RectangleDrawer.draw(g.guiSpriteBatch, new Rectangle(0, 0, 16, g.guiHeight), Color.White);
			RectangleDrawer.draw(g.guiSpriteBatch, new Rectangle(g.guiWidth - 16, 0, 16, g.guiHeight), Color.White);

			Vector2 finws = worldToScreen(Vector2.Zero);
			if(finws.Y < g.guiHeight) {
				RectangleDrawer.draw(g.guiSpriteBatch, new Rectangle(0, (int)finws.Y, g.guiWidth, g.guiHeight - (int)finws.Y), Color.White);
			}
		}

		public static void renderSprites() {
			for(int i = 0; i < g.level.spriteList.Count(); i++) {
				g.level.spriteList[i].draw();
			}
		}

		public static void renderObjects() {
			for(int i = 0; i < g.level.objectList.Count(); i++) {
				g.level.objectList[i].draw();
			}
		}

		private static int last;

		/**
		 *	Render online player
		 */
		private static void renderOnlinePlayer(OnlinePlayer pl) {
			if(pl.lastComms + 2000 < g.tordeNoTime.totalMilis)
				return;

			List<RUBEImageInfo> iList = g.RUBE.ragdoll.imageList;
			for(int i = 0; i < iList.Count(); i++) {
				FarseerDebugRender.renderImage(iList[i], new Color(255, 128, 128, 128), pl.bpd[i].position, pl.bpd[i].rotation);
			}

			last = pl.localTimestamp;

			Vector2 plPos = worldToScreen(pl.position);
			if(plPos.Y > g.guiHeight - 55)
				plPos.Y = g.guiHeight - 55;
			if(plPos.Y < 70)
				plPos.Y = 70;
			g.defaultFont.print(g.guiSpriteBatch, (int)plPos.X, (int)plPos.Y, pl.name, PrintFlags.Centered);
		}

		public static void draw() {
			g.metersToPixels = 96;
			g.pixelsToMeters = 1f/g.metersToPixels;

			FarseerManager.renderWalls();
			renderSprites();

			if(g.partida.isOnlineGame) {
				foreach(OnlinePlayer pl in g.playerList) {
					renderOnlinePlayer(pl);
				}
			}

			FarseerDebugRender.renderImages(g.RUBE.level, Color.White);
			FarseerDebugRender.renderImages(g.RUBE.ragdoll, Color.White);

			renderObjects();

			if(g.drawWireframe) {
				foreach(Body b in g.world.BodyList) {
					foreach(Fixture f in b.FixtureList) {
						FarseerDebugRender.renderWireframe(f.Shape, b.Position, b.Rotation);
					}
				}
			}

			if(g.drawWireframe) {
				foreach(Joint j in g.world.JointList) {
					FarseerDebugRender.renderJoint(j);
				}
			}

			BloodManager.drawPhysicsBlood();
			BloodManager.drawSpriteBlood();

			for(int i = g.level.spriteList.Count() - 1; i >= 0; i--) {
				if(g.level.spriteList[i].mustBeRemoved)
					g.level.spriteList.RemoveAt(i);
			}
		}
	}
}
