/*
 * Builds the tower in 10-unit bands as the player climbs, and keeps only a window of objects
 * around the current height in the physics world. update rounds the height down to a multiple of
 * 10, generates at most one new band per call, and moves objects between the level's active and
 * stash lists as the window's edges pass them. Random choices come from a DeterministicRandom
 * seeded from the clock; in online games it is seeded from the match seed instead.
 */
using System.Linq;
using Vector2 = Microsoft.Xna.Framework.Vector2;
using Snippets;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Collision.Shapes;
using FarseerPhysics.Dynamics.Joints;
using FarseerPhysics.Common;
using FarseerPhysics.Factories;
using Globals = TordeNo.g;

namespace TordeNo
{
    static class LevelGeneration
    {
        /// <summary>
        /// The window reaches PGHu units above and PGHd units below the rounded height.
        /// </summary>
        const int PGHu = 20;
        const int PGHd = 20;
        /// <summary>
        /// Start of the next band to generate. It only grows, so a band is never generated twice.
        /// </summary>
        static int topGeneratedHeight = 0;
        static int topActiveHeight = 0;
        static int bottomActiveHeight = 0;
        /// <summary>
        /// Height of the last platform or bomb. Stars do not update it.
        /// </summary>
        static int lastHeightWithObject = 0;
        static DeterministicRandom rand;
        public static void initializeLevel()
        {
            topGeneratedHeight = 0;
            lastHeightWithObject = 0;
            topActiveHeight = 0;
            bottomActiveHeight = 0;
            rand = new DeterministicRandom();   
            // Seeded from the clock first. Online games then reseed with the match seed, which
            // replaces the clock seed.
            rand.srand((uint)g.tordeNoTime.totalMilis);
            if (g.partida.isOnlineGame)
                rand.srand((uint)g.partida.onlineSeed);
        }
        public static void update(float currentHeight)
        {
            // Truncates to a multiple of 10, so 37.8 becomes 30. Negative values round toward
            // zero.
            int height10 = (((int)currentHeight) / 10) * 10;
            // Only one band is made per call, so a fast climb catches up over several frames. At
            // height10 30, bands keep being added until topGeneratedHeight reaches 50.
            if(topGeneratedHeight < height10 + PGHu)
            {
                createLevelPart(topGeneratedHeight);
                topGeneratedHeight += 10;
                topActiveHeight = topGeneratedHeight;
            }

            // When the lower edge moves up, blood and objects below it are removed. When it moves
            // down, as in the next test, stashed objects come back.
            if(height10 - PGHd > bottomActiveHeight)
            {
                bottomActiveHeight = height10 - PGHd;
                BloodManager.removeBloodBelow(bottomActiveHeight);
                removeLevelBelow(bottomActiveHeight);
            }

            if(bottomActiveHeight > height10 - PGHd)
            {
                bottomActiveHeight = height10 - PGHd;
                reinsertBelowObjects(bottomActiveHeight);
            }

            // Same handling for the upper edge: moving down stashes objects above it, and moving
            // up brings them back.
            if(height10 + PGHu < topActiveHeight)
            {
                topActiveHeight = height10 + PGHu;
                BloodManager.removeBloodUp(topActiveHeight);
                removeLevelUp(topActiveHeight);
            }

            if(topActiveHeight < height10 + PGHu)
            {
                topActiveHeight = height10 + PGHu;
                reinsertUpObjects(topActiveHeight);
            }
        }
        static void createLevelPart(int height)
        {
            bool hasCreatedBomb = false;
            // Each kind's chance depends on height through lerpWithSaturation, with fixed bounds
            // per kind.
            float ppChance = Tools.lerpWithSaturation(20, 50, 100, 800, height);
            float pbChance = Tools.lerpWithSaturation(20, 5, 100, 800, height);
            float psChance = Tools.lerpWithSaturation(100, 50, 100, 800, height);
            // A band has ten slots, one per unit of height, and slots below height 5 stay empty.
            // Each slot gets at most one object: a platform first, else a bomb if the band has
            // none yet, else a star.
            for (int i = 0; i < 10; i++)
            {
                if(i + height >= 5)
                {
                    // rand.chance runs before the other tests, so the random sequence advances the
                    // same way whether or not the gap rule passes. A platform also needs the band
                    // at PGHd or higher and a gap of two above the last platform or bomb: after
                    // one at 23, 24 is refused and 25 allowed.
                    if(rand.chance(ppChance) && height + i > lastHeightWithObject + 1 && height >= PGHd)
                    {
                        PlatformObject platform = new PlatformObject();
                        Vector2 poxy = new Vector2(rand.fRandBetween(-2, 2),  height + i);
                        int platformn = getRandomPlatformType(height);
                        platform.setupInstance(Globals.RUBE.platformPool[platformn], poxy);
                        lastHeightWithObject = height + i;
                        Globals.level.objectList.Add(platform);
                    }else if(!hasCreatedBomb && rand.chance(pbChance))
                    {
                        BombObject bomb = new BombObject();
                        Vector2 poxy = new Vector2(rand.fRandBetween(-2, 2), height + i);
                        bomb.setupInstance(Globals.RUBE.bombPool, poxy);
                        lastHeightWithObject = height + i;
                        Globals.level.objectList.Add(bomb);
                        // Limits each band to one bomb.
                        hasCreatedBomb = true;
                    }else if(rand.chance(psChance))
                    {
                        StarObject star = new StarObject();
                        Vector2 poxy = new Vector2(rand.fRandBetween(-2, 2), height + i);
                        star.setupInstance(Globals.RUBE.starPool, poxy);
                        Globals.level.objectList.Add(star);
                    }
                }
                
            }
        }
        /// <summary>
        /// Above height 200 one platform type is left out; the seeded generator picks, so online
        /// players get the same platforms.
        /// </summary>
        static int getRandomPlatformType(int height)
        {
            if (height > 200)
                return (int)rand.fRandBetween(0, 2);
            return (int)rand.fRandBetween(0, 3);
        }
        static void removeLevelBelow(int height)
        {
            // Walks backwards so that RemoveAt does not skip items. Objects are stashed, not
            // destroyed, so they can be reinserted later.
            for (int i = Globals.level.objectList.Count() - 1; i >= 0; i--)
            {
                if(Globals.level.objectList[i].position.Y < height)
                {
                    GameObject obj = Globals.level.objectList[i];
                    obj.removeFromWorld();
                    Globals.level.stashObjectList.Add(obj);
                    Globals.level.objectList.RemoveAt(i);
                }
            }
        }
        static void removeLevelUp(int height)
        {
            for (int i = Globals.level.objectList.Count() - 1; i >= 0; i--)
            {
                if(Globals.level.objectList[i].position.Y > height)
                {
                    GameObject obj = Globals.level.objectList[i];
                    obj.removeFromWorld();
                    Globals.level.stashObjectList.Add(obj);
                    Globals.level.objectList.RemoveAt(i);
                }
            }
        }
        static void reinsertBelowObjects(int height)
        {
            for (int i = Globals.level.stashObjectList.Count() - 1; i >= 0; i--)
            {
                GameObject obj = Globals.level.stashObjectList[i];
                // Only stashed objects between the new lower edge and the ragdoll's current height
                // are brought back.
                if(obj.position.Y >= height && obj.position.Y <= Globals.RUBE.ragdollBody.Position.Y)
                {
                    Globals.level.stashObjectList.RemoveAt(i);
                    Globals.level.objectList.Add(obj);
                    obj.reinsertInstanceToWorld();
                }
            }
        }
        static void reinsertUpObjects(int height)
        {
            for (int i = Globals.level.stashObjectList.Count() - 1; i >= 0; i--)
            {
                GameObject obj = Globals.level.stashObjectList[i];
                // Only stashed objects between the ragdoll's current height and the new upper edge
                // are brought back.
                if(obj.position.Y <= height &&  obj.position.Y >= Globals.RUBE.ragdollBody.Position.Y)
                {
                    Globals.level.stashObjectList.RemoveAt(i);
                    Globals.level.objectList.Add(obj);
                    obj.reinsertInstanceToWorld();
                }
            }
        }
    }
}
