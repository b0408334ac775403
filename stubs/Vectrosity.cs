// Stand-in for the Vectrosity line kit: a line is a list of screen points, a width a segment, and
// can be made a spline through given points; Draw prints its name, points and widths, and Destroy
// says that it is gone.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Vectrosity
{
	public enum LineType { Continuous, Discrete }

	public class VectorLine
	{
		public static Canvas canvas = new Canvas();
		public string name;
		public List<Vector2> points2;
		public float lineWidth;
		public bool smoothWidth;
		float[] widths;

		public VectorLine(string name, Vector2[] points, Material material, float width, LineType lineType)
		{
			this.name = name;
			points2 = new List<Vector2>(points);
			lineWidth = width;
			Resize();
		}

		// Lines are printed in screen points, so no camera is needed to place them.
		public static void SetCamera3D(Camera camera) { }
		public static void SetCanvasCamera(Camera camera) { }

		public static void Destroy(ref VectorLine line)
		{
			if(line != null) Console.WriteLine(line.name + " removed");
			line = null;
		}

		// The point at that fraction of the line's length.
		public Vector2 GetPoint01(float fraction)
		{
			float[] lengths = Enumerable.Range(1, points2.Count - 1).Select(i => (float) Math.Sqrt(
				Math.Pow(points2[i].x - points2[i - 1].x, 2) + Math.Pow(points2[i].y - points2[i - 1].y, 2))).ToArray();
			float left = fraction * lengths.Sum();
			for(int i = 0; i < lengths.Length; i++)
			{
				Vector2 a = points2[i], b = points2[i + 1];
				if(left <= lengths[i] && lengths[i] > 0) return new Vector2(a.x + (b.x - a.x) * left / lengths[i], a.y + (b.y - a.y) * left / lengths[i]);
				left -= lengths[i];
			}
			return points2[points2.Count - 1];
		}

		public void Resize()
		{
			widths = Enumerable.Repeat(lineWidth, Math.Max(points2.Count - 1, 0)).ToArray();
		}

		public void SetWidths(float[] segmentWidths)
		{
			widths = segmentWidths;
		}

		// A Catmull-Rom curve through the points, in that many segments.
		public void MakeSpline(Vector2[] points, int segments)
		{
			points2.Clear();
			for(int k = 0; k <= segments; k++)
			{
				float t = (float) k * (points.Length - 1) / segments;
				int i = Math.Min((int) t, points.Length - 2);
				Vector2 a = points[Math.Max(i - 1, 0)], b = points[i], c = points[i + 1], d = points[Math.Min(i + 2, points.Length - 1)];
				points2.Add(new Vector2(CatmullRom(a.x, b.x, c.x, d.x, t - i), CatmullRom(a.y, b.y, c.y, d.y, t - i)));
			}
			Resize();
		}

		static float CatmullRom(float a, float b, float c, float d, float t)
		{
			return 0.5f * (2 * b + (c - a) * t + (2 * a - 5 * b + 4 * c - d) * t * t + (3 * b - a - 3 * c + d) * t * t * t);
		}

		public void Draw()
		{
			Console.WriteLine(name + ": " + string.Join(" ", points2) + " widths " + string.Join(" ", widths.Select(w => w.ToString("F2"))));
		}
	}
}
