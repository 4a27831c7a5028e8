/*
 * Drives the creation of one annotation mark from pointer input. Track is called as the pointer
 * moves to show a preview, CanCreateMark can ask the mark controller whether the points are
 * acceptable, and Finish turns the points into a mark on the page and then calls Abort to end the
 * preview. The preview takes one of two forms, chosen once in the constructor: WPF shapes drawn by
 * MarkCreationGraphics, or an in-progress mark that is kept in the collection returned by
 * viewer.J.FH() and reshaped by the mark controller. View points are converted to image
 * coordinates by the base class and passed through the shared InteractionLimiter. A successful
 * Finish raises MarkCreated with the mark as it is stored on the page.
 */
using ImageGear.ART;
using ImageGear.Core;
using ImageGear.Display;
using ImageGear.Formats;
using ImageGear.Windows.Controls;
using Microsoft.Win32;
using System;
using System.IO;
using System.Windows;

namespace A
{
    /// <summary>
    /// Controller of annotation marks creation.
    /// </summary>
    internal class CreateMarkOperation : AnnotationOperation
    {
        #region Constants

        /// <summary>
        /// Fill transparency.
        /// </summary>
        private const int FillTransparency = 127;

        /// <summary>
        /// Line width.
        /// </summary>
        private const int LineWidth = 1;

        /// <summary>
        /// Annotation font name.
        /// </summary>
        private const string FontName = "Arial";

        /// <summary>
        /// Size of annotation font.
        /// </summary>
        private const float FontSize = 11.25f;

        /// <summary>
        /// Style of annotation font.
        /// </summary>
        private const ImGearARTFontStyles FontStyle = ImGearARTFontStyles.Regular;
        #endregion

        #region Class data

        /// <summary>
        /// Object controlling the drawing of annotation creating graphic.
        /// </summary>
        private MarkCreationGraphics graphics;

        /// <summary>
        /// Annotation mark type to create.
        /// </summary>
        private ImGearARTMarkType markType;

        private MarkCreationHelper creationHelper;

        /// <summary>
        /// Annotation mark to create.
        /// </summary>
        private ImGearARTMark mark;

        /// <summary>
        /// Data for the annotation mark creation.
        /// </summary>
        private ImGearAnnotatorCreateMarkData createMarkData;

        /// <summary>
        /// Controller to get annotation mark creation data.
        /// </summary>
        private ImGearAnnotatorMarkController markController;
        #endregion

        #region Constructor

        /// <summary>
        /// Chooses the preview mode once. When viewer.J.DG() is true and the type is not CUSTOM, a
        /// MarkCreationGraphics is built, and J.BG(), J.CG(), J.HG() and J.JG() become its color,
        /// transparency, drawClosed and maxDistance. Otherwise, if J.FH() exists, an in-progress
        /// mark from the controller is placed there. If neither applies, both graphics and mark
        /// stay null, and Track does nothing beyond its checks.
        /// </summary>
        public CreateMarkOperation(AnnotationToolManager viewer, ImGearARTPage page, ImGearARTMarkType markType, ImGearPoint startPoint, ImGearAnnotatorMarkController markController)
            : base(viewer, page)
        {
            this.markController = markController;
            this.markType = markType;

            // The double-click flag starts as false. Track, CanCreateMark and Finish later
            // overwrite the flag on this same object before their controller calls.
            this.createMarkData = new ImGearAnnotatorCreateMarkData(false);

            if (this.viewer.J.DG() && markType != ImGearARTMarkType.CUSTOM)
            {
                this.graphics = new MarkCreationGraphics(markType, this.viewer.J.BG(), this.viewer.J.CG(), this.viewer.J.HG(), this.viewer.J.JG());
            }
            else if (null != this.viewer.J.FH())
            {
                // Clears the marks already in J.FH(), so the in-progress mark added below is the
                // only one there.
                this.viewer.J.FH().RemoveMarks();

                // The controller builds the in-progress mark from the shared createMarkData, whose
                // double-click flag is still false at this point.
                this.mark = markController.CreateInProgressMark(this.createMarkData);
                int markIndex = this.viewer.J.FH().AddMark(this.mark, ImGearARTCoordinatesType.IMAGE_COORD);
                // Re-reads the mark by the index AddMark returned, so this.mark is whatever J.FH()
                // holds at that index.
                this.mark = this.viewer.J.FH().MarkGet(markIndex);
            }

            this.creationHelper = new MarkCreationHelper();
        }

