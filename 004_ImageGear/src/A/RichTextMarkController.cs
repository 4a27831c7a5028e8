/*
 * Creates and resizes rich-text marks. While dragging, the preview is a gray box with a black
 * border. CreateMark then clones the annotator's rich-text template, sizes it to the inclusive box
 * spanned by the two corners, and sets its orientation from the page orientation through M.
 * UpdateBounds copies new bounds straight onto the mark.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using ImageGear.ART;
using ImageGear.ART.Forms;
using ImageGear.Core;

namespace A
{
	internal class RichTextMarkController : BoxMarkController
	{
		public RichTextMarkController()
		{
		}
		public override void DrawPreview(IEnumerable<ImGearPoint> points, ImGearARTFormsPreviewData previewData)
		{
			DrawFilledPreview(previewData.Graphics, ImGearARTFormsMarkController.E(points));
		}
		public override ImGearARTMark CreateMark(IEnumerable<ImGearPoint> points, ImGearARTFormsCreateMarkData createData)
		{
			ImGearPoint[] allPoints = ImGearARTFormsMarkController.E(points);
			ImGearRectangle rect = new ImGearRectangle(Math.Min(allPoints[0].X, allPoints[1].X), Math.Min(allPoints[0].Y, allPoints[1].Y), Math.Abs(allPoints[1].X - allPoints[0].X) + 1, Math.Abs(allPoints[1].Y - allPoints[0].Y) + 1);
			ImGearARTRichText richText = (ImGearARTRichText)createData.Annotator.Templates.RichText.Clone();
			richText.X = rect.Left;
			richText.Width = rect.Width;
			richText.Y = rect.Top;
			richText.Height = rect.Height;
			richText.Orientation = ImGearARTFormsRectangleController.M(createData.Annotator.Page.Orientation.Value);
			// Legacy appearance mode makes the text fully opaque and drops any border taken from
			// the template.
			if (ImGearART.IsLegacyAppearanceModeEnabled)
			{
				richText.Opacity = 255;
				if (richText.Border != null)
				{
					richText.Border = null;
				}
			}
			return richText;
		}
		public override void UpdateBounds(ImGearARTMark mark, IImGearRectangle newBounds)
		{
			ImGearARTRichText richText = (ImGearARTRichText)mark;
			richText.X = newBounds.Left;
			richText.Y = newBounds.Top;
			richText.Width = newBounds.Width;
			richText.Height = newBounds.Height;
		}
		/// <summary>
		/// Draws the gray fill first and then the black outline over the same inclusive box, so the
		/// border sits on top; both GDI objects are disposed afterwards.
		/// </summary>
		private static void DrawFilledPreview(Graphics graphics, ImGearPoint[] points)
		{
			SolidBrush solidBrush = new SolidBrush(Color.Gray);
			graphics.FillRectangle(solidBrush, Math.Min(points[0].X, points[1].X), Math.Min(points[0].Y, points[1].Y), Math.Abs(points[1].X - points[0].X) + 1, Math.Abs(points[1].Y - points[0].Y) + 1);
			Pen pen = new Pen(Color.Black);
			graphics.DrawRectangle(pen, Math.Min(points[0].X, points[1].X), Math.Min(points[0].Y, points[1].Y), Math.Abs(points[1].X - points[0].X) + 1, Math.Abs(points[1].Y - points[0].Y) + 1);
			solidBrush.Dispose();
			pen.Dispose();
		}
	}
}
