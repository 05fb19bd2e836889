/*
 * Reads a R.U.B.E. JSON scene into a KMLTree and builds it into a Farseer world in a fixed order:
 * bodies first, then joints and images that point at those bodies by their index in the scene's
 * body array. The result is a RUBEFile holding the new bodies, joints, images and the bodies'
 * combined bounding box.
 */
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using FarseerPhysics.Collision;
using FarseerPhysics.Collision.Shapes;
using FarseerPhysics.Common;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Dynamics.Joints;
using FarseerPhysics.Factories;

namespace Snippets
{
	/// <summary>
	/// Builds R.U.B.E. scenes (JSON) into a Farseer world: bodies, fixtures, revolute joints and
	/// images, moved by an offset. Each body's UserData is a FarseerExtraInfo with its RUBE name and
	/// owner.
	/// </summary>
	public static class RUBELoader
	{
		/// <summary>
		/// Finds the texture and atlas entry of an image file named in the scene.
		/// </summary>
		public delegate string ImageLoader(string fileName, ref Texture2D tex, ref AtlasInfo atlas);

		public static Stream openRubeFile(string file)
		{
			return FileIO.readContentFile(file);
		}

		/// <summary>
		/// Makes a new world with the scene's gravity and loads the scene into it.
		/// </summary>
		public static RUBEFile loadWorld(ref World world, string file, ImageLoader imageLoader, object owner)
		{
			// The caller's world is replaced through the ref, and the scene is placed with no
			// offset.
			KMLTree tree = KMLTree.createFromJSON(openRubeFile(file));
			world = new World(getVector(tree, "gravity"));
			return mergeData(world, tree, imageLoader, Vector2.Zero, owner);
		}

		public static RUBEFile mergeData(World world, string file, ImageLoader imageLoader, Vector2 offset, object owner)
		{
			return mergeData(world, KMLTree.createFromJSON(openRubeFile(file)), imageLoader, offset, owner);
		}

		public static RUBEFile mergeData(World world, KMLTree tree, ImageLoader imageLoader, Vector2 offset, object owner)
		{
			RUBEFile rf = new RUBEFile();
			rf.bodyList = new List<Body>();
			rf.jointList = new List<Joint>();
			rf.imageList = new List<RUBEImageInfo>();
			// The box starts inverted so the first Combine takes that body's box as it is; with no
			// bodies it stays inverted.
			rf.aabb.LowerBound = new Vector2(1e12f, 1e12f);
			rf.aabb.UpperBound = new Vector2(-1e12f, -1e12f);

			// Bodies are added in array order, so bodyList[i] is the scene's body i, which the
			// joint and image indices below rely on.
			foreach (KMLTree jb in getArray(tree, "body"))
			{
				Body body = loadBody(world, jb, offset);
				body.UserData = new FarseerExtraInfo(jb.getString("name")) { owner = owner };
				rf.bodyList.Add(body);
				AABB bodyBox = FarseerTools.computeBoundingBox(body);
				rf.aabb.Combine(ref bodyBox);
			}
			// The box is kept relative to the offset the scene was placed at.
			rf.aabb.LowerBound -= offset;
			rf.aabb.UpperBound -= offset;

			foreach (KMLTree jj in getArray(tree, "joint"))
			{
				// Joints of any other type are skipped, so jointList holds only revolute joints
				// and its indices need not match the scene's joint array.
				if (jj.getString("type") != "revolute")
					continue;
				// Missing body indices default to body 0, and the anchors are passed as read,
				// without the offset.
				RevoluteJoint joint = JointFactory.CreateRevoluteJoint(world, rf.bodyList[jj.getInt("bodyA", 0)], rf.bodyList[jj.getInt("bodyB", 0)],
					getVector(jj, "anchorA"), getVector(jj, "anchorB"));
				joint.CollideConnected = jj.getBool("collideConnected", false);
				// Unlike bodies, joints get no owner.
				joint.UserData = new FarseerExtraInfo(jj.getString("name"));
				rf.jointList.Add(joint);
			}

			foreach (KMLTree ji in getArray(tree, "image"))
			{
				RUBEImageInfo img = new RUBEImageInfo();
				img.fileName = ji.getString("file");
				// The loader may change the file name; the name it returns replaces the one from
				// the scene.
				img.fileName = imageLoader(img.fileName, ref img.tex, ref img.atlasInfo);
				img.center = getVector(ji, "center");
				img.baseAngle = ji.getFloat("angle", 0);
				img.scale = ji.getFloat("scale", 1);
				img.aspectScale = ji.getFloat("aspectScale", 1);
				// The default of -1 leaves the image unattached to any body.
				int bodyIndex = ji.getInt("body", -1);
				if (bodyIndex >= 0)
					img.attachedBody = rf.bodyList[bodyIndex];
				rf.imageList.Add(img);
			}
			return rf;
		}

