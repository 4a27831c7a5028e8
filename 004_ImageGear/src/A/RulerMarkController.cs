/*
 * Creates and resizes two-point ruler marks, building on LineMarkController. Resize moves the
 * start point for handle 0 and the end point for handle 1, and ignores other ids. CreateMark
 * derives a DPI resolution from the page image and chooses millimetre aspect on static-aspect ART
 * pages, or that resolution otherwise. It then copies display settings from the ruler template and
 * applies the legacy overrides.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using ImageGear.ART;
using ImageGear.ART.Forms;
using ImageGear.Core;

namespace A
{
	internal class RulerMarkController : LineMarkController
	{
		public RulerMarkController()
		{
		}
		public override void Resize(ImGearARTMark mark, ImGearPoint point, ImGearARTFormsMarkControllerData markControllerData)
		{
			ImGearARTRuler ruler = (ImGearARTRuler)mark;
			if (markControllerData.PointId == 0)
			{
				ruler.StartPoint = point;
			}
			if (markControllerData.PointId == 1)
			{
				ruler.EndPoint = point;
			}
		}
		public override ImGearARTMark CreateMark(IEnumerable<ImGearPoint> points, ImGearARTFormsCreateMarkData createData)
		{
			ImGearPoint[] allPoints = ImGearARTFormsMarkController.E(points);
			new ImGearRGBQuad(255, 255, 0);
			ImGearResolution resolution;
			resolution = default(ImGearResolution);
			if (createData.Annotator.PageView.Page != null)
			{
				resolution = new ImGearResolution(createData.Annotator.PageView.Page.DIB.ImageResolution.XNumerator, createData.Annotator.PageView.Page.DIB.ImageResolution.XDenominator, createData.Annotator.PageView.Page.DIB.ImageResolution.YNumerator, createData.Annotator.PageView.Page.DIB.ImageResolution.YDenominator, createData.Annotator.PageView.Page.DIB.ImageResolution.Units);
			}
			// When both numerators are zero, as when no page is loaded, each axis falls back to
			// 300/1 DPI.
			if (resolution.XNumerator == 0 && resolution.YNumerator == 0)
			{
				resolution.XNumerator = 300;
				resolution.YNumerator = 300;
				resolution.XDenominator = (resolution.YDenominator = 1);
				resolution.Units = ImGearResolutionUnits.DPI;
			}
			// For non-absolute units, Y becomes 300 DPI and X becomes 300 times the X/Y ratio. For
			// example, 3/2 by 1/1 gives XNumerator 450000000 over 1000000, which is 450 DPI.
			if (resolution.Units == ImGearResolutionUnits.NO_ABS)
			{
				resolution.XNumerator = (int)(3E+08 * ((double)resolution.XNumerator / (double)resolution.XDenominator) / ((double)resolution.YNumerator / (double)resolution.YDenominator));
				resolution.XDenominator = 1000000;
				resolution.YNumerator = 300000000;
				resolution.YDenominator = 1000000;
				resolution.Units = ImGearResolutionUnits.DPI;
			}
			ImGearARTRuler rulerTemplate = createData.Annotator.Templates.Ruler;
			ImGearARTRuler ruler = null;
			// On a static-aspect ART page, the ruler gets millimetre aspect units and ignores the
			// resolution worked out above. In both branches only the first two points are used, as
			// start and end.
			if (createData.Annotator.PageView.Display != null && createData.Annotator.PageView.Display.ARTPage != null && createData.Annotator.PageView.Display.ARTPage is ImGearARTPage && ((ImGearARTPage)createData.Annotator.PageView.Display.ARTPage).AspectKind == ImGearARTAspectKind.Static)
			{
				ruler = new ImGearARTRuler(allPoints[0], allPoints[1], rulerTemplate.Color)
				{
					AspectNumeratorX = ImGearARTMeasurementUnit.Millimeter.AspectNumerator,
					AspectDenominatorX = ImGearARTMeasurementUnit.Millimeter.AspectDenominator,
					AspectNumeratorY = ImGearARTMeasurementUnit.Millimeter.AspectNumerator,
					AspectDenominatorY = ImGearARTMeasurementUnit.Millimeter.AspectDenominator
				};
			}
			else
			{
				ruler = new ImGearARTRuler(allPoints[0], allPoints[1], rulerTemplate.Color, resolution);
			}
			// These are copied after construction, so the template values override the
			// constructor's.
			ruler.EndLineLength = rulerTemplate.EndLineLength;
			ruler.FontDisablePPM = rulerTemplate.FontDisablePPM;
			ruler.FontName = rulerTemplate.FontName;
			ruler.FontSize = rulerTemplate.FontSize;
			ruler.FontStyleART = rulerTemplate.FontStyleART;
			ruler.Opacity = rulerTemplate.Opacity;
			ruler.Precision = rulerTemplate.Precision;
			ruler.StartLineLength = rulerTemplate.StartLineLength;
			ruler.Style = rulerTemplate.Style;
			ruler.Visible = rulerTemplate.Visible;
			ruler.Width = rulerTemplate.Width;
			ruler.CapStyle = ((ImGearART.IsLegacyAppearanceModeEnabled) ? ImGearARTCapStyle.None : rulerTemplate.CapStyle);
			// The legacy overrides come after the template copies so that red, width 2 and font
			// size 6 replace the template's color, width and font size.
			if (ImGearART.IsLegacyAppearanceModeEnabled)
			{
				ruler.Color = new ImGearRGBQuad(255, 0, 0);
				ruler.Width = 2;
				ruler.FontSize = 6f;
			}
			return ruler;
		}
	}
}
