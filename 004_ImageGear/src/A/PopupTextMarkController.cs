/*
 * Creates and edits popup-text marks, which get no drag preview and can be created from any
 * points. CreateMark clones the popup-text template, lets InitializePopupText place it at the
 * first point with a default size, and then sets the orientation. Resize passes only whole-mark
 * moves (handle id -1) to the base controller. UpdateBounds shifts the anchor against any move of
 * the box.
 */
using System;
using System.Collections.Generic;
using ImageGear.ART;
using ImageGear.ART.Forms;
using ImageGear.Core;
using ImageGear.Display;

namespace A
{
	internal class PopupTextMarkController : BoxMarkController
	{
		public PopupTextMarkController()
		{
		}
		public override void Resize(ImGearARTMark mark, ImGearPoint point, ImGearARTFormsMarkControllerData markControllerData)
		{
			// Handle ids other than -1 are ignored, so single handles cannot reshape the popup.
			if (markControllerData.PointId == -1)
			{
				base.Resize(mark, point, markControllerData);
			}
		}
		public override void ManageCursor(ImGearARTMark mark, ImGearPoint mousePoint, ImGearARTFormsMarkControllerData markControllerData)
		{
			base.ManageCursor(mark, mousePoint, markControllerData);
		}
		public override bool CanCreateMark(IEnumerable<ImGearPoint> points, ImGearARTFormsCreateMarkData createData)
		{
			return true;
		}
		public override void DrawPreview(IEnumerable<ImGearPoint> points, ImGearARTFormsPreviewData previewData)
		{
		}
		public override ImGearARTMark CreateMark(IEnumerable<ImGearPoint> points, ImGearARTFormsCreateMarkData createData)
		{
			ImGearPoint[] allPoints = ImGearARTFormsMarkController.E(points);
			ImGearARTPopupText original = (ImGearARTPopupText)createData.Annotator.Templates.PopupText.Clone();
			InitializePopupText(original, points, createData);
			original.Orientation = ImGearARTFormsRectangleController.M(createData.Annotator.Page.Orientation.Value);
			return original;
		}
		public override void UpdateBounds(ImGearARTMark mark, IImGearRectangle rect)
		{
			ImGearARTPopupText popupText = mark as ImGearARTPopupText;
			// The anchor moves opposite to the box, so X+AnchorX and Y+AnchorY stay constant. For
			// example, moving the box X from 100 to 110 lowers AnchorX by 10.
			int offsetX = rect.Left - popupText.X;
			int offsetY = rect.Top - popupText.Y;
			popupText.AnchorX -= offsetX;
			popupText.AnchorY -= offsetY;
			popupText.X = rect.Left;
			popupText.Y = rect.Top;
			popupText.Width = rect.Width;
			popupText.Height = rect.Height;
		}
		private ImGearARTMark InitializePopupText(ImGearARTMark mark, IEnumerable<ImGearPoint> points, ImGearARTFormsCreateMarkData createData)
		{
			ImGearPoint[] markPoints = ImGearARTFormsMarkController.E(points);
			// If any link from the annotator to the page image is missing, the mark keeps the
			// template's position and size.
			if (createData != null && createData.Annotator != null && createData.Annotator.PageView != null && createData.Annotator.PageView.Display != null)
			{
				ImGearPageDisplay display = createData.Annotator.PageView.Display;
				if (display != null && display.Page != null && display.Page.DIB != null)
				{
					ImGearPoint[] sizePoints = new ImGearPoint[]
					{
						new ImGearPoint(0, 0),
						new ImGearPoint(150, 100)
					};
					// The default size is 150x100 image pixels, converted in place to device units
					// so that it follows the current view. Only the differences between the two
					// converted points are used.
					display.ConvertCoordinates(createData.Annotator.PageView, ImGearCoordConvModes.IMAGE_TO_DEVICE, sizePoints);
					ImGearARTPopupText popupText = mark as ImGearARTPopupText;
					if (popupText != null)
					{
						popupText.X = markPoints[0].X;
						popupText.Y = markPoints[0].Y;
						popupText.Width = Math.Abs(sizePoints[0].X - sizePoints[1].X);
						popupText.Height = Math.Abs(sizePoints[0].Y - sizePoints[1].Y);
						popupText.AnchorX = 0;
						popupText.AnchorY = 0;
					}
				}
			}
			return mark;
		}
	}
}
