/*
 * Draws debug overlays for Farseer physics objects: wireframes of polygon, edge and circle shapes,
 * small squares at wheel-joint anchors, and textured images attached to bodies from a RUBEFile.
 * Every drawing path converts world coordinates with the worldToScreen delegate, which callers
 * must assign before rendering. The shape and joint entry points test the runtime type and
 * dispatch to one private drawer, ignoring any other type. Lines go to g.spriteBatch, while
 * rectangles and images go to g.guiSpriteBatch.
 */
using System;
using System.Linq;
using TordeNo;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using FarseerPhysics.Collision.Shapes;
using FarseerPhysics.Dynamics.Joints;
using FarseerPhysics.Dynamics;

namespace Snippets
{
    static class FarseerDebugRender {
        public delegate Vector2 WorldToScreenFunction(Vector2 world);
        public delegate Vector2 ScreenToWorldFunction(Vector2 screen);

        /// <summary>
        /// Must be set before any render method runs; every drawer invokes it without a null check,
        /// and invoking a null delegate throws.
        /// </summary>
        public static WorldToScreenFunction worldToScreen = null;
        public static ScreenToWorldFunction screenToWorld = null;

        public static void drawRectAtPoint(Vector2 point, int size, Color color)
        {
            // Square centred on the pixel: size 2 at (10,10) gives x 8, y 8, width and height 5.
            Rectangle rect = new Rectangle((int)point.X - size, (int)point.Y - size, size * 2 + 1, size * 2 + 1);
            RectangleDrawer.draw(TordeNo.g.guiSpriteBatch, rect, color);
        }



        public static void renderWireframe(Shape shape, Vector2 pos, float rotation) {
            var polygonShape = shape as PolygonShape;
            if (polygonShape != null) {
                renderPolygonWireframe(polygonShape, pos, rotation);
                return;
            }

            var edgeShape = shape as EdgeShape;
            if (edgeShape != null) {
                renderEdgeWireframe(edgeShape, pos, rotation);
                return;
            }

            var circleShape = shape as CircleShape;
            if (circleShape != null) {
                // Adds 90 degrees to the body rotation and draws 16 segments; the radius line
                // drawn at step 0 follows this angle.
                renderCircleWireframe(pos, rotation + MathHelper.ToRadians(90), circleShape.Radius,16);
                return;
            }
        }

        private static void renderPolygonWireframe(PolygonShape pol, Vector2 pos, float rotation) {
            Color cWire = new Color(255, 0, 0, 192);
            // j wraps to 0 at the last vertex so the final edge closes the outline; a 4-vertex box
            // draws edges 0-1, 1-2, 2-3 and 3-0.
            for (int i = 0; i < pol.Vertices.Count(); ++i ) {
                int j = i + 1;
                if (j >= pol.Vertices.Count()) {
                    j = 0;
                }
                // Each local vertex goes through rotate2DAngle with the body rotation, is offset
                // by the body position, then mapped to the screen.
                Vector2 p0 = worldToScreen(pol.Vertices[i].X.rotate2DAngle(pol.Vertices[i].Y, rotation) + pos);
                Vector2 p1 = worldToScreen(pol.Vertices[j].X.rotate2DAngle(pol.Vertices[j].Y, rotation) + pos);
                LineRenderer.DrawLine(TordeNo.g.spriteBatch, g.tex.line2Texture, p0, p1, cWire);
            }
        }

        private static void renderEdgeWireframe(EdgeShape edge, Vector2 pos, float rotation)
        {
            Color cWire = new Color(255, 0, 0, 192);

            var v1 = worldToScreen(edge.Vertex1.X.rotate2DAngle(edge.Vertex1.Y, rotation) + pos);
            var v2 = worldToScreen(edge.Vertex2.X.rotate2DAngle(edge.Vertex2.Y, rotation) + pos);
            LineRenderer.DrawLine(TordeNo.g.spriteBatch, g.tex.line2Texture, v1, v2, cWire);
        }

        private static void renderCircleWireframe(Vector2 pos, float rotation, float radius, int steps) {
            var cWire = new Color(255, 255, 0, 192);
            float incStep = MathHelper.TwoPi / steps;
            for (int i = 0; i < steps; i++) {
                var a = rotation + incStep * i;
                // For i = 0, aPrev lies one step before the start, at the same point as the last
                // step, so the first segment closes the ring.
                var aPrev = rotation + incStep * (i - 1);
                var v = new Vector2(0, radius).rotate2DAngle(a);
                var vPrev = new Vector2(0, radius).rotate2DAngle(aPrev);

                var p = worldToScreen(v + pos);
                var p1 = worldToScreen(vPrev + pos);

                LineRenderer.DrawLine(TordeNo.g.spriteBatch,g.tex.line2Texture, p1, p, cWire);
                // On the first step only, a line from the centre to the starting point makes the
                // circle's rotation visible.
                if (i == 0)
                {
                    p1 = worldToScreen(pos);
                    LineRenderer.DrawLine(TordeNo.g.spriteBatch, g.tex.line2Texture, p1, p, cWire);
                }
            }
        }

        private static void renderWheelJoint(WheelJoint joint)
        {
            drawRectAtPoint(worldToScreen(joint.WorldAnchorA), 2, Color.Yellow);
            drawRectAtPoint(worldToScreen(joint.WorldAnchorB), 2, Color.Yellow);

        }

        public static void renderJoint(Joint joint)
        {
            var wheelJoint = joint as WheelJoint;
            if (wheelJoint != null)
            {
                renderWheelJoint(wheelJoint);
                return;
            }
        }


        private static void renderImage(RUBEImageInfo img, Microsoft.Xna.Framework.Color color) {
            var body = img.attachedBody;
            // Images not attached to a body are skipped.
            if (body == null) return;
            renderImage(img, color, body.Position, body.Rotation);
        }

        public static void renderImage(RUBEImageInfo img, Microsoft.Xna.Framework.Color color, Vector2 bPosition, float bRotation) {
            // The image centre is rotated with the body before it is added to the body position,
            // so an off-centre image turns around the body origin.
            Vector2 ipos = img.center.rotate2DAngle(bRotation);
            Vector2 pos = worldToScreen(bPosition + ipos);
            // Both the body rotation and baseAngle are negated for drawing.
            float ang = -bRotation - img.baseAngle;
            // Origin at the middle of the atlas rectangle; integer division, so a 101-pixel width
            // gives 50.
            Vector2 realCenter = new Vector2(img.atlasInfo.rect.Width / 2, img.atlasInfo.rect.Height / 2);
            Vector2 scale = new Vector2();
            // Maps the image's world height to pixels: scale 2, metersToPixels 50 and a
            // 100-pixel-high rect give 1.0; X is Y times aspectScale.
            scale.Y = img.scale * TordeNo.g.metersToPixels / img.atlasInfo.rect.Height;
            scale.X = scale.Y * img.aspectScale;
            TordeNo.g.guiSpriteBatch.Draw(img.tex, pos, img.atlasInfo.rect, color, ang, realCenter, scale, SpriteEffects.None, 1);
        }

        public static void renderImages(RUBEFile file, Color color) {
            if (file == null) return;
            if (file.imageList == null) return;
            foreach (var img in file.imageList) {
                renderImage(img, color);
            }
        }
    }
}