        /// <summary>
        /// Event that indicates the annotation mark is created.
        /// </summary>
        internal event MarkCreatedEventHandler MarkCreated;
        #endregion

        #region Properties

        /// <summary>
        /// Gets a type of annotation mark to create.
        /// </summary>
        public ImGearARTMarkType MarkType
        {
            get
            {
                return this.markType;
            }
        }

        /// <summary>
        /// Gets an indication whether the mark being created consists of multiple points.
        /// </summary>
        public bool IsMultiPoint
        {
            get
            {
                // Polygon, Polyline, Curve and PolyRuler are the four types reported as
                // multi-point. Every other type gives false.
                return (this.markType == ImGearARTMarkType.Polygon) ||
                       (this.markType == ImGearARTMarkType.Polyline) ||
                       (this.markType == ImGearARTMarkType.Curve) ||
                       (this.markType == ImGearARTMarkType.PolyRuler);
            }
        }

        /// <summary>
        /// Gets an indication whether a freehand mark is created.
        /// </summary>
        public bool IsFreehand
        {
            get
            {
                return this.markType == ImGearARTMarkType.Freehand;
            }
        }

        /// <summary>
        /// Gets an indication whether a protractor is created.
        /// </summary>
        public bool IsProtractor
        {
            get
            {
                return this.markType == ImGearARTMarkType.Protractor;
            }
        }

        /// <summary>
        /// Gets an indication whether an image mark is created.
        /// </summary>
        public bool IsImage
        {
            get
            {
                return this.markType == ImGearARTMarkType.Image;
            }
        }
        #endregion

        #region AnnotationOperation Methods

        /// <summary>
        /// Draws the mark being created while the pointer moves.
        /// </summary>
        /// <param name="points">View points that the annotation mark should be created from.</param>
        /// <param name="doubleClick">Defines whether moving was finished with double click.</param>
        public override void Track(ImGearPoint[] points, bool doubleClick)
        {
            // A preview needs at least two points. With fewer, the preview is left unchanged.
            if (points.Length < 2)
            {
                return;
            }

            ImGearPoint[] imagePoints = this.ConvertToImagePoints(points);
            // Only the first point, converted to image coordinates, is tested. If it lies outside
            // the image, the whole movement is ignored.
            if (this.InteractionLimiter.IsOutsideImage(imagePoints[0]))
            {
                return;
            }

            // The clipped view points feed only the WPF preview. The in-progress mark path below
            // works from a fresh, unclipped conversion of the original points.
            ImGearPoint[] limitedPoints = this.InteractionLimiter.ClipWindowPoints(points);

            // In graphics mode the preview is redrawn from the clipped points, and the method
            // returns without touching any mark.
            if (null != this.graphics)
            {
                this.graphics.Draw(this.viewer.J, limitedPoints);
                return;
            }

            if ((null == this.viewer.J) || (null == this.viewer.J.FH()))
            {
                return;
            }

            if (null == this.mark)
            {
                return;
            }

            ImGearPoint[] markPoints = this.ConvertToImagePoints(points);

            ImGearARTMarkType previousType = this.mark.Type;
            // The constructor always creates createMarkData, so normally only the double-click
            // flag is updated here.
            if (null == this.createMarkData)
            {
                this.createMarkData = new ImGearAnnotatorCreateMarkData(doubleClick);
            }
            else
            {
                this.createMarkData.IsDoubleClick = doubleClick;
            }
            // The returned mark replaces this.mark. Its type is compared with the type recorded
            // before the call.
            this.mark = this.markController.DrawInProgressMark(this.mark, markPoints, null, this.createMarkData);

            // If the type changed, J.FH() is cleared and the new mark is added and re-read by
            // index. This keeps the object held by J.FH() and this.mark in step.
            if (previousType != this.mark.Type)
            {
                this.viewer.J.FH().RemoveMarks();
                int markIndex = this.viewer.J.FH().AddMark(this.mark, ImGearARTCoordinatesType.IMAGE_COORD);
                this.mark = this.viewer.J.FH().MarkGet(markIndex);
            }

            // J.GH receives false only when J.DH is the Image type, and true otherwise.
            bool notImage = !(this.viewer.J.DH == ImGearARTMarkType.Image);
            this.viewer.J.GH(notImage);
        }

