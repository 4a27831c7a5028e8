/*
 * Controllers for point, polygon, polyline, polyruler and popup text marks, each built on the
 * library's poly or rectangle controller. CreateInProgressMark supplies the starting mark and
 * DrawInProgressMark brings it in line with the growing array of collected points, from which it
 * reads only the last one or two. CanCreateMark decides whether the collected points may finish
 * the mark, and CreateMark is overridden only where the final geometry needs setting. Resize moves
 * one vertex, or, for popup text, one side, when the user drags a handle. Every controller returns
 * a new YIE instance as its properties window.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using ImageGear.ART;
using ImageGear.Windows.Controls;
using ImageGear.Display;
using ImageGear.Core;

namespace A {

    /// <summary>
    /// This is the <see cref="ImGearAnnotatorMarkController"/> class used to create and manage
    /// <see cref="T:ImGearARTPoint">point</see> marks.
    /// </summary>
    internal class PointController : ImGearAnnotatorPolyController {
        #region constructors

        public PointController() { }

        #endregion constructors

        #region fields

        #endregion fields

        #region overrides
        /// <summary>
        /// A point mark has one position, so PointId is ignored and the dragged location simply
        /// becomes the mark's X and Y.
        /// </summary>
        public override void Resize(ImGearARTMark mark, ImGearPoint point, ImGearAnnotatorMarkControllerData markControllerData) {
            ImGearARTPoint markAsPoint = mark as ImGearARTPoint;

            markAsPoint.X = point.X;
            markAsPoint.Y = point.Y;
        }

        public override IImGearMarkEditorWindow GetPropertiesWindow() {
            return new YIE();
        }

        public override ImGearARTMark CreateInProgressMark(ImGearAnnotatorCreateMarkData createMarkData) {
            return F.WG();
        }

        public override ImGearARTMark DrawInProgressMark(
            ImGearARTMark mark, IEnumerable<ImGearPoint> points, ImGearARTPresentationState presentationState,
            ImGearAnnotatorCreateMarkData createMarkData) {
            // The point mark follows the most recent collected point, so with points (5,5) and
            // (12,8) it sits at (12,8); at least one point must be present.
            ImGearPoint[] ppts = CopyPoints(points);
            ImGearARTPoint newPoint = mark as ImGearARTPoint;
            newPoint.X = ppts[ppts.Length - 1].X;
            newPoint.Y = ppts[ppts.Length - 1].Y;

            return mark;
        }

        public override bool CanCreateMark(IEnumerable<ImGearPoint> points, ImGearAnnotatorCreateMarkData createMarkData) {
            // Any set of points may finish a point mark, so a single click is enough.
            return true;
        }

        public override ImGearARTMark CreateMark(
            ImGearARTMark mark, IEnumerable<ImGearPoint> points, ImGearAnnotatorCreateMarkData createMarkData) {
            // Same rule as DrawInProgressMark: the finished point takes the last collected point.
            ImGearPoint[] ppts = CopyPoints(points);
            ImGearARTPoint point = mark as ImGearARTPoint;
            point.X = ppts[ppts.Length - 1].X;
            point.Y = ppts[ppts.Length - 1].Y;
            return mark;
        }
        #endregion overrides
    }

    /// <summary>
    /// This is the <see cref="ImGearAnnotatorMarkController"/> class used to create and manage
    /// <see cref="T:ImGearARTPolygon">polygon</see> marks.
    /// </summary>
    internal class PolygonController : ImGearAnnotatorPolyController
    {
        #region constructors

        public PolygonController() { }

        #endregion constructors

        #region fields

        #endregion fields

        #region overrides
        /// <summary>
        /// PointId names the vertex under the dragged handle; only that vertex moves and the others
        /// stay put.
        /// </summary>
        public override void Resize(ImGearARTMark mark, ImGearPoint point, ImGearAnnotatorMarkControllerData markControllerData) {
            (mark as ImGearARTPolygon).SetPoint(markControllerData.PointId, point);
        }

        public override IImGearMarkEditorWindow GetPropertiesWindow() {
            return new YIE();
        }

        public override ImGearARTMark CreateInProgressMark(ImGearAnnotatorCreateMarkData createMarkData) {
            return F.TG();
        }

        public override ImGearARTMark DrawInProgressMark(
            ImGearARTMark mark, IEnumerable<ImGearPoint> points, ImGearARTPresentationState presentationState,
            ImGearAnnotatorCreateMarkData createMarkData) {
            ImGearPoint[] ppts = CopyPoints(points);
            ImGearARTPolygon markAsPolygon = mark as ImGearARTPolygon;

            // The mark is behind the collected points, so the newest one is appended; with 4
            // collected points and 3 vertices, vertex 3 is added.
            if (markAsPolygon.SelectionPoints.Count < ppts.Length) {
                ImGearPoint[] newLinePoints = new ImGearPoint[1];

                newLinePoints[0] = new ImGearPoint(ppts[ppts.Length - 1].X, ppts[ppts.Length - 1].Y);
                markAsPolygon.AddPoint(newLinePoints[0]);
            } else {
                // Counts match, so the mark's last two vertices are overwritten by the last two
                // collected points; with 4 of each, vertices 2 and 3 are rewritten. This branch
                // needs at least two points on both sides.
                markAsPolygon.SetPoint(markAsPolygon.SelectionPoints.Count - 2,
                    new ImGearPoint(ppts[ppts.Length - 2].X, ppts[ppts.Length - 2].Y));
                markAsPolygon.SetPoint(markAsPolygon.SelectionPoints.Count - 1,
                    new ImGearPoint(ppts[ppts.Length - 1].X, ppts[ppts.Length - 1].Y));
            }

            return mark;
        }

        public override bool CanCreateMark(IEnumerable<ImGearPoint> points, ImGearAnnotatorCreateMarkData createMarkData) {
            ImGearPoint[] ppts = CopyPoints(points);
            // Finishing needs both a double click and at least three collected points; a double
            // click after only two points returns false.
            if ((!createMarkData.IsDoubleClick) || (ppts.Length < 3)) {
                return false;
            }
            return true;
        }
        #endregion overrides
    }

    /// <summary>
    /// This is the <see cref="ImGearAnnotatorMarkController"/> class used to create and manage
    /// <see cref="T:ImGearARTPolyline">polyline</see> marks.
    /// </summary>
    internal class PolylineController : ImGearAnnotatorPolyController
    {
        #region constructors

        public PolylineController() { }

        #endregion constructors

        #region fields

        #endregion fields

        #region overrides
        public override void Resize(ImGearARTMark mark, ImGearPoint point, ImGearAnnotatorMarkControllerData markControllerData) {
            (mark as ImGearARTPolyline).SetPoint(markControllerData.PointId, point);
        }

        public override IImGearMarkEditorWindow GetPropertiesWindow() {
            return new YIE();
        }

        public override ImGearARTMark CreateInProgressMark(ImGearAnnotatorCreateMarkData createMarkData) {
            return F.UG();
        }

        public override ImGearARTMark DrawInProgressMark(
            ImGearARTMark mark, IEnumerable<ImGearPoint> points, ImGearARTPresentationState presentationState,
            ImGearAnnotatorCreateMarkData createMarkData) {
            ImGearPoint[] ppts = CopyPoints(points);
            ImGearARTPolyline polyline = mark as ImGearARTPolyline;
            ReadOnlyCollection<ImGearPoint> markPoints = (polyline as ImGearARTSelection).SelectionPoints;

            // Same append-or-overwrite rule as the polygon controller, keeping the mark's vertices
            // in step with the collected points.
            if (markPoints.Count < ppts.Length) {
                ImGearPoint[] newLinePoints = new ImGearPoint[1];

                // Add last mouse point
                newLinePoints[0] = new ImGearPoint(ppts[ppts.Length - 1].X, ppts[ppts.Length - 1].Y);
                (polyline as ImGearARTPolyline).AddPoint(newLinePoints[0]);
            } else {
                // Replace second to last point with mouse point
                (polyline as ImGearARTPolyline).SetPoint(markPoints.Count - 2,
                    new ImGearPoint(ppts[ppts.Length - 2].X, ppts[ppts.Length - 2].Y));

                // Replace last point with mouse point
                (polyline as ImGearARTPolyline).SetPoint(markPoints.Count - 1,
                    new ImGearPoint(ppts[ppts.Length - 1].X, ppts[ppts.Length - 1].Y));
            }

            // Take IsClosed state from the template mark
            (polyline as ImGearARTPolyline).IsClosed = F.UG().IsClosed;
            // Auto-closing is tried only when F.HG() is true and more than three points exist. The
            // distance from the last point back to the first is compared with F.JG(): first (0,0)
            // and last (3,4) give 5, so the line closes when F.JG() returns 5 or more.
            if (F.HG()) {
                if (ppts.Length > 3) {
                    double dX = ppts[ppts.Length - 1].X - ppts[0].X;
                    double dY = ppts[ppts.Length - 1].Y - ppts[0].Y;
                    if (Math.Sqrt((dX * dX) + (dY * dY)) <= F.JG()) {
                        // Update IsClosed state
                        (polyline as ImGearARTPolyline).IsClosed = true;
                    }
                }
            }
            return mark;
        }

        public override bool CanCreateMark(IEnumerable<ImGearPoint> points, ImGearAnnotatorCreateMarkData createMarkData) {
            ImGearPoint[] ppts = CopyPoints(points);
            // Same finishing rule as polygons: a double click with at least three points.
            if ((!createMarkData.IsDoubleClick) || (ppts.Length < 3)) {
                return false;
            }
            return true;
        }
        #endregion overrides
    }

    /// <summary>
    /// This is the <see cref="ImGearAnnotatorMarkController"/> class used to create and manage
    /// <see cref="T:ImGearARTPolyRuler">polyruler</see> marks.
    /// </summary>
    internal class PolyRulerController : ImGearAnnotatorPolyController
    {
        #region constructors

        public PolyRulerController() { }

        #endregion constructors

        #region fields

        #endregion fields

        #region overrides
        /// <summary>
        /// Only the vertex named by PointId is moved.
        /// </summary>
        public override void Resize(ImGearARTMark mark, ImGearPoint point, ImGearAnnotatorMarkControllerData markControllerData) {
            (mark as ImGearARTPolyRuler).SetPoint(markControllerData.PointId, point);
        }

        public override IImGearMarkEditorWindow GetPropertiesWindow() {
            return new YIE();
        }

        public override ImGearARTMark CreateInProgressMark(ImGearAnnotatorCreateMarkData createMarkData) {
            // Builds the resolution the ruler measures with. It starts from the image resolution
            // of F.MF when that is set, and otherwise from a default ImGearResolution.
            ImGearResolution dImageResolution = new ImGearResolution();

            // Determine image resolution
            if (F.MF != null) {
                dImageResolution = new ImGearResolution(
                    F.MF.DIB.ImageResolution.XNumerator,
                    F.MF.DIB.ImageResolution.XDenominator,
                    F.MF.DIB.ImageResolution.YNumerator,
                    F.MF.DIB.ImageResolution.YDenominator,
                    F.MF.DIB.ImageResolution.Units);
            }

            // Resolution is not supplied
            if (dImageResolution.XNumerator == 0) {
                // Only when both numerators are zero is the resolution forced to 300 dots per
                // inch; a resolution missing just one of them is left as it is.
                if (dImageResolution.YNumerator == 0) {
                    // Force resolution to dots per inch
                    dImageResolution.XNumerator = (int)300;
                    dImageResolution.YNumerator = (int)300;
                    dImageResolution.XDenominator = dImageResolution.YDenominator = 1;
                    dImageResolution.Units = ImGearResolutionUnits.Inches;
                }
            }

            // Convert for aspect ratio support
            if (dImageResolution.Units == ImGearResolutionUnits.NO_ABS) {
                // For resolutions without absolute units, Y becomes 300 per inch and X is scaled
                // by the X to Y ratio. With X 2/1 and Y 1/1, XNumerator is 600000000 over 1000000,
                // so 600 against 300 in Y.
                dImageResolution.XNumerator =
                    (int)(((double)30 * (double)10 * (double)1000000) *
                          ((double)dImageResolution.XNumerator / (double)dImageResolution.XDenominator) /
                          ((double)dImageResolution.YNumerator / (double)dImageResolution.YDenominator));
                dImageResolution.XDenominator = 1000000;
                dImageResolution.YNumerator = ((int)30 * (int)10 * 1000000);
                dImageResolution.YDenominator = 1000000;
                dImageResolution.Units = ImGearResolutionUnits.Inches;
            }
            // The ruler's starting points and properties come from the mark F.VG() returns; its
            // points are copied into an array for the constructor.
            ImGearARTPolyRuler props = F.VG();
            ReadOnlyCollection<ImGearPoint> pptsEnumeration = props.SelectionPoints;
            ImGearPoint[] ppts = new ImGearPoint[pptsEnumeration.Count];
            pptsEnumeration.CopyTo(ppts, 0);

            ImGearARTPolyRuler measure = null;

            // Create new polyruler from the template mark
            if (F.NF != null) {
                if (F.NF.ARTPage != null) {
                    if (F.NF.ARTPage is ImGearARTPage) {
                        // On a page with absolute aspect the ruler measures in millimeters, and
                        // the image resolution computed above is not used.
                        if ((F.NF.ARTPage as ImGearARTPage).AspectKind ==
                            ImGearARTAspectKind.Absolute) {
                            // Units are in millimeters
                            measure = new ImGearARTPolyRuler(ppts, props.Color);
                            measure.AspectNumeratorX = ImGearARTMeasurementUnit.Millimeter.AspectNumerator;
                            measure.AspectDenominatorX =
                                ImGearARTMeasurementUnit.Millimeter.AspectDenominator;
                            measure.AspectNumeratorY = ImGearARTMeasurementUnit.Millimeter.AspectNumerator;
                            measure.AspectDenominatorY =
                                ImGearARTMeasurementUnit.Millimeter.AspectDenominator;

                        }
                    }
                }
            }

            // Every other case, including a null F.NF or page, builds the ruler from the derived
            // image resolution.
            if (measure == null) {
                measure = new ImGearARTPolyRuler(ppts, props.Color, dImageResolution);
            }

            // Points and color were passed to the constructor; the remaining appearance and
            // measurement settings are copied here one by one.
            measure.EndLineLength = props.EndLineLength;
            measure.FontDisablePPM = props.FontDisablePPM;
            measure.FontName = props.FontName;
            measure.FontSize = props.FontSize;
            measure.FontStyleART = props.FontStyleART;
            measure.Opacity = props.Opacity;
            measure.Precision = props.Precision;
            measure.StartLineLength = props.StartLineLength;
            measure.Style = props.Style;
            measure.UserData = props.UserData;
            measure.Visible = props.Visible;
            measure.Width = props.Width;

            return measure;
        }

        public override ImGearARTMark DrawInProgressMark(
            ImGearARTMark mark, IEnumerable<ImGearPoint> points, ImGearARTPresentationState presentationState,
            ImGearAnnotatorCreateMarkData createMarkData) {
            ImGearPoint[] ppts = CopyPoints(points);
            ReadOnlyCollection<ImGearPoint> markPoints = (mark as ImGearARTSelection).SelectionPoints;

            // Append-or-overwrite as for polygons: a new vertex while the mark has fewer points
            // than collected, otherwise the last two are rewritten.
            if (markPoints.Count < ppts.Length) {
                ImGearPoint[] newLinePoints = new ImGearPoint[1];

                // Add last mouse point
                newLinePoints[0] = new ImGearPoint(ppts[ppts.Length - 1].X, ppts[ppts.Length - 1].Y);
                (mark as ImGearARTPolyRuler).AddPoint(newLinePoints[0]);
            } else {
                // Replace second to last point with mouse point
                (mark as ImGearARTPolyRuler).SetPoint(markPoints.Count - 2,
                    new ImGearPoint(ppts[ppts.Length - 2].X, ppts[ppts.Length - 2].Y));

                // Replace last point with mouse point
                (mark as ImGearARTPolyRuler).SetPoint(markPoints.Count - 1,
                    new ImGearPoint(ppts[ppts.Length - 1].X, ppts[ppts.Length - 1].Y));
            }

            return mark;
        }

        public override bool CanCreateMark(IEnumerable<ImGearPoint> points, ImGearAnnotatorCreateMarkData createMarkData) {
            ImGearPoint[] ppts = CopyPoints(points);
            // A polyruler finishes on a double click with at least three points.
            if ((!createMarkData.IsDoubleClick) || (ppts.Length < 3)) {
                return false;
            }
            return true;
        }
        #endregion overrides
    }
    /// <summary>
    /// This is the <see cref="ImGearAnnotatorMarkController"/> class used to create and manage
    /// <see cref="T:ImGearARTPopupText">popup text</see> marks.
    /// </summary>
    internal class PopupTextController:ImGearAnnotatorRectangleController {

        #region overrides

        /// <summary>
        /// The anchor is shifted opposite to the box's move: with X at 100 and rect.Left at 110 the
        /// offset is 10, so AnchorX drops by 10 while X becomes 110.
        /// </summary>
        public override void UpdateBounds(ImGearARTMark mark, IImGearRectangle rect) {
            ImGearARTPopupText artMark = mark as ImGearARTPopupText;
            int dAnchorOffsetX = (rect.Left - artMark.X);
            int dAnchorOffsetY = (rect.Top - artMark.Y);

            artMark.AnchorX -= dAnchorOffsetX;
            artMark.AnchorY -= dAnchorOffsetY;
            artMark.X = rect.Left;
            artMark.Y = rect.Top;
            artMark.Width = rect.Width;
            artMark.Height = rect.Height;

            // The incoming rectangle may be inverted after a drag past the opposite side, so it is
            // normalized after the copy.
            NormalizeRectangle(artMark);
        }

        void NormalizeRectangle(ImGearARTMark mark) {
            // Normalize the width
            ImGearRectangle bounds = mark.Bounds;
            // An inverted rectangle has its edges swapped, so Left 50 with Right 20 becomes Left
            // 20 with Right 50, and X and Width are then rewritten from it.
            if (bounds.Width < 0) {
                int dRight = bounds.Right;
                bounds.Right = bounds.Left;
                bounds.Left = dRight;
            }

            // Normalize the height
            if (bounds.Height < 0) {
                int dTop = bounds.Top;
                bounds.Top = bounds.Bottom;
                bounds.Bottom = dTop;
            }

            // Unlike the as casts elsewhere, this cast throws for a mark that is not popup text.
            ImGearARTPopupText popupText = (ImGearARTPopupText)mark;
            popupText.X = bounds.Left;
            popupText.Y = bounds.Top;
            popupText.Width = bounds.Width;
            popupText.Height = bounds.Height;
        }

        /// <summary>
        /// This method handles resize events when annotator is in resizing mark mode.
        /// </summary>
        public override void Resize(ImGearARTMark mark, ImGearPoint point, ImGearAnnotatorMarkControllerData markControllerData) {
            // We only need to adjust when one of the sides of rectangle is selected, not corners, therefore we look for -1 here
            if (markControllerData.PointId == -1) {
                // The base ResizeRectangle computes the new rectangle from the dragged point, and
                // UpdateBounds applies it with the same anchor shift and normalization as any
                // other bounds change.
                ImGearRectangle origRect = mark.Bounds;
                ImGearRectangle newRect = ResizeRectangle(point, origRect, markControllerData);

                UpdateBounds(mark, newRect);
            }
        }

        public override IImGearMarkEditorWindow GetPropertiesWindow() {
            return new YIE();
        }

        /// <summary>
        /// This method handles mouse move events when annotator is in select mark mode.  
        /// It checks if current position has a marker hit to change the cursor to the appropriate
        /// resize mode.
        /// </summary>
        public override void ManageCursor(ImGearARTMark mark, ImGearDoublePoint mousePoint,
                                        ImGearAnnotatorMarkControllerData markControllerData) {
            // No popup-specific cursor handling is added; the base controller's behavior is used
            // unchanged.
            base.ManageCursor(mark, mousePoint, markControllerData);
        }

        public override ImGearARTMark CreateInProgressMark(ImGearAnnotatorCreateMarkData createMarkData) {
            return F.CH();
        }

        public override ImGearARTMark DrawInProgressMark(
            ImGearARTMark mark, IEnumerable<ImGearPoint> points, ImGearARTPresentationState presentationState,
            ImGearAnnotatorCreateMarkData createMarkData) {

            // Drawing and CreateMark share this helper, so the mark in progress and the finished
            // mark get the same geometry.
            return UpdateRectangleMarkData(mark, points, createMarkData);
        }

        public override ImGearARTMark CreateMark(
            ImGearARTMark mark, IEnumerable<ImGearPoint> points, ImGearAnnotatorCreateMarkData createMarkData) {
            return UpdateRectangleMarkData(mark, points, createMarkData);
        }

        public override bool CanCreateMark(IEnumerable<ImGearPoint> points, ImGearAnnotatorCreateMarkData createMarkData) {
            return true;
        }

        /// <summary>
        /// Update bounds
        /// </summary>
        /// <param name="mark">The marker that should be updated</param>
        /// <param name="points">The points that will be used to create the bounds</param>
        /// <param name="createMarkData">A structure that contains all the most generic information needed for
        /// <see cref="ImGearAnnotator"/> based mark creation.</param>
        /// <returns>The updated marker</returns>
        ImGearARTMark UpdateRectangleMarkData(ImGearARTMark mark,
                                IEnumerable<ImGearPoint> points,
                                ImGearAnnotatorCreateMarkData createMarkData) {
            ImGearPoint[] ppts = CopyPoints(points);

            // Convert points to proper range
            if (PageDisplay != null) {
                if (PageDisplay.Page != null) {
                    if (PageDisplay.Page.DIB != null) {
                        // A fixed 150 by 100 box in image coordinates is converted to device
                        // coordinates to size the popup; if the conversion doubles the scale, the
                        // popup gets width 300 and height 200.
                        ImGearPoint[] nppts = new ImGearPoint[2];
                        nppts[0] = new ImGearPoint(0, 0);
                        nppts[1] = new ImGearPoint(150, 100);  // Size of PopupText

                        PageDisplay.ConvertCoordinates(
                            F, ImGearCoordConvModes.IMAGE_TO_DEVICE, nppts);

                        ImGearARTPopupText popupText = mark as ImGearARTPopupText;
                        if (popupText != null) {
                            // Set origin values
                            popupText.X = ppts[0].X;
                            popupText.Y = ppts[0].Y;
                            popupText.Width = Math.Abs(nppts[0].X - nppts[1].X);
                            popupText.Height = Math.Abs(nppts[0].Y - nppts[1].Y);

                            // Set anchor values
                            popupText.AnchorX = 0;
                            popupText.AnchorY = 0;
                        }
                    }
                }
            }
            // When the display, its page or the page's DIB is null, or the mark is not popup text,
            // the mark comes back unchanged.
            return mark;
        }
        #endregion overrides
    }
}
