/*
 * Loads two sprite atlases, one for in-game effects and one for level objects, and caches the
 * rectangles of named sprites in static fields so drawing code can pass a texture and a source
 * rectangle without looking names up each frame. Each class's initialize must run before its tex
 * property or rectangle fields are read, since both are filled only there. IngameGfx builds its
 * pack through the constructor, while ObjectsGfx uses the parameterless constructor and a separate
 * initialize call.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Snippets;

namespace TordeNo
{
    static class IngameGfx
    {
        static TexturePack texturePack;
        
        public static Rectangle[] explosions;
        public static Rectangle clickHere;

        public static Texture2D tex
        {
            get { return texturePack.tex; }
        }

        public static void initialize()
        {
            texturePack = new TexturePack("Content/gfx/ingame.xml", "gfx/ingame");
            acquireData();
        }

        /// <summary>
        /// Checks the pack before touching tex, because tex dereferences the pack and would throw
        /// if initialize had not run.
        /// </summary>
        public static bool isAvailable()
        {
            if (texturePack == null) return false;
            if (tex == null) return false;
            return true;
        }

        static void acquireData()
        {
            // Four frames; ExplosionSprite shows them in this order, one every 0.1 s.
            explosions = new Rectangle[4];
            explosions[0] = texturePack.getSpriteRectangleByName("Oexplosion_1.png");
            explosions[1] = texturePack.getSpriteRectangleByName("Oexplosion_4.png");
            explosions[2] = texturePack.getSpriteRectangleByName("Oexplosion_8.png");
            explosions[3] = texturePack.getSpriteRectangleByName("Oexplosion_9.png");

            clickHere = texturePack.getSpriteRectangleByName("clickHere.png");
        }
    }

    static class ObjectsGfx
    {
        static TexturePack texturePack;
      
        public static Rectangle bomb;
        public static Rectangle star1;
        public static Rectangle[] blood;

        public static Texture2D tex
        {
            get { return texturePack.tex; }
        }

        public static void initialize()
        {
            texturePack = new TexturePack();
            texturePack.initialize("Content/objects/objects.xml", "objects/objects");

            acquireData();
        }

        static void acquireData()
        {
            blood = new Rectangle[3];
            for (int i = 0; i < 3; i++)
                blood[i] = texturePack.getSpriteRectangleByName(string.Format("generic/blood{0}.png", i+1));
                
            bomb = texturePack.getSpriteRectangleByName("generic/bomb.png");

            star1 = texturePack.getSpriteRectangleByName("generic/star.png");  
        }

        public static AtlasInfo getAtlasInfoByName(string name)
        {
            return texturePack.getAtlasInfoByName(name);
        }
    }
}
