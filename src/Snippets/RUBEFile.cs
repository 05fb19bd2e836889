/*
 * Holds the bodies, joints and images loaded as one group, with name lookups, a point hit test,
 * bulk translation and removal from a Farseer world. Names come from FarseerExtraInfo objects
 * stored in UserData, and entries without one are never matched. RUBEImageInfo records how an
 * image sits on its body and is read by FarseerDebugRender.renderImage.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Dynamics.Joints;

namespace Snippets
{
    public class RUBEFile
    {
        public System.Collections.Generic.List<Body> bodyList;
        public System.Collections.Generic.List<Joint> jointList;
        public System.Collections.Generic.List<RUBEImageInfo> imageList;
        public FarseerPhysics.Collision.AABB aabb;

        public bool contains(Body body)
        {
            for(int i=0;i<bodyList.Count;i++)
            {
                // Compares with ==, so only that body object itself matches.
                if (bodyList[i] == body) return true;
            }

            return false;
        }

        public Body getBodyByName(string name)
        {
            for(int i=0;i< bodyList.Count;i++)
            {
                // Returns the first body whose FarseerExtraInfo name equals the given one, or null
                // if none matches.
                var extraInfo = bodyList[i].UserData as FarseerExtraInfo;
                if(extraInfo != null)
                    if(extraInfo.name==name) return bodyList[i];
            }

            return null;
        }

        Joint getJointByName(string name)
        {
            for (int i = 0; i < jointList.Count; i++)
            {
                var extraInfo = jointList[i].UserData as FarseerExtraInfo;
                if (extraInfo != null)
                    if (extraInfo.name == name) return jointList[i];
            }

            return null;
        }

        public RevoluteJoint getRevoluteJointByName(string name)
        {
            // Null both when no joint has the name and when the named joint is of another type.
            return getJointByName(name) as RevoluteJoint;
        }

        public WheelJoint getWheelJointByName(string name)
        {
            return getJointByName(name) as WheelJoint;
        }

        public DistanceJoint getDistanceJointByName(string name)
        {
            return getJointByName(name) as DistanceJoint;
        }

        public bool testPoint(Vector2 worldPosition)
        {
            for (int i = 0; i < bodyList.Count; i++)
            {
                var body = bodyList[i];
                for (int j = 0; j < body.FixtureList.Count(); j++)
                {
                    // Returns true at the first fixture of any body that contains the point.
                    if (body.FixtureList[j].TestPoint(ref worldPosition)) return true;
                }
            }

            return false;
        }

        public void removeFromGame(World world)
        {
            // Joints are removed before the bodies they connect; the lists themselves are kept.
            foreach(var joint in jointList)
            {
                world.RemoveJoint(joint);
            }

            foreach(var body in bodyList)
            {
                world.RemoveBody(body);
            }
        }

        public void instantTranslate(Vector2 delta) {
            // Moves positions only; velocities and rotation stay as they are.
            for(int i=0;i<bodyList.Count();i++)
                bodyList[i].Position += delta;
        }
    }

    [System.Diagnostics.DebuggerDisplay("{fileName}")]
    public class RUBEImageInfo
    { 
        public string fileName;
        public Microsoft.Xna.Framework.Graphics.Texture2D tex;
        public AtlasInfo atlasInfo;
        public float baseAngle;
        public Vector2 center;
        public FarseerPhysics.Dynamics.Body attachedBody;

        public float worldWidth;
        public float worldHeight;

        /// <summary>
        /// Image height in world units; renderImage multiplies it by metersToPixels and divides by
        /// the atlas rect height.
        /// </summary>
        public float scale;
        /// <summary>
        /// Factor on the X scale relative to Y, so 2 draws the image twice as wide as its height
        /// scaling alone would.
        /// </summary>
        public float aspectScale;
    }
}
