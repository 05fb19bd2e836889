// Stand-in for Farseer Physics 3.5, namespace FarseerPhysics.Dynamics: rigid bodies and their fixtures.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using FarseerPhysics.Collision;
using FarseerPhysics.Collision.Shapes;
using FarseerPhysics.Dynamics.Joints;

namespace FarseerPhysics.Dynamics {
	/// <summary>
	/// Numbered as in R.U.B.E. files. Kinematic bodies move by their velocity and are not pushed.
	/// </summary>
	public enum BodyType {
		Static = 0,
		Kinematic = 1,
		Dynamic = 2,
	}

	[Flags]
	public enum Category {
		None = 0,
		Cat1 = 1,
		All = int.MaxValue,
	}

	public class Body {
		internal World world;
		BodyType bodyType = BodyType.Static;
		bool fixedRotation;

		// Centre of mass in world and body coordinates, angle, velocities, inverse mass and inertia.
		internal Vector2 c, localCenter, v;
		internal float a, w;
		internal float mass, invMass, invI;
		internal bool awake = true;
		internal float sleepTime;
		internal int mark;
		internal AABB aabb;
		internal List<Joint> joints = new List<Joint>();

		public List<Fixture> FixtureList { get; private set; }
		public object UserData { get; set; }
		public bool IsBullet { get; set; }
		public float LinearDamping { get; set; }
		public float AngularDamping { get; set; }
		public float GravityScale { get; set; }

		internal Body(World world) {
			this.world = world;
			FixtureList = new List<Fixture>();
			GravityScale = 1;
			world.BodyList.Add(this);
		}

		public BodyType BodyType {
			get { return bodyType; }
			set {
				bodyType = value;
				if(bodyType == BodyType.Static) {
					v = Vector2.Zero;
					w = 0;
				}
				resetMass();
				wake();
			}
		}

		public bool IsStatic {
			get { return bodyType == BodyType.Static; }
			set { BodyType = value ? BodyType.Static : BodyType.Dynamic; }
		}

		public bool FixedRotation {
			get { return fixedRotation; }
			set {
				fixedRotation = value;
				w = 0;
				resetMass();
			}
		}

		/// <summary>
		/// The body origin in world coordinates.
		/// </summary>
		public Vector2 Position {
			get { return c - rotate(localCenter); }
			set { c = value + rotate(localCenter); wake(); }
		}

		/// <summary>
		/// Angle in radians, counter-clockwise; turns the body about its origin.
		/// </summary>
		public float Rotation {
			get { return a; }
			set {
				Vector2 origin = Position;
				a = value;
				c = origin + rotate(localCenter);
				wake();
			}
		}

		/// <summary>
		/// Velocity of the centre of mass.
		/// </summary>
		public Vector2 LinearVelocity {
			get { return v; }
			set { v = value; wake(); }
		}

		public float AngularVelocity {
			get { return w; }
			set { w = value; wake(); }
		}

		public Vector2 WorldCenter { get { return c; } }

		public float Mass { get { return mass; } }

		public float Restitution {
			set { foreach(Fixture f in FixtureList) f.Restitution = value; }
		}

		public float Friction {
			set { foreach(Fixture f in FixtureList) f.Friction = value; }
		}

		public short CollisionGroup {
			set { foreach(Fixture f in FixtureList) f.CollisionGroup = value; }
		}

		public Fixture CreateFixture(Shape shape) {
			Fixture f = new Fixture(this, shape);
			FixtureList.Add(f);
			resetMass();
			wake();
			return f;
		}

		/// <summary>
		/// Applied at the centre of mass: the velocity changes by impulse / mass.
		/// </summary>
		public void ApplyLinearImpulse(Vector2 impulse) {
			if(bodyType != BodyType.Dynamic)
				return;
			v += invMass * impulse;
			wake();
		}

		public Vector2 GetWorldPoint(Vector2 localPoint) {
			return Position + rotate(localPoint);
		}

		internal Vector2 rotate(Vector2 p) {
			return rotate(p, (float)Math.Cos(a), (float)Math.Sin(a));
		}

		internal static Vector2 rotate(Vector2 p, float cs, float sn) {
			return new Vector2(cs * p.X - sn * p.Y, sn * p.X + cs * p.Y);
		}

		internal static float cross(Vector2 p, Vector2 q) {
			return p.X * q.Y - p.Y * q.X;
		}

		// Velocity of the point at r from the centre of mass.
		internal Vector2 velocityAt(Vector2 r) {
			return v + new Vector2(-w * r.Y, w * r.X);
		}

