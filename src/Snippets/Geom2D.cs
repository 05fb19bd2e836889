using System;
using Microsoft.Xna.Framework;

namespace Snippets
{
	public static class Geom2D
	{
		/// <summary>
		/// Sign of the 2D cross product of line.dir with (point - line.pos). Returns -1 when that
		/// cross is positive, 1 when negative, 0 when the point is exactly on the line. Example:
		/// pos (0,0), dir (1,0), point (0,1) gives a=1, so -1.
		/// </summary>
		public static int sideOfALine(Ray2D line, Vector2 point)
		{
			float a=line.dir.X*(point.Y-line.pos.Y)-line.dir.Y*(point.X-line.pos.X);
			if (a>0)
			{
				return -1;
			}
			else if (a<0)
			{
				return 1;
			}
			return 0;
		}

		/**
			Returns distance from point to line, ignoring the inclination.
			This is the perpendicular distance to the line.
		*/
		public static float pointToLineDistance(Vector2 point,Ray2D line)
		{
			float mu;
			return pointToLineDistance(point, line, out mu);
		}
		/**
			Returns distance from point to line, ignoring the inclination. Squared.
			This is the perpendicular distance to the line.
		*/
		public static float pointToLineDistanceSquared(Vector2 point,Ray2D line)
		{
			float mu;
			return pointToLineDistanceSquared(point, line, out mu);
		}
		public static float pointToSegmentDistance(Vector2 point, Ray2D line, out float mu)
		{
			return (float)Math.Sqrt(pointToSegmentDistanceSquared(point, line, out mu));
		}
		/**
			Returns the distance from point to the closest vertex of the line or segment.
			Mu is between 0 and 1 and represents the position of the closest point in the line.
			The point found in the line is line.pos+line.dir*mu.
		*/
		public static float pointToSegmentDistanceSquared(Vector2 point, Ray2D line, out float mu)
		{
			float dist=pointToLineDistanceSquared(point, line, out mu);
			if (mu<0)
			{
				mu=0;
				return Vector2.DistanceSquared(point, line.pos);
			}
			else if (mu>1)
			{
				mu=1;
				return Vector2.DistanceSquared(point, line.pos+line.dir);
			}
			return dist;
		}
		/**
			Returns distance from point to line, ignoring the inclination.
			This is the perpendicular distance to the line.
			The out parameter mu is the place in the line where the distance has been measured.
			Use line.pos+line.dir*mu
		*/
		public static float pointToLineDistance(Vector2 point, Ray2D line, out float mu)
		{
			return (float)Math.Sqrt(pointToLineDistanceSquared(point, line, out mu));
		}
		/**
			Returns distance from point to line, ignoring the inclination. Squared
			This is the perpendicular distance to the line.
			The out parameter mu is the place in the line where the distance has been measured.
			Use line.pos+line.dir*mu
		*/
		public static float pointToLineDistanceSquared(Vector2 point, Ray2D line, out float mu)
		{
			float dx=line.dir.X;
			float dy=line.dir.Y;
			float x1=line.pos.X;
			float y1=line.pos.Y;
			float x0=point.X;
			float y0=point.Y;

			// Squared length of dir. A zero-length dir makes mu NaN or infinite, and the distance
			// follows.
			float hip2=dx*dx+dy*dy;
			float segment=-y1*dy+y0*dy-x1*dx+x0*dx;
			// mu is the projection of (point - pos) onto dir, in units of dir. Example: pos (0,0),
			// dir (2,0), point (1,5) gives segment 2, hip2 4, mu 0.5.
			mu=segment/hip2;

			Vector2 colPoint=line.pos+line.dir*mu;
			return Vector2.DistanceSquared(point, colPoint);
		}

