// Stand-in for Farseer Physics 3.5, namespaces FarseerPhysics.Dynamics.Contacts and the contact callbacks of
// FarseerPhysics.Dynamics: contacts between a moving body and a static one, and how they are found.
using System;
using Microsoft.Xna.Framework;
using FarseerPhysics.Collision;
using FarseerPhysics.Common;
using FarseerPhysics.Dynamics.Contacts;

namespace FarseerPhysics.Dynamics {
	/// <summary>
	/// Raised for each touching contact before it is solved; setting Enabled false lets the bodies pass.
	/// </summary>
	public delegate void PreSolveDelegate(Contact contact, ref Manifold oldManifold);

	/// <summary>
	/// Raised after a contact is solved, with the impulses it applied.
	/// </summary>
	public delegate void PostSolveDelegate(Contact contact, ContactVelocityConstraint impulse);

	public class ContactManager {
		public PreSolveDelegate PreSolve;
		public PostSolveDelegate PostSolve;
	}
}

namespace FarseerPhysics.Dynamics.Contacts {
	public struct VelocityConstraintPoint {
		public float normalImpulse;
		public float tangentImpulse;
		internal float normalMass, tangentMass, velocityBias;
		internal Vector2 rB;
	}

	public class ContactVelocityConstraint {
		public VelocityConstraintPoint[] points = new VelocityConstraintPoint[2];
		public int pointCount;
	}

	/// <summary>
	/// FixtureA is on the static (or kinematic) body, FixtureB on the dynamic one; the normal points
	/// from A to B. Each point is kept as a point on B (in B's frame, from its centre) and the plane it
	/// must stay out of.
	/// </summary>
	public class Contact {
		const float restitutionThreshold = 1f, linearSlop = 0.005f, baumgarte = 0.2f, maxCorrection = 0.2f;

		internal Manifold manifold;
		internal Vector2 normal;
		internal FixedArray2<Vector2> worldPoints, localPoints;
		internal FixedArray2<float> planeOffsets;
		internal float friction, restitution;
		internal ContactVelocityConstraint constraint = new ContactVelocityConstraint();

		public Fixture FixtureA { get; private set; }
		public Fixture FixtureB { get; private set; }
		public bool Enabled { get; set; }

		public bool IsTouching { get { return manifold.PointCount > 0; } }

		public Manifold Manifold { get { return manifold; } }

		Contact(Fixture fixtureA, Fixture fixtureB) {
			FixtureA = fixtureA;
			FixtureB = fixtureB;
			Enabled = true;
			friction = (float)Math.Sqrt(fixtureA.Friction * fixtureB.Friction);
			restitution = Math.Max(fixtureA.Restitution, fixtureB.Restitution);
		}

		/// <summary>
		/// The normal from A to B and the contact points on B's surface.
		/// </summary>
		public void GetWorldManifold(out Vector2 normal, out FixedArray2<Vector2> points) {
			normal = this.normal;
			points = worldPoints;
		}

		void addPoint(Vector2 pointOnB, Vector2 pointOnPlane) {
			int i = manifold.PointCount++;
			worldPoints[i] = pointOnB;
			Body b = FixtureB.Body;
			localPoints[i] = Body.rotate(pointOnB - b.c, (float)Math.Cos(b.a), -(float)Math.Sin(b.a));
			planeOffsets[i] = Vector2.Dot(normal, pointOnPlane);
		}