		internal void applyImpulse(Vector2 r, Vector2 impulse) {
			v += invMass * impulse;
			w += invI * cross(r, impulse);
		}

		// The position-correction counterpart of applyImpulse.
		internal void shift(Vector2 r, Vector2 impulse) {
			c += invMass * impulse;
			a += invI * cross(r, impulse);
		}

		internal void wake() {
			awake = true;
			sleepTime = 0;
		}

		// True when a joint that doesn't let its bodies collide ties this body to the other.
		internal bool isJoinedTo(Body other) {
			foreach(Joint j in joints) {
				if(!j.CollideConnected && (j.BodyA == other || j.BodyB == other))
					return true;
			}
			return false;
		}

		void resetMass() {
			Vector2 origin = Position;
			mass = 0;
			invMass = 0;
			invI = 0;
			localCenter = Vector2.Zero;
			if(bodyType == BodyType.Dynamic) {
				float inertia = 0;
				foreach(Fixture f in FixtureList) {
					float m, i;
					Vector2 center;
					f.Shape.computeMass(out m, out center, out i);
					mass += m;
					localCenter += m * center;
					inertia += i;
				}
				if(mass > 0) {
					localCenter /= mass;
					inertia -= mass * localCenter.LengthSquared();
				} else {
					mass = 1;
					inertia = 0;
				}
				invMass = 1f / mass;
				if(inertia > 0 && !fixedRotation)
					invI = 1f / inertia;
			}
			c = origin + rotate(localCenter);
		}
	}

	public class Fixture {
		// World outline (or circle), normals and bounds, refreshed from the body before use.
		internal Vector2[] wv, wn;
		internal Vector2 wc;
		internal AABB aabb;

		public Body Body { get; private set; }
		public Shape Shape { get; private set; }
		public object UserData { get; set; }
		public float Friction { get; set; }
		public float Restitution { get; set; }

		/// <summary>
		/// Fixtures sharing a negative group never collide; sharing a positive one they always do.
		/// Otherwise each one's CollidesWith must include the other's CollisionCategories.
		/// </summary>
		public short CollisionGroup { get; set; }
		public Category CollisionCategories { get; set; }
		public Category CollidesWith { get; set; }

		internal Fixture(Body body, Shape shape) {
			Body = body;
			Shape = shape;
			Friction = 0.2f;
			CollisionCategories = Category.Cat1;
			CollidesWith = Category.All;
			if(shape.localVertices != null) {
				wv = new Vector2[shape.localVertices.Length];
				wn = new Vector2[shape.localVertices.Length];
			}
		}

		internal float radius {
			get { return ((CircleShape)Shape).Radius; }
		}

		internal void synchronize() {
			Vector2 pos = Body.Position;
			float cs = (float)Math.Cos(Body.a), sn = (float)Math.Sin(Body.a);
			if(wv == null) {
				float r = radius;
				wc = pos + Body.rotate(((CircleShape)Shape).Position, cs, sn);
				aabb.LowerBound = wc - new Vector2(r, r);
				aabb.UpperBound = wc + new Vector2(r, r);
				return;
			}
			aabb.LowerBound = new Vector2(float.MaxValue, float.MaxValue);
			aabb.UpperBound = new Vector2(-float.MaxValue, -float.MaxValue);
			for(int i = 0; i < wv.Length; i++) {
				wv[i] = pos + Body.rotate(Shape.localVertices[i], cs, sn);
				wn[i] = Body.rotate(Shape.localNormals[i], cs, sn);
				aabb.LowerBound = Vector2.Min(aabb.LowerBound, wv[i]);
				aabb.UpperBound = Vector2.Max(aabb.UpperBound, wv[i]);
			}
		}

		internal bool shouldCollide(Fixture other) {
			if(CollisionGroup == other.CollisionGroup && CollisionGroup != 0)
				return CollisionGroup > 0;
			return (CollidesWith & other.CollisionCategories) != 0 && (CollisionCategories & other.CollidesWith) != 0;
		}

		public void GetAABB(out AABB aabb, int childIndex) {
			synchronize();
			aabb = this.aabb;
		}

		/// <summary>
		/// True when the world point is inside the shape (never for an edge).
		/// </summary>
		public bool TestPoint(ref Vector2 point) {
			synchronize();
			if(wv == null)
				return Vector2.DistanceSquared(point, wc) <= radius * radius;
			if(wv.Length < 3)
				return false;
			for(int i = 0; i < wv.Length; i++) {
				if(Vector2.Dot(wn[i], point - wv[i]) > 0)
					return false;
			}
			return true;
		}
	}
}
