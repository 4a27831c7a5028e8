/*
 * Defines the curve and ellipse mark controllers that AnnotatorBase registers under their mark
 * type names. While a curve is being drawn, its controller either appends the newest point or
 * moves the mark's last two points to follow the drag. It allows creation only on a double-click
 * with at least three points. The ellipse controller sizes the mark from the two drag corners and
 * swaps edges so that width and height are not negative after a bounds update. Both return a new
 * YIE as the properties window.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

using ImageGear.ART;
using ImageGear.Core;
using A;

namespace ImageGear.Windows.Controls
{
    internal class AnnotatorCurveMarkController : ImGearAnnotatorPolyController
    {
        //Override Methods
        public override void Resize(ImGearARTMark mark, ImGearPoint point, ImGearAnnotatorMarkControllerData markControllerData)
        {
            ImGearARTCurve tempCurve = mark as ImGearARTCurve;
            // Only the point chosen by markControllerData.PointId moves; all other points keep
            // their positions.
            tempCurve.SetPoint(markControllerData.PointId, point);                        
        }

        public override IImGearMarkEditorWindow GetPropertiesWindow()
        {
            return new YIE();
        }

        public override ImGearARTMark CreateInProgressMark(ImGearAnnotatorCreateMarkData createMarkData)
        {
            return ImGearARTMarkCreator.CreateMarkCurve();
        }
       
        public override ImGearARTMark DrawInProgressMark(ImGearARTMark mark, IEnumerable<ImGearPoint> points, ImGearARTPresentationState presentationState, ImGearAnnotatorCreateMarkData createMarkData)
        {
            //Scale Points
            ImGearPoint[] scaledPoints = ImGearAnnotatorMarkController.CopyPoints(points);


            // When the drag has more points than the mark, the newest one is appended. Otherwise
            // the mark's last two points are overwritten with the drag's last two, so the tail
            // follows the cursor. For example, a mark with 3 points and a drag with 4 gains a
            // fourth point, and the next call with 4 and 4 updates points 2 and 3.
            if (((ImGearARTCurve)mark).SelectionPoints.Count < scaledPoints.Length)
            {
                ImGearPoint[] point = new ImGearPoint[1];
                point[0] = new ImGearPoint(scaledPoints[scaledPoints.Length - 1].X, scaledPoints[scaledPoints.Length - 1].Y);
                ((ImGearARTCurve)mark).AddPoint(point[0]);
            }
            else
            {
                ((ImGearARTCurve)mark).SetPoint(((ImGearARTCurve)mark).SelectionPoints.Count - 2, new ImGearPoint(scaledPoints[scaledPoints.Length - 2].X, scaledPoints[scaledPoints.Length - 2].Y));
                ((ImGearARTCurve)mark).SetPoint(((ImGearARTCurve)mark).SelectionPoints.Count - 1, new ImGearPoint(scaledPoints[scaledPoints.Length - 1].X, scaledPoints[scaledPoints.Length - 1].Y));
            }

            return mark;
        }

        public override bool CanCreateMark(IEnumerable<ImGearPoint> points, ImGearAnnotatorCreateMarkData createMarkData)
        {
            //Scale Points
            ImGearPoint[] scaledPoints = ImGearAnnotatorMarkController.CopyPoints(points);

            // Any other input keeps the curve in progress.
            if (createMarkData.IsDoubleClick && scaledPoints.Length >= 3)
            {
                return true;
            }

            return false;
        }

       
    }

    internal class AnnotatorEllipseMarkController : ImGearAnnotatorRectangleController
    {
        public override void UpdateBounds(ImGearARTMark mark, IImGearRectangle rect)
        {
            ImGearARTEllipse tempEllipse = mark as ImGearARTEllipse;
            tempEllipse.X = rect.Left;
            tempEllipse.Y = rect.Top;
            tempEllipse.Width = rect.Width;
            tempEllipse.Height = rect.Height;

            checkUpEllipseDimensions(tempEllipse);
        }

        /// <summary>
        /// Swaps Left and Right when the width is negative, and Top and Bottom when the height is
        /// negative, then writes the corrected rectangle back. For example, Left 50 and Right 10
        /// become Left 10 and Right 50.
        /// </summary>
        private void checkUpEllipseDimensions(ImGearARTMark markEllipse)
        {
            ImGearRectangle tempRect = markEllipse.Bounds;
            if (tempRect.Width < 0)
            {
                int swap = tempRect.Right;
                tempRect.Right = tempRect.Left;
                tempRect.Left = swap;
            }
            if (tempRect.Height < 0)
            {
                int swap = tempRect.Top;
                tempRect.Top = tempRect.Bottom;
                tempRect.Bottom = swap;
            }

            ImGearARTEllipse tempEllipse = (ImGearARTEllipse)markEllipse;
            tempEllipse.X = tempRect.Left;
            tempEllipse.Y = tempRect.Top;
            tempEllipse.Width = tempRect.Width;
            tempEllipse.Height = tempRect.Height;
        }

        public override IImGearMarkEditorWindow GetPropertiesWindow()
        {
            return new YIE();
        }

        public override ImGearARTMark CreateInProgressMark(ImGearAnnotatorCreateMarkData createMarkData)
        {
            return ImGearARTMarkCreator.CreateMarkEllipse();
        }

        /// <summary>
        /// Same corner arithmetic as the selection rectangle: Min gives the origin and Abs plus one
        /// gives the size. At least two points are required.
        /// </summary>
        public override ImGearARTMark DrawInProgressMark(ImGearARTMark mark, IEnumerable<ImGearPoint> points, ImGearARTPresentationState presentationState, ImGearAnnotatorCreateMarkData createMarkData)
        {
            //Scale Points
            ImGearPoint[] scaledPoints = ImGearAnnotatorMarkController.CopyPoints(points);

            ((ImGearARTEllipse)mark).X = Math.Min(scaledPoints[0].X, scaledPoints[1].X);
            ((ImGearARTEllipse)mark).Y = Math.Min(scaledPoints[0].Y, scaledPoints[1].Y);
            ((ImGearARTEllipse)mark).Width = Math.Abs(scaledPoints[1].X - scaledPoints[0].X) + 1;
            ((ImGearARTEllipse)mark).Height = Math.Abs(scaledPoints[1].Y - scaledPoints[0].Y) + 1;
            return mark;
        }
    }
}
