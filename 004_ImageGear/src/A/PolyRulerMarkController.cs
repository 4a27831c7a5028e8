/*
 * Creates and edits poly-ruler marks. Resize moves the one vertex chosen by the handle id, and
 * DrawPreview joins the points gathered so far with straight lines. CreateMark builds the finished
 * mark: it works out a DPI resolution from the page image, falling back to 300 DPI. It then picks
 * fixed millimetre aspect or that resolution, depending on the ART page, and finally copies the
 * display settings from the annotator's poly-ruler template.
 */
using System.Collections.Generic;
using System.Drawing;
using ImageGear.ART;
using ImageGear.ART.Forms;
using ImageGear.Core;

namespace A
{
	internal class PolyRulerMarkController : ImGearARTFormsPolyController
	{
		public PolyRulerMarkController()
		{
		}
		public override void Resize(ImGearARTMark mark, ImGearPoint point, ImGearARTFormsMarkControllerData markControllerData)
		{
			((ImGearARTPolyRuler)mark).SetPoint(markControllerData.PointId, point);
		}
		public override void DrawPreview(IEnumerable<ImGearPoint> points, ImGearARTFormsPreviewData previewData)
		{
			Pen pen = new Pen(ImGearARTFormsMarkController.D);
			ImGearPoint[] allPoints = ImGearARTFormsMarkController.E(points);
			// GDI+ takes System.Drawing.Point, so each vertex is copied across in order.
			Point[] drawPoints = new Point[allPoints.Length];
			int i = 0;
			foreach (ImGearPoint point in allPoints)
			{
				drawPoints[i++] = new Point(point.X, point.Y);
			}
			previewData.Graphics.DrawLines(pen, drawPoints);
		}
		public override ImGearARTMark CreateMark(IEnumerable<ImGearPoint> points, ImGearARTFormsCreateMarkData createData)
		{
			ImGearPoint[] allPoints = ImGearARTFormsMarkController.E(points);
			new ImGearRGBQuad(255, 255, 0);
			ImGearResolution resolution;
			resolution = default(ImGearResolution);
			// With no page, the resolution stays at its default with zero numerators, so it falls
			// into the 300 DPI fallback below.
			if (createData.Annotator.PageView.Page != null)
			{
				resolution = new ImGearResolution(createData.Annotator.PageView.Page.DIB.ImageResolution.XNumerator, createData.Annotator.PageView.Page.DIB.ImageResolution.XDenominator, createData.Annotator.PageView.Page.DIB.ImageResolution.YNumerator, createData.Annotator.PageView.Page.DIB.ImageResolution.YDenominator, createData.Annotator.PageView.Page.DIB.ImageResolution.Units);
			}
			if (resolution.XNumerator == 0 && resolution.YNumerator == 0)
			{
				resolution.XNumerator = 300;
				resolution.YNumerator = 300;
				resolution.XDenominator = (resolution.YDenominator = 1);
				resolution.Units = ImGearResolutionUnits.DPI;
			}
			// A resolution without absolute units only gives the pixel aspect, so Y is pinned to
			// 300 DPI and X is scaled by the X/Y ratio. For 2/1 by 1/1, XNumerator becomes
			// 600000000 over 1000000, which is 600 DPI against 300. The int cast holds only for
			// ratios up to about 7.15.
			if (resolution.Units == ImGearResolutionUnits.NO_ABS)
			{
				resolution.XNumerator = (int)(3E+08 * ((double)resolution.XNumerator / (double)resolution.XDenominator) / ((double)resolution.YNumerator / (double)resolution.YDenominator));
				resolution.XDenominator = 1000000;
				resolution.YNumerator = 300000000;
				resolution.YDenominator = 1000000;
				resolution.Units = ImGearResolutionUnits.DPI;
			}
			ImGearARTPolyRuler polyRulerTemplate = createData.Annotator.Templates.PolyRuler;
			ImGearARTPolyRuler polyRuler = null;
			// On a static-aspect ART page, the ruler measures in millimetre aspect units and the
			// resolution worked out above is not used.
			if (createData.Annotator.PageView.Display != null && createData.Annotator.PageView.Display.ARTPage != null && createData.Annotator.PageView.Display.ARTPage is ImGearARTPage && ((ImGearARTPage)createData.Annotator.PageView.Display.ARTPage).AspectKind == ImGearARTAspectKind.Static)
			{
				polyRuler = new ImGearARTPolyRuler(allPoints, polyRulerTemplate.Color)
				{
					AspectNumeratorX = ImGearARTMeasurementUnit.Millimeter.AspectNumerator,
					AspectDenominatorX = ImGearARTMeasurementUnit.Millimeter.AspectDenominator,
					AspectNumeratorY = ImGearARTMeasurementUnit.Millimeter.AspectNumerator,
					AspectDenominatorY = ImGearARTMeasurementUnit.Millimeter.AspectDenominator
				};
			}
			else
			{
				polyRuler = new ImGearARTPolyRuler(allPoints, polyRulerTemplate.Color, resolution);
			}
			// These copies run after construction, so the template's values win over any the
			// constructor set.
			polyRuler.EndLineLength = polyRulerTemplate.EndLineLength;
			polyRuler.FontDisablePPM = polyRulerTemplate.FontDisablePPM;
			polyRuler.FontName = polyRulerTemplate.FontName;
			polyRuler.FontSize = polyRulerTemplate.FontSize;
			polyRuler.FontStyleART = polyRulerTemplate.FontStyleART;
			polyRuler.Opacity = polyRulerTemplate.Opacity;
			polyRuler.Precision = polyRulerTemplate.Precision;
			polyRuler.StartLineLength = polyRulerTemplate.StartLineLength;
			polyRuler.Style = polyRulerTemplate.Style;
			polyRuler.Visible = polyRulerTemplate.Visible;
			polyRuler.Width = polyRulerTemplate.Width;
			return polyRuler;
		}
	}
}
