/*
 * Creates and resizes polyline marks by cloning the annotator's polyline template, so its settings
 * carry over, and replacing its points with the drawn ones.
 */
using System.Collections.Generic;
using System.Drawing;
using ImageGear.ART;
using ImageGear.ART.Forms;
using ImageGear.Core;

namespace A
{
	internal class PolylineMarkController : ImGearARTFormsPolyController
	{
		public PolylineMarkController()
		{
		}
		public override ImGearARTMark CreateMark(IEnumerable<ImGearPoint> points, ImGearARTFormsCreateMarkData createData)
		{
			ImGearPoint[] allPoints = ImGearARTFormsMarkController.E(points);
			ImGearPoint[] pointsToCreate = ImGearARTFormsPolyController.ConvertLogicalToScreen(createData.Annotator, allPoints);
			ImGearARTPolyline polyLineTemplate = createData.Annotator.Templates.Polyline;
			ImGearARTPolyline polyline = (ImGearARTPolyline)polyLineTemplate.Clone();
			// The clone still holds the template's own points, so all of them are removed before
			// the drawn points are added in order.
			polyline.RemovePoints(0, polyline.Points.Length);
			foreach (ImGearPoint point in allPoints)
			{
				polyline.AddPoint(point);
			}
			// Closedness is judged on the screen-converted copy of the points, while the mark
			// itself keeps the unconverted ones.
			polyline.IsClosed = ImGearARTFormsPolyController.IsTemplateClosed(createData.Annotator, pointsToCreate);
			polyline.CapStyle = ((ImGearART.IsLegacyAppearanceModeEnabled) ? ImGearARTCapStyle.None : polyLineTemplate.CapStyle);
			polyline.JoinStyle = ((ImGearART.IsLegacyAppearanceModeEnabled) ? ImGearARTJoinStyle.Miter : polyLineTemplate.JoinStyle);
			// Legacy appearance mode replaces the template styling with fixed red, full opacity
			// and width 2.
			if (ImGearART.IsLegacyAppearanceModeEnabled)
			{
				polyline.Color = new ImGearRGBQuad(255, 0, 0);
				polyline.Opacity = 255;
				polyline.Width = 2;
			}
			return polyline;
		}
		public override void Resize(ImGearARTMark mark, ImGearPoint point, ImGearARTFormsMarkControllerData markControllerData)
		{
			((ImGearARTPolyline)mark).SetPoint(markControllerData.PointId, point);
		}
	}
}