		/// <summary>
		/// Sets up the point masses and the bounce, and applies again the impulses that the nearest
		/// points of the same pair had in the last step (last may be null).
		/// </summary>
		internal void prepare(Contact last, float ratio) {
			Body b = FixtureB.Body;
			Vector2 t = new Vector2(normal.Y, -normal.X);
			constraint.pointCount = manifold.PointCount;
			for(int i = 0; i < manifold.PointCount; i++) {
				VelocityConstraintPoint p = new VelocityConstraintPoint();
				p.rB = b.rotate(localPoints[i]);
				float rn = Body.cross(p.rB, normal), rt = Body.cross(p.rB, t);
				p.normalMass = 1f / (b.invMass + b.invI * rn * rn);
				p.tangentMass = 1f / (b.invMass + b.invI * rt * rt);
				float vn = Vector2.Dot(b.velocityAt(p.rB), normal);
				if(vn < -restitutionThreshold)
					p.velocityBias = -restitution * vn;
				for(int j = 0; last != null && j < last.manifold.PointCount; j++) {
					if(Vector2.DistanceSquared(last.localPoints[j], localPoints[i]) < 0.05f * 0.05f) {
						p.normalImpulse = ratio * last.constraint.points[j].normalImpulse;
						p.tangentImpulse = ratio * last.constraint.points[j].tangentImpulse;
						b.applyImpulse(p.rB, p.normalImpulse * normal + p.tangentImpulse * t);
						break;
					}
				}
				constraint.points[i] = p;
			}
		}

		// Friction, then the normal impulse, which only pushes and also lets the bounce out.
		internal void solveVelocity() {
			Body b = FixtureB.Body;
			Vector2 t = new Vector2(normal.Y, -normal.X);
			for(int i = 0; i < manifold.PointCount; i++) {
				ref VelocityConstraintPoint p = ref constraint.points[i];
				float limit = friction * p.normalImpulse;
				float old = p.tangentImpulse;
				p.tangentImpulse = MathHelper.Clamp(old - p.tangentMass * Vector2.Dot(b.velocityAt(p.rB), t), -limit, limit);
				b.applyImpulse(p.rB, (p.tangentImpulse - old) * t);

				old = p.normalImpulse;
				p.normalImpulse = Math.Max(old - p.normalMass * (Vector2.Dot(b.velocityAt(p.rB), normal) - p.velocityBias), 0);
				b.applyImpulse(p.rB, (p.normalImpulse - old) * normal);
			}
		}

		// Moves B part of the way out, leaving it overlapping by linearSlop so the contact persists.
		internal void solvePosition() {
			Body b = FixtureB.Body;
			for(int i = 0; i < manifold.PointCount; i++) {
				Vector2 rB = b.rotate(localPoints[i]);
				float separation = Vector2.Dot(normal, b.c + rB) - planeOffsets[i];
				float correction = MathHelper.Clamp(baumgarte * (separation + linearSlop), -maxCorrection, 0);
				float rn = Body.cross(rB, normal);
				b.shift(rB, -correction / (b.invMass + b.invI * rn * rn) * normal);
			}
		}

		// A contact when the two synchronized fixtures overlap, else null.
		internal static Contact collide(Fixture a, Fixture b) {
			Contact c = new Contact(a, b);
			if(a.wv != null && b.wv != null) {
				c.collidePolygons();
			} else if(a.wv == null && b.wv == null) {
				Vector2 d = b.wc - a.wc;
				float dist = d.Length();
				if(dist > a.radius + b.radius)
					return null;
				c.normal = dist > 1e-6f ? d / dist : Vector2.UnitY;
				c.addPoint(b.wc - b.radius * c.normal, a.wc + a.radius * c.normal);
			} else {
				Fixture poly = a.wv != null ? a : b, circle = a.wv != null ? b : a;
				Vector2 n, onPolygon;
				if(!circleOnPolygon(circle.wc, circle.radius, poly, out n, out onPolygon))
					return null;
				Vector2 onCircle = circle.wc - circle.radius * n;
				if(poly == a) {
					c.normal = n;
					c.addPoint(onCircle, onPolygon);
				} else {
					c.normal = -n;
					c.addPoint(onPolygon, onCircle);
				}
			}
			return c.manifold.PointCount > 0 ? c : null;
		}

