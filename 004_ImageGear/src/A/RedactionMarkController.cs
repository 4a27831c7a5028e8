/*
 * Creates redaction marks from two drag corners by cloning the annotator's redaction template. It
 * copies new bounds onto existing marks without any access check or clamping.
 */
using System;
using System.Collections.Generic;
using ImageGear.ART;
using ImageGear.ART.Forms;
using ImageGear.Core;

namespace A
{
	internal class RedactionMarkController : ImGearARTFormsRectangleController
	{
		public RedactionMarkController()
		{
		}
		public override ImGearARTMark CreateMark(IEnumerable<ImGearPoint> points, ImGearARTFormsCreateMarkData createData)
		{
			ImGearPoint[] allPoints = ImGearARTFormsMarkController.E(points);
			// Min and Abs plus 1 make the box include both corners in either drag direction.
			ImGearRectangle rect = new ImGearRectangle(Math.Min(allPoints[0].X, allPoints[1].X), Math.Min(allPoints[0].Y, allPoints[1].Y), Math.Abs(allPoints[1].X - allPoints[0].X) + 1, Math.Abs(allPoints[1].Y - allPoints[0].Y) + 1);
			ImGearARTRedaction redaction = (ImGearARTRedaction)createData.Annotator.Templates.Redaction.Clone();
			redaction.X = rect.Left;
			redaction.Width = rect.Width;
			redaction.Y = rect.Top;
			redaction.Height = rect.Height;
			// Legacy appearance mode forces a black fill over the template's fill color.
			if (ImGearART.IsLegacyAppearanceModeEnabled)
			{
				redaction.FillColor = new ImGearRGBQuad(0, 0, 0);
			}
			return redaction;
		}
		public override void UpdateBounds(ImGearARTMark mark, IImGearRectangle newBounds)
		{
			ImGearARTRedaction redaction = (ImGearARTRedaction)mark;
			redaction.X = newBounds.Left;
			redaction.Y = newBounds.Top;
			redaction.Width = newBounds.Width;
			redaction.Height = newBounds.Height;
		}
	}
}
