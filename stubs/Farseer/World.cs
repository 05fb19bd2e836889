// Stand-in for Farseer Physics 3.5, FarseerPhysics.Dynamics.World: holds bodies and joints and steps them.
// Dynamic bodies collide with static and kinematic ones only; joints and contacts are solved with
// velocity impulses, then positions are corrected. Bodies (with all they are joined to) that stay still
// for half a second go to sleep until something moves them.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using FarseerPhysics.Collision;
using FarseerPhysics.Dynamics.Contacts;
using FarseerPhysics.Dynamics.Joints;

namespace FarseerPhysics.Dynamics {
	/// <summary>
	/// Steps the world in sub-steps. Each sub-step sorts bodies into dynamic and other bodies,
	/// applies gravity and damping, and finds contacts. It then warm-starts joints and contacts and
	/// iterates their velocity impulses, moves the bodies, corrects positions, and puts still joint
	/// groups to sleep. Unlike Farseer, this stub does not collide dynamic bodies with each other,
	/// has no broad-phase tree and no continuous collision. It tests each awake dynamic body
	/// against every static or kinematic one by bounding boxes.
	/// </summary>
	public class World {
		const float maxSubStep = 1f / 100f;
		const int velocityIterations = 8, positionIterations = 3;
		const float maxTranslation = 2f;
		const float sleepLinear = 0.05f, sleepAngular = 0.15f, timeToSleep = 0.5f;

		public Vector2 Gravity;
		public List<Body> BodyList { get; private set; }
		public List<Joint> JointList { get; private set; }
		public ContactManager ContactManager { get; private set; }

		List<Body> dynamics = new List<Body>(), others = new List<Body>();
		List<List<Body>> groups = new List<List<Body>>();
		int groupCount, stamp;
		float lastStep;
		List<Contact> contacts = new List<Contact>();
		Dictionary<(Fixture, Fixture), Contact> lastContacts = new Dictionary<(Fixture, Fixture), Contact>();
		List<Joint> joints = new List<Joint>();

		public World(Vector2 gravity) {
			Gravity = gravity;
			BodyList = new List<Body>();
			JointList = new List<Joint>();
			ContactManager = new ContactManager();
		}

		public void AddJoint(Joint joint) {
			JointList.Add(joint);
			joint.BodyA.joints.Add(joint);
			joint.BodyB.joints.Add(joint);
			joint.BodyA.wake();
			joint.BodyB.wake();
		}

		public void RemoveJoint(Joint joint) {
			JointList.Remove(joint);
			joint.BodyA.joints.Remove(joint);
			joint.BodyB.joints.Remove(joint);
			joint.BodyA.wake();
			joint.BodyB.wake();
		}

		/// <summary>
		/// Also removes the joints attached to the body.
		/// </summary>
		public void RemoveBody(Body body) {
			while(body.joints.Count > 0)
				RemoveJoint(body.joints[0]);
			BodyList.Remove(body);
			body.world = null;
		}

		/// <summary>
		/// Fixtures whose bounding box overlaps the given one.
		/// </summary>
		public List<Fixture> QueryAABB(ref AABB aabb) {
			List<Fixture> result = new List<Fixture>();
			foreach(Body b in BodyList) {
				foreach(Fixture f in b.FixtureList) {
					f.synchronize();
					if(AABB.overlap(ref f.aabb, ref aabb))
						result.Add(f);
				}
			}
			return result;
		}

		public void Step(float dt) {
			if(dt <= 0)
				return;
			// Unlike Farseer, which takes one step of dt, this splits dt into equal sub-steps of
			// at most 1/100 s; for example, dt = 1/60 gives n = 2 sub-steps of 1/120 s.
			int n = (int)Math.Ceiling(dt / maxSubStep);
			for(int i = 0; i < n; i++)
				subStep(dt / n);
		}

