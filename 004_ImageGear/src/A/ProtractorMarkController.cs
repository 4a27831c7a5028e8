/*
 * Creates and edits protractor marks defined by three points: start, head and end, taken in
 * drawing order. A preview appears once two points exist, and creation needs three. Resize maps
 * handle ids 0, 1 and 2 to start, head and end, and ignores any other id.
 */
using System.Collections.Generic;
using ImageGear.ART;
using ImageGear.ART.Forms;
using ImageGear.Core;

namespace A
{
	internal class ProtractorMarkController : ImGearARTFormsPolyController
	{
		public ProtractorMarkController()
		{
		}
		public override void Resize(ImGearARTMark mark, ImGearPoint point, ImGearARTFormsMarkControllerData markControllerData)
		{
			ImGearARTProtractor protractor = (ImGearARTProtractor)mark;
			if (markControllerData.PointId == 1)
			{
				protractor.HeadPoint = point;
				return;
			}
			if (markControllerData.PointId == 0)
			{
				protractor.StartPoint = point;
				return;
			}
			if (markControllerData.PointId == 2)
			{
				protractor.EndPoint = point;
			}
		}
		public override void DrawPreview(IEnumerable<ImGearPoint> points, ImGearARTFormsPreviewData previewData)
		{
			if (ImGearARTFormsMarkController.E(points).Length >= 2)
			{
				ImGearARTFormsPolyController.DrawPreview(previewData.Graphics, previewData.Annotator, ImGearARTFormsMarkController.E(points));
			}
		}
		public override bool CanCreateMark(IEnumerable<ImGearPoint> points, ImGearARTFormsCreateMarkData createData)
		{
			return ImGearARTFormsMarkController.E(points).Length >= 3;
		}
		public override ImGearARTMark CreateMark(IEnumerable<ImGearPoint> points, ImGearARTFormsCreateMarkData createData)
		{
			// Points beyond the third are ignored, and CanCreateMark requires at least three.
			ImGearPoint[] allPoints = ImGearARTFormsMarkController.E(points);
			ImGearARTProtractor protractorTemplate = createData.Annotator.Templates.Protractor;
			ImGearARTProtractor protractor = (ImGearARTProtractor)protractorTemplate.Clone();
			protractor.StartPoint = allPoints[0];
			protractor.HeadPoint = allPoints[1];
			protractor.EndPoint = allPoints[2];
			// In legacy appearance mode, caps and joins use fixed styles, and the color, arc
			// radius and width are overwritten after cloning the template. Otherwise the
			// template's values stand.
			protractor.CapStyle = ((ImGearART.IsLegacyAppearanceModeEnabled) ? ImGearARTCapStyle.None : protractorTemplate.CapStyle);
			protractor.JoinStyle = ((ImGearART.IsLegacyAppearanceModeEnabled) ? ImGearARTJoinStyle.Miter : protractorTemplate.JoinStyle);
			if (ImGearART.IsLegacyAppearanceModeEnabled)
			{
				protractor.Color = new ImGearRGBQuad(255, 0, 0);
				protractor.ArcRadius = 50;
				protractor.Width = 2;
			}
			return protractor;
		}
	}
}
