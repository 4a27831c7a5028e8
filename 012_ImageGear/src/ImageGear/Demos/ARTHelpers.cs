/*
 * Computes pixel bounding rectangles for ART annotations and prepares resolution values for ART
 * measurement. ARTDisplayHelper gathers extreme points into one private list: AddPoint,
 * AddTextPoint, AddLineHeadPoints, AddCapPoint, AddJoinPoint and AddSelectionPointsForSaving push
 * corners that already include pen width, text size or padding. CalculateRectangle then folds them
 * into a single rectangle, swapping axes when the page orientation is rotated. The class has no
 * way to remove points, so a helper's list keeps growing for its whole lifetime.
 * ARTResolutionHelper normalises a page resolution to meters through MemRes, then CalculateUnits
 * combines it with the chosen measurement unit.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

//namespaces
using ImageGear.Core;
using ImageGear.ART;
using ImageGear.ART.XML;
using ImageGear.Display;
using System.Drawing;

namespace ImageGear.Demos
{
    #region ARTDisplayHelper Class
    // helper class calculating the bounding rectangle of ART annotations
    internal class ARTDisplayHelper
    {
        /// <summary>
        /// May be null; every use checks it, and the fallbacks are TOP_LEFT orientation and a
        /// resolution of 96.
        /// </summary>
        private IImGearPageDisplay m_display;
        /// <summary>
        /// Holds every point the Add methods push; CalculateRectangle only reads it.
        /// </summary>
        private List<ImGearPoint> m_list_pts = new List<ImGearPoint>();

        internal ARTDisplayHelper(IImGearPageDisplay display)
        {
            m_display = display;
        }

        internal ImGearRectangle CalculateRectangle()
        {               
            // With no points added, the result is an all-zero rectangle instead of the sentinel
            // extremes below.
            if (m_list_pts.Count == 0)
            {
                return new ImGearRectangle(0, 0, 0, 0);
            }

            // Minimums start at Int32.MaxValue and maximums at Int32.MinValue, so the first point
            // sets all four bounds.
            Int32 dwLeft = Int32.MaxValue;
            Int32 dwRight = Int32.MinValue;
            Int32 dwTop = Int32.MaxValue;
            Int32 dwBottom = Int32.MinValue;
            foreach (ImGearPoint point in m_list_pts)
            {
                dwLeft = Math.Min(dwLeft, point.X);
                dwTop = Math.Min(dwTop, point.Y);
                dwRight = Math.Max(dwRight, point.X);
                dwBottom = Math.Max(dwBottom, point.Y);
            }

            // Orientation defaults to TOP_LEFT when there is no display, no ART page, or no
            // orientation on the page.
            ImGearOrientationModes modePortrait = ImGearOrientationModes.TOP_LEFT;
            if (m_display != null)
            {
                ImGearARTPage imgArtPage = m_display.ARTPage as ImGearARTPage;
                if (imgArtPage != null && imgArtPage.Orientation != null)
                {
                    modePortrait = imgArtPage.Orientation.Value;
                }
            }

            // For the four rotated modes, X and Y are swapped. Example: points (10,20) and (30,25)
            // give left 10, top 20, right 30, bottom 25. TOP_LEFT passes (10,20,21,6); a rotated
            // mode passes (20,10,6,21).
            switch (modePortrait)
            {
                case ImGearOrientationModes.LEFT_TOP:
                case ImGearOrientationModes.RIGHT_TOP:
                case ImGearOrientationModes.RIGHT_BOTTOM:
                case ImGearOrientationModes.LEFT_BOTTOM:
                    return new ImGearRectangle(dwTop, dwLeft, dwBottom - dwTop + 1, dwRight - dwLeft + 1);
            }

            // Width and height get +1 because both edge pixels are inclusive, so a single point
            // yields a 1x1 rectangle.
            return new ImGearRectangle(dwLeft, dwTop, dwRight - dwLeft + 1, dwBottom - dwTop + 1);
        }

        /// <summary>
        /// Measures the formatted text with GDI+ at the page resolution and adds its top-left point
        /// and its far corner.
        /// </summary>
        internal void AddTextPoint(ImGearPoint cptFirst, double dbRot, ImGearARTXMLfont strFont,
            int nZoom, String strText)
        {
            String strTemp;

            // remove the fractional part of the degree because GDI+ graphics and fonts
            // are not accurate in measuring fractional amounts and the bounding box is not in pixel space
            String strFormat = "###";

            Int32 nFormat;
            // The loop runs min(nZoom,10) times and appends ".#" on each pass; zoom 3 gives
            // "###.#.#.#", and zero or negative zoom leaves "###".
            for (nFormat = Math.Min(nZoom, 10); nFormat-- > 0; strFormat += ".#");

            strTemp = dbRot.ToString(strFormat);
            // The rotation text and the annotation text are merged through the Res.AnnoText format
            // before measuring, so the box covers the combined string.
            strText = String.Format(Res.AnnoText, strTemp, strText);

            // get the device resolution
            Bitmap bmpTemp = new Bitmap(1, 1);
            Int32 xRes, yRes;

            // SetResolution runs only when the page reports positive resolutions; otherwise the
            // 1x1 bitmap keeps its default.
            if (GetDeviceResolution(out xRes, out yRes))
            {
                bmpTemp.SetResolution(xRes, yRes);
            }

            // create the graphics object
            Graphics graphics = Graphics.FromImage(bmpTemp);

            // convert font size to points from pixels using device units
            float fASize = (float)((strFont.Size * global::A.G.B)
                / Math.Min(Math.Min(bmpTemp.HorizontalResolution, bmpTemp.VerticalResolution),
                global::A.G.A));

            // convert the pt size of the font to pixels
            System.Drawing.Font font = new System.Drawing.Font(strFont.Name, fASize,
                (System.Drawing.FontStyle)strFont.Style);

            // measure the length and height of the text
            SizeF sizef = graphics.MeasureString(strText, font);

            // The graphics object and bitmap are disposed as soon as measuring is done; only the
            // SizeF is used afterwards.
            graphics.Dispose();
            bmpTemp.Dispose();

            m_list_pts.Add(cptFirst);
            // The far corner truncates the measured width and height toward zero.
            m_list_pts.Add(new ImGearPoint(cptFirst.X + (Int32)sizef.Width,
                cptFirst.Y + (Int32)sizef.Height));
        }

        /// <summary>
        /// Adds the extreme points of a line-end decoration at cptStart; cptEnd only sets
        /// direction. Angles arrive in degrees and are converted to radians. Head types not matched
        /// below add nothing.
        /// </summary>
        internal void AddLineHeadPoints(ImGearPoint cptStart, ImGearPoint cptEnd, ImGearARTLineHeadType
            linetypeHead, Int32 nLength, Int32 nAngle, Int32 nWidth,
            ImGearARTCapStyle capStyle, ImGearARTJoinStyle joinStyle)
        {
            ImGearPoint[] points = new ImGearPoint[2] { cptStart, cptEnd };

            if (linetypeHead == ImGearARTLineHeadType.POINTER_SOLID)
            {
                ImGearPoint[] degPointA = new ImGearPoint[3];

                // The two wing points use +nAngle and 360-nAngle, which mirror each other across
                // the line. Both are one pixel longer than nLength.
                ImGearPoint[] point1 = ImGearARTLine.GetHeadPoints(points,
                    (double)nAngle * Math.PI / 180, 0, nLength + 1);

                ImGearPoint[] point2 = ImGearARTLine.GetHeadPoints(points,
                    (double)(360 - nAngle) * Math.PI / 180, 0, nLength + 1);

                degPointA[0] = point1[0];
                degPointA[1] = cptStart;
                degPointA[2] = point2[0];

                // For the solid pointer, a third point at half the head length is the inner notch,
                // and each of the three corners is padded as a join.
                ImGearPoint[] point3 = ImGearARTLine.GetHeadPoints(points, 0, 0, nLength / 2);

                AddJoinPoint(degPointA[1], degPointA[0], degPointA[2], nWidth, joinStyle);

                AddJoinPoint(degPointA[0], degPointA[1], point3[0], nWidth, joinStyle);

                AddJoinPoint(degPointA[2], degPointA[1], point3[0], nWidth, joinStyle);
            }
            else if (linetypeHead == ImGearARTLineHeadType.POINTER)
            {
                ImGearPoint[] degPointA = new ImGearPoint[3];

                ImGearPoint[] point1 = ImGearARTLine.GetHeadPoints(points,
                    (double)nAngle * Math.PI / 180, 0, nLength + 1);
                ImGearPoint[] point2 = ImGearARTLine.GetHeadPoints(points,
                    (double)(360 - nAngle) * Math.PI / 180, 0, nLength + 1);

                degPointA[0] = point1[0];
                degPointA[1] = cptStart;
                degPointA[2] = point2[0];

                // The open pointer's wing tips are free ends, so they are padded as caps; only the
                // apex is treated as a join.
                AddCapPoint(degPointA[0], degPointA[1], nWidth, capStyle);
                AddCapPoint(degPointA[2], degPointA[1], nWidth, capStyle);
                AddJoinPoint(degPointA[1], degPointA[0], degPointA[2], nWidth, joinStyle);
            }
            else if ((linetypeHead == ImGearARTLineHeadType.SOLID) || (linetypeHead == ImGearARTLineHeadType.OPEN))
            {
                ImGearPoint[] degPointA = new ImGearPoint[3];

                ImGearPoint[] point1 = ImGearARTLine.GetHeadPoints(points,
                    (double)nAngle * Math.PI / 180, 0, nLength + 1);

                ImGearPoint[] point2 = ImGearARTLine.GetHeadPoints(points,
                    (double)(360 - nAngle) * Math.PI / 180, 0, nLength + 1);

                degPointA[0] = point1[0];
                degPointA[1] = cptStart;
                degPointA[2] = point2[0];

                // For a closed triangle, each vertex is a join whose neighbours are the other two
                // vertices.
                AddJoinPoint(degPointA[1], degPointA[0], degPointA[2], nWidth, joinStyle);
                AddJoinPoint(degPointA[0], degPointA[1], degPointA[2], nWidth, joinStyle);
                AddJoinPoint(degPointA[2], degPointA[1], degPointA[0], nWidth, joinStyle);
            }
            else if ((linetypeHead == ImGearARTLineHeadType.CIRCLE) ||
                (linetypeHead == ImGearARTLineHeadType.SQUARE))
            {
                ImGearPoint[] pts = new ImGearPoint[2];

                // Circle and square use a square box of radius nLength/2+1 plus half the pen
                // width. Example: nLength 10, width 4 gives radius 6 and corners at cptStart ±8.
                Int32 nRadius = nLength / 2 + 1;

                pts[0] = new ImGearPoint(cptStart.X - nRadius - nWidth / 2,
                    cptStart.Y - nRadius - nWidth / 2);

                pts[1] = new ImGearPoint(cptStart.X + nRadius + nWidth / 2,
                    cptStart.Y + nRadius + nWidth / 2);

                m_list_pts.Add(pts[0]);
                m_list_pts.Add(pts[1]);
            }
            else if ((linetypeHead == ImGearARTLineHeadType.DIAMOND))
            {
                ImGearPoint[] pts = new ImGearPoint[2];
                // The diamond radius is round(nLength/√2)+1; nLength 10 gives 8.
                Int32 nRadius = (Int32)(Math.Round(nLength / Math.Sqrt(2)) + 1);

                // Non-round caps widen the pen by √2 for the pointed corners. Width 6 gives
                // (int)8.48=8, then /2 = 4, so corners sit at ±12; a round cap gives 3 and ±11.
                double dbScale = (capStyle == ImGearARTCapStyle.Round ? 1 : Math.Sqrt(2));
                pts[0] = new ImGearPoint((Int32)(cptStart.X - nRadius - ((Int32)(nWidth * dbScale)/2)),
                    (Int32)(cptStart.Y - nRadius - ((Int32)(nWidth * dbScale) / 2)));

                pts[1] = new ImGearPoint((Int32)(cptStart.X + nRadius + ((Int32)(nWidth * dbScale) / 2)),
                    (Int32)(cptStart.Y + nRadius + ((Int32)(nWidth * dbScale) / 2)));

                m_list_pts.Add(pts[0]);
                m_list_pts.Add(pts[1]);
            }
            else if ((linetypeHead == ImGearARTLineHeadType.SLASH))
            {
                ImGearPoint[] pts = new ImGearPoint[2];

                // The slash rebuilds the same two-point array, then takes head points at nAngle
                // and nAngle-180 with half the length.
                points = new ImGearPoint[2] { cptStart, cptEnd };

                ImGearPoint[] angle1 = ImGearARTLine.GetHeadPoints(points,
                    (double)nAngle * Math.PI / 180, 0, nLength / 2 + 1);

                ImGearPoint[] angle2 = ImGearARTLine.GetHeadPoints(points,
                    (double)(nAngle - 180) * Math.PI / 180, 0, nLength / 2 + 1);

                // Each end of the slash is the midpoint of opposite points from the two head
                // results; both ends are then padded as caps.
                pts[0] = new ImGearPoint((angle2[0].X + angle1[1].X) / 2, (angle2[0].Y + angle1[1].Y) / 2);

                pts[1] = new ImGearPoint((angle2[1].X + angle1[0].X) / 2, (angle2[1].Y + angle1[0].Y) / 2);

                AddCapPoint(pts[0], pts[1], nWidth, capStyle);
                AddCapPoint(pts[1], pts[0], nWidth, capStyle);
            }
        }

        /// <summary>
        /// Pads a line end. Round caps add the corner ±nWidth/2 on both axes. Other caps take head
        /// points at ±90° with length nWidth/2+1 and add the midpoints of the crossed pairs.
        /// </summary>
        internal void AddCapPoint(ImGearPoint cptCorner, ImGearPoint cptStart, Int32 nWidth, ImGearARTCapStyle capStyle)
        {
            ImGearPoint[] points = new ImGearPoint[2] { cptCorner, cptStart };

            if (capStyle == ImGearARTCapStyle.Round)
            {
                m_list_pts.Add(new ImGearPoint(cptCorner.X + nWidth / 2, cptCorner.Y + nWidth / 2));
                m_list_pts.Add(new ImGearPoint(cptCorner.X - nWidth / 2, cptCorner.Y - nWidth / 2));
            }
            else
            {
                ImGearPoint[] point1 = new ImGearPoint[] { cptCorner, cptStart };

                ImGearPoint[] pts1 = ImGearARTLine.GetHeadPoints(point1, Math.PI / 2, 0, nWidth / 2 + 1);
                ImGearPoint[] pts2 = ImGearARTLine.GetHeadPoints(point1, -Math.PI / 2, 0, nWidth / 2 + 1);

                m_list_pts.Add(new ImGearPoint((pts2[0].X + pts1[1].X) / 2, (pts2[0].Y + pts1[1].Y) / 2));
                m_list_pts.Add(new ImGearPoint((pts2[1].X + pts1[0].X) / 2, (pts2[1].Y + pts1[0].Y) / 2));
            }
        }

        /// <summary>
        /// Round joins add a square of half the pen width around the corner. Other join styles
        /// defer to CalculateJoinPoints.
        /// </summary>
        internal void AddJoinPoint(ImGearPoint cptCorner, ImGearPoint cptStart, ImGearPoint cptEnd,
            Int32 nWidth, ImGearARTJoinStyle joinStyle)
        {
            if (joinStyle == ImGearARTJoinStyle.Round)
            {
                m_list_pts.Add(new ImGearPoint(cptCorner.X + nWidth / 2, cptCorner.Y + nWidth / 2));
                m_list_pts.Add(new ImGearPoint(cptCorner.X - nWidth / 2, cptCorner.Y - nWidth / 2));
            }
            else
            {
                CalculateJoinPoints(cptCorner, cptStart, cptEnd, nWidth);
            }
        }

        /// <summary>
        /// Adds one point beyond corner p3 along the direction from the midpoint of p1 and p2
        /// toward p3.
        /// </summary>
        internal void CalculateJoinPoints(ImGearPoint p3, ImGearPoint p1, ImGearPoint p2, Int32 nWidth)
        {
            // The extension is capped at five pen widths, so very sharp angles cannot push the
            // point arbitrarily far.
            Int32 nRadius = 5 * nWidth;

            ImGearPoint[] points = new ImGearPoint[2] { new ImGearPoint((p1.X + p2.X) / 2,
               (p1.Y + p2.Y) / 2), p3};

            // dTheta is half the difference between the directions of the two edges meeting at p3.
            Double dTheta = (Math.Atan2(p3.Y - p2.Y, p3.X - p2.X) - Math.Atan2(p3.Y - p1.Y, p3.X - p1.X)) / 2;

            Int32 nLength;

            if (dTheta != 0.0)
            {
                // The offset is nWidth/(2|sin θ|). Example: width 4 at θ=30° gives 4/(2·0.5)=4,
                // under the cap of 20. The added point then lies 4+2=6 from the start of
                // GetHeadPoints.
                nLength = (Int32)Math.Min(Math.Round(nWidth / (2 * Math.Abs(Math.Sin(dTheta)))), nRadius);
            }
            else
            {
                // A zero angle would divide by zero, so the cap length is used directly.
                nLength = nRadius;
            }

            ImGearPoint[] angle = ImGearARTLine.GetHeadPoints(points, 0, 1, nLength + nWidth / 2);

            m_list_pts.Add(angle[0]);
        }

        /// <summary>
        /// Rectangle selections are padded by half the stroke on every side. Point-list selections
        /// add a square of half the vertex size around each vertex. A null list or any other
        /// selection type adds nothing.
        /// </summary>
        internal void AddSelectionPointsForSaving(ImGearARTSelectionType selectionType,
            ReadOnlyCollection<ImGearPoint> listVertece, Int32 nVertexSize, ImGearRectangle selectRect,
            Int32 nStroke)
        {
            switch (selectionType)
            {
                case ImGearARTSelectionType.Rectangle:
                    m_list_pts.Add(new ImGearPoint(selectRect.Left - nStroke / 2, selectRect.Top - nStroke / 2));
                    m_list_pts.Add(new ImGearPoint(selectRect.Right + nStroke / 2, selectRect.Bottom + nStroke / 2));
                    break;
                case ImGearARTSelectionType.PointList:
                    if (listVertece != null)
                    {
                        foreach (ImGearPoint point in listVertece)
                        {
                            m_list_pts.Add(new ImGearPoint(point.X - nVertexSize / 2,
                                point.Y - nVertexSize / 2));
                            m_list_pts.Add(new ImGearPoint(point.X + nVertexSize / 2,
                                point.Y + nVertexSize / 2));
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Adds a point as given, with no padding.
        /// </summary>
        internal void AddPoint(ImGearPoint point)
        {
            m_list_pts.Add(point);
        }

        /// <summary>
        /// Reads horizontal resolution from PixelsPerColumn and vertical from PixelsPerRow. Returns
        /// true only when both are positive; otherwise both out values are set to 96 and it returns
        /// false.
        /// </summary>
        private Boolean GetDeviceResolution(out Int32 nXRes, out Int32 nYRes)
        {
            // get the device resolution
            if (m_display != null && m_display.Page != null)
            {
                // get the resolution of the document thats in the viewer
                if (m_display.Page.DIB != null)
                {
                    nXRes = (int)m_display.Page.DIB.PixelsPerColumn;
                    nYRes = (int)m_display.Page.DIB.PixelsPerRow;

                    if (nXRes > 0 && nYRes > 0)
                        return true;
                }

            }
            // can't get the device resolution so return the default
            nXRes = 96;
            nYRes = 96;

            return false;
        }

        /// <summary>
        /// Scales a thickness by the ratio of the larger to the smaller page resolution, rounding
        /// half up. Example: 200 and 100 give ratio 2, so thickness 3 becomes 6. Equal or
        /// non-positive resolutions, or no display or page, return the thickness unchanged.
        /// </summary>
        internal Int32 ScaleResize(Int32 thickness)
        {
            if (m_display != null)
            {
                if (m_display.Page != null)
                {
                    Single fXRes = m_display.Page.DIB.PixelsPerColumn;
                    Single fYRes = m_display.Page.DIB.PixelsPerRow;
                    if (fXRes > 0 && fYRes > 0 && fXRes != fYRes)
                    {
                        Double dRatio = (fYRes > fXRes ? fYRes / fXRes : fXRes / fYRes);

                        return (Int32)((double)thickness * dRatio + 0.5);
                    }
                }
                
            }

            return thickness;
        }
    }
    #endregion

    #region Resolution Helper Class
    //helper class for ART resolution 
    class ARTResolutionHelper
    {
        /// <summary>
        /// The unit supplies AspectNumerator and AspectDenominator to CalculateUnits; it defaults
        /// to meters.
        /// </summary>
        private ImGearARTMeasurementUnit m_measureUnit = ImGearARTMeasurementUnit.Meter;
        private Int32 m_nHX;
        private Int32 m_nHmpp;
        private Int32 m_nVY;
        private Int32 m_nVmpp;

        /// <summary>
        /// Stored resolution is always converted to METERS by the MemRes setter, so CalculateUnits
        /// works per meter.
        /// </summary>
        private ImGearResolution m_rRes = new ImGearResolution(ImGearResolutionUnits.METERS);

        #region Constructor
        public ARTResolutionHelper()
        {
            return;
        }

        #endregion

        #region Public Properties
        public Int32 Hmpp
        {
            get
            {
                return m_nHmpp;
            }
        }

        public Int32 HX
        {
            get
            {
                return m_nHX;
            }
        }

        public Int32 Vmpp
        {
            get
            {
                return m_nVmpp;
            }
        }

        public Int32 VY
        {
            get
            {
                return m_nVY;
            }
        }

        public ImGearARTMeasurementUnit MeasurementUnit
        {
            set
            {
                m_measureUnit = value;
            }
        }

        public IImGearResolution MemRes
        {
            get
            {
                return m_rRes;
            }
            set
            {
                // The setter copies each field into the owned m_rRes instead of keeping the
                // caller's object.
                m_rRes.Units = value.Units;
                m_rRes.XNumerator = value.XNumerator;
                m_rRes.XDenominator = value.XDenominator;
                m_rRes.YNumerator = value.YNumerator;
                m_rRes.YDenominator = value.YDenominator;

                // assume 300dpi if the resolution is unavailable
                if (m_rRes.XNumerator == 0 && m_rRes.YNumerator == 0)
                {
                    m_rRes.XNumerator = 300;
                    m_rRes.YNumerator = 300;
                    m_rRes.XDenominator = m_rRes.YDenominator = 1;
                    m_rRes.Units = ImGearResolutionUnits.INCHES;
                }

                // convert the aspect ratio resolution units into inches
                if (m_rRes.Units == ImGearResolutionUnits.NO_ABS)
                {
                    // An aspect-only resolution becomes inches, with Y fixed at 300 dpi and X at
                    // 300 times the X/Y ratio. Example: X 2/1 and Y 1/1 gives 600000000/1000000,
                    // i.e. 600 dpi, against 300 dpi.
                    m_rRes.XNumerator = (Int32)(300000000.0 * ((Double)m_rRes.XNumerator / m_rRes.XDenominator) / ((Double)m_rRes.YNumerator / m_rRes.YDenominator));
                    m_rRes.XDenominator = 1000000;
                    m_rRes.YNumerator = 300000000;
                    m_rRes.YDenominator = 1000000;
                    m_rRes.Units = ImGearResolutionUnits.INCHES;
                }

                // always convert the resolution to meters for internal use
                m_rRes.ConvertUnits(ImGearResolutionUnits.METERS);
            }

        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Should run after MemRes and MeasurementUnit are set, because it reads both. Both mpp
        /// values become the unit's AspectNumerator. HX and VY are the AspectDenominator times the
        /// rounded per-meter resolution; for example, a resolution of 11811/1 with denominator 1
        /// gives 11811.
        /// </summary>
        public void CalculateUnits()
        {
            m_nHmpp = m_nVmpp = m_measureUnit.AspectNumerator;
            m_nHX = m_measureUnit.AspectDenominator * ((Int32)Math.Round((Double)m_rRes.XNumerator / m_rRes.XDenominator));
            m_nVY = m_measureUnit.AspectDenominator * ((Int32)Math.Round((Double)m_rRes.YNumerator / m_rRes.YDenominator));
        }
        #endregion
    }
    #endregion
}
