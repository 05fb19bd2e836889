// Stand-in for Farseer Physics 3.5, namespaces FarseerPhysics.Collision and FarseerPhysics.Collision.Shapes:
// bounding boxes, the contact manifold and the three shapes (polygon, edge, circle) with their mass.
using Microsoft.Xna.Framework;
using FarseerPhysics.Common;

namespace FarseerPhysics.Collision {
	/// <summary>
	/// Axis-aligned box; the two bounds are its only fields, so a local can be filled field by field.
	/// </summary>
	public struct AABB {
		public Vector2 LowerBound;
		public Vector2 UpperBound;

		public void Combine(ref AABB aabb) {
			LowerBound = Vector2.Min(LowerBound, aabb.LowerBound);
			UpperBound = Vector2.Max(UpperBound, aabb.UpperBound);
		}

		public bool Contains(ref Vector2 point) {
			return point.X >= LowerBound.X && point.X <= UpperBound.X && point.Y >= LowerBound.Y && point.Y <= UpperBound.Y;
		}

		internal static bool overlap(ref AABB a, ref AABB b) {
			return a.LowerBound.X <= b.UpperBound.X && b.LowerBound.X <= a.UpperBound.X
				&& a.LowerBound.Y <= b.UpperBound.Y && b.LowerBound.Y <= a.UpperBound.Y;
		}
	}

	public struct Manifold {
		/// <summary>
		/// Number of contact points, 0 to 2.
		/// </summary>
		public int PointCount;
	}
}

namespace FarseerPhysics.Collision.Shapes {
	public abstract class Shape {
		public float Density { get; internal set; }

		// Outline in body coordinates with outward edge normals; null for a circle.
		internal Vector2[] localVertices;
		internal Vector2[] localNormals;

		// Mass, centre of mass and rotational inertia about the body origin.
		internal abstract void computeMass(out float mass, out Vector2 center, out float inertia);

		internal void setOutline(Vector2[] vertices) {
			localVertices = vertices;
			localNormals = new Vector2[vertices.Length];
			for(int i = 0; i < vertices.Length; i++) {
				Vector2 e = vertices[(i + 1) % vertices.Length] - vertices[i];
				localNormals[i] = Vector2.Normalize(new Vector2(e.Y, -e.X));
			}
		}
	}

	public class PolygonShape : Shape {
		/// <summary>
		/// Convex outline, counter-clockwise.
		/// </summary>
		public Vertices Vertices { get; private set; }

		public PolygonShape(Vertices vertices, float density) {
			Vertices = new Vertices(vertices);
			Density = density;
			setOutline(Vertices.ToArray());
		}

		internal override void computeMass(out float mass, out Vector2 center, out float inertia) {
			// Fan of triangles from the first vertex.
			Vector2 s = Vertices[0];
			float area = 0, i0 = 0;
			Vector2 c = Vector2.Zero;
			for(int i = 1; i < Vertices.Count - 1; i++) {
				Vector2 e1 = Vertices[i] - s;
				Vector2 e2 = Vertices[i + 1] - s;
				float d = e1.X * e2.Y - e1.Y * e2.X;
				area += d * 0.5f;
				c += d * 0.5f * (e1 + e2) / 3f;
				float ix = e1.X * e1.X + e2.X * e1.X + e2.X * e2.X;
				float iy = e1.Y * e1.Y + e2.Y * e1.Y + e2.Y * e2.Y;
				i0 += d / 12f * (ix + iy);
			}
			mass = Density * area;
			c /= area;
			center = c + s;
			// Inertia about s, moved to the centroid and from there to the body origin.
			inertia = Density * i0 - mass * c.LengthSquared() + mass * center.LengthSquared();
		}
	}

	/// <summary>
	/// A line segment; it has no mass.
	/// </summary>
	public class EdgeShape : Shape {
		public Vector2 Vertex1 { get; private set; }
		public Vector2 Vertex2 { get; private set; }

		public EdgeShape(Vector2 start, Vector2 end) {
			Vertex1 = start;
			Vertex2 = end;
			setOutline(new Vector2[] { start, end });
		}

		internal override void computeMass(out float mass, out Vector2 center, out float inertia) {
			mass = 0;
			center = (Vertex1 + Vertex2) * 0.5f;
			inertia = 0;
		}
	}

	public class CircleShape : Shape {
		public float Radius { get; set; }

		/// <summary>
		/// Centre in body coordinates.
		/// </summary>
		public Vector2 Position { get; set; }

		public CircleShape(float radius, float density) {
			Radius = radius;
			Density = density;
		}

		internal override void computeMass(out float mass, out Vector2 center, out float inertia) {
			mass = Density * MathHelper.Pi * Radius * Radius;
			center = Position;
			inertia = mass * (0.5f * Radius * Radius + Position.LengthSquared());
		}
	}
}
