/*
 * Holds a level's live objects, stashed objects and sprites, and finds which object lies under a
 * point. initializeLevel creates fresh lists and resets LevelGeneration; unless it is loading for
 * the menu, it also runs one generation step at height 0.
 */
using System.Collections.Generic;
using System.Linq;
using Vector2 = Microsoft.Xna.Framework.Vector2;
using Rectangle = Microsoft.Xna.Framework.Rectangle;
using Color = Microsoft.Xna.Framework.Color;
using Snippets;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Collision.Shapes;
using FarseerPhysics.Dynamics.Joints;
using FarseerPhysics.Common;
using FarseerPhysics.Dynamics.Contacts;
using Microsoft.Xna.Framework.Graphics;


namespace TordeNo
{
    public class Level
    {
        public List<GameObject> objectList;
        public List<GameObject> stashObjectList;
        public List<GameSprite> spriteList;

        public void initializeLevel(bool loadForMenu)
        {
            objectList = new List<GameObject>();
            stashObjectList = new List<GameObject>();
            spriteList = new List<GameSprite>();
            LevelGeneration.initializeLevel();
            if(!loadForMenu)
                LevelGeneration.update(0);
        }

        public GameObject isPointInsideObject(Vector2 point)
        {
            // A cheap bounding-box test on the point, taken relative to the object's position,
            // comes before the exact shape test. The first match in list order is returned, or
            // null if none matches.
            for (int pos = 0; pos < objectList.Count(); pos++)
            {
                GameObject gob = objectList[pos];
                FarseerPhysics.Collision.AABB aabb = gob.instance.aabb;
                Vector2 relativePoint = point - gob.position;
                if(aabb.Contains(ref relativePoint))
                {
                    if (gob.instance.testPoint(point))
                        return gob;
                }
            }
            return null;
        }
    }
}
