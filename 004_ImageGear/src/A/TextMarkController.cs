/*
 * Creates and edits text marks that may carry a callout point stored relative to the box's
 * top-left. ManageCursor decides whether the mouse is on the callout and records that in PointId:
 * 0 for the callout, -1 otherwise. Resize then either drags the callout or hands the whole box to
 * the base controller.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ImageGear.ART;
using ImageGear.ART.Forms;
using ImageGear.Core;

namespace A
{
	internal class TextMarkController : BoxMarkController
	{
		public TextMarkController()
		{
		}
		public override void DrawPreview(IEnumerable<ImGearPoint> points, ImGearARTFormsPreviewData previewData)
		{
			BoxMarkController.DrawFilledRectangle(previewData.Graphics, ImGearARTFormsMarkController.E(points));
		}
		public override void Resize(ImGearARTMark mark, ImGearPoint point, ImGearARTFormsMarkControllerData markControllerData)
		{
			if (markControllerData.PointId == -1)
			{
				base.Resize(mark, point, markControllerData);
				return;
			}
			ImGearARTText text = (ImGearARTText)mark;
			// The callout is kept relative to the box, so point (250,180) on a box at (200,150)
			// gives callout (50,30).
			text.Callout.X = point.X - text.X;
			text.Callout.Y = point.Y - text.Y;
		}
		public override void ManageCursor(ImGearARTMark mark, ImGearPoint mousePoint, ImGearARTFormsMarkControllerData markControllerData)
		{
			ImGearARTText text = (ImGearARTText)mark;
			base.ManageCursor(mark, mousePoint, markControllerData);
			if (text.Callout != null)
			{
				// The callout's absolute position is the box origin plus its offset. A hand cursor
				// from UpdateCursor marks the mouse as being over it.
				ImGearARTFormsMarkController.UpdateCursor(new ImGearPoint(text.X + text.Callout.X, text.Y + text.Callout.Y), mousePoint, markControllerData);
				if (markControllerData.Cursor == Cursors.Hand)
				{
					markControllerData.PointId = 0;
				}
				else
				{
					markControllerData.PointId = -1;
				}
			}
			// The base controller runs again after PointId has been set above.
			base.ManageCursor(mark, mousePoint, markControllerData);
		}
		public override ImGearARTMark CreateMark(IEnumerable<ImGearPoint> points, ImGearARTFormsCreateMarkData createData)
		{
			ImGearPoint[] allPoints = ImGearARTFormsMarkController.E(points);
			// Builds an inclusive box from the two corners in either order, as in
			// BoxMarkController.
			ImGearRectangle rect = new ImGearRectangle(Math.Min(allPoints[0].X, allPoints[1].X), Math.Min(allPoints[0].Y, allPoints[1].Y), Math.Abs(allPoints[1].X - allPoints[0].X) + 1, Math.Abs(allPoints[1].Y - allPoints[0].Y) + 1);
			ImGearARTText text = (ImGearARTText)createData.Annotator.Templates.Text.Clone();
			text.X = rect.Left;
			text.Width = rect.Width;
			text.Y = rect.Top;
			text.Height = rect.Height;
			text.Orientation = ImGearARTFormsRectangleController.M(createData.Annotator.Page.Orientation.Value);
			return text;
		}
		public override void UpdateBounds(ImGearARTMark mark, IImGearRectangle newBounds)
		{
			ImGearARTText text = (ImGearARTText)mark;
			text.X = newBounds.Left;
			text.Y = newBounds.Top;
			text.Width = newBounds.Width;
			text.Height = newBounds.Height;
		}
	}
}
