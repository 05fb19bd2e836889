/*
 * Creates Farseer bodies and applies blast effects. addRectangle and addBall build bodies with
 * friction 0.5 and restitution 0.1 and store the owner on their fixtures. addExplosion spawns a
 * ring of tiny, fast bullet particles that push other bodies by colliding with them.
 * addLameExplosion queries an area and applies distance-weighted impulses through
 * applyBlastImpulse. computeBoundingBox merges the fixture boxes of one body.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Factories;
using FarseerPhysics.Collision.Shapes;
using FarseerPhysics.Collision;

namespace Snippets
{
    static class FarseerTools
    {
        public static Body addRectangle(World world, object owner, RectangleF rect, bool isStatic, float rotation = 0) {
            // Density 1, and the body is placed at the rectangle centre (centerX, centerY) rather
            // than at a corner.
            var body = BodyFactory.CreateRectangle(world, rect.Width, rect.Height, 1, new Vector2(rect.centerX, rect.centerY));
            body.IsStatic = isStatic;
            body.Restitution = 0.1f;
            body.Friction = 0.5f; // from 0.00f up to 1.0f (should be ok)
            body.Rotation = rotation;
            // Here the owner goes on the fixtures only, while addBall sets it on the body as well.
            foreach (var fixture in body.FixtureList) {
                fixture.UserData = owner;
            }
            return body;
        }

        public static Body addBall(World world, object owner, float radi, Vector2 position) {
            var body = BodyFactory.CreateCircle(world, radi, 1, position);
            body.UserData = owner; 
            body.IsStatic = false;
            body.Restitution = 0.1f;
            body.Friction = 0.5f; // from 0.00f up to 1.0f (should be ok)
            foreach (var fixture in body.FixtureList) {
                fixture.UserData = owner;
            }
            return body;
        }

        /// <summary>
        /// 1 &lt;&lt; 14 is 16384, which fits in a short.
        /// </summary>
        public static short ExplosionParticleGroup = 1 << 14;

        private static Body createExplosionParticle(World world, Vector2 position, Vector2 direction, float blastPower,float density)
        {
            var body = BodyFactory.CreateBody(world);
            body.IsStatic = false;
            body.FixedRotation = true;
            // Bullet mode gives continuous collision so small fast particles do not tunnel through
            // thin bodies; damping 10 and zero gravity make them slow quickly near the blast.
            body.IsBullet = true;
            body.LinearDamping = 10;
            body.GravityScale = 0;
            body.Position = position;
            body.LinearVelocity = blastPower * direction;

            body.CollisionGroup = ExplosionParticleGroup;

            var shape = new CircleShape(0.005f, density);
            var fixture = body.CreateFixture(shape);
            fixture.Friction = 0;
            fixture.Restitution = 0.99f;
            // A negative group means fixtures sharing it never collide, so particles pass through
            // each other and only hit other bodies.
            fixture.CollisionGroup = -1;
            

            return body;
        }

        public static void addExplosion(World world, Vector2 center, float blastPower) {
            int numOfParicles = 36;
            for(int i = 0; i < numOfParicles; i++)
            {
                // 36 evenly spaced angles, 10 degrees apart; t = 0 gives direction (0, 1).
                float t = ((float)i / numOfParicles) * MathHelper.Pi * 2;

                Vector2 dir = new Vector2((float)Math.Sin(t), (float)Math.Cos(t));

                // Each particle gets density 60 / 36, about 1.67, so the total stays 60 whatever
                // the particle count.
                createExplosionParticle(world, center, dir, blastPower, 60.0f / numOfParicles);
            }
        }

        public static void addLameExplosion(World world, Vector2 position, float blastRadius, float force) {
        AABB aabb;
        aabb.LowerBound = position - new Vector2(blastRadius, blastRadius);
        aabb.UpperBound = position + new Vector2(blastRadius, blastRadius);
        // The query covers a square of side 2 * blastRadius; the distance test below trims it to a
        // circle.
        var ret = world.QueryAABB(ref aabb);

            
        for (int i = 0; i < ret.Count(); i++) {
            var fixture = ret[i];
            Vector2 center = fixture.Body.WorldCenter;
            if (Vector2.Distance(center, position) >= blastRadius)  continue;

            // Each fixture found applies its own impulse, so a body with several fixtures in range
            // is pushed once per fixture.
            applyBlastImpulse(fixture.Body, position, center, force);
        }
    }

        private static void applyBlastImpulse(Body body, Vector2 blastCenter, Vector2 applyPoint, float blastPower) {
            // Away from the blast, weakening with the square of the distance; a body right on the
            // centre has no direction to be pushed in.
            Vector2 dir = applyPoint - blastCenter;
            float distance = dir.Length();
            if (distance == 0) return;
            // Impulse strength is power over distance squared along the unit direction: power 8 at
            // distance 2 gives strength 2.
            body.ApplyLinearImpulse(dir / distance * (blastPower / (distance * distance)));
        }

        public static AABB computeBoundingBox(Body body) {
            // Starts inverted so the first Combine takes that fixture's box; a body without
            // fixtures returns this inverted box.
            AABB boundingBox; boundingBox.LowerBound = new Vector2(1e12f, 1e12f); boundingBox.UpperBound = new Vector2(-1e12f, -1e12f);
            AABB tempBB;
            foreach (var fixture in body.FixtureList) {
                // Child index 0 reads the first child of each fixture's shape.
                fixture.GetAABB(out tempBB, 0);
                boundingBox.Combine(ref tempBB);
            }
            return boundingBox;
        }
    }

    [System.Diagnostics.DebuggerDisplay("{name}")]
    class FarseerExtraInfo {
        public string name;
        public object userData;
        /// <summary>
        /// Left null by the constructor.
        /// </summary>
        public object owner;

        public FarseerExtraInfo(string _name = null, object _userData = null) {
            name = _name;
            userData = _userData;
        }
    }
}