		void subStep(float h) {
			dynamics.Clear();
			others.Clear();
			foreach(Body b in BodyList) {
				b.aabb.LowerBound = new Vector2(float.MaxValue, float.MaxValue);
				b.aabb.UpperBound = new Vector2(-float.MaxValue, -float.MaxValue);
				foreach(Fixture f in b.FixtureList) {
					f.synchronize();
					b.aabb.Combine(ref f.aabb);
				}
				if(b.BodyType == BodyType.Dynamic)
					dynamics.Add(b);
				else
					others.Add(b);
			}
			buildGroups();

			foreach(Body b in dynamics) {
				if(!b.awake)
					continue;
				b.v += h * b.GravityScale * Gravity;
				b.v *= 1f / (1f + h * b.LinearDamping);
				b.w *= 1f / (1f + h * b.AngularDamping);
			}

			findContacts();

			joints.Clear();
			foreach(Joint j in JointList) {
				if(j.BodyA.awake && j.BodyA.BodyType == BodyType.Dynamic || j.BodyB.awake && j.BodyB.BodyType == BodyType.Dynamic)
					joints.Add(j);
			}
			float ratio = lastStep > 0 ? h / lastStep : 0;
			lastStep = h;
			foreach(Joint j in joints)
				j.warmStart(ratio);
			foreach(Contact c in contacts) {
				Contact last;
				lastContacts.TryGetValue((c.FixtureA, c.FixtureB), out last);
				c.prepare(last, ratio);
			}
			lastContacts.Clear();
			foreach(Contact c in contacts)
				lastContacts[(c.FixtureA, c.FixtureB)] = c;
			for(int it = 0; it < velocityIterations; it++) {
				foreach(Joint j in joints)
					j.solveVelocity();
				foreach(Contact c in contacts)
					c.solveVelocity();
			}
			if(ContactManager.PostSolve != null) {
				foreach(Contact c in contacts)
					ContactManager.PostSolve(c, c.constraint);
			}

			foreach(Body b in dynamics) {
				if(!b.awake)
					continue;
				float move = h * b.v.Length();
				if(move > maxTranslation)
					b.v *= maxTranslation / move;
				b.c += h * b.v;
				b.a += h * b.w;
			}
			foreach(Body b in others) {
				b.c += h * b.v;
				b.a += h * b.w;
			}

			for(int it = 0; it < positionIterations; it++) {
				foreach(Joint j in joints)
					j.solvePosition();
				foreach(Contact c in contacts)
					c.solvePosition();
			}

			updateSleep(h);
		}

		// Sorts the dynamic bodies into groups tied by joints; a group with one awake body wakes whole.
		void buildGroups() {
			groupCount = 0;
			stamp++;
			foreach(Body b in dynamics) {
				if(b.mark == stamp)
					continue;
				if(groupCount == groups.Count)
					groups.Add(new List<Body>());
				List<Body> group = groups[groupCount++];
				group.Clear();
				group.Add(b);
				b.mark = stamp;
				bool awake = false;
				for(int i = 0; i < group.Count; i++) {
					Body x = group[i];
					awake |= x.awake;
					foreach(Joint j in x.joints) {
						Body y = j.other(x);
						if(y.mark != stamp && y.BodyType == BodyType.Dynamic) {
							y.mark = stamp;
							group.Add(y);
						}
					}
				}
				if(awake) {
					foreach(Body x in group) {
						if(!x.awake)
							x.wake();
					}
				}
			}
		}

		void updateSleep(float h) {
			for(int k = 0; k < groupCount; k++) {
				List<Body> group = groups[k];
				if(!group[0].awake)
					continue;
				float minTime = float.MaxValue;
				foreach(Body b in group) {
					if(b.v.LengthSquared() > sleepLinear * sleepLinear || b.w * b.w > sleepAngular * sleepAngular)
						b.sleepTime = 0;
					else
						b.sleepTime += h;
					minTime = Math.Min(minTime, b.sleepTime);
				}
				if(minTime < timeToSleep)
					continue;
				foreach(Body b in group) {
					b.awake = false;
					b.v = Vector2.Zero;
					b.w = 0;
				}
			}
		}

		/// <summary>
		/// Contacts of awake dynamic bodies with static and kinematic ones; PreSolve may disable them
		/// (or remove bodies), and only the enabled ones are kept.
		/// </summary>
		void findContacts() {
			contacts.Clear();
			foreach(Body b in dynamics) {
				if(!b.awake)
					continue;
				foreach(Body a in others) {
					if(b.world == null)
						break;
					if(!AABB.overlap(ref a.aabb, ref b.aabb) || a.world == null || b.isJoinedTo(a))
						continue;
					foreach(Fixture fb in b.FixtureList) {
						foreach(Fixture fa in a.FixtureList) {
							if(!AABB.overlap(ref fa.aabb, ref fb.aabb) || !fa.shouldCollide(fb))
								continue;
							Contact c = Contact.collide(fa, fb);
							if(c == null)
								continue;
							if(ContactManager.PreSolve != null) {
								Manifold old = c.manifold;
								ContactManager.PreSolve(c, ref old);
							}
							if(c.Enabled)
								contacts.Add(c);
						}
					}
				}
			}
			contacts.RemoveAll(c => c.FixtureA.Body.world == null || c.FixtureB.Body.world == null);
		}
	}
}