        /// <summary>
        /// Gets if it is possible to create annotation.
        /// </summary>
        /// <param name="points">View points that the annotation mark should be created from.</param>
        /// <param name="doubleClick">Defines whether moving was finished with double click.</param>
        /// <returns><b>true</b>, if the annotation mark can be created.</returns>
        public bool CanCreateMark(ImGearPoint[] points, bool doubleClick)
        {
            // The flag is set only for this query and reset to false afterwards, so the shared
            // object keeps the state the constructor gave it. The points go to the controller as
            // given, without conversion to image coordinates.
            this.createMarkData.IsDoubleClick = doubleClick;
            bool canCreate = this.markController.CanCreateMark(points, this.createMarkData);
            this.createMarkData.IsDoubleClick = false;

            return canCreate;
        }

        /// <summary>
        /// Completes the creation of annotation mark.
        /// </summary>
        /// <param name="points">View points that the annotation mark should be created from.</param>
        /// <param name="doubleClick">Defines whether moving was finished with double click.</param>
        public override void Finish(ImGearPoint[] points, bool doubleClick)
        {
            // If the first point is outside the image, the method returns at once, before Abort.
            // In that case the preview is left in place.
            ImGearPoint[] imagePoints = this.ConvertToImagePoints(points);
            if (this.InteractionLimiter.IsOutsideImage(imagePoints[0]))
            {
                return;
            }

            // Point and PIN_UP_TEXT marks can be created from a click with no movement. Any other
            // type needs HasNoMoves to find at least one point that differs from the one before
            // it. If none of these holds, control falls through to Abort and no mark is created.
            if ((ImGearARTMarkType.Point == this.markType) ||
                (ImGearARTMarkType.PIN_UP_TEXT == this.markType) ||
                (!this.HasNoMoves(points)))
            {
                // Clip is given the image-coordinate copy, and that copy is used for every later
                // step.
                this.InteractionLimiter.Clip(imagePoints);

                // In graphics mode no mark exists yet, so one is built here by CreateMark with its
                // fixed colors. A type that CreateMark does not handle gives null, which skips
                // creation.
                if (null != this.graphics)
                {
                    this.mark = this.CreateMark(imagePoints);
                }

                if (null != this.mark)
                {
                    // Takes the mark out of J.FH() before the controller finishes it and it is
                    // added to the page.
                    this.viewer.J.FH().MarkRemove(this.mark);

                    this.createMarkData.IsDoubleClick = doubleClick;
                    // The controller receives the mark with this final event's double-click flag.
                    // The mark it returns is the one used from here on.
                    this.mark = this.markController.CreateMark(this.mark, imagePoints, this.createMarkData);

                    ImGearMarkCreatingEventArgs creatingArgs = new ImGearMarkCreatingEventArgs(this.mark);
                    // The creating arguments are passed by reference. A handler can set Cancel to
                    // drop the mark, and the Mark read back from the arguments is the one that
                    // gets added.
                    this.viewer.J.JF(ref creatingArgs);
                    if (!creatingArgs.Cancel)
                    {
                        try
                        {
                            this.mark = creatingArgs.Mark;

                            // Adding in image coordinates and re-reading by index makes this.mark
                            // the object held by the page. That object is the one MarkCreated
                            // reports.
                            int markIndex = this.page.AddMark(this.mark, ImGearARTCoordinatesType.IMAGE_COORD);
                            this.mark = this.page.MarkGet(markIndex);

                            // viewer.P is called with the ART page only when J, J.NF and
                            // J.NF.ARTPage are all present.
                            if ((null != this.viewer.J) && (null != this.viewer.J.NF))
                            {
                                if (null != this.viewer.J.NF.ARTPage)
                                {
                                    this.viewer.P((this.viewer.J.NF.ARTPage as ImGearARTPage), this.mark, true);
                                }
                            }

                            switch (this.markType)
                            {
                                case ImGearARTMarkType.Image:

                                    ImGearARTImage imageMark = this.mark as ImGearARTImage;
                                    // An image mark that already has a page, for example one set
                                    // from J.GG() in CreateMark, skips the file prompt.
                                    if (null == imageMark.Page)
                                    {
                                        OpenFileDialog openFileDialog = new OpenFileDialog();

                                        // The filter string comes from YJE.B(1), and FilterIndex 1
                                        // preselects its first entry.
                                        openFileDialog.Filter = YJE.B(1);
                                        openFileDialog.FilterIndex = 1;

                                        bool? dialogResult = openFileDialog.ShowDialog();
                                        if (dialogResult.HasValue && dialogResult.Value)
                                        {
                                            // Answering Yes loads page index 0 of the chosen file
                                            // into the mark. Any other answer only records the
                                            // file name. The message texts come from YJE.B.
                                            if (MessageBox.Show(
                                                YJE.B(40), YJE.B(113), MessageBoxButton.YesNo) ==
                                                MessageBoxResult.Yes)
                                            {
                                                using (Stream stream = openFileDialog.OpenFile())
                                                {
                                                    try
                                                    {
                                                        // Load exceptions are swallowed, and a null page is
                                                        // not assigned, so the image mark can stay without a
                                                        // page.
                                                        ImGearPage imagePage = ImGearFileFormats.LoadPage(stream, 0);
                                                        if (imagePage != null)
                                                        {
                                                            imageMark.Page = imagePage;
                                                        }
                                                    }
                                                    catch (Exception)
                                                    {
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                imageMark.FileName = openFileDialog.FileName;
                                            }
                                        }
                                    }
                                    break;
                            }

                            // Reached only when the event was not cancelled and no
                            // ImGearARTAccessDeniedException was thrown above. That exception
                            // skips the rest of this block, including this notification, and is
                            // not rethrown.
                            this.MarkCreated(this, new MarkCreatedEventArgs(this.mark));
                        }
                        catch (ImGearARTAccessDeniedException)
                        {
                        }

                    }
                }
            }

            // Runs on every path that passed the outside-image check, whether or not a mark was
            // created, so the preview cleanup always happens there.
            this.Abort();
        }
        #endregion

        #region Methods

        /// <summary>
        /// Returns an indication whether the last mark moving has no moves.
        /// </summary>
        /// <param name="points">Moved points.</param>
        /// <returns><B>true</B> if the last mark moving has no moves.</returns>
        private bool HasNoMoves(ImGearPoint[] points)
        {
            // Zero or one point counts as no movement. Otherwise the first pair of consecutive
            // points that differ returns false. For example, (5,5),(5,5) gives true, while
            // (5,5),(6,5) gives false.
            if (points.Length > 1)
            {
                for (int i = 1; i < points.Length; i++)
                {
                    if ((points[i].X != points[i - 1].X) || (points[i].Y != points[i - 1].Y))
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Creates a new annotation mark object.
        /// </summary>
        /// <param name="points">Annotation mark points.</param>
        /// <returns>Annotation mark.</returns>
        private ImGearARTMark CreateMark(ImGearPoint[] points)
        {
            ImGearARTMark newMark = null;
            // The bounds span the first two points inclusively, in either order: (10,20) and
            // (4,25) give left 4, top 20, width 7 and height 6. This is computed for every type,
            // so at least two points must be passed.
            ImGearRectangle bounds = new ImGearRectangle(
                System.Math.Min(points[0].X, points[1].X),
                System.Math.Min(points[0].Y, points[1].Y),
                System.Math.Abs(points[1].X - points[0].X) + 1,
                System.Math.Abs(points[1].Y - points[0].Y) + 1);

            // Each type gets fixed colors plus the shared LineWidth and FillTransparency
            // constants. A type with no case, such as CUSTOM or PIN_UP_TEXT, leaves newMark null.
            switch (this.markType)
            {
                case ImGearARTMarkType.Text:

                    ImGearRGBQuad textBorderColor = new ImGearRGBQuad(0, 0, 0);
                    ImGearRGBQuad textBackColor = new ImGearRGBQuad(255, 255, 0);
                    ImGearRGBQuad textColor = new ImGearRGBQuad(0, 0, 0);
                    // The text mark starts with empty text. Its font name comes from YJE.B(132),
                    // and its size and style come from the FontSize and FontStyle constants.
                    newMark = new ImGearARTText(bounds, "", textColor, ImGearARTTextType.DIRECT_TEXT, -1, textBackColor,
                        new ImGearARTBorder(textBorderColor, LineWidth, ImGearARTPenStyle.SOLID), false, FillTransparency, YJE.B(132), FontSize, FontStyle, null, null);
                    break;

                case ImGearARTMarkType.Ellipse:

                    ImGearRGBQuad ellipseFillColor = new ImGearRGBQuad(255, 255, 0);
                    ImGearRGBQuad ellipseBorderColor = new ImGearRGBQuad(0, 0, 0);
                    newMark = new ImGearARTEllipse(bounds, ellipseFillColor, ellipseBorderColor, ImGearARTPenStyle.SOLID, LineWidth, FillTransparency);
                    break;

                case ImGearARTMarkType.Rectangle:

                    ImGearRGBQuad rectangleFillColor = new ImGearRGBQuad(255, 0, 0);
                    ImGearRGBQuad rectangleBorderColor = new ImGearRGBQuad(0, 0, 0);
                    newMark = new ImGearARTRectangle(
                        bounds, rectangleFillColor, rectangleBorderColor, ImGearARTPenStyle.SOLID, LineWidth, FillTransparency);
                    break;

                case ImGearARTMarkType.Line:

                    ImGearRGBQuad lineColor = new ImGearRGBQuad(255, 0, 255);
                    // A line uses the first two points directly, not the bounds.
                    newMark = new ImGearARTLine(points[0], points[1], lineColor, ImGearARTPenStyle.SOLID, LineWidth, FillTransparency);
                    break;

                case ImGearARTMarkType.Polyline:

                    ImGearRGBQuad polylineColor = new ImGearRGBQuad(0, 255, 0);
                    // Polyline and Freehand both become an ImGearARTPolyline, closed or open
                    // according to IsClosed. They differ only in color.
                    newMark = new ImGearARTPolyline(points, polylineColor, ImGearARTPenStyle.SOLID, LineWidth, FillTransparency, this.IsClosed(points));
                    break;

                case ImGearARTMarkType.Freehand:

                    ImGearRGBQuad freehandColor = new ImGearRGBQuad(0, 255, 255);
                    newMark = new ImGearARTPolyline(points, freehandColor, ImGearARTPenStyle.SOLID, LineWidth, FillTransparency, this.IsClosed(points));
                    break;

                case ImGearARTMarkType.Polygon:

                    ImGearRGBQuad polygonFillColor = new ImGearRGBQuad(0, 0, 255);
                    ImGearRGBQuad polygonBorderColor = new ImGearRGBQuad(0, 0, 0);
                    newMark = new ImGearARTPolygon(points, polygonFillColor, polygonBorderColor, ImGearARTPenStyle.SOLID, LineWidth, FillTransparency);
                    break;

                case ImGearARTMarkType.Ruler:

                    ImGearRGBQuad rulerColor = new ImGearRGBQuad(255, 255, 0);
                    ImGearResolution rulerResolution = new ImGearResolution();

                    // The resolution starts as a default value. It is replaced by a copy of the
                    // DIB resolution of J.MF when J.MF is present.
                    if (null != this.viewer.J.MF)
                    {
                        rulerResolution = new ImGearResolution(
                            this.viewer.J.MF.DIB.ImageResolution.XNumerator,
                            this.viewer.J.MF.DIB.ImageResolution.XDenominator,
                            this.viewer.J.MF.DIB.ImageResolution.YNumerator,
                            this.viewer.J.MF.DIB.ImageResolution.YDenominator,
                            this.viewer.J.MF.DIB.ImageResolution.Units);
                    }

                    // When both numerators are zero, the fallback is 300 per inch on each axis. If
                    // only one numerator is zero, the values are kept as they are.
                    if (0 == rulerResolution.XNumerator && 0 == rulerResolution.YNumerator)
                    {
                        rulerResolution.XNumerator = 300;
                        rulerResolution.YNumerator = 300;
                        rulerResolution.XDenominator = rulerResolution.YDenominator = 1;
                        rulerResolution.Units = ImGearResolutionUnits.INCHES;
                    }
                    // A resolution without absolute units is turned into inches. Y becomes
                    // 300000000/1000000, which is 300 per inch, and X becomes 300 times the X-to-Y
                    // ratio, so the aspect is kept. For example, X 2/1 and Y 1/1 give XNumerator
                    // 600000000, which is 600 per inch.
                    if (ImGearResolutionUnits.NO_ABS == rulerResolution.Units)
                    {
                        rulerResolution.XNumerator = (int)((3 * 10000.0 * 10000.0) * (((double)rulerResolution.XNumerator / (double)rulerResolution.XDenominator) / ((double)rulerResolution.YNumerator / (double)rulerResolution.YDenominator)));
                        rulerResolution.XDenominator = 1000000;
                        rulerResolution.YNumerator = 300000000;
                        rulerResolution.YDenominator = 1000000;
                        rulerResolution.Units = ImGearResolutionUnits.INCHES;
                    }

                    newMark = new ImGearARTRuler(points[0], points[1], rulerColor, rulerResolution);
                    break;

                case ImGearARTMarkType.PolyRuler:

                    ImGearRGBQuad polyRulerColor = new ImGearRGBQuad(255, 255, 0);
                    // Uses the same resolution source, zero fallback and unit conversion as the
                    // Ruler case, but passes all points to the poly ruler.
                    ImGearResolution polyRulerResolution = new ImGearResolution();

                    if (null != this.viewer.J.MF)
                    {
                        polyRulerResolution = new ImGearResolution(
                            this.viewer.J.MF.DIB.ImageResolution.XNumerator,
                            this.viewer.J.MF.DIB.ImageResolution.XDenominator,
                            this.viewer.J.MF.DIB.ImageResolution.YNumerator,
                            this.viewer.J.MF.DIB.ImageResolution.YDenominator,
                            this.viewer.J.MF.DIB.ImageResolution.Units);
                    }

                    if (0 == polyRulerResolution.XNumerator &&
                        0 == polyRulerResolution.YNumerator)
                    {
                        polyRulerResolution.XNumerator = 300;
                        polyRulerResolution.YNumerator = 300;
                        polyRulerResolution.XDenominator = polyRulerResolution.YDenominator = 1;
                        polyRulerResolution.Units = ImGearResolutionUnits.INCHES;
                    }
                    if (ImGearResolutionUnits.NO_ABS == polyRulerResolution.Units)
                    {
                        polyRulerResolution.XNumerator = (int)((3 * 10000.0 * 10000.0) * (((double)polyRulerResolution.XNumerator / (double)polyRulerResolution.XDenominator) / ((double)polyRulerResolution.YNumerator / (double)polyRulerResolution.YDenominator)));
                        polyRulerResolution.XDenominator = 1000000;
                        polyRulerResolution.YNumerator = 300000000;
                        polyRulerResolution.YDenominator = 1000000;
                        polyRulerResolution.Units = ImGearResolutionUnits.INCHES;
                    }

                    newMark = new ImGearARTPolyRuler(points, polyRulerColor, polyRulerResolution);

                    break;

                case ImGearARTMarkType.Curve:

                    // The 0.6 passed here matches the value MarkCreationGraphics.DrawCurve passes
                    // to CubicSpline.CreateSplinePath for the preview.
                    ImGearRGBQuad curveColor = new ImGearRGBQuad(255, 255, 255);
                    newMark = new ImGearARTCurve(points, curveColor, ImGearARTPenStyle.SOLID, LineWidth, 0.6f, FillTransparency);
                    break;

                case ImGearARTMarkType.Protractor:
                    ImGearRGBQuad protractorColor = new ImGearRGBQuad(255, 0, 0);
                    // Three or more points make a protractor from the first three. With only two,
                    // a line in the protractor color is created instead.
                    if (points.Length > 2)
                    {
                        newMark = new ImGearARTProtractor(points[0], points[1], points[2], protractorColor);
                    }
                    else
                    {
                        newMark = new ImGearARTLine(points[0], points[1], protractorColor);
                    }

                    break;

                case ImGearARTMarkType.Point:

                    ImGearRGBQuad pointColor = new ImGearRGBQuad(128, 0, 0);
                    // Only the last point is used, so earlier points from the movement are
                    // ignored.
                    newMark = new ImGearARTPoint(points[points.Length - 1], pointColor, LineWidth, FillTransparency);
                    break;

                case ImGearARTMarkType.Image:

                    ImGearARTImage imageMark = new ImGearARTImage(bounds);
                    // The image mark takes its page from J.GG() when that is not null. Otherwise
                    // Finish later offers a file dialog.
                    if (null != this.viewer.J.GG())
                    {
                        imageMark.Page = this.viewer.J.GG();
                    }
                    newMark = imageMark;

                    break;
            }

            return newMark;
        }

        /// <summary>
        /// Calculates whether the annotation mark should be closed.
        /// </summary>
        /// <param name="points">View points that the annotation mark should be created from.</param>
        /// <returns><b>true</b>, if the annotation mark should be closed.</returns>
        internal bool IsClosed(ImGearPoint[] points)
        {
            bool closed = false;
            // Closing requires J.HG() to be true, more than three points, and the last point no
            // farther than J.JG() from the first. This mirrors MarkCreationGraphics.DrawPolyline,
            // which receives the same two values as drawClosed and maxDistance. For example, first
            // (0,0) and last (3,4) are 5 apart, so they close when J.JG() is at least 5.
            if (this.viewer.J.HG() && points.Length > 3)
            {
                double dx = points[points.Length - 1].X - points[0].X;
                double dy = points[points.Length - 1].Y - points[0].Y;
                if (System.Math.Sqrt(dx * dx + dy * dy) <= this.viewer.J.JG())
                {
                    closed = true;
                }
            }

            return closed;
        }

        /// <summary>
        /// Aborts the current annotation mark creation.
        /// </summary>
        internal void Abort()
        {
            // Undoes whichever preview mode the constructor chose. Graphics mode clears and
            // detaches the WPF canvas; otherwise the marks in J.FH() are removed.
            if (null != this.graphics)
            {
                this.graphics.Clear(this.viewer.J);
            }
            else
            {
                this.viewer.J.FH().RemoveMarks();

                bool notImage = !(this.viewer.J.DH == ImGearARTMarkType.Image);
                this.viewer.J.GH(notImage);

                // J.KF(false) is called only for the Image type, after J.GH has already been given
                // false for that type.
                if (this.viewer.J.DH == ImGearARTMarkType.Image)
                {
                    this.viewer.J.KF(false);
                }
            }
        }
        #endregion

        #region Inner types

        /// <summary>
        /// Signature for MarkCreated handlers. Finish passes the operation itself as sender.
        /// </summary>
        internal delegate void MarkCreatedEventHandler(object sender, MarkCreatedEventArgs e);
        #endregion
    }
}
