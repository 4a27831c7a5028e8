/*
 * Draws a poly ruler mark for WPF and supplies the geometry its hit tester reuses. GetLines turns
 * the selection points into the ruler path plus a short tick across each end, and CreateLabel
 * formats the summed length of the path and sizes a text box near the ruler's ends. E draws the
 * lines into a single canvas and, when the label is visible, passes the label to TextMarkRenderer.
 * PolyRulerHitTester calls the same static GetLines and CreateLabel, so changing them moves hit
 * areas together with the drawing.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using ImageGear.ART;
using ImageGear.Core;

namespace A
{
	internal class PolyRulerRenderer : MarkShapeRenderer<ImGearARTPolyRuler, object>
	{
		public PolyRulerRenderer(ImGearARTPolyRuler mark, ReferenceLayerContext host, G converter) : base(mark, host, converter)
		{
		}

		/// <summary>
		/// Index 0 holds a copy of the selection points; indexes 1 and 2 hold the start and end
		/// ticks and exist only when there are at least two points. With zero or one point the
		/// result has a single entry.
		/// </summary>
		public static ImGearPoint[][] GetLines(ImGearARTPolyRuler mark, G converter)
		{
			ReadOnlyCollection<ImGearPoint> selectionPoints = mark.SelectionPoints;
			bool hasEndLines = selectionPoints.Count > 1;
			ImGearPoint[][] lines = new ImGearPoint[hasEndLines ? 3 : 1][];
			double startLength = converter.L((double)mark.StartLineLength);
			double endLength = converter.L((double)mark.EndLineLength);
			lines[0] = new ImGearPoint[selectionPoints.Count];
			for (int i = 0; i < selectionPoints.Count; i++)
			{
				lines[0][i] = selectionPoints[i];
			}
			if (hasEndLines)
			{
				lines[1] = GetEndLine(selectionPoints[0], selectionPoints[1], startLength);
				// The end tick takes its direction from the second-to-last point, so each tick is
				// oriented by its own end segment.
				lines[2] = GetEndLine(selectionPoints[selectionPoints.Count - 1], selectionPoints[selectionPoints.Count - 2], endLength);
			}
			return lines;
		}

		/// <summary>
		/// The text is measured before the label is positioned, and the box is placed from
		/// GetLabelPosition rather than from the measured size.
		/// </summary>
		public static ImGearARTText CreateLabel(ImGearARTPolyRuler mark, G converter, K parameters)
		{
			string text = FormatLabel(mark, parameters);
			ImGearARTText imGearARTText = new ImGearARTText(default(ImGearRectangle), text, mark.Color, ImGearARTTextType.DIRECT_TEXT, mark.Opacity, null, null, false, 0, mark.FontName, mark.FontSize, mark.FontStyleART, null, null);
			System.Windows.Size size = TextMarkRenderer.TB(imGearARTText, converter);
			double width = converter.L(size.Width);
			double height = converter.L(size.Height);
			IImGearPoint imGearPoint = GetLabelPosition(mark);
			ImGearOrientationModes orientationMode = converter.Q;
			// In the four orientation modes named Left or Right, width and height are exchanged
			// before they are stored.
			if (orientationMode == ImGearOrientationModes.LeftBottom || orientationMode == ImGearOrientationModes.LeftTop || orientationMode == ImGearOrientationModes.RightBottom || orientationMode == ImGearOrientationModes.RightTop)
			{
				double swap = width;
				width = height;
				height = swap;
			}
			imGearARTText.X = imGearPoint.X;
			imGearARTText.Y = imGearPoint.Y;
			// Truncating and adding one rounds up with a margin, for example 37.6 becomes 38 and
			// 37.0 also becomes 38.
			imGearARTText.Width = (int)width + 1;
			imGearARTText.Height = (int)height + 1;
			return imGearARTText;
		}

		/// <summary>
		/// Lines are added before the label, and the result is null in every case.
		/// </summary>
		protected override object E(IList<UIElement> A)
		{
			this.DrawLines(A);
			if (base.Mark.IsLabelVisible)
			{
				this.DrawLabel(A);
			}
			return null;
		}

		/// <summary>
		/// Adds the start-to-next normal scaled by +length/2 and -length/2 to start, giving a tick
		/// centred on start; if the normal were (0,1) with length 8, start (0,0) would give (0,4)
		/// and (0,-4).
		/// </summary>
		private static ImGearPoint[] GetEndLine(ImGearPoint start, ImGearPoint next, double length)
		{
			double[] array = new double[]
			{
				start.X,
				start.Y
			};
			double[] interval = GeometryHelper.VectorMath.Normal(GeometryHelper.VectorMath.Subtract(new double[]
			{
				next.X,
				next.Y
			}, array));
			double[] interval2 = GeometryHelper.VectorMath.Multiply(interval, -1.0);
			double[] interval3 = GeometryHelper.VectorMath.Multiply(interval, length / 2.0);
			double[] interval4 = GeometryHelper.VectorMath.Multiply(interval2, length / 2.0);
			ImGearPoint item = GeometryHelper.VectorMath.ToGearPoint(GeometryHelper.VectorMath.Add(array, interval3));
			ImGearPoint item2 = GeometryHelper.VectorMath.ToGearPoint(GeometryHelper.VectorMath.Add(array, interval4));
			return new ImGearPoint[]
			{
				item,
				item2
			};
		}

		/// <summary>
		/// Uses only the first and last points and needs at least one. Tracing the branches, Y is
		/// always the larger Y, and X is the X of the endpoint with that larger Y, taking the last
		/// point on a tie; both are then shifted by 5. For example, first (10,50) and last (100,20)
		/// give (15,55).
		/// </summary>
		private static IImGearPoint GetLabelPosition(ImGearARTPolyRuler mark)
		{
			ImGearPoint result = default(ImGearPoint);
			ReadOnlyCollection<ImGearPoint> selectionPoints = mark.SelectionPoints;
			ImGearPoint imGearPoint = selectionPoints[0];
			ImGearPoint imGearPoint2 = selectionPoints[selectionPoints.Count - 1];
			result.X = Math.Max(imGearPoint.X, imGearPoint2.X);
			if (imGearPoint.X > imGearPoint2.X)
			{
				if (imGearPoint.Y > imGearPoint2.Y)
				{
					result.Y = Math.Max(imGearPoint.Y, imGearPoint2.Y);
				}
				else
				{
					result.Y = Math.Max(imGearPoint.Y, imGearPoint2.Y);
					result.X = Math.Min(imGearPoint.X, imGearPoint2.X);
				}
			}
			else if (imGearPoint.Y > imGearPoint2.Y)
			{
				result.Y = Math.Max(imGearPoint.Y, imGearPoint2.Y);
				if (imGearPoint.X < imGearPoint2.X)
				{
					result.X = Math.Min(imGearPoint.X, imGearPoint2.X);
				}
			}
			else
			{
				result.Y = Math.Max(imGearPoint.Y, imGearPoint2.Y);
			}
			result.Y += 5;
			result.X += 5;
			return result;
		}

		/// <summary>
		/// Sums the lengths of the segments between consecutive points, so one or zero points give
		/// 0.
		/// </summary>
		private static string FormatLabel(ImGearARTPolyRuler mark, K parameters)
		{
			double length = 0.0;
			ReadOnlyCollection<ImGearPoint> selectionPoints = mark.SelectionPoints;
			for (int i = 0; i < selectionPoints.Count - 1; i++)
			{
				double dx = 0.0;
				double dy = 0.0;
				// When all four aspect values are zero, raw point distances are used, for example
				// dx 30 and dy 40 give 50.
				if (mark.AspectNumeratorX == 0 && mark.AspectDenominatorX == 0 && mark.AspectNumeratorY == 0 && mark.AspectDenominatorY == 0)
				{
					dx = (double)Math.Abs(selectionPoints[i].X - selectionPoints[i + 1].X);
					dy = (double)Math.Abs(selectionPoints[i].Y - selectionPoints[i + 1].Y);
				}
				else
				{
					dx = (double)Math.Abs(selectionPoints[i].X - selectionPoints[i + 1].X) * (double)mark.AspectNumeratorX / (double)mark.AspectDenominatorX;
					dy = (double)Math.Abs(selectionPoints[i].Y - selectionPoints[i + 1].Y) * (double)mark.AspectNumeratorY / (double)mark.AspectDenominatorY;
					// Absolute aspect with a known image resolution also scales by the resolution
					// ratios and then divides by 39.37.
					if (parameters != null && parameters.AspectKind == ImGearARTAspectKind.Absolute && parameters.ImageResolution != null)
					{
						ImGearResolution imGearResolution = ImGearARTPolyRuler.EnsureResolution(parameters.ImageResolution);
						dx *= (double)imGearResolution.XDenominator / (double)imGearResolution.XNumerator;
						dy *= (double)imGearResolution.YDenominator / (double)imGearResolution.YNumerator;
						dx /= 39.37;
						dy /= 39.37;
					}
				}
				double segment = Math.Sqrt(dx * dx + dy * dy);
				length += segment;
			}
			string text = RXD.B(775);
			// Precision is clamped to 0..10 and one piece is appended per unit, so 15 appends ten
			// pieces and -3 appends none.
			int precision = Math.Min(mark.Precision, 10);
			precision = Math.Max(precision, 0);
			while (precision-- > 0)
			{
				text += RXD.B(780);
			}
			string text2 = length.ToString(text, CultureInfo.CurrentCulture);
			string text3 = mark.Label;
			// The user label is edited by two replacements before being combined with the number.
			text3 = text3.Replace(RXD.B(783), string.Empty);
			text3 = text3.Replace(RXD.B(788), RXD.B(793));
			return string.Format(CultureInfo.CurrentCulture, RXD.B(796), new object[]
			{
				text2,
				text3
			});
		}

		private void DrawLines(IList<UIElement> A)
		{
			ImGearPoint[][] array = PolyRulerRenderer.GetLines(base.Mark, base.Converter);
			int lineWidth = base.Converter.K(base.Mark.Width);
			Canvas canvas = new Canvas();
			canvas.Tag = typeof(ImGearARTPolyRuler).Name;
			// Mark opacity 0..255 becomes 0..1 on the canvas, for example 128 gives about 0.502.
			canvas.Opacity = (double)((float)base.Mark.Opacity / 255f);
			for (int i = 0; i < array.Length; i++)
			{
				base.Converter.K(array[i]);
				// Entry 0 is the ruler path and is drawn as a Polyline; the other entries are
				// two-point ticks drawn as Lines.
				if (i == 0)
				{
					Polyline polyline = new Polyline();
					foreach (ImGearPoint imGearPoint in array[i])
					{
						polyline.Points.Add(new Point((double)imGearPoint.X, (double)imGearPoint.Y));
					}
					int strokeWidth = base.Converter.K(base.Mark.Width);
					polyline.StrokeThickness = (double)strokeWidth;
					// The stroke keeps full alpha because the canvas already carries the mark's
					// opacity; applying it to both would compound it.
					polyline.Stroke = new SolidColorBrush(GeometryHelper.ToColor(255, base.Mark.Color));
					MarkShapeRenderer<ImGearARTPolyRuler, object>.SetDashPattern(polyline.StrokeDashArray, base.Mark.Style);
					// Only Bevel and Round are mapped, so other cap styles keep the WPF default
					// caps.
					switch (base.Mark.CapStyle)
					{
					case ImGearARTCapStyle.Bevel:
						polyline.StrokeStartLineCap = PenLineCap.Flat;
						polyline.StrokeEndLineCap = PenLineCap.Flat;
						polyline.StrokeDashCap = PenLineCap.Flat;
						break;
					case ImGearARTCapStyle.Round:
						polyline.StrokeStartLineCap = PenLineCap.Round;
						polyline.StrokeEndLineCap = PenLineCap.Round;
						polyline.StrokeDashCap = PenLineCap.Round;
						break;
					}
					// Join styles other than Miter and Round keep the WPF default join.
					switch (base.Mark.JoinStyle)
					{
					case ImGearARTJoinStyle.Miter:
						polyline.StrokeLineJoin = PenLineJoin.Miter;
						break;
					case ImGearARTJoinStyle.Round:
						polyline.StrokeLineJoin = PenLineJoin.Round;
						break;
					}
					canvas.Children.Add(polyline);
				}
				else
				{
					Line line = LineShapeHelper.K(array[i][0], array[i][1], lineWidth, 255, base.Mark.Color);
					MarkShapeRenderer<ImGearARTPolyRuler, object>.SetDashPattern(line.StrokeDashArray, base.Mark.Style);
					switch (base.Mark.CapStyle)
					{
					case ImGearARTCapStyle.Bevel:
						line.StrokeStartLineCap = PenLineCap.Flat;
						line.StrokeEndLineCap = PenLineCap.Flat;
						line.StrokeDashCap = PenLineCap.Flat;
						break;
					case ImGearARTCapStyle.Round:
						line.StrokeStartLineCap = PenLineCap.Round;
						line.StrokeEndLineCap = PenLineCap.Round;
						line.StrokeDashCap = PenLineCap.Round;
						break;
					}
					switch (base.Mark.JoinStyle)
					{
					case ImGearARTJoinStyle.Miter:
						line.StrokeLineJoin = PenLineJoin.Miter;
						break;
					case ImGearARTJoinStyle.Round:
						line.StrokeLineJoin = PenLineJoin.Round;
						break;
					}
					canvas.Children.Add(line);
				}
			}
			// All shapes share one canvas, so opacity and the Tag apply to the whole ruler.
			A.Add(canvas);
		}

		/// <summary>
		/// The label is rebuilt through CreateLabel, so the drawn box matches the box
		/// PolyRulerHitTester tests.
		/// </summary>
		private void DrawLabel(IList<UIElement> A)
		{
			new TextMarkRenderer(PolyRulerRenderer.CreateLabel(base.Mark, base.Converter, base.Parameters), base.Parameters, base.Converter).FB(A);
		}
	}
}