		static Body loadBody(World world, KMLTree jb, Vector2 offset)
		{
			Body body = BodyFactory.CreateBody(world);
			// The scene's number is cast straight to BodyType, so its numbering must match the
			// enum's.
			body.BodyType = (BodyType)jb.getInt("type", 0);
			// Only the body position is shifted; fixture shapes stay in body space.
			body.Position = getVector(jb, "position") + offset;
			body.Rotation = jb.getFloat("angle", 0);
			body.LinearDamping = jb.getFloat("linearDamping", 0);
			body.AngularDamping = jb.getFloat("angularDamping", 0);
			body.FixedRotation = jb.getBool("fixedRotation", false);
			body.IsBullet = jb.getBool("bullet", false);
			body.GravityScale = jb.getFloat("gravityScale", 1);

			foreach (KMLTree jf in getArray(jb, "fixture"))
			{
				float density = jf.getFloat("density", 0);
				Shape shape;
				KMLTree circle = jf.getChild("circle");
				// Any fixture without a circle child is read as a polygon.
				if (circle != null)
				{
					CircleShape cs = new CircleShape(circle.getFloat("radius", 0), density);
					cs.Position = getVector(circle, "center");
					shape = cs;
				}
				else
				{
					KMLTree vertices = jf.getChild("polygon").getChild("vertices");
					// The x and y arrays are paired by index, and the count comes from the x
					// array.
					List<KMLTree> xs = vertices.getChild("x").children, ys = vertices.getChild("y").children;
					Vertices v = new Vertices();
					for (int i = 0; i < xs.Count; i++)
						v.Add(new Vector2(cpp.atof(xs[i].value, 0), cpp.atof(ys[i].value, 0)));
					shape = new PolygonShape(v, density);
				}
				Fixture fixture = body.CreateFixture(shape);
				// Unset values fall back to friction 0.2, category 1 and a mask of 65535, which
				// sets all 16 category bits.
				fixture.Friction = jf.getFloat("friction", 0.2f);
				fixture.Restitution = jf.getFloat("restitution", 0);
				fixture.CollisionGroup = (short)jf.getInt("filter-groupIndex", 0);
				fixture.CollisionCategories = (Category)jf.getInt("filter-categoryBits", 1);
				fixture.CollidesWith = (Category)jf.getInt("filter-maskBits", 65535);
			}
			return body;
		}

		/// <summary>
		/// RUBE writes a zero vector as a plain 0 and others as {"x":..,"y":..}.
		/// </summary>
		static Vector2 getVector(KMLTree node, string key)
		{
			KMLTree v = node.getChild(key);
			// A missing key or the plain 0 form, which has no children, both give the zero vector.
			if (v == null || v.children == null || v.children.Count == 0)
				return Vector2.Zero;
			return new Vector2(v.getFloat("x", 0), v.getFloat("y", 0));
		}

		static List<KMLTree> getArray(KMLTree node, string key)
		{
			KMLTree array = node.getChild(key);
			// A missing array gives an empty list, so the loops above simply skip it; otherwise
			// the node's own children list is returned.
			if (array == null || array.children == null)
				return new List<KMLTree>();
			return array.children;
		}
	}
}
