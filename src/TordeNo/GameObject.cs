/*
 * Game objects wrap a physics instance obtained from an ObjectPool and keep their own copy of its
 * position, which moveTo keeps in step with the physics bodies. setupInstance must run first,
 * because it stores the pool that reinsertInstanceToWorld relies on and the instance that moveTo
 * moves. Stars drift toward the ragdoll when within magnet range. When collected, stars and bombs
 * set removeFromGameFlag and hand off to screen sprites that finish the scoring once their
 * animation ends.
 */
using System;
using FarseerPhysics.Dynamics;
using Microsoft.Xna.Framework;
using Snippets;

namespace TordeNo
{
    public class GameObject
    {
        public ObjectPool pool;
        public RUBEFile instance;
        public Vector2 position;
        public bool removeFromGameFlag;

        public virtual void update()
        {
            
        }

        public virtual void draw()
        {
            FarseerDebugRender.renderImages(instance, Color.White);
        }

        /// <summary>
        /// Stores the pool and position so reinsertInstanceToWorld can later ask the same pool for
        /// a new instance at the last known position.
        /// </summary>
        public void setupInstance(ObjectPool poolType, Vector2 pos)
        {
            pool = poolType;
            position = pos;
            instance = pool.addInstance(position,this);
        }

        public void reinsertInstanceToWorld()
        {
            instance = pool.addInstance(position,this);
        }

        protected void moveTo(Vector2 newPos)
        {
            // instantTranslate takes an offset, so the delta is computed before position is
            // overwritten.
            Vector2 move = newPos - position;
            position += move;
            instance.instantTranslate(move);
        }

        public void removeFromWorld()
        {
            instance.removeFromGame(g.world);      
        }

        protected bool nearMagnet()
        {
            // Two points 0.4 units above and below the ragdoll body's origin in its local frame;
            // being within range of either counts, e.g. limit 1.2 with distances 1.5 and 1.1
            // returns true.
            Vector2 mE = g.RUBE.ragdollBody.GetWorldPoint(new Vector2(0, 0.4f));
            Vector2 mS = g.RUBE.ragdollBody.GetWorldPoint(new Vector2(0, -0.4f));
            float dE = Vector2.Distance(position, mE);
            float dS = Vector2.Distance(position, mS);
            float limit = g.progress.getMagnetDistance();

            if(dE<limit || dS<limit)
                return true;
            return false;
        }
    }

    class PlatformObject : GameObject
    {
     
    }

    public class RagdollObject : GameObject
    {
       
    }

    class StarObject : GameObject
    {
        public void convertToSprite()
        {
            removeFromGameFlag = true;
            Body b = instance.bodyList[0];
        
            // The image centre is offset from the body origin, so it is rotated by the body angle
            // before being added to find where the star is drawn.
            Vector2 c = AngleHelper.rotate2DAngle(instance.imageList[0].center, b.Rotation);
            Vector2 pos = FarseerManager.worldToScreen(b.Position + c);
            
            if(!g.partida.freeFallMode)
            {
                StarSprite star = new StarSprite(0.3f);
                star.position = pos;
                star.rect = ObjectsGfx.star1;
                g.level.spriteList.Add(star);
            }

            if (g.partida.comboCount < 5)
                g.partida.comboCount++;

            // With combo 1 to 5 this gives 10 to 50, e.g. the third star in a row is worth 30
            // before the Bonus multiplier; the popup text and the amount both truncate to int.
            float plusScore = 10 * g.partida.comboCount;
            if (g.partida.freeFallMode)
                plusScore = 20;

            // adicionar bonus de score
            plusScore*= g.progress.getScoreMultiplier();               
                
            TextSprite ts = new TextSprite ("+" + (int)plusScore, (int)plusScore, 1);
            ts.position = pos;
            g.level.spriteList.Add(ts);
                
        }

        public override void update()
        {
            const float speed = 8;

            if(nearMagnet())
            {
                Vector2 traj = g.RUBE.ragdollBody.Position-position;
                traj.Normalize();
                // Moves 8 units per second straight toward the ragdoll body, scaled by this
                // frame's time.
                moveTo(position+traj*g.tordeNoTime.secondsThisFrame*speed);
            }
        }       
    }

    class BombObject : GameObject
    {
        /// <summary>
        /// Sets the removal flag first, then shows the bomb flying to the bomb counter, which adds
        /// it on arrival.
        /// </summary>
        public void convertToSprite()
        {
            removeFromGameFlag = true;
            Body b = instance.bodyList[0];
            Vector2 c = AngleHelper.rotate2DAngle(instance.imageList[0].center, b.Rotation);

            BombSprite bomb = new BombSprite(0.3f);
            bomb.position = FarseerManager.worldToScreen(b.Position + c);
            bomb.rect = ObjectsGfx.bomb;
            g.level.spriteList.Add(bomb);
        }
    }

    public class StaticLevelObject : GameObject
    {
       
    }
}
