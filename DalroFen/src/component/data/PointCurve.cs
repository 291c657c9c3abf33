using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using DalroFen.util;

namespace DalroFen.component.data
{
	/// <summary>
	/// Draws its points evenly across its width, each at its height between PointMinValue
	/// (bottom) and PointMaxValue (top), joined by straight lines or, with Smooth, by a Bézier
	/// curve through them.
	/// </summary>
	public class PointCurve : FrameworkElement
	{
		private readonly List<int> points = new List<int>();

		public PointCurve()
		{
			MinHeight = 50;
		}

		public int PointMinValue { get; set; } = 0;
		public int PointMaxValue { get; set; } = 100;
		public bool Smooth { get; set; }

		public void setPoint(int index, int value)
		{
			while (points.Count <= index)
			{
				points.Add(PointMinValue);
			}
			points[index] = value;
			InvalidateVisual();
		}

		/// <summary>
		/// Where the points lie in a control of the given size.
		/// </summary>
		public Point[] getPositions(double width, double height)
		{
			var positions = new Point[points.Count];
			double range = Math.Max(1, PointMaxValue - PointMinValue);
			for (int i = 0; i < points.Count; i++)
			{
				double x = points.Count > 1 ? i * width / (points.Count - 1) : width / 2;
				double level = Math.Max(0, Math.Min(1, (points[i] - PointMinValue) / range));
				positions[i] = new Point(x, height - level * height);
			}
			return positions;
		}

		protected override void OnRender(DrawingContext drawingContext)
		{
			var pen = new Pen(Brushes.SteelBlue, 2);
			drawingContext.DrawRectangle(Brushes.White, new Pen(Brushes.Gray, 1), new Rect(0, 0, ActualWidth, ActualHeight));
			Point[] positions = getPositions(ActualWidth, ActualHeight);
			if (positions.Length > 1)
			{
				var figure = new PathFigure { StartPoint = positions[0] };
				if (Smooth)
				{
					BezierCurve.getCurveControlPoints(positions, out Point[] first, out Point[] second);
					for (int i = 1; i < positions.Length; i++)
					{
						figure.Segments.Add(new BezierSegment(first[i - 1], second[i - 1], positions[i], true));
					}
				}
				else
				{
					for (int i = 1; i < positions.Length; i++)
					{
						figure.Segments.Add(new LineSegment(positions[i], true));
					}
				}
				drawingContext.DrawGeometry(null, pen, new PathGeometry(new[] { figure }));
			}
			foreach (var position in positions)
			{
				drawingContext.DrawEllipse(Brushes.SteelBlue, null, position, 4, 4);
			}
		}
	}
}
