/*
 * Simulates blood as a fixed pool of flying drops that turn into stains. generateBlood takes free
 * pool slots and launches drops in random directions. update applies gravity; a drop that leaves
 * the play limits or lands inside a level object other than a bomb or star becomes a BloodSprite
 * stain, and marked drops are then compacted out of the pool. Stains fade when they overlap
 * earlier ones and are trimmed by height or by distance from the ragdoll. initialize must run
 * before any other call, and update, generateBlood and both draw methods do nothing while
 * g.cfg.blood is off.
 */
using Microsoft.Xna.Framework;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TordeNo
{
    static class BloodManager
    {
	    /// <summary>
	    /// Pool size; drops requested beyond it are silently not created.
	    /// </summary>
	    const int MaxBloodParticles = 512;        
	    static BloodParticle[] bloodParticleList;
	    /// <summary>
	    /// Live drops occupy slots 0 to maxUsedParticle-1; slots above that are free and are reused
	    /// in order.
	    /// </summary>
	    static int maxUsedParticle;
        static List<BloodSprite> bloodSpriteList;
        const float BloodRadius = 0.05f;
        /// <summary>
        /// A stain closer than 0.02 m to an existing one counts as overlapping; the check compares
        /// squared distances against 0.0004.
        /// </summary>
        const float BloodMinDistance = 0.02f;

        public static void initialize()
        {
            bloodParticleList = new BloodParticle[MaxBloodParticles];
            for (int i = 0; i < bloodParticleList.Length; i++)
            {
                bloodParticleList[i] = new BloodParticle();
            }

            maxUsedParticle = 0;
            bloodSpriteList = new List<BloodSprite>();
        }

        static bool isBloodNearby( Vector2 pos)
        {
            for (int i = 0; i < bloodSpriteList.Count; i++)
            {
                if (Vector2.DistanceSquared(pos, bloodSpriteList[i].worldPosition) < BloodMinDistance * BloodMinDistance)
                    return true;
            }

            return false;
        }
        
        static bool checkCollisionAgainstLimits(Vector2 pos)
        {   // meters            
            // Limits in metres: beyond 2.4 to either side or below Y 0. Y grows upwards, since
            // gravity lowers speed.Y.
            if (pos.X < -2.4f) return true;
            if (pos.X > 2.4f) return true;
            if (pos.Y < 0.0f) return true;            
            return false;
        }

        /// <summary>
        /// Turns a drop into a stain but only marks the drop. Removal waits for the compaction pass
        /// in update, so the integration loop's indices stay valid.
        /// </summary>
        static void particleToSprite(int bloodParticleIndex)
        {
           
            BloodParticle particle = bloodParticleList[bloodParticleIndex];

            BloodSprite sprite = new BloodSprite();
            sprite.worldPosition = particle.worldPosition;
            sprite.bloodType = particle.bloodType;
            sprite.alpha = 1.0f;
            sprite.size = 1;
            if (isBloodNearby(sprite.worldPosition))
            {   // make background blood semitransparent
                // Any alpha below 1 makes drawSpriteBlood fade the stain at 0.25 per second, so an
                // overlapping stain disappears after about 4 s.
                sprite.alpha = 0.99f;
            }
            bloodSpriteList.Add(sprite);
            particle.toBeRemoved = true;
        }

        public static void removeBloodBelow(int height)
        {            
            // Runs backwards so that RemoveAt does not shift stains that have not been visited
            // yet.
            for (int i = bloodSpriteList.Count() - 1; i >= 0; i--)
            {
                if (bloodSpriteList[i].worldPosition.Y < height)
                {
                    bloodSpriteList.RemoveAt(i);
                }
            }

            // Drops are only marked here and are removed by the next update. The scan covers the
            // whole array, and marks on free slots are cleared when createBloodParticle reuses
            // them.
            for (int i = 0; i < bloodParticleList.Count(); i++)
            {
                if (bloodParticleList[i].worldPosition.Y < height)
                {
                    bloodParticleList[i].toBeRemoved = true;
                }
            }
               
        }

        public static void removeBloodUp(int height)
        {            
            for (int i = bloodSpriteList.Count() - 1; i >= 0; i--)
            {
                if (bloodSpriteList[i].worldPosition.Y > height)
                {
                    bloodSpriteList.RemoveAt(i);
                }
            }

            for (int i = 0; i < bloodParticleList.Count(); i++)
            {
                if (bloodParticleList[i].worldPosition.Y > height)
                {
                    bloodParticleList[i].toBeRemoved = true;
                }
            }
        }

        public static void update()
        {
            if (!g.cfg.blood)
                return;

            int i;
            for (i = 0; i < maxUsedParticle; i++)
            {
                // Gravity of 4.9 m/s² reduces vertical speed, and the position then moves by the
                // new speed times the frame length.
                bloodParticleList[i].speed.Y -= 4.9f * g.tordeNoTime.secondsThisFrame;
                bloodParticleList[i].worldPosition += bloodParticleList[i].speed * g.tordeNoTime.secondsThisFrame;

                if (checkCollisionAgainstLimits(bloodParticleList[i].worldPosition))
                {                   
                    particleToSprite(i);
                } 
                else
                {   // stick to the objects the drop hits
                    GameObject hitObject = g.level.isPointInsideObject(bloodParticleList[i].worldPosition);
                    // Bombs and stars do not catch blood, so drops pass through them.
                    if (hitObject != null && !(hitObject is BombObject) && !(hitObject is StarObject))
                    {
                        particleToSprite(i);
                    }
                }                                
            }
            // Backwards, so the last particle that swap-removal copies into slot i was already
            // checked.
            for (i = maxUsedParticle - 1; i >= 0; i--)
            {
                if (bloodParticleList[i].toBeRemoved)
                {
                    removeParticle(i);
                }
            }

            // Past 2048 stains, those more than 10 m above or below the ragdoll body are dropped.
            // If every stain is closer than that, the list stays over the limit.
            if (bloodSpriteList.Count > 2048)
            {
                for (i = bloodSpriteList.Count() - 1; i >= 0; i--)
                {
                    if (Math.Abs(g.RUBE.ragdollBody.Position.Y - bloodSpriteList[i].worldPosition.Y) > 10.0f)
                    {
                        bloodSpriteList.RemoveAt(i);
                    }
                }
            }
        }
        static BloodParticle getFreeBloodParticle()
        {
            // Returns null when the pool is full; otherwise returns the next free slot, which
            // becomes live at once.
            if (maxUsedParticle >= MaxBloodParticles)
                return null;
                
            return bloodParticleList[maxUsedParticle++];
        }

        /// <summary>
        /// Removes the particle number nParticle from the list
        /// </summary>
        /// <param name="nParticle"></param>
        static void removeParticle(int nParticle)
        {
            // swap it with the last
            BloodParticle a = bloodParticleList[nParticle];
            // The last live drop's values are copied into the removed slot and the count shrinks.
            // This O(1) removal does not keep order, and the objects themselves stay in place.
            BloodParticle b = bloodParticleList[maxUsedParticle - 1];
            a.speed = b.speed;
            a.worldPosition = b.worldPosition;
            a.toBeRemoved = b.toBeRemoved;
            a.bloodType = b.bloodType;
            maxUsedParticle--;
            return;
        }

        static BloodParticle createBloodParticle(Vector2 position, Vector2 direction, float blastPower)
        {
            BloodParticle bloodParticle = getFreeBloodParticle();
            if (bloodParticle == null)
                return null;

            bloodParticle.worldPosition = position;
            // Speed is the direction scaled by blastPower; generateBlood passes a unit vector and
            // 1, which gives 1 m/s.
            bloodParticle.speed = blastPower * direction; 
            bloodParticle.toBeRemoved = false;
           
            bloodParticle.bloodType = Snippets.cpp.randBetween(0, 3);
            return bloodParticle;
        }

        // pos: world pos in m
        // quantitat: number of drops
        public static void generateBlood(Vector2 pos, Vector2 speed, float quantitat)
        {            
            if (!g.cfg.blood)
                return;


            // The count is truncated, so 2.9 makes 2 drops and anything below 1 makes none.
            for (int i = 0; i < (int)quantitat; i++)
            {
                Vector2 speed2; 
                speed2 = new Vector2(0.0f, 1.0f);
                // Rotating (0,1) by a random angle up to about 2π gives a random unit direction.
                speed2 = Snippets.AngleHelper.rotate2DAngle(speed2, Snippets.cpp.fRandBetween(0.0f, 6.2832f));

                // pos + offset to avoid blowing in self
                createBloodParticle(pos + speed2 * 0.1f, speed2, 1.0f);
            }
        }

        public static void drawPhysicsBlood()
        {
            if (!g.cfg.blood)
                return;

            if (maxUsedParticle > bloodParticleList.Count())            
            {   // for some (probably thread related) reason sometimes maxUsedParticle > arrayLen
                maxUsedParticle = bloodParticleList.Length;
            }
            for (int i = 0; i < maxUsedParticle; i++) 
            {
                BloodParticle bloodParticle = bloodParticleList[i];
                // Each drop is drawn as a 16x16 sprite centred on its screen position.
                Vector2 spritePos = FarseerManager.worldToScreen(bloodParticle.worldPosition);
                
                Microsoft.Xna.Framework.Rectangle dest; 
                dest = new Microsoft.Xna.Framework.Rectangle();
                dest.Width = 16;
                dest.Height = 16;
                dest.X = (int)spritePos.X - (dest.Width / 2);
                dest.Y = (int)spritePos.Y - (dest.Width / 2);

                // Drops whose type falls outside the blood region table are not drawn.
                if (bloodParticle.bloodType >= 0 && bloodParticle.bloodType < ObjectsGfx.blood.Length)
                {
                    g.guiSpriteBatch.Draw(ObjectsGfx.tex, dest, ObjectsGfx.blood[bloodParticle.bloodType], Color.White);
                }
            }
        }

        public static void drawSpriteBlood()
        {
            // Any exception while drawing stains is swallowed, which ends stain drawing for that
            // frame.
            try
            {
                if (!g.cfg.blood)
                    return;

				int i;
				// These are the world Y values of screen rows 20 pixels above and below the GUI
				// area. Top lies above bottom in world space, and stains outside this band are
				// culled.
				float top = FarseerManager.screenToWorld(new Vector2(0, -20)).Y;
				float bottom = FarseerManager.screenToWorld(new Vector2(0, g.guiHeight + 20)).Y;

				for (i = bloodSpriteList.Count() - 1; i >= 0; i--)
				{
					BloodSprite bloodSprite = bloodSpriteList[i];
                    // Fading runs here, before culling, so off-screen stains fade too, at a rate
                    // tied to how often this draw runs.
                    if (bloodSprite.alpha < 1.0f)
                    {
                        // animate to represent squashing/expansion
                        bloodSprite.alpha -= g.tordeNoTime.secondsThisFrame * 0.25f;
                        if (bloodSprite.alpha <= 0.0f)
                        {
                            bloodSpriteList.RemoveAt(i);
                            continue;
                        }
                    }
					// Y in range?
					if (bloodSprite.worldPosition.Y < bottom || bloodSprite.worldPosition.Y > top)
						continue;		


					Vector2 spritePos = FarseerManager.worldToScreen(bloodSprite.worldPosition);
					Microsoft.Xna.Framework.Rectangle dest;
					dest = new Microsoft.Xna.Framework.Rectangle();

					int spriteWidth = 16 * bloodSprite.size;
					int spriteHeight = 16 * bloodSprite.size;

					dest.Width = spriteWidth;
					dest.Height = spriteHeight;
					dest.X = (int)spritePos.X - (dest.Width / 2);
					dest.Y = (int)spritePos.Y - (dest.Width / 2);

					// Stains are drawn at half of their alpha.
					Microsoft.Xna.Framework.Color finalColor = new Microsoft.Xna.Framework.Color(1.0f, 1.0f, 1.0f, bloodSprite.alpha * 0.5f);
					g.guiSpriteBatch.Draw(ObjectsGfx.tex, dest, ObjectsGfx.blood[bloodSprite.bloodType], finalColor);
				}
			}
			catch
			{  }
        }
    }
}
