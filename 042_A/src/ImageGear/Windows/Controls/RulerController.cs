/*
 * Controller for ruler marks, which are edited as two numbered end points. CreateInProgressMark
 * builds a new ruler styled like the one F.AH() returns. The ruler is sized either from the image
 * resolution or, on an absolute-aspect page, from millimetre aspect values. While drawing,
 * DrawInProgressMark keeps the first two points on the ruler. Once a third unique point appears,
 * it swaps the ruler for a protractor that becomes the only mark in F.FH().
 */
using System.Collections.Generic;
using ImageGear.ART;
using ImageGear.Core;
using A;

namespace ImageGear.Windows.Controls
{
    internal class RulerController : ImGearAnnotatorPolyController
    {
        public RulerController()
            : base()
        {

        }

        public override void Resize(ImGearARTMark mark, ImGearPoint point, ImGearAnnotatorMarkControllerData markControllerData)
        {
            ImGearARTRuler ruler = mark as ImGearARTRuler;
            // PointId 0 moves the start point and 1 the end point; any other id leaves the ruler
            // unchanged.
            if (markControllerData.PointId == 0)
            {
                ruler.StartPoint = point;
            }

            if (markControllerData.PointId == 1)
            {
                ruler.EndPoint = point;
            }
        }

        public override IImGearMarkEditorWindow GetPropertiesWindow()
        {
            return new YIE();
        }

        public override ImGearARTMark CreateInProgressMark(ImGearAnnotatorCreateMarkData createMarkData)
        {
            ImGearResolution resolution = new ImGearResolution();

            // Resolution is copied from F.MF's image when F.MF is set; otherwise it stays a
            // default ImGearResolution.
            if (F.MF != null)
            {
                resolution = new ImGearResolution(F.MF.DIB.ImageResolution.XNumerator, F.MF.DIB.ImageResolution.XDenominator, F.MF.DIB.ImageResolution.YNumerator, F.MF.DIB.ImageResolution.YDenominator, F.MF.DIB.ImageResolution.Units);
            }

            // Zero numerators on both axes leave no usable resolution, so 300 per inch on both
            // axes is used instead.
            if (resolution.XNumerator == 0 && resolution.YNumerator == 0)
            {
                resolution.XNumerator = 300;
                resolution.YNumerator = 300;
                resolution.XDenominator = resolution.YDenominator = 1;
                resolution.Units = ImGearResolutionUnits.INCH;
            }

            // Non-absolute units are turned into inches. Y is fixed at 300000000/1000000 = 300,
            // and X is scaled by the image's X-to-Y ratio. A 1/1 by 1/1 resolution therefore
            // becomes 300 by 300 per inch, and a 2/1 by 1/1 resolution becomes 600 by 300.
            if (resolution.Units == ImGearResolutionUnits.NO_ABS)
            {
                const int Core_ImGear24BitPixel = 3;

                resolution.XNumerator = (int)(Core_ImGear24BitPixel * 100000000 * ((double)resolution.XNumerator / (double)resolution.XDenominator) / ((double)resolution.YNumerator / (double)resolution.YDenominator));
                resolution.XDenominator = 1000000;
                resolution.YNumerator = 300000000;
                resolution.YDenominator = 1000000;
                resolution.Units = ImGearResolutionUnits.INCH;
            }

            // The ruler from F.AH() supplies the points, colour and all styling copied below.
            ImGearARTRuler oldruler = F.AH();
            ImGearARTRuler newruler = null;

            // On an absolute-aspect page the new ruler takes millimetre aspect values on both
            // axes, and the resolution computed above is not used. Otherwise the resolution goes
            // into the constructor.
            if (F.NF != null && F.NF.ARTPage != null && F.NF.ARTPage is ImGearARTPage && ((ImGearARTPage)F.NF.ARTPage).AspectKind == ImGearARTAspectKind.Absolute)
            {
                newruler = new ImGearARTRuler(oldruler.StartPoint, oldruler.EndPoint, oldruler.Color);
                newruler.AspectNumeratorX = ImGearARTMeasurementUnit.Millimeter.AspectNumerator;
                newruler.AspectDenominatorX = ImGearARTMeasurementUnit.Millimeter.AspectDenominator;
                newruler.AspectNumeratorY = ImGearARTMeasurementUnit.Millimeter.AspectNumerator;
                newruler.AspectDenominatorY = ImGearARTMeasurementUnit.Millimeter.AspectDenominator;
            }
            else
            {
                newruler = new ImGearARTRuler(oldruler.StartPoint, oldruler.EndPoint, oldruler.Color, resolution);
            }

            // The remaining styling is copied from the same ruler so that the drawn mark matches
            // it.
            newruler.EndLineLength = oldruler.EndLineLength;
            newruler.FontDisablePPM = oldruler.FontDisablePPM;
            newruler.FontName = oldruler.FontName;
            newruler.FontSize = oldruler.FontSize;
            newruler.FontStyleART = oldruler.FontStyleART;
            newruler.Opacity = oldruler.Opacity;
            newruler.Precision = oldruler.Precision;
            newruler.StartLineLength = oldruler.StartLineLength;
            newruler.Style = oldruler.Style;
            newruler.UserData = oldruler.UserData;
            newruler.Visible = oldruler.Visible;
            newruler.Width = oldruler.Width;
            return newruler;
        }

        public override ImGearARTMark DrawInProgressMark(ImGearARTMark mark, IEnumerable<ImGearPoint> points, ImGearARTPresentationState presentationState, ImGearAnnotatorCreateMarkData createMarkData)
        {
            ImGearPoint[] ptPoints = GetUniqPoints(points);

            // A third unique point turns the ruler into a protractor built from the first two
            // points, with the second point repeated as the third. All marks in F.FH() are removed
            // before the protractor is added in image coordinates. It is then read back by id, so
            // the returned mark is the stored one.
            if (ptPoints.Length > 2)
            {
                mark = new ImGearARTProtractor(new ImGearPoint(ptPoints[0].X, ptPoints[0].Y), new ImGearPoint(ptPoints[1].X, ptPoints[1].Y), new ImGearPoint(ptPoints[1].X, ptPoints[1].Y), ((ImGearARTRuler)mark).Color);
                F.FH().RemoveMarks();
                int id = F.FH().AddMark(mark, ImGearARTCoordinatesType.IMAGE_COORD);
                mark = F.FH().MarkGet(id);
            }
            else
            {
                ((ImGearARTRuler)mark).StartPoint = new ImGearPoint(ptPoints[0].X, ptPoints[0].Y);
                ((ImGearARTRuler)mark).EndPoint = new ImGearPoint(ptPoints[1].X, ptPoints[1].Y);
            }

            return mark;
        }

        /// <summary>
        /// Creation is never refused here, whatever points were collected.
        /// </summary>
        public override bool CanCreateMark(IEnumerable<ImGearPoint> points, ImGearAnnotatorCreateMarkData createMarkData)
        {
            return true;
        }
    }
}