		// n points from the polygon to the circle; onPolygon is the nearest point of the polygon's surface.
		static bool circleOnPolygon(Vector2 center, float r, Fixture poly, out Vector2 n, out Vector2 onPolygon) {
			n = Vector2.Zero;
			onPolygon = Vector2.Zero;
			int count = poly.wv.Length, face = 0;
			float maxSep = -float.MaxValue;
			for(int i = 0; i < count; i++) {
				float s = Vector2.Dot(poly.wn[i], center - poly.wv[i]);
				if(s > r)
					return false;
				if(s > maxSep) {
					maxSep = s;
					face = i;
				}
			}
			Vector2 v1 = poly.wv[face], v2 = poly.wv[(face + 1) % count];
			if(maxSep < 1e-6f) {
				// Centre inside: out through the nearest face.
				n = poly.wn[face];
				onPolygon = center - maxSep * n;
				return true;
			}
			Vector2 e = v2 - v1;
			float t = MathHelper.Clamp(Vector2.Dot(center - v1, e) / e.LengthSquared(), 0, 1);
			onPolygon = v1 + t * e;
			Vector2 d = center - onPolygon;
			float dist = d.Length();
			if(dist > r)
				return false;
			n = dist > 1e-6f ? d / dist : poly.wn[face];
			return true;
		}

		// Largest separation of q's vertices along p's face normals, and that face.
		static float maxSeparation(Fixture p, Fixture q, out int face) {
			face = 0;
			float best = -float.MaxValue;
			for(int i = 0; i < p.wv.Length; i++) {
				float s = float.MaxValue;
				for(int j = 0; j < q.wv.Length; j++)
					s = Math.Min(s, Vector2.Dot(p.wn[i], q.wv[j] - p.wv[i]));
				if(s > best) {
					best = s;
					face = i;
				}
			}
			return best;
		}

		/// <summary>
		/// The face of least penetration is the reference; the most opposed face of the other shape,
		/// clipped to the reference face's sides, gives up to two points.
		/// </summary>
		void collidePolygons() {
			Fixture a = FixtureA, b = FixtureB;
			int faceA, faceB;
			float sepA = maxSeparation(a, b, out faceA);
			if(sepA > 0)
				return;
			float sepB = maxSeparation(b, a, out faceB);
			if(sepB > 0)
				return;
			bool flip = sepB > sepA + 0.0005f;
			Fixture rf = flip ? b : a, inc = flip ? a : b;
			int face = flip ? faceB : faceA;
			Vector2 v1 = rf.wv[face], v2 = rf.wv[(face + 1) % rf.wv.Length], nRef = rf.wn[face];

			int i1 = 0;
			float minDot = float.MaxValue;
			for(int i = 0; i < inc.wn.Length; i++) {
				float d = Vector2.Dot(nRef, inc.wn[i]);
				if(d < minDot) {
					minDot = d;
					i1 = i;
				}
			}
			Vector2 p1 = inc.wv[i1], p2 = inc.wv[(i1 + 1) % inc.wv.Length];

			// Clip the incident edge to the reference face's extent along its tangent.
			Vector2 t = Vector2.Normalize(v2 - v1);
			float lo = Vector2.Dot(t, v1), hi = Vector2.Dot(t, v2);
			float t1 = Vector2.Dot(t, p1), t2 = Vector2.Dot(t, p2);
			if(Math.Abs(t2 - t1) > 1e-9f) {
				Vector2 q1 = p1 + (p2 - p1) * ((MathHelper.Clamp(t1, lo, hi) - t1) / (t2 - t1));
				Vector2 q2 = p1 + (p2 - p1) * ((MathHelper.Clamp(t2, lo, hi) - t1) / (t2 - t1));
				p1 = q1;
				p2 = q2;
			}

			normal = flip ? -nRef : nRef;
			foreach(Vector2 p in new Vector2[] { p1, p2 }) {
				float s = Vector2.Dot(nRef, p - v1);
				if(s > 0)
					continue;
				if(flip)
					addPoint(p - s * nRef, p);
				else
					addPoint(p, p - s * nRef);
			}
		}
	}
}
