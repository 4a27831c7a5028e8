/*
 * Builds and resizes text stamp marks. It follows the same corner-to-rectangle and template-clone
 * path as the other box controllers, and also stamps the current date and time as the mark's text.
 */
using System;
using System.Collections.Generic;
using ImageGear.ART;
using ImageGear.ART.Forms;
using ImageGear.Core;
using ImageGear.Windows.Forms;

namespace A { class TextStampMarkController : BoxMarkController {
  public override ImGearARTMark CreateMark(IEnumerable<ImGearPoint> points, ImGearARTFormsCreateMarkData createData) {
		ImGearPoint[] corners = ImGearARTFormsMarkController.E(points);
		// The top-left corner is the smaller of each coordinate, and each size is the span plus
		// one. For corners (0,0) and (9,4) this gives width 10 and height 5.
		ImGearRectangle bounds = new ImGearRectangle(Math.Min(corners[0].X, corners[1].X), Math.Min(corners[0].Y, corners[1].Y), Math.Abs(corners[1].X - corners[0].X) + 1, Math.Abs(corners[1].Y - corners[0].Y) + 1);
		ImGearARTTextStamp mark = ((ImGearARTTextStamp)((ImGearARTMark)createData.Annotator.Templates.Stamp).Clone());
		mark.X = bounds.Left;
		mark.Width = bounds.Width;
		mark.Y = bounds.Top;
		mark.Height = bounds.Height;
		// Uses local time in the current culture's format, set once at creation; resizing leaves
		// it unchanged.
		mark.Text = System.DateTime.Now.ToString();
		if(ImGearART.IsLegacyAppearanceModeEnabled) {
			mark.TextColor = new ImGearRGBQuad(255, 0, 0);
		}
		return mark;
  }
  public override void UpdateBounds(ImGearARTMark mark, IImGearRectangle newBounds) {
		// The cast throws if the mark is not a text stamp.
		ImGearARTTextStamp stamp = ((ImGearARTTextStamp)(mark));
		stamp.X = newBounds.Left;
		stamp.Y = newBounds.Top;
		stamp.Width = newBounds.Width;
		stamp.Height = newBounds.Height;
  }
}}
