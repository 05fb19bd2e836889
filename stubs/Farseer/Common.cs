// Stand-in for Farseer Physics 3.5, namespace FarseerPhysics.Common: the two-item array and the vertex list.
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace FarseerPhysics.Common {
	public struct FixedArray2<T> {
		public T Item1;
		public T Item2;

		public T this[int index] {
			get { return index == 0 ? Item1 : Item2; }
			set {
				if(index == 0)
					Item1 = value;
				else
					Item2 = value;
			}
		}
	}

	/// <summary>
	/// Polygon vertices in body coordinates, counter-clockwise.
	/// </summary>
	public class Vertices : List<Vector2> {
		public Vertices() {
		}

		public Vertices(IEnumerable<Vector2> vertices) : base(vertices) {
		}
	}
}
