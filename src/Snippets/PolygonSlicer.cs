/*
 * Clips a closed polygon. For each edge v1→v2, wrapping from the last vertex to the first, it
 * keeps v1 if it is inside. It then asks sliceSegment for a crossing point unless both ends are
 * inside. Finally it drops neighbouring points that nearly coincide.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace Snippets
{
	public static class PolygonSlicer
	{
		public delegate bool SlicerFunction(Ray2D segment, out Vector2 slicePoint);

		public static List<Vector2> slicePolygon(List<Vector2> polygon, Predicate<Vector2> isVertexInside, SlicerFunction sliceSegment)
		{
			int i, v1pos, v2pos;
			Vector2 v1, v2;
			List<Vector2> newPolygon=new List<Vector2>();
			for (i=0; i<polygon.Count; i++)
			{
				v1pos=i;
				v2pos=(i+1)%polygon.Count;
				v1=polygon[v1pos];
				v2=polygon[v2pos];
				if (isVertexInside(v1))
				{
					//if v1 insertar v1
					newPolygon.Add(v1);
					if (isVertexInside(v2))
					{
						continue;
					}
				}
				Ray2D segment=new Ray2D(polygon[v1pos], polygon[v2pos]-polygon[v1pos]);
				Vector2 sliceVertex;
				//Recuperar slice que puede ser o no interior forzoso
				if(sliceSegment(segment, out sliceVertex))
				{
					newPolygon.Add(sliceVertex);
				}
			}
			if (newPolygon.Count == 0)
			{
				return newPolygon;
			}
			// Walks backwards so that RemoveAt never shifts an index that has not been checked
			// yet.
			for (i = newPolygon.Count-1; i >= 1; i--)
			{//Points can't be too near
				if (Vector2.DistanceSquared(newPolygon[i],newPolygon[i-1])<.000000001f)
				{
					newPolygon.RemoveAt(i);
				}
			}
			// The polygon is closed, so the last point is also compared with the first.
			if (Vector2.DistanceSquared(newPolygon[0], newPolygon[newPolygon.Count - 1]) < .000000001f)
			{
				newPolygon.RemoveAt(newPolygon.Count-1);
			}
			return newPolygon;
		}

	}
}
