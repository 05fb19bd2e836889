// Stand-in for Farseer Physics 3.5, namespace FarseerPhysics.Factories: shortcuts that make bodies and joints.
using Microsoft.Xna.Framework;
using FarseerPhysics.Collision.Shapes;
using FarseerPhysics.Common;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Dynamics.Joints;

namespace FarseerPhysics.Factories {
	public static class BodyFactory {
		/// <summary>
		/// A static body at the origin with no fixtures.
		/// </summary>
		public static Body CreateBody(World world) {
			return new Body(world);
		}

		/// <summary>
		/// A static box centred on the body position.
		/// </summary>
		public static Body CreateRectangle(World world, float width, float height, float density, Vector2 position) {
			Body body = CreateBody(world);
			body.Position = position;
			float x = width / 2, y = height / 2;
			Vertices box = new Vertices { new Vector2(-x, -y), new Vector2(x, -y), new Vector2(x, y), new Vector2(-x, y) };
			body.CreateFixture(new PolygonShape(box, density));
			return body;
		}

		/// <summary>
		/// A static circle centred on the body position.
		/// </summary>
		public static Body CreateCircle(World world, float radius, float density, Vector2 position) {
			Body body = CreateBody(world);
			body.Position = position;
			body.CreateFixture(new CircleShape(radius, density));
			return body;
		}
	}

	public static class JointFactory {
		/// <summary>
		/// Joins the two bodies at anchorA (in bodyA's coordinates) and anchorB (in bodyB's).
		/// </summary>
		public static RevoluteJoint CreateRevoluteJoint(World world, Body bodyA, Body bodyB, Vector2 anchorA, Vector2 anchorB) {
			RevoluteJoint joint = new RevoluteJoint(bodyA, bodyB, anchorA, anchorB);
			world.AddJoint(joint);
			return joint;
		}
	}
}
