/*
 * Creates rectangle marks from two drag corners by cloning the annotator's rectangle template. It
 * also applies new bounds to existing marks, checking move access first.
 */
using System;
using System.Collections.Generic;
using ImageGear.ART;
using ImageGear.ART.Forms;
using ImageGear.Core;

namespace A
{
	internal class RectangleMarkController : ImGearARTFormsRectangleController
	{
		public RectangleMarkController()
		{
		}
		public override ImGearARTMark CreateMark(IEnumerable<ImGearPoint> points, ImGearARTFormsCreateMarkData createData)
		{
			ImGearPoint[] allPoints = ImGearARTFormsMarkController.E(points);
			// Two corners in either order give an inclusive box, so (5,5) and (5,5) give a 1x1 box
			// at (5,5).
			ImGearRectangle rect = new ImGearRectangle(Math.Min(allPoints[0].X, allPoints[1].X), Math.Min(allPoints[0].Y, allPoints[1].Y), Math.Abs(allPoints[1].X - allPoints[0].X) + 1, Math.Abs(allPoints[1].Y - allPoints[0].Y) + 1);
			ImGearARTRectangle rectangle = (ImGearARTRectangle)createData.Annotator.Templates.Rectangle.Clone();
			rectangle.X = rect.Left;
			rectangle.Width = rect.Width;
			rectangle.Y = rect.Top;
			rectangle.Height = rect.Height;
			return rectangle;
		}
		public override void UpdateBounds(ImGearARTMark mark, IImGearRectangle newBounds)
		{
			ImGearARTRectangle rectangle = (ImGearARTRectangle)mark;
			// If an assignment raises ImGearARTAccessDeniedException, the earlier assignments
			// stay, the rest are skipped, and the caller sees no error.
			try
			{
				// This is true when an access controller exists and refuses Move; only then are
				// negative sizes clamped to zero below.
				bool flag = mark.AccessController != null && !mark.AccessController.IsAccessAllowed(ImGearARTAccessRights.Move, mark);
				// Each property is assigned only when it changes, so unchanged values never reach
				// its setter.
				if (rectangle.X != newBounds.Left)
				{
					rectangle.X = newBounds.Left;
				}
				if (rectangle.Y != newBounds.Top)
				{
					rectangle.Y = newBounds.Top;
				}
				if (rectangle.Width != newBounds.Width)
				{
					if (flag && newBounds.Width < 0)
					{
						rectangle.Width = 0;
					}
					else
					{
						rectangle.Width = newBounds.Width;
					}
				}
				if (rectangle.Height != newBounds.Height)
				{
					if (flag && newBounds.Height < 0)
					{
						rectangle.Height = 0;
					}
					else
					{
						rectangle.Height = newBounds.Height;
					}
				}
			}
			catch (ImGearARTAccessDeniedException)
			{
			}
		}
	}
}
