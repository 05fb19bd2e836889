// Stand-in for Farseer Physics 3.5, namespace FarseerPhysics.Dynamics.Joints: joints between two bodies.
// Only the revolute joint is solved; the wheel and distance joints are the types the game's code names.
using Microsoft.Xna.Framework;

namespace FarseerPhysics.Dynamics.Joints {
	public abstract class Joint {
		public Body BodyA { get; private set; }
		public Body BodyB { get; private set; }
		public object UserData { get; set; }

		/// <summary>
		/// The anchors, each in its own body's coordinates.
		/// </summary>
		public Vector2 LocalAnchorA { get; set; }
		public Vector2 LocalAnchorB { get; set; }

		/// <summary>
		/// False by default: the joined bodies don't collide with each other.
		/// </summary>
		public bool CollideConnected { get; set; }

		internal Joint(Body bodyA, Body bodyB) {
			BodyA = bodyA;
			BodyB = bodyB;
		}

		public Vector2 WorldAnchorA { get { return BodyA.GetWorldPoint(LocalAnchorA); } }

		public Vector2 WorldAnchorB { get { return BodyB.GetWorldPoint(LocalAnchorB); } }

		internal Body other(Body body) {
			return body == BodyA ? BodyB : BodyA;
		}

		internal virtual void warmStart(float ratio) {
		}

		internal virtual void solveVelocity() {
		}

		internal virtual void solvePosition() {
		}
	}

	/// <summary>
	/// Holds a point of each body together; the bodies turn freely about it.
	/// </summary>
	public class RevoluteJoint : Joint {
		// Impulse of the last step, applied again at the start of the next one.
		Vector2 accumulated;

		public RevoluteJoint(Body bodyA, Body bodyB, Vector2 localAnchorA, Vector2 localAnchorB) : base(bodyA, bodyB) {
			LocalAnchorA = localAnchorA;
			LocalAnchorB = localAnchorB;
		}

		// The anchors' offsets from the centres of mass.
		void anchors(out Vector2 rA, out Vector2 rB) {
			rA = BodyA.rotate(LocalAnchorA - BodyA.localCenter);
			rB = BodyB.rotate(LocalAnchorB - BodyB.localCenter);
		}

		/// <summary>
		/// The impulse on B (A takes its opposite) that cancels the relative motion or distance d of
		/// the anchors.
		/// </summary>
		Vector2 impulse(Vector2 rA, Vector2 rB, Vector2 d) {
			Body A = BodyA, B = BodyB;
			float m = A.invMass + B.invMass;
			float k11 = m + A.invI * rA.Y * rA.Y + B.invI * rB.Y * rB.Y;
			float k12 = -A.invI * rA.X * rA.Y - B.invI * rB.X * rB.Y;
			float k22 = m + A.invI * rA.X * rA.X + B.invI * rB.X * rB.X;
			float det = k11 * k22 - k12 * k12;
			if(det == 0)
				return Vector2.Zero;
			return -new Vector2(k22 * d.X - k12 * d.Y, k11 * d.Y - k12 * d.X) / det;
		}

		internal override void warmStart(float ratio) {
			Vector2 rA, rB;
			anchors(out rA, out rB);
			accumulated *= ratio;
			BodyA.applyImpulse(rA, -accumulated);
			BodyB.applyImpulse(rB, accumulated);
		}

		internal override void solveVelocity() {
			Vector2 rA, rB;
			anchors(out rA, out rB);
			Vector2 p = impulse(rA, rB, BodyB.velocityAt(rB) - BodyA.velocityAt(rA));
			accumulated += p;
			BodyA.applyImpulse(rA, -p);
			BodyB.applyImpulse(rB, p);
		}

		internal override void solvePosition() {
			Vector2 rA, rB;
			anchors(out rA, out rB);
			Vector2 p = impulse(rA, rB, BodyB.c + rB - BodyA.c - rA);
			BodyA.shift(rA, -p);
			BodyB.shift(rB, p);
		}
	}

	public class WheelJoint : Joint {
		internal WheelJoint(Body bodyA, Body bodyB) : base(bodyA, bodyB) {
		}
	}

	public class DistanceJoint : Joint {
		internal DistanceJoint(Body bodyA, Body bodyB) : base(bodyA, bodyB) {
		}
	}
}
