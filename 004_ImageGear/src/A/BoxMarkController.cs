/*
 * Gives box-shaped mark controllers shared preview drawing on top of
 * ImGearARTFormsRectangleController. By default the preview is an outline through the two drag
 * corners, drawn with a pen built from D. Subclasses may override DrawPreview and call
 * DrawFilledRectangle to get a gray box with a black border instead.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using ImageGear.ART;
using ImageGear.ART.Forms;
using ImageGear.Core;

namespace A
{
	internal abstract class BoxMarkController : ImGearARTFormsRectangleController
	{
		protected BoxMarkController()
		{
		}
		public override void DrawPreview(IEnumerable<ImGearPoint> points, ImGearARTFormsPreviewData previewData)
		{
			DrawOutlineRectangle(previewData.Graphics, ImGearARTFormsMarkController.E(points));
		}
		protected static void DrawFilledRectangle(Graphics graphics, ImGearPoint[] points)
		{
			SolidBrush solidBrush = new SolidBrush(Color.Gray);
			// Corners may come in either order, and at least two points are needed. Min picks the
			// top-left, and Abs plus 1 counts both edge pixels, so (10,20) and (4,30) give a 7x11
			// box at (4,20).
			graphics.FillRectangle(solidBrush, Math.Min(points[0].X, points[1].X), Math.Min(points[0].Y, points[1].Y), Math.Abs(points[1].X - points[0].X) + 1, Math.Abs(points[1].Y - points[0].Y) + 1);
			Pen pen = new Pen(Color.Black);
			graphics.DrawRectangle(pen, Math.Min(points[0].X, points[1].X), Math.Min(points[0].Y, points[1].Y), Math.Abs(points[1].X - points[0].X) + 1, Math.Abs(points[1].Y - points[0].Y) + 1);
			solidBrush.Dispose();
			pen.Dispose();
		}
		protected static void DrawOutlineRectangle(Graphics graphics, ImGearPoint[] points)
		{
			Pen pen = new Pen(ImGearARTFormsMarkController.D);
			graphics.DrawRectangle(pen, Math.Min(points[0].X, points[1].X), Math.Min(points[0].Y, points[1].Y), Math.Abs(points[1].X - points[0].X) + 1, Math.Abs(points[1].Y - points[0].Y) + 1);
			pen.Dispose();
		}
	}
}