		/**
			After this post: http://forums.create.msdn.com/forums/p/34351/204579.aspx
			which explains in detail the method.
			Order of points doesn't mind: CW or CCW
			returns out coefU and out coefV
            Compute barycentric coordinates (u, v, w) for
            point p with respect to triangle (a, b, c)
		*/
		public static bool isPointInsideTriangle(Vector2 point, Vector2 pt1, Vector2 pt2, Vector2 pt3, out float coefU, out float coefV )
		{
			coefU=0;
			coefV=0;

			// v0 runs along edge pt1->pt3 and v1 along pt1->pt2. So coefV weighs pt3 and coefU
			// weighs pt2.
			Vector2 v0 = pt3 - pt1;
			Vector2 v1 = pt2 - pt1;
			Vector2 v2 = point - pt1;

			float dot00 = Vector2.Dot(v0, v0);
			float dot01 = Vector2.Dot(v0, v1);
			float dot02 = Vector2.Dot(v0, v2);
			float dot11 = Vector2.Dot(v1, v1);
			float dot12 = Vector2.Dot(v1, v2);

			// Compute barycentric coordinates
			float invDenom = 1.0f / (dot00 * dot11 - dot01 * dot01);
			coefV = (dot11 * dot02 - dot01 * dot12) * invDenom;
			coefU = (dot00 * dot12 - dot01 * dot02) * invDenom;

			// Check if point is in triangle
			return (coefU >= 0) && (coefV >= 0) && (coefU + coefV < 1);
		}

		public static Vector2? lineToLineIntersection(Ray2D line1, Ray2D line2)
		{
			float mu;
			float mu2;
			return lineToLineIntersection(line1, line2, out mu, out mu2);
		}

		/**
			Returns the x,y position of intersection point. Might be null if line is parallel to ray or is in the same line.

			Mu1 contains the place where the ray hits the first line. Use colPoint=line1.pos+(line1.dir*mu1)
			Mu2 contains the place where the ray hits the second line. Use colPoint=line2.pos+(line2.dir*mu2)
		*/
		public static Vector2? lineToLineIntersection(Ray2D line1, Ray2D line2, out float mu1, out float mu2)
		{
			mu1=mu2=0;
			float x1=line1.pos.X;
			float y1=line1.pos.Y;
			float x2=x1+line1.dir.X;
			float y2=y1+line1.dir.Y;
			float x3=line2.pos.X;
			float y3=line2.pos.Y;
			float x4=x3+line2.dir.X;
			float y4=y3+line2.dir.Y;

			// Cross of the two directions. Below the tolerance the lines are treated as parallel
			// or coincident and no point is returned.
			float denom=(x1-x2)*(y3-y4)-(y1-y2)*(x3-x4);
			if (Math.Abs(denom)<.0000001f)
			{
				return null;
			}
			// Determinant form of the intersection of two lines, each given by two points.
			float xdet=(x1*y2-y1*x2)*(x3-x4)-(x1-x2)*(x3*y4-y3*x4);
			float ydet=(x1*y2-y1*x2)*(y3-y4)-(y1-y2)*(x3*y4-y3*x4);
			xdet/=denom;
			ydet/=denom;

			// mu is recovered from the axis where the direction is larger, to avoid dividing by a
			// near-zero component.
			if(Math.Abs(x2 - x1) > Math.Abs(y2 - y1)){
				mu1 = (xdet - x1) / (x2 - x1);
			} else {
				mu1 = (ydet - y1) / (y2 - y1);
			}
			if(Math.Abs(x4 - x3) > Math.Abs(y4 - y3)){
				mu2 = (xdet - x3) / (x4 - x3);
			} else {
				mu2 = (ydet - y3) / (y4 - y3);
			}

			return new Vector2(xdet, ydet);
		}

		/**
			Returns the x,y position of intersection point. Might be null if line is parallel or if no intersection
			Opposite to lineToLineIntersection , returns null if the <paramref name="line2"/> doesn't appear
			inside the first line.
		*/
		public static Vector2? segmentToSegmentIntersection(Ray2D line1, Ray2D line2)
		{
			float mu1, mu2;
			Vector2? ret = lineToLineIntersection(line1, line2, out mu1, out mu2);
			if (!ret.HasValue)
			{
				return null;
			}
			// The half-open range [0,1) counts a hit at the start of a segment but not at its end.
			// A shared vertex is then reported only once.
			if (mu1 < 0 || mu1 >= 1)
			{
				return null;
			}
			if (mu2 < 0 || mu2 >= 1)
			{
				return null;
			}
			return ret;
		}
	}
}
