/*
 * Models an angle-measuring mark made of three points: a start point and an end point, each joined
 * by a segment to a shared head point. All of its persisted attributes live in one XML state
 * object that the properties read and write. Public setters check access rights, ignore unchanged
 * values and raise a change notification carrying the old and new value. The record constructor
 * and WriteToXml form a round trip in which a protractor block stores the points relative to the
 * stored bounds origin. Outside bound-to-bitmap mode, Draw computes the device extent, lets Render
 * paint the two arms, the head arc and an optional angle label into an offscreen bitmap, and
 * composites that bitmap with the mark's opacity.
 */
using System;
using System.Xml.Serialization;
using System.Collections;
using System.Drawing;
using System.Collections.ObjectModel;
using System.Drawing.Imaging;
using System.Collections.Generic;

using ImageGear.Core;
using ImageGear.Display;
using ImageGear.ART.XML;

namespace ImageGear.ART
{
    /// <summary>
    /// This class represents a protractor object. A protractor in
    /// its simplest form is three points that make up two segments:
    /// (startPoint and head) and (end and head).
    /// The head point is the head of the Protractor.
    /// You may alter any of the attributes contained within this class.
    /// 
    /// <seealso cref="ImGearARTGeometry" />
    /// <seealso cref="ImGearARTArray" />
    /// <seealso cref="ImGearARTMark.BitwiseChange" />
    /// <seealso cref="ImGearARTMark.RotateAngle" />
    /// </summary>
    /// <example>
    /// The following example creates an ImGearART object,sets its visible
    /// property to true and makes the startPoint point is set to 
    /// (10;10), headpoint is set to (50;50),
    /// endpoint is set to (100;100).
    /// <code>
    /// // Step 1: Create the ImGearART object
    /// ImGearART myART = new ImGearART();
    /// 
    /// // Step 2: Add the protractor to the ImGearART object
    /// myART.Marks.Add( new ImGearARTProtractor(
    ///		new ImGearPoint( 10, 10 ),
    /// 	new ImGearPoint( 50, 50 ),
    ///		new ImGearPoint( 100, 100 ), 				
    ///		ImGearAppearance.GetCurrent().ColorTable.ListColor( ImGearColorTable.HIGHLIGHT )));
    /// 
    /// // Step 3: Set the visible property of all of the protractors to 
    /// // true in this ImGearART object
    /// myART.Marks[ 0 ].Visible = true;
    /// 
    /// // Step 4: Save this ImGearART object an xml document
    /// myART.Save( "protractor.xgart", ImGearARTSerializationMethods.XML );
    /// </code>
    /// </example>
    public class ImGearARTProtractor : ImGearARTMark, IImGearARTProtractor
    {


        /// <summary>
        /// Holds every stored attribute of the mark. The public and record constructors fill this
        /// object through the setters, while the XML constructor replaces it outright.
        /// </summary>
        private ImGearARTProtractorXML m_xmlProtractor = A.F.CreateXMLprotractor();

        /// <summary>
        /// Adopts an already built XML state object as is, so its points, bounds and styles become
        /// the mark's values with no setter checks or notifications.
        /// </summary>
        internal ImGearARTProtractor(ImGearARTProtractorXML protractorXML)
            : base(ImGearARTMarkType.PROTRACTOR)
        {
            m_xmlProtractor = protractorXML;

        }

        /// <summary>
        /// Rebuilds a mark from a stored record. The record's rectangle becomes the bounds origin
        /// and all three points start on it; protractor blocks then supply the real points, aspect
        /// values, arc radius and precision. Values go through the public setters, so their access
        /// checks and change notifications run during construction.
        /// </summary>
        internal ImGearARTProtractor(ImGearARTMarkInfo arcMark)
            : base(ImGearARTMarkType.PROTRACTOR)
        {

            // Bounds must be set first because every point offset below reads Bounds.X and
            // Bounds.Y from this stored rectangle.
            m_xmlProtractor.Bounds = A.F.CreateXMLRect(arcMark.Rectangle);
            Color = arcMark.Color;
            // Until a protractor block is read, all three points sit on the bounds' top-left, e.g.
            // (100,200) for bounds starting there. A record without such a block leaves the mark
            // collapsed to that single point.
            StartPoint = new ImGearPoint(m_xmlProtractor.Bounds.X, m_xmlProtractor.Bounds.Y);
            HeadPoint = StartPoint;
            EndPoint = StartPoint;

            Width = arcMark.Q;
            Style = (ImGearARTPenStyle)arcMark.R;
            // The record carries opacity only as zero or nonzero; WriteToXml sets it to 1 when
            // Opacity is below 255. Any nonzero flag therefore maps to the constant A.MC.FB, and
            // zero keeps the state object's existing value.
            if (arcMark.Opacity != 0)
            {
                Opacity = A.MC.FB;
            }

            // In legacy appearance mode caps and joins are forced to Round; otherwise the state
            // object's values stand. The public constructors apply the same rule.
            if (IsLegacyAppearanceModeEnabled)
            {
                CapStyle = ImGearARTCapStyle.Round;
                JoinStyle = ImGearARTJoinStyle.Round;
            }

            // Each matching block overwrites the values set before it, so with several blocks the
            // last one wins. Named blocks of any other type are skipped.
            foreach (A.NamedBlock vaRecord in arcMark.DB)
            {
                if (vaRecord.B is ProtractorDataBlock || vaRecord.B is A.ProtractorBytesBlock)
                {
                    // A record read from a stream holds the block as its bytes (A.ProtractorBytesBlock).
                    ProtractorDataBlock protractorDataBlock = vaRecord.B as ProtractorDataBlock ?? ProtractorDataBlock.FromBytes(((A.ProtractorBytesBlock)vaRecord.B).A);

                    // Stored points are relative to the bounds origin, so adding Bounds.X and
                    // Bounds.Y restores page coordinates: origin (100,200) and stored (10,5) give
                    // (110,205). WriteToXml subtracts the same origin.
                    ImGearPoint point = protractorDataBlock.Point[0];
                    point.Offset(m_xmlProtractor.Bounds.X, m_xmlProtractor.Bounds.Y);
                    StartPoint = point;

                    point = protractorDataBlock.Point[1];
                    point.Offset(m_xmlProtractor.Bounds.X, m_xmlProtractor.Bounds.Y);
                    HeadPoint = point;

                    point = protractorDataBlock.Point[2];
                    point.Offset(m_xmlProtractor.Bounds.X, m_xmlProtractor.Bounds.Y);
                    EndPoint = point;

                    // Aspect values, arc radius and precision are used as stored, with no origin
                    // offset.
                    AspectNumeratorX = protractorDataBlock.NumeratorX;
                    AspectDenominatorX = protractorDataBlock.DenominatorX;
                    AspectNumeratorY = protractorDataBlock.NumeratorY;
                    AspectDenominatorY = protractorDataBlock.DenominatorY;
                    ArcRadius = protractorDataBlock.ArcRadiusSize;
                    Precision = protractorDataBlock.Precision;
                }
            }

            // The font is taken last, from the record as a whole rather than from the protractor
            // block.
            m_xmlProtractor.Font = A.F.CreateXMLfont(arcMark);

        }

        /// <summary>
        /// Constructor for the ImGearARTProtractor class.
        /// </summary>
        /// <param name="startPoint">The tail start point of the protractor.</param>
        /// <param name="headPoint">The head start point of the protractor.</param>
        /// <param name="endPoint">The end start point of the protractor.</param>
        /// <param name="color">The RGB Color of the protractor.</param>
        public ImGearARTProtractor(ImGearPoint startPoint, ImGearPoint headPoint, ImGearPoint endPoint, IImGearRGBQuad color)
            : base(ImGearARTMarkType.PROTRACTOR)
        {
            Color = color;
            StartPoint = new ImGearPoint(startPoint);
            HeadPoint = new ImGearPoint(headPoint);
            EndPoint = new ImGearPoint(endPoint);

            if (IsLegacyAppearanceModeEnabled)
            {
                CapStyle = ImGearARTCapStyle.Round;
                JoinStyle = ImGearARTJoinStyle.Round;
            }

            // The stored bounds rectangle is built from start and end and then joined with the
            // head, so all three points feed into it. WriteToXml later uses its top-left as the
            // origin for the relative points.
            ImGearRectangle rectangle = new ImGearRectangle(startPoint, endPoint);
            rectangle.Join(headPoint);

            m_xmlProtractor.Bounds = A.F.CreateXMLRect(rectangle);
        }

        /// <summary>
        /// Constructor for the ImGearARTProtractor class.
        /// </summary>
        /// <param name="startPoint">The start point of line 1.</param>
        /// <param name="headPoint">The start point of line 2.</param>
        /// <param name="endPoint">The end point of line 2.</param>
        /// <param name="color">The RGB Color of the protractor.</param>
        public ImGearARTProtractor(ImGearPoint startPoint, ImGearPoint headPoint, ImGearPoint endPoint, IImGearRGBQuad color, ImGearARTPenStyle style, int width,
            int opacity, int aspectNumeratorX, int aspectDenominatorX, int aspectNumeratorY, int aspectDenominatorY, int arcRadius, int precision,
            string fontName, float fontSize, ImGearARTFontStyles fontStyle)
            : base(ImGearARTMarkType.PROTRACTOR)
        {
            // Sets every attribute through its setter. Unlike the record path, the given opacity
            // is kept exactly, and the font name, size and style all come from the arguments.
            StartPoint = new ImGearPoint(startPoint.X, startPoint.Y);
            HeadPoint = new ImGearPoint(headPoint);
            EndPoint = new ImGearPoint(endPoint.X, endPoint.Y);
            Color = color;
            Width = width;
            Style = style;
            Opacity = opacity;
            AspectNumeratorX = aspectNumeratorX;
            AspectDenominatorX = aspectDenominatorX;
            AspectNumeratorY = aspectNumeratorY;
            AspectDenominatorY = aspectDenominatorY;
            ArcRadius = arcRadius;
            Precision = precision;
            FontName = fontName;
            FontSize = fontSize;
            FontStyleART = fontStyle;
            // Applied after the caller's values. This overload takes no cap or join arguments, so
            // outside legacy mode the state object's values remain.
            if (IsLegacyAppearanceModeEnabled)
            {
                CapStyle = ImGearARTCapStyle.Round;
                JoinStyle = ImGearARTJoinStyle.Round;
            }

            // Same bounds rule as the shorter constructor: start and end, joined with the head.
            ImGearRectangle rectangle = new ImGearRectangle(startPoint, endPoint);
            rectangle.Join(headPoint);

            m_xmlProtractor.Bounds = A.F.CreateXMLRect(rectangle);
        }

        /// <summary>
        /// Returns or sets the visibility of the mark. In other words, determines 
        /// if the mark will be drawn to the device.
        /// </summary>
        /// <overloads>Visible Property</overloads>
        /// <returns>A <b>bool</b> value that if false, prevents the mark from being drawn, true will draw the protractor.</returns>
        public override bool Visible
        {
            get
            {
                // Each public property getter checks the View right and each setter checks Edit,
                // except the three point setters, which need Resize. Internal reads such as
                // Bounds, Render and GetRenderBounds also go through these getters.
                CheckAccess(ImGearARTAccessRights.View);
                return m_xmlProtractor.Mark.Visible;
            }
            set
            {
                CheckAccess(ImGearARTAccessRights.Edit);
                // Setters compare with the stored value first, so assigning the current value
                // raises no notification. The old value is read back before the write so the
                // notification carries both.
                if (m_xmlProtractor.Mark.Visible != value)
                {
                    bool oldVisible = Visible;
                    m_xmlProtractor.Mark.Visible = value;
                    OnPropertyChanged(ART_TAG.TAG_VISIBLE, oldVisible, value);
                }
            }
        }

        /// <summary>
        /// Gets the mark type, this property is read only.
        /// </summary>
        /// <returns>Returns an ImGearARTMarkType enum value.</returns>
        public override ImGearARTMarkType Type
        {
            get
            {
                CheckAccess(ImGearARTAccessRights.View);
                // Read from the mark part of the XML state, where VersionInitialize stores it as
                // an int.
                return (ImGearARTMarkType)m_xmlProtractor.Mark.Type;
            }
        }

        /// <summary>
        /// Returns the bounds for this mark.  This is the outer edge of the mark.
        /// </summary>
        public override ImGearRectangle Bounds
        {
            get
            {
                CheckAccess(ImGearARTAccessRights.View);
                // Computed from the three current points, not from the stored XML bounds, which
                // only the constructors, Move and ResetState update. After Rotate, Flip, Scale or
                // a point setter the two can differ.
                ImGearRectangle bounds = new ImGearRectangle( StartPoint, EndPoint);
                bounds.Join(HeadPoint);
                return bounds;
            }
        }
        /// <summary>
        /// Gets the selection type.
        /// </summary>
        /// <returns>Returns an ImGearARTSelectionType.PointList enum value.</returns>
        public override ImGearARTSelectionType SelectionType
        {
            get
            {
                CheckAccess(ImGearARTAccessRights.View);
                // Always PointList, so selection handles come from the three points in
                // SelectionPoints.
                return ImGearARTSelectionType.PointList;
            }

        }
        /// <summary>
        /// Gets the selection points. Generally, you should not need to use this
        /// in an application, as its used by the ActiveMarkWindow.  The points are
        /// not modifiable.
        /// </summary>
        /// <returns>Returns a ReadOnlyCollection of ImGearPoints.</returns>
        public override ReadOnlyCollection<ImGearPoint> SelectionPoints
        {
            get
            {
                CheckAccess(ImGearARTAccessRights.View);
                // Handles are listed start, head, end, the same order as XML point slots 0, 1 and
                // 2.
                return new ReadOnlyCollection<ImGearPoint>(new List<ImGearPoint>() { StartPoint, HeadPoint, EndPoint });
            }
        }

        /// <summary>
        /// Returns or sets the start point of the tail of the protractor
        /// </summary>
        /// <returns>Returns a ImGearPoint representing the start point of the tail of the mark.</returns>
        public ImGearPoint StartPoint
        {
            get
            {
                CheckAccess(ImGearARTAccessRights.View);
                // Slot 0 of the XML point array holds the start, slot 1 the head and slot 2 the
                // end. Move, Rotate, Flip and Scale address the slots by these indices directly.
                return A.F.CreatePoint(m_xmlProtractor.Points[0]);
            }
            set
            {
                // Changing a point needs the Resize right rather than the Edit right that the
                // style setters use.
                CheckAccess(ImGearARTAccessRights.Resize);
                ImGearARTXMLpoint newPoint = A.F.CreateXMLpoint(value);
                if (m_xmlProtractor.Points[0] != newPoint)
                {
                    ImGearPoint oldStartPoint = StartPoint;
                    m_xmlProtractor.Points[0] = newPoint;
                    OnPropertyChanged(ART_TAG.TAG_START_POINT, oldStartPoint, value);
                }
            }
        }

        /// <summary>
        /// Returns or sets the headpoint point of the protractor
        /// </summary>
        /// <returns>Returns a ImGearPoint representing the headpoint point of the head of the mark.</returns>
        public ImGearPoint HeadPoint
        {
            get
            {
                CheckAccess(ImGearARTAccessRights.View);
                return A.F.CreatePoint(m_xmlProtractor.Points[1]);
            }
            set
            {
                CheckAccess(ImGearARTAccessRights.Resize);
                ImGearARTXMLpoint newPoint = A.F.CreateXMLpoint(value);
                if (m_xmlProtractor.Points[1] != newPoint)
                {
                    ImGearPoint oldHeadPoint = HeadPoint;
                    m_xmlProtractor.Points[1] = newPoint;
                    OnPropertyChanged(ART_TAG.TAG_HEAD_POINT, oldHeadPoint, value);
                }
            }
        }

        /// <summary>
        /// Returns or sets the endpoint point of the end of the tail of the protractor
        /// </summary>
        /// <returns>Returns a ImGearPoint representing the endpoint point of the end of the tail of the mark.</returns>
        public ImGearPoint EndPoint
        {
            get
            {
                CheckAccess(ImGearARTAccessRights.View);
                return A.F.CreatePoint(m_xmlProtractor.Points[2]);
            }
            set
            {
                CheckAccess(ImGearARTAccessRights.Resize);
                ImGearARTXMLpoint newPoint = A.F.CreateXMLpoint(value);
                if (m_xmlProtractor.Points[2] != newPoint)
                {
                    ImGearPoint oldEndPoint = EndPoint;
                    m_xmlProtractor.Points[2] = newPoint;
                    OnPropertyChanged(ART_TAG.TAG_END_POINT, oldEndPoint, value);
                }
            }
        }

        /// <summary>
        /// Returns or sets the color for this protractor.
        /// </summary>
        public IImGearRGBQuad Color
        {
            get
            {
                CheckAccess(ImGearARTAccessRights.View);
                return A.F.CreateColor(m_xmlProtractor.Line.Color);
            }
            set
            {
                CheckAccess(ImGearARTAccessRights.Edit);
                ImGearARTXMLrgb newColor = A.F.CreateXMLrgb(value);
                if (m_xmlProtractor.Line.Color != newColor)
                {
                    IImGearRGBQuad oldColor = Color;
                    m_xmlProtractor.Line.Color = newColor;
                    OnPropertyChanged(ART_TAG.TAG_COLOR, oldColor, value);
                }
            }
        }

        /// <summary>
        /// Returns or sets the line width for this protractor.
        /// </summary>
        public int Width
        {
            get
            {
                CheckAccess(ImGearARTAccessRights.View);
                return m_xmlProtractor.Line.Width;
            }
            set
            {
                CheckAccess(ImGearARTAccessRights.Edit);
                if (m_xmlProtractor.Line.Width != value)
                {
                    int oldWidth = Width;
                    m_xmlProtractor.Line.Width = value;
                    OnPropertyChanged(ART_TAG.TAG_WIDTH, oldWidth, value);
                }
            }
        }

        /// <summary>
        /// Returns or sets the line style for this protractor.
        /// </summary>
        public ImGearARTPenStyle Style
        {
            get
            {
                CheckAccess(ImGearARTAccessRights.View);
                return (ImGearARTPenStyle)m_xmlProtractor.Line.Style;
            }
            set
            {
                CheckAccess(ImGearARTAccessRights.Edit);
                if (m_xmlProtractor.Line.Style != (int)value)
                {
                    ImGearARTPenStyle oldStyle = Style;
                    m_xmlProtractor.Line.Style = (int)value;
                    OnPropertyChanged(ART_TAG.TAG_STYLE, oldStyle, value);
                }
            }
        }

        /// <summary>
        /// Returns or sets the Opacity for this protractor.
        /// </summary>
        public int Opacity
        {
            get
            {
                CheckAccess(ImGearARTAccessRights.View);
                return m_xmlProtractor.Opacity;
            }
            set
            {
                CheckAccess(ImGearARTAccessRights.Edit);
                if (m_xmlProtractor.Opacity != value)
                {
                    int oldOpacity = Opacity;
                    m_xmlProtractor.Opacity = value;
                    OnPropertyChanged(ART_TAG.TAG_OPACITY, oldOpacity, value);
                }
            }
        }

        /// <summary>
        /// Returns or set the horizontal numerator of the aspect ratio.
        /// </summary>
        public int AspectNumeratorX
        {
            get
            {
                CheckAccess(ImGearARTAccessRights.View);
                return m_xmlProtractor.AspectNumeratorX;
            }
            set
            {
                CheckAccess(ImGearARTAccessRights.Edit);
                if (m_xmlProtractor.AspectNumeratorX != value)
                {
                    int oldNum = AspectNumeratorX;
                    m_xmlProtractor.AspectNumeratorX = value;
                    OnPropertyChanged(ART_TAG.TAG_NUMERATORX, oldNum, value);
                }
            }
        }

        /// <summary>
        /// Returns or set the horizontal denominator of the aspect ratio.
        /// </summary>
        public int AspectDenominatorX
        {
            get
            {
                CheckAccess(ImGearARTAccessRights.View);
                return m_xmlProtractor.AspectDenominatorX;
            }
            set
            {
                CheckAccess(ImGearARTAccessRights.Edit);
                if (m_xmlProtractor.AspectDenominatorX != value)
                {
                    int oldDen = AspectDenominatorX;
                    m_xmlProtractor.AspectDenominatorX = value;
                    OnPropertyChanged(ART_TAG.TAG_DENOMINATORX, oldDen, value);
                }
            }
        }

        /// <summary>
        /// Returns or set the vertical numerator of the aspect ratio.
        /// </summary>
        public int AspectNumeratorY
        {
            get
            {
                CheckAccess(ImGearARTAccessRights.View);
                return m_xmlProtractor.AspectNumeratorY;
            }
            set
            {
                CheckAccess(ImGearARTAccessRights.Edit);
                if (m_xmlProtractor.AspectNumeratorY != value)
                {
                    int oldNum = AspectNumeratorY;
                    m_xmlProtractor.AspectNumeratorY = value;
                    OnPropertyChanged(ART_TAG.TAG_NUMERATORY, oldNum, value);
                }
            }
        }

        /// <summary>
        /// Returns or set the vertical denominator of the aspect ratio.
        /// </summary>
        public int AspectDenominatorY
        {
            get
            {
                CheckAccess(ImGearARTAccessRights.View);
                return m_xmlProtractor.AspectDenominatorY;
            }
            set
            {
                CheckAccess(ImGearARTAccessRights.Edit);
                if (m_xmlProtractor.AspectDenominatorY != value)
                {
                    int oldDen = AspectDenominatorY;
                    m_xmlProtractor.AspectDenominatorY = value;
                    OnPropertyChanged(ART_TAG.TAG_DENOMINATORY, oldDen, value);
                }
            }
        }

        /// <summary>
        /// Returns or set the arc raidus.
        /// </summary>
        public int ArcRadius
        {
            get
            {
                CheckAccess(ImGearARTAccessRights.View);
                return m_xmlProtractor.ArcRadisus;
            }
            set
            {
                CheckAccess(ImGearARTAccessRights.Edit);
                if (m_xmlProtractor.ArcRadisus != value)
                {
                    int oldArcRadius = ArcRadius;
                    m_xmlProtractor.ArcRadisus = value;
                    OnPropertyChanged(ART_TAG.TAG_ARCRADIUS, oldArcRadius, value);
                }
            }
        }

        /// <summary>
        /// Returns or set the precision.
        /// </summary>
        public int Precision
        {
            get
            {
                CheckAccess(ImGearARTAccessRights.View);
                // Precision sets the decimals shown in the angle label. Render caps it at 10, and
                // zero or a negative value shows whole degrees.
                return m_xmlProtractor.Precision;
            }
            set
            {
                CheckAccess(ImGearARTAccessRights.Edit);
                if (m_xmlProtractor.Precision != value)
                {
                    int oldPrecision = Precision;
                    m_xmlProtractor.Precision = value;
                    OnPropertyChanged(ART_TAG.TAG_PRECISION, oldPrecision, value);
                }
            }
        }

        /// <summary>
        /// Returns or sets a string value which defines the font name.
        /// </summary>
        /// <returns>string value that corresponds to the mark's font.</returns>
        public string FontName
        {
            get
            {
                CheckAccess(ImGearARTAccessRights.View);
                return m_xmlProtractor.Font.Name;
            }
            set
            {
                CheckAccess(ImGearARTAccessRights.Edit);
                if (m_xmlProtractor.Font.Name != value)
                {
                    string oldName = FontName;
                    m_xmlProtractor.Font.Name = value;
                    OnPropertyChanged(ART_TAG.TAG_FONT_NAME, oldName, value);
                }
            }
        }

        /// <summary>
        /// Returns or sets a float value which defines the size of the font.
        /// </summary>
        /// <returns>An float value that corresponds to the mark's font size.</returns>
        public float FontSize
        {
            get
            {
                CheckAccess(ImGearARTAccessRights.View);
                return m_xmlProtractor.Font.Size;
            }
            set
            {
                CheckAccess(ImGearARTAccessRights.Edit);
                if (m_xmlProtractor.Font.Size != value)
                {
                    float oldSize = FontSize;
                    m_xmlProtractor.Font.Size = value;
                    OnPropertyChanged(ART_TAG.TAG_FONT_SIZE, oldSize, value);
                }
            }
        }

        /// <summary>
        /// Returns or sets the FontStyle of the mark. This defines whether the 
        /// font is Regular, Bold, Italic, Underlined, or Strikeout.
        /// </summary>
        /// <returns>A FontStyle enum value of the mark's font. The FontStyle determines whether the font will be Regular, Bold, Italic, Underlined, or Strikeout.</returns>
        public ImGearARTFontStyles FontStyleART
        {
            get
            {
                CheckAccess(ImGearARTAccessRights.View);
                return (ImGearARTFontStyles)m_xmlProtractor.Font.Style;
            }
            set
            {
                CheckAccess(ImGearARTAccessRights.Edit);
                if (m_xmlProtractor.Font.Style != (int)value)
                {
                    ImGearARTFontStyles oldStyle = FontStyleART;
                    m_xmlProtractor.Font.Style = (int)value;
                    OnPropertyChanged(ART_TAG.TAG_FONT_STYLE, oldStyle, value);
                }
            }
        }

        /// <summary>
        /// Returns or sets a Boolean value which determines wheter the point size of the font
        /// will be scalled in the page manipulations methods or not.
        /// </summary>
        /// <returns><b>true</b> if scalling is disabled, <b>false</b> if scaling is enabled. When <b>true</b> the 
        /// point size of the font will not change in the scalling, rotating, flipping methods. 
        /// Also this property specifies if the point size could automatically be changed for
        /// the target device. When <b>true</b> the point size will be multiplied by
        /// the value of the vertical resolution of the selected device.</returns>
        public bool FontDisablePPM
        {
            get
            {
                CheckAccess(ImGearARTAccessRights.View);
                return m_xmlProtractor.Font.DisablePPM;
            }
            set
            {
                CheckAccess(ImGearARTAccessRights.Edit);
                if (m_xmlProtractor.Font.DisablePPM != value)
                {
                    bool oldDisablePPM = FontDisablePPM;
                    m_xmlProtractor.Font.DisablePPM = value;
                    OnPropertyChanged(ART_TAG.TAG_FONT_DISABLE_PPM, oldDisablePPM, value);
                }
            }
        }

        /// <summary>
        /// Returns a bool value indicating whether the label is visible or not.
        /// </summary>
        public bool IsLabelVisible
        {
            get
            {
                CheckAccess(ImGearARTAccessRights.View);
                // When true, Render draws the angle label at the head, and both GetRenderBounds
                // methods widen the extent to hold it.
                return m_xmlProtractor.IsLabelVisible;
            }
            set
            {
                CheckAccess(ImGearARTAccessRights.Edit);
                if (m_xmlProtractor.IsLabelVisible != value)
                {
                    bool oldLabelVisible = IsLabelVisible;
                    m_xmlProtractor.IsLabelVisible = value;
                    OnPropertyChanged(ART_TAG.TAG_IS_LABEL_VISIBLE, oldLabelVisible, value);
                }
            }
        }

        /// <summary>
        /// Gets or sets the cap style of a protractor.
        /// The Cap Style only works when <see cref="ImGearART.LegacyAppearanceModeEnabled"/> has been set to false.
        /// </summary>
        /// <returns>The cap style of the protractor.</returns>
        public ImGearARTCapStyle CapStyle
        {
            get
            {
                CheckAccess(ImGearARTAccessRights.View);
                return (ImGearARTCapStyle)m_xmlProtractor.CapStyle;
            }
            set
            {
                CheckAccess(ImGearARTAccessRights.Edit);
                int newValue = (int)value;
                if (m_xmlProtractor.CapStyle != newValue)
                {
                    ImGearARTCapStyle oldValue = CapStyle;
                    m_xmlProtractor.CapStyle = newValue;
                    OnPropertyChanged(ART_TAG.TAG_MARK_BEGGING_CAP_STYLE, oldValue, value);
                }
            }
        }

        /// <summary>
        /// Gets or sets the join style of a protractor.
        /// The Join Style only works when <see cref="ImGearART.LegacyAppearanceModeEnabled"/> has been set to false.
        /// </summary>
        /// <returns>The join style of the protractor.</returns>
        public ImGearARTJoinStyle JoinStyle
        {
            get
            {
                CheckAccess(ImGearARTAccessRights.View);
                return (ImGearARTJoinStyle)m_xmlProtractor.JoinStyle;
            }
            set
            {
                CheckAccess(ImGearARTAccessRights.Edit);
                int newValue = (int)value;
                if (m_xmlProtractor.JoinStyle != newValue)
                {
                    ImGearARTJoinStyle oldValue = JoinStyle;
                    m_xmlProtractor.JoinStyle = newValue;
                    OnPropertyChanged(ART_TAG.TAG_MARK_JOIN_STYLE, oldValue, value);
                }
            }
        }

        /// <summary>
        /// Writes the mark into a record in the layout the record constructor reads: the rectangle
        /// from the stored bounds, colour and line values, an opacity flag, one protractor block
        /// with bounds-relative points, then the font.
        /// </summary>
        internal override void WriteToXml(ImGearARTMarkInfo arcMark)
        {
            arcMark.Rectangle = A.F.CreateRect(m_xmlProtractor.Bounds);
            arcMark.Color = new ImGearRGBQuad(Color);
            arcMark.Q = Width;
            arcMark.R = (int)Style;
            // Only translucency is recorded. Below 255 the record's flag becomes 1; at 255 or
            // above the flag is left as the record already holds it.
            if (Opacity < 255)
            {
                arcMark.Opacity = 1;
            }

            // Points are shifted by minus the stored bounds origin. Since the reader adds the same
            // origin back, absolute positions survive the round trip even when the stored bounds
            // no longer enclose the current points.
            ProtractorDataBlock protractorDataBlock = new ProtractorDataBlock();
            protractorDataBlock.Point[0] = StartPoint;
            protractorDataBlock.Point[1] = HeadPoint;
            protractorDataBlock.Point[2] = EndPoint;

            protractorDataBlock.Point[0].Offset(-m_xmlProtractor.Bounds.X, -m_xmlProtractor.Bounds.Y);
            protractorDataBlock.Point[1].Offset(-m_xmlProtractor.Bounds.X, -m_xmlProtractor.Bounds.Y);
            protractorDataBlock.Point[2].Offset(-m_xmlProtractor.Bounds.X, -m_xmlProtractor.Bounds.Y);

            protractorDataBlock.NumeratorX = AspectNumeratorX;
            protractorDataBlock.DenominatorX = AspectDenominatorX;
            protractorDataBlock.NumeratorY = AspectNumeratorY;
            protractorDataBlock.DenominatorY = AspectDenominatorY;
            protractorDataBlock.ArcRadiusSize = ArcRadius;
            protractorDataBlock.Precision = Precision;
            // The block is filed under a name derived from a fixed identifier. The record
            // constructor finds it by its block type, not by that name.
            arcMark.GB(A.DE.B(4031), protractorDataBlock);

            // The font is written after the block, just as the record constructor reads it after
            // the blocks.
            A.F.ConvertXMLFontToExFontLOGFONT(m_xmlProtractor.Font, arcMark);

        }

        /// <summary>
        /// Returns the live state object, not a copy, and GetState returns the same reference, so
        /// anything written through it changes the mark directly.
        /// </summary>
        internal ImGearARTProtractorXML ProtractorXML
        {
            get { return m_xmlProtractor; }
        }

        internal override object GetState()
        {
            {
                return ProtractorXML;
            }
        }

        /// <summary>
        /// In bound-to-bitmap mode Render draws straight onto gg, with no origin shift and no
        /// opacity blending. Otherwise the mark is painted into an offscreen bitmap covering only
        /// its device extent, which is then composited using the mark's opacity.
        /// </summary>
        internal override void Draw(A.MB displayProcessingData, System.Drawing.Graphics gg)
        {
            if (displayProcessingData.DrawContentsMode == A.DrawContentsMode.DrawBoundToBitmap)
            {
                // An empty origin means points are used as ConvertPointRelative maps them, with
                // nothing subtracted, and gg also serves for measuring the label.
                Render(displayProcessingData, gg, new System.Drawing.Point(), gg);
                return;
            }

            // pageRec is the device extent, including padding and label room. Its top-left is the
            // origin subtracted from every rendered point, so the extent's corner maps to pixel
            // (0,0) of the bitmap.
            Rectangle pageRec = GetRenderBounds(displayProcessingData, gg);
            System.Drawing.Point pt = new System.Drawing.Point(pageRec.Left, pageRec.Top);

            // When Position is not -1 and a DestinationRectangle is given, the extent is clipped
            // to that rectangle, and nothing is drawn if the two do not overlap.
            if (displayProcessingData.Position != -1)
            {
                if (displayProcessingData.DestinationRectangle != null)
                {
                    System.Drawing.Rectangle tile = new System.Drawing.Rectangle(displayProcessingData.DestinationRectangle.Left, displayProcessingData.DestinationRectangle.Top, displayProcessingData.DestinationRectangle.Width, displayProcessingData.DestinationRectangle.Height);

                    if (!pageRec.IntersectsWith(tile))
                    {
                        return;
                    }

                    // After clipping, the bitmap covers only the overlap and the origin moves to
                    // its top-left. Parts of the mark outside it fall beyond the bitmap's edges.
                    pageRec.Intersect(tile);
                    pt.X = pageRec.Left;
                    pt.Y = pageRec.Top;
                }
            }


            using (Bitmap attr = new Bitmap(pageRec.Width, pageRec.Height))
            {
                using (Graphics attrGfx = Graphics.FromImage(attr))
                {
                    // Matrix33 scales each pixel's alpha, so Opacity 255 composites fully opaque
                    // and 128 at about half (128/255 ≈ 0.502). The pen and label brush are always
                    // opaque, so this is the only place opacity applies.
                    ColorMatrix attrCM = new ColorMatrix();
                    attrCM.Matrix33 = (Opacity / 255.0f);
                    ImageAttributes attrMap = new ImageAttributes();
                    attrMap.SetColorMatrix(attrCM, ColorMatrixFlag.Default, ColorAdjustType.Bitmap);

                    // gg, not the bitmap's Graphics, is passed for measuring, so the label is
                    // sized, and its bitmap created, against the target device.
                    Render(displayProcessingData, attrGfx, pt, gg);
                    // The bitmap is drawn back onto pageRec one to one in pixels, through the
                    // alpha-scaling attributes.
                    gg.DrawImage(attr, pageRec, 0, 0, pageRec.Width, pageRec.Height, GraphicsUnit.Pixel, attrMap);

                }
            }
        }
        /// <summary>
        /// Paints the arms, the optional label and the arc onto gg, mapping each page point through
        /// ConvertPointRelative. graphicsForMeasures is only used to measure the label, convert its
        /// size and create its bitmap, so it can differ from gg.
        /// </summary>
        void Render(A.MB displayProcessingData, System.Drawing.Graphics gg, System.Drawing.Point relativeOrigin, System.Drawing.Graphics graphicsForMeasures)
        {
            ImGearPoint startPoint = this.StartPoint;
            ImGearPoint headPoint = this.HeadPoint;
            ImGearPoint endPoint = this.EndPoint;

            System.Drawing.Point pt1 = ConvertPointRelative(displayProcessingData, relativeOrigin, startPoint);
            System.Drawing.Point pt2 = ConvertPointRelative(displayProcessingData, relativeOrigin, headPoint);
            System.Drawing.Point pt3 = ConvertPointRelative(displayProcessingData, relativeOrigin, endPoint);

            float thickness = displayProcessingData.Context.V(Width);
            // The pen colour has alpha 255. With a Width of 0 the arms and arc are skipped, but
            // the label is still drawn.
            System.Drawing.Color penColor = displayProcessingData.CreateColor(255, Color.Red, Color.Green, Color.Blue);
            System.Drawing.Pen attrPen = new System.Drawing.Pen(penColor, thickness);
            ImGearARTBorder.DASHSTYLE(attrPen, Style);
            // Only Flat and Round set the caps; any other cap style leaves the pen's default caps.
            switch (CapStyle)
            {
                case ImGearARTCapStyle.Flat:
                    attrPen.StartCap = System.Drawing.Drawing2D.LineCap.Flat;
                    attrPen.EndCap = System.Drawing.Drawing2D.LineCap.Flat;
                    attrPen.DashCap = System.Drawing.Drawing2D.DashCap.Flat;
                    break;
                case ImGearARTCapStyle.Round:
                    attrPen.StartCap = System.Drawing.Drawing2D.LineCap.Round;
                    attrPen.EndCap = System.Drawing.Drawing2D.LineCap.Round;
                    attrPen.DashCap = System.Drawing.Drawing2D.DashCap.Round;
                    break;
            }

            // Likewise, only Miter and Round set LineJoin; other join styles keep the pen default.
            switch (JoinStyle)
            {
                case ImGearARTJoinStyle.Miter:
                    attrPen.LineJoin = System.Drawing.Drawing2D.LineJoin.Miter;
                    break;
                case ImGearARTJoinStyle.Round:
                    attrPen.LineJoin = System.Drawing.Drawing2D.LineJoin.Round;
                    break;
            }

            if (Width != 0)
            {
                // A single polyline runs start, head, end, so the join style shapes the corner at
                // the head.
                gg.DrawLines(attrPen, new System.Drawing.Point[] { pt1, pt2, pt3 });
            }

            // Each arm's direction is measured from the head, first towards the start and then
            // towards the end, reusing the two-point array.
            ImGearPoint[] attrPoints = new ImGearPoint[2];
            attrPoints[0].X = headPoint.X;
            attrPoints[0].Y = headPoint.Y;
            attrPoints[1].X = startPoint.X;
            attrPoints[1].Y = startPoint.Y;
            double startAngle = CalculateSingleAngle(this, attrPoints);

            attrPoints[0].X = headPoint.X;
            attrPoints[0].Y = headPoint.Y;
            attrPoints[1].X = endPoint.X;
            attrPoints[1].Y = endPoint.Y;
            double endAngle = CalculateSingleAngle(this, attrPoints);

            // The difference is wrapped into [0,360) and folded above 180, so the label shows the
            // inner angle from 0 to 180. For example, arms at 0 and 90 give -90, then 270, then
            // 90.
            double sweepAngle = startAngle - endAngle;
            if (sweepAngle < 0)
            {
                sweepAngle += 360;
            }
            if (sweepAngle > 180)
            {
                sweepAngle = 360 - sweepAngle;
            }

            if (IsLabelVisible)
            {
                System.Drawing.StringFormat format = System.Drawing.StringFormat.GenericDefault;
                format.Alignment = System.Drawing.StringAlignment.Near;
                format.LineAlignment = StringAlignment.Near;

                // The text brush reuses the opaque pen colour, and the font is the one Context.O
                // returns for the stored XML font.
                System.Drawing.Font font = displayProcessingData.Context.O(this.m_xmlProtractor.Font);
                System.Drawing.SolidBrush solidBrush = new System.Drawing.SolidBrush(penColor);
                string attrPrec = "0";
                // Builds the number format: Precision 2 gives "0.0.0", and since .NET custom
                // formats ignore each '.' after the first, this shows two decimals, e.g. 45.678 as
                // "45.68 °". Precision is capped at 10; zero or less leaves "0", rounding to whole
                // degrees.
                for (int i = Math.Min(Precision, 10); i-- > 0; ) attrPrec += ".0";
                string text = string.Format("{0} °", sweepAngle.ToString(attrPrec));
                System.Drawing.SizeF attrTextSizeF = new System.Drawing.SizeF();
                attrTextSizeF = graphicsForMeasures.MeasureString(text, font);

                System.Drawing.RectangleF attrTextRectF = new System.Drawing.RectangleF(0, 0, attrTextSizeF.Width, attrTextSizeF.Height);
                attrTextRectF = ConvertCoordinates(attrTextRectF, graphicsForMeasures);
                // The label gets its own bitmap, sized from the measured text after
                // ConvertCoordinates, so it can be rotated or flipped to the page orientation
                // before placement.
                System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap((int)attrTextRectF.Width, (int)attrTextRectF.Height, graphicsForMeasures);
                System.Drawing.Graphics graph = System.Drawing.Graphics.FromImage(bitmap);
                float rotatedWidth;
                float rotatedHeight;
                // When the orientation transposes axes, RotateFlip swaps the bitmap's width and
                // height, so the destination size is swapped to match.
                if (ImGearPageDisplay.IsTransposed(displayProcessingData.Context.AB))
                {
                    rotatedWidth = attrTextRectF.Height;
                    rotatedHeight = attrTextRectF.Width;
                }
                else
                {
                    rotatedWidth = attrTextRectF.Width;
                    rotatedHeight = attrTextRectF.Height;
                }
                graph.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;
                graph.DrawString(text, font, solidBrush, 0, 0, format);
                RotateFlipType flipType = ImGearPageDisplay.mappingRotateFlipType(displayProcessingData.Context.AB);
                // The rotate/flip type comes from ImGearPageDisplay's mapping of the same
                // orientation, so the text turns with the page.
                bitmap.RotateFlip(flipType);

                // The label's top-left starts at the head point and is then moved by
                // GetOffsetToDrawLabel, which for several orientations puts it above or to the
                // left of the head.
                System.Drawing.Rectangle attrRecto = new System.Drawing.Rectangle(pt2.X, pt2.Y, (int)rotatedWidth, (int)rotatedHeight);
                System.Drawing.SizeF attrOffset = GetOffsetToDrawLabel(attrTextSizeF, displayProcessingData.Context.AB);
                attrRecto.X += (int)Math.Round(attrOffset.Width);
                attrRecto.Y += (int)Math.Round(attrOffset.Height);
                gg.DrawImage(bitmap, attrRecto, 0, 0, (int)rotatedWidth, (int)rotatedHeight, GraphicsUnit.Pixel);
                graph.Dispose();
                bitmap.Dispose();
            }



            // The arc needs a nonzero ArcRadius, and the smallest of both arm lengths and
            // ArcRadius must exceed 0.5, so a collapsed arm suppresses it. Arms of 40 and 60 with
            // ArcRadius 100 give a minDistance of 40.
            if (ArcRadius != 0)
            {
                double distance1 = Math.Sqrt(Math.Pow(StartPoint.X - HeadPoint.X, 2) + Math.Pow(StartPoint.Y - HeadPoint.Y, 2));
                double distance2 = Math.Sqrt(Math.Pow(EndPoint.X - HeadPoint.X, 2) + Math.Pow(EndPoint.Y - HeadPoint.Y, 2));
                double minDistance = Math.Min(Math.Min(distance1, distance2), ArcRadius);
                if (minDistance > 0.5)
                {
                    ImGearPoint arcCenter = new ImGearPoint(HeadPoint.X, HeadPoint.Y);
                    System.Drawing.Point pt4 = ConvertPointRelative(displayProcessingData, relativeOrigin, arcCenter);
                    KeyValuePair<double, double> sweepAnglesArc = CalculateAnglesForArc(displayProcessingData);
                    // attrArcRad is a diameter: DrawArc takes a bounding square, centred on the
                    // head by subtracting half of it. Legacy mode scales ArcRadius by the larger
                    // DPI divided by A.G.A; otherwise it is twice the rounded minDistance through
                    // Context.V, e.g. minDistance 30.4 gives V(60).
                    int attrArcRad = IsLegacyAppearanceModeEnabled ? (int)(ArcRadius * Math.Max(gg.DpiX, gg.DpiY) / A.G.A) : displayProcessingData.Context.V(2 * (int)Math.Round(minDistance));
                    if (Width != 0)
                    {
                        // Start and sweep come from CalculateAnglesForArc on device points, so the
                        // arc spans the smaller angle between the arms.
                        gg.DrawArc(attrPen, pt4.X - attrArcRad / 2, pt4.Y - attrArcRad / 2, attrArcRad, attrArcRad, (float)sweepAnglesArc.Key, (float)sweepAnglesArc.Value); 
                    }
                }
            }
        }

        /// <summary>
        /// Computes the device rectangle covered by the mark, including its label.
        /// </summary>
        /// <param name="displayProcessingData">Used to pass rendering info to the class.</param>
        /// <param name="graphicsForMeasures">The Graphics object used to measure the label.</param>
        private Rectangle GetRenderBounds(A.MB displayProcessingData, System.Drawing.Graphics graphicsForMeasures)
        {
            // Gathers the point arrays that ImGearARTLine.GetHeadPoints returns for the start arm
            // in both directions and for the end arm towards the head, all with no head type, and
            // takes their extremes.
            System.Drawing.Point[] startSegment = ImGearARTLine.GetHeadPoints(displayProcessingData.PageDisplay, StartPoint, HeadPoint, 0, 0, ImGearARTLineHeadType.NONE);
            System.Drawing.Point[] headSegment = ImGearARTLine.GetHeadPoints(displayProcessingData.PageDisplay, HeadPoint, StartPoint, 0, 0, ImGearARTLineHeadType.NONE);
            System.Drawing.Point[] endSegment = ImGearARTLine.GetHeadPoints(displayProcessingData.PageDisplay, EndPoint, HeadPoint, 0, 0, ImGearARTLineHeadType.NONE);

            System.Drawing.Point[] points = new System.Drawing.Point[startSegment.Length + headSegment.Length + endSegment.Length];
            startSegment.CopyTo(points, 0);
            headSegment.CopyTo(points, startSegment.Length);
            endSegment.CopyTo(points, startSegment.Length + headSegment.Length);

            int minXCoordinate;
            int minYCoordinate;
            int maxXCoordinate;
            int maxYCoordinate;
            minXCoordinate = maxXCoordinate = points[0].X;
            minYCoordinate = maxYCoordinate = points[0].Y;

            for (int i = 1; i < points.Length; i++)
            {
                minXCoordinate = Math.Min(minXCoordinate, points[i].X);
                minYCoordinate = Math.Min(minYCoordinate, points[i].Y);
                maxXCoordinate = Math.Max(maxXCoordinate, points[i].X);
                maxYCoordinate = Math.Max(maxYCoordinate, points[i].Y);
            }

            int b = 0;

            // Each side is padded by twice V(Width + ArcRadius), e.g. Width 2 and ArcRadius 20 pad
            // by 2·V(22). Minimums are clamped at 0, so the extent never starts at a negative
            // coordinate.
            b = displayProcessingData.Context.V((int)(Width + ArcRadius)) * 2;
            minXCoordinate = Math.Max(0, minXCoordinate - b);
            minYCoordinate = Math.Max(0, minYCoordinate - b);
            maxXCoordinate += b;
            maxYCoordinate += b;

            // With a label, the extent widens by the label's size and its orientation offset. The
            // string measured is the format pattern built from Precision, e.g. "0.0.0" for 2, not
            // a formatted angle.
            if (IsLabelVisible)
            {
                System.Drawing.Font font = displayProcessingData.Context.O(this.m_xmlProtractor.Font);
                string attrPrec = "0";
                for (int i = Math.Max(0, Math.Min(Precision, 10)); i-- > 0; ) attrPrec += ".0";
                System.Drawing.SizeF attrTextSizeF = graphicsForMeasures.MeasureString(attrPrec, font);
                System.Drawing.RectangleF attrTextRectF = new RectangleF(0, 0, attrTextSizeF.Width, attrTextSizeF.Height);
                attrTextRectF = ConvertCoordinates(attrTextRectF, graphicsForMeasures);
                float w, h;

                if (ImGearPageDisplay.IsTransposed(displayProcessingData.Context.AB))
                {
                    w = attrTextRectF.Height;
                    h = attrTextRectF.Width;
                }
                else
                {
                    w = attrTextRectF.Width;
                    h = attrTextRectF.Height;
                }

                System.Drawing.Rectangle textBounds = new System.Drawing.Rectangle(0, 0, (int)w, (int)h);
                System.Drawing.SizeF offset = GetOffsetToDrawLabel(attrTextSizeF, displayProcessingData.Context.AB);

                int ww = (int)Math.Round(offset.Width);
                int hh = (int)Math.Round(offset.Height);
                // The offset shifts both sides: text 40 wide with offset -40 moves the minimum X
                // left by 80 and leaves the maximum unchanged, before the clamp at 0.
                minXCoordinate = Math.Max(0, minXCoordinate - textBounds.Width + ww);
                minYCoordinate = Math.Max(0, minYCoordinate - textBounds.Height + hh);
                maxXCoordinate += textBounds.Width + ww;
                maxYCoordinate += textBounds.Height + hh;
            }

            // Width and height include both extremes, hence the +1: X from 10 to 20 gives a width
            // of 11.
            return new Rectangle(minXCoordinate, minYCoordinate, maxXCoordinate - minXCoordinate + 1, maxYCoordinate - minYCoordinate + 1);
        }

        /// <summary>
        /// Passes a page point through Context.T and subtracts relativeOrigin. With origin
        /// (100,50), a result of (130,70) becomes (30,20) inside the offscreen bitmap.
        /// </summary>
        private static Point ConvertPointRelative(A.MB displayProcessingData,
            System.Drawing.Point relativeOrigin, ImGearPoint point)
        {
            Point pt = displayProcessingData.Context.T(point);
            pt.X -= relativeOrigin.X;
            pt.Y -= relativeOrigin.Y;

            return pt;
        }

        // computes the offset to add when drawing the text label around the angle's arc
        private static SizeF GetOffsetToDrawLabel(SizeF textSize, ImGearOrientationModes orientation)
        {
            SizeF offset = new SizeF();
            // Orientations without a case keep (0,0), leaving the label's top-left on the head.
            // Cases whose names start with LEFT or RIGHT offset by the text height horizontally
            // and the text width vertically. For example, BOTTOM_RIGHT with 40×12 text gives
            // (-40,-12), so the label ends at the head.
            switch (orientation)
            {
                case ImGearOrientationModes.BOTTOM_LEFT:
                    offset.Width = 0;
                    offset.Height = -textSize.Height;
                    break;

                case ImGearOrientationModes.BOTTOM_RIGHT:
                    offset.Width = -textSize.Width;
                    offset.Height = -textSize.Height;
                    break;

                case ImGearOrientationModes.LEFT_BOTTOM:
                    offset.Width = 0;
                    offset.Height = -textSize.Width;
                    break;

                case ImGearOrientationModes.RIGHT_BOTTOM:
                    offset.Width = -textSize.Height;
                    offset.Height = -textSize.Width;
                    break;

                case ImGearOrientationModes.RIGHT_TOP:
                    offset.Width = -textSize.Height;
                    offset.Height = 0;
                    break;

                case ImGearOrientationModes.TOP_RIGHT:
                    offset.Width = -textSize.Width;
                    offset.Height = 0;
                    break;
            }

            return offset;
        }

        /// <summary>
        /// Hands drawing to the supplied renderer; with none given, nothing is drawn.
        /// </summary>
        internal override void Draw(A.IMarkRenderer args, A.K graphicsForMeasures, A.G mark)
        {
            if (args != null)
            {
                args.Draw(this, graphicsForMeasures, mark);
            }
        }



        /// <summary>
        /// Calculates the angles of the ellipse for representing the arc at the angle specified.
        /// </summary>
        /// <returns>First coordinate is the start angle, the second is the sweep angle.</returns>
        private KeyValuePair<double, double> CalculateAnglesForArc(A.MB displayProcessingData)
        {
            // Returns the pair (0,0) when ArcRadius is zero or negative. Render only calls this
            // method once ArcRadius is above 0.5.
            if (ArcRadius <= 0)
            {
                return new KeyValuePair<double, double>();
            }

            Func<double[], double[], double[]> subtractCoordinates = delegate(double[] point1, double[] point2)
                {
                    return new double[] { point1[0] - point2[0], point1[1] - point2[1] };
                };

            Func<double[], double> vectorLength = delegate(double[] p)
                {
                    return Math.Sqrt(p[0] * p[0] + p[1] * p[1]);
                };

            Func<double[], double[], double> multiplyCoordinates = delegate(double[] a, double[] b)
            {
                return a[0] * b[0] + a[1] * b[1];
            };

            Func<double[], double[], int> findQuadrant = delegate(double[] a, double[] b)
                {
                    double[] vectAB = subtractCoordinates(a, b);
                    if (vectAB[0] >= 0 && vectAB[1] >= 0)
                    {
                        return 1;
                    }
                    else if (vectAB[0] >= 0 && vectAB[1] <= 0)
                    {
                        return 2;
                    }
                    else if (vectAB[0] <= 0 && vectAB[1] <= 0)
                    {
                        return 3;
                    }

                    return 4;
                };

            Func<System.Drawing.Point, double[]> convertPoint = delegate(System.Drawing.Point point)
                {
                    return new double[] { point.X, point.Y };
                };

            // Works on points passed through Context.T, so angles follow the drawn device layout,
            // unlike the aspect-scaled page angles of CalculateSingleAngle.
            double[] pt0 = convertPoint(displayProcessingData.Context.T(StartPoint));
            double[] pt1 = convertPoint(displayProcessingData.Context.T(HeadPoint));
            double[] pt2 = convertPoint(displayProcessingData.Context.T(EndPoint));

            double[] out0 = subtractCoordinates(pt0, pt1);
            double[] out2 = subtractCoordinates(pt2, pt1);
            // vectDown is the unit +X vector. The acos of the dot product over the arm length
            // gives each arm's angle from +X between 0 and 180 degrees, which cannot tell up from
            // down.
            double[] vectDown = new double[] { 1, 0 };

            double startAngle = Math.Acos(multiplyCoordinates(vectDown, out0) / vectorLength(out0));
            double endAngle = Math.Acos(multiplyCoordinates(vectDown, out2) / vectorLength(out2));

            startAngle *= 180.0f / Math.PI;
            endAngle *= 180.0f / Math.PI;

            // findQuadrant reports 2 or 3 for arm vectors with y < 0 (upwards on a y-down device)
            // and for a purely leftward one. Those angles become 360 minus acos, giving clockwise
            // degrees from +X as DrawArc expects; e.g. vector (0,-10) gives acos 90, quadrant 2,
            // so 270.
            int startQuadrant = findQuadrant(pt0, pt1);
            int endQuadrant = findQuadrant(pt2, pt1);

            if (startQuadrant == 2 || startQuadrant == 3)
            {
                startAngle = 360 - startAngle;
            }

            if (endQuadrant == 2 || endQuadrant == 3)
            {
                endAngle = 360 - endAngle;
            }

            // The arc takes the shorter way round: start 30 and end 300 differ by 270, so the
            // start becomes 300 and the sweep 90, running through 360 to 30.
            double sweepAngle = Math.Abs(startAngle - endAngle);

            return new KeyValuePair<double, double>(sweepAngle > 180 ? Math.Max(startAngle, endAngle) : Math.Min(startAngle, endAngle), sweepAngle > 180 ? 360 - sweepAngle : sweepAngle);
        }

        /// <summary>
        /// Returns the direction from attrPoints[0] to attrPoints[1] in degrees, counterclockwise
        /// from +X with Y counted upward. The X and Y differences are first scaled by the
        /// horizontal and vertical aspect fractions. Results lie in [0,360); the exception is when
        /// both scaled differences are zero, where it returns 90 if the first point's Y is smaller
        /// and -90 otherwise.
        /// </summary>
        internal static double CalculateSingleAngle(IImGearARTProtractor mark, ImGearPoint[] attrPoints)
        {
            ImGearPoint[] attrCoordinates = new ImGearPoint[2];
            attrCoordinates[0].X = mark.AspectNumeratorX;
            attrCoordinates[0].Y = mark.AspectDenominatorX;
            attrCoordinates[1].X = mark.AspectNumeratorY;
            attrCoordinates[1].Y = mark.AspectDenominatorY;

            // When all four aspect values are 0 they become 1, giving unscaled differences. For
            // example, head (50,50) to start (10,10) gives dx -40 and dy 40, atan(-1) = -45°, and
            // adding 180 gives 135.
            if (attrCoordinates[0].X == 0 && attrCoordinates[0].Y == 0 && attrCoordinates[1].X == 0 && attrCoordinates[1].Y == 0)
            {
                attrCoordinates[0].Y = attrCoordinates[1].Y = attrCoordinates[0].X = attrCoordinates[1].X = 1;
            }

            double angle;
            double dx, dy;

            dx = (attrPoints[1].X - attrPoints[0].X) * (attrCoordinates[0].X) / (double)attrCoordinates[0].Y;
            // The Y difference is taken in reverse order, so moving towards smaller Y on the page
            // counts as a positive angle.
            dy = (attrPoints[0].Y - attrPoints[1].Y) * (attrCoordinates[1].X) / (double)attrCoordinates[1].Y;

            if (dx == 0 && dy == 0)
            {
                if (attrPoints[0].Y < attrPoints[1].Y)
                    angle = Math.PI / 2;
                else
                    angle = Math.PI / 2 * -1;
            }
            else
            {
                // The arctangent of dy/dx lies in (-90,90), so 360 is added for the lower right
                // quarter and 180 for any negative dx, landing every case in [0,360).
                if (dx != 0)
                {
                    double tangente = dy / dx;
                    if (dx >= 0 && dy >= 0)
                        angle = Math.Atan(tangente);
                    else if (dx >= 0 && dy < 0)
                        angle = Math.Atan(tangente) + Math.PI * 2;
                    else
                        angle = Math.Atan(tangente) + Math.PI;
                }
                else
                {
                    // With dx 0 only the sign of dy matters: positive gives 90, and negative gives
                    // -90 plus 360, which is 270.
                    if (dx >= 0 && dy >= 0)
                        angle = Math.Atan2(dy, dx);
                    else if (dx >= 0 && dy < 0)
                        angle = Math.Atan2(dy, dx) + Math.PI * 2;
                    else
                        angle = Math.Atan2(dy, dx) + Math.PI;
                }
            }
            angle *= 180 / Math.PI;

           
            return angle;
        }

        /// <summary>
        /// Stores the type as an int in the XML mark, which is where the Type property reads it.
        /// </summary>
        internal override void VersionInitialize(ImGearARTMarkType type)
        {
            m_xmlProtractor.Mark.Type = (int)type;
        }
        /// <summary>
        /// Defers to the page-wide ImGearARTPage.MarkRenderer; without one, every position reports
        /// OUTSIDE.
        /// </summary>
        internal override ImGearARTMarkHitTest HitTest(ImGearDoublePoint deviceCoordinates, A.K markMeasurementEventArgs, A.G transformationEventArgs, bool handle)
        {

            if (ImGearARTPage.MarkRenderer != null)
            {
                return ImGearARTPage.MarkRenderer.HitTest(this, deviceCoordinates, markMeasurementEventArgs, transformationEventArgs, handle);
            }

            return ImGearARTMarkHitTest.OUTSIDE;
        }

        /// <summary>
        /// Moves the current mark.
        /// </summary>
        /// <param name="offsetX">The amount to offset the mark on the X axis.</param>
        /// <param name="offsetY">The amount to offset the mark on the Y axis.</param>
        public override void Move(int offsetX, int offsetY)
        {
            // Needs only the Move right: the stored bounds and each XML point are shifted in
            // place, bypassing the point setters and their Resize check. Point notifications and
            // the move notice follow only for a nonzero offset, and are raised with the tag alone.
            CheckAccess(ImGearARTAccessRights.Move);
            m_xmlProtractor.Bounds.X += offsetX;
            m_xmlProtractor.Bounds.Y += offsetY;

            foreach (ImGearARTXMLpoint point in m_xmlProtractor.Points)
            {
                point.X += offsetX;
                point.Y += offsetY;
            }

            if (offsetX != 0 || offsetY != 0)
            {
                OnPropertyChanged(ART_TAG.TAG_START_POINT);
                OnPropertyChanged(ART_TAG.TAG_HEAD_POINT);
                OnPropertyChanged(ART_TAG.TAG_END_POINT);
                OnMarkMoved(offsetX, offsetY);
            }
        }

        /// <summary>
        /// Rotates the current protractor around a point.
        /// </summary>
        /// <param name="center">Rotation's center.</param>
        /// <param name="rotationAngle">Default angle to rotate.</param>
        /// <seealso cref="ImGearARTLine.Rotate"/>
        public override void Rotate(ImGearPoint center, ImGearRotationValues rotationAngle)
        {
            // Points are read straight from the XML slots, skipping the getters' View check. They
            // are written back through the setters between BeginChange and EndChange, so each
            // setter's Resize check and notification still apply. The stored XML bounds stay as
            // they were.
            BeginChange();
            StartPoint = RotatePointCounterClockwise(center, A.F.CreatePoint(m_xmlProtractor.Points[0]), rotationAngle);
            HeadPoint = RotatePointCounterClockwise(center, A.F.CreatePoint(m_xmlProtractor.Points[1]), rotationAngle);
            EndPoint = RotatePointCounterClockwise(center, A.F.CreatePoint(m_xmlProtractor.Points[2]), rotationAngle);

            bool forceBoundsCheck = EndChange();
            OnMarkRotated(center, rotationAngle);
        }

        /// <summary>
        /// Flips the current protractor on the horizontal, vertical or both axes.
        /// </summary>
        /// <param name="center">Rotation center.</param>
        /// <param name="flipMode">Flip direction.</param>
        /// <seealso cref="ImGearARTLine.Flip"/>
        public override void Flip(ImGearPoint center, ImGearFlipModes flipMode)
        {
            // Same pattern as Rotate; only the three points change, not the arc radius, width or
            // font.
            bool isRenderOnlyMark1 = BeginChange();
            StartPoint = FlipPoint(center, A.F.CreatePoint(m_xmlProtractor.Points[0]), flipMode);
            HeadPoint = FlipPoint(center, A.F.CreatePoint(m_xmlProtractor.Points[1]), flipMode);
            EndPoint = FlipPoint(center, A.F.CreatePoint(m_xmlProtractor.Points[2]), flipMode);
            bool forceBoundsCheck = EndChange();

            OnMarkFlipped(center, flipMode);
        }

        /// <summary>
        /// Resizes the current protractor.
        /// </summary>
        /// <param name="scaleX">Scale factor on the X axis, it's a multiplier.</param>
        /// <param name="scaleY">Scale factor on the Y axis, it's a multiplier.</param>
        /// <seealso cref="ImGearARTLine.Scale"/>
        public override void Scale(double scaleX, double scaleY)
        {
            // Besides the three points, ArcRadius and Width go through EnlargeLine and FontSize
            // through EnlargeLineExactValue; Width is skipped when no line record exists.
            // EndChange is called only when BeginChange returned true.
            bool isRenderOnlyMark1 = BeginChange();
            StartPoint = ScalePoint(A.F.CreatePoint(m_xmlProtractor.Points[0]), scaleX, scaleY);
            HeadPoint = ScalePoint(A.F.CreatePoint(m_xmlProtractor.Points[1]), scaleX, scaleY);
            EndPoint = ScalePoint(A.F.CreatePoint(m_xmlProtractor.Points[2]), scaleX, scaleY);
            ArcRadius = EnlargeLine(m_xmlProtractor.ArcRadisus, scaleX, scaleY);
            FontSize = EnlargeLineExactValue(m_xmlProtractor.Font.Size, scaleX, scaleY);
            if (m_xmlProtractor.Line != null)
                Width = EnlargeLine(m_xmlProtractor.Line.Width, scaleX, scaleY);
            if (isRenderOnlyMark1)
            {
                bool forceBoundsCheck = EndChange();
            }
            OnMarkScaled(scaleX, scaleY);
        }


        /// <summary>
        /// Returns the bounding ImGearRectangle for the protractor.
        /// </summary>
        /// <param name="pageDisplay">Display object used to create the protractor</param>
        /// <returns>Bounding rectangle</returns>
        public override ImGearRectangle GetRenderBounds(IImGearPageDisplay pageDisplay)
        {
            // Passes control the two arms with Width and CapStyle, the head corner with JoinStyle,
            // the arc's extreme points, the label inputs and the selection points, and returns
            // what control.C() yields.
            A.N control = new A.N(pageDisplay);
            control.F(StartPoint, HeadPoint, Width, CapStyle);
            control.F(EndPoint, HeadPoint, Width, CapStyle);
            control.G(HeadPoint, StartPoint, EndPoint, Width, JoinStyle);

            // recalculate startAngle & sweepAngle once again since mark coordinates may be changed
            ImGearPoint[] attrPoints = new ImGearPoint[] { HeadPoint, StartPoint };
            // Angles are recomputed from the current points, and the sweep is folded into 0..180
            // as in Render.
            double attrAngle1 = CalculateSingleAngle(this, attrPoints);
            attrPoints = new ImGearPoint[] { HeadPoint, EndPoint };
            double attrAngle2 = CalculateSingleAngle(this, attrPoints);
            double attrSweepAngle = attrAngle1 - attrAngle2;
            if (attrSweepAngle < 0)
            {
                attrSweepAngle += 360;
            }
            if (attrSweepAngle > 180)
            {
                attrSweepAngle = 360 - attrSweepAngle;
            }

            double d1 = Math.Sqrt(Math.Pow(StartPoint.X - HeadPoint.X, 2) + Math.Pow(StartPoint.Y - HeadPoint.Y, 2));
            double d2 = Math.Sqrt(Math.Pow(EndPoint.X - HeadPoint.X, 2) + Math.Pow(EndPoint.Y - HeadPoint.Y, 2));
            // minDist starts as the shorter arm or ArcRadius, truncated; e.g. arms 40 and 60 with
            // ArcRadius 30 give 30. It is then adjusted by control.J(Width) and passed through
            // control.J.
            int minDist = (int)(Math.Min(Math.Min(d1, d2), ArcRadius));
            minDist += control.J(Width);
            minDist = control.J(minDist);

            // These are points at minDist along each arm. Y is subtracted because the angles count
            // upward, so 90 degrees gives (Head.X, Head.Y - minDist).
            control.I(new ImGearPoint(HeadPoint.X + (int)Math.Round(minDist * Math.Cos(attrAngle1 * Math.PI / 180)), HeadPoint.Y - (int)Math.Round(minDist * Math.Sin(attrAngle1 * Math.PI / 180))));
            control.I(new ImGearPoint(HeadPoint.X + (int)Math.Round(minDist * Math.Cos(attrAngle2 * Math.PI / 180)), HeadPoint.Y - (int)Math.Round(minDist * Math.Sin(attrAngle2 * Math.PI / 180))));
            // The -90 that CalculateSingleAngle returns when both scaled differences are zero
            // becomes 270, so the quadrant tests below see values in [0,360).
            if (attrAngle1 < 0)
            {
                attrAngle1 += 360;
            }

            if (attrAngle2 < 0)
            {
                attrAngle2 += 360;
            }

            // When the arc between the arms crosses an axis direction, its farthest point lies on
            // that axis rather than at an arm end, so attrCN adds it. Adjacent quarters add one
            // axis offset, e.g. arms at 45 and 135 cross 90 (up), so Y drops by minDist. Opposite
            // quarters add a corner covering two axes, chosen by which way the shorter arc runs,
            // e.g. 10 and 200 give (+minDist,+minDist). Arms in one quarter leave (0,0), adding
            // only the head.
            ImGearPoint attrCN = new ImGearPoint(0, 0);

            if (attrAngle1 >= 0 && attrAngle1 < 90)
            {
                if (attrAngle2 >= 90 && attrAngle2 < 180)
                {
                    attrCN.Y -= minDist;
                }
                else if (attrAngle2 >= 180 && attrAngle2 < 270)
                {
                    if ((attrAngle2 > attrAngle1 + 180))
                    {
                        attrCN.X += minDist;
                        attrCN.Y += minDist;
                    }
                    else
                    {
                        attrCN.X -= minDist;
                        attrCN.Y -= minDist;
                    }
                }
                else if (attrAngle2 >= 270 && attrAngle2 < 360)
                {
                    attrCN.X += minDist;
                }
            }
            else if (attrAngle1 >= 90 && attrAngle1 < 180)
            {
                if (attrAngle2 >= 0 && attrAngle2 < 90)
                {
                    attrCN.Y -= minDist;
                }
                else if (attrAngle2 >= 180 && attrAngle2 < 270)
                {
                    attrCN.X -= minDist;
                }
                else if (attrAngle2 >= 270 && attrAngle2 < 360)
                {
                    if ((attrAngle2 > attrAngle1 + 180))
                    {
                        attrCN.X += minDist;
                        attrCN.Y -= minDist;
                    }
                    else
                    {
                        attrCN.X -= minDist;
                        attrCN.Y += minDist;
                    }
                }
            }
            else if (attrAngle1 >= 180 && attrAngle1 < 270)
            {
                if (attrAngle2 >= 0 && attrAngle2 < 90)
                {
                    if ((attrAngle1 > attrAngle2 + 180))
                    {
                        attrCN.X += minDist;
                        attrCN.Y += minDist;
                    }
                    else
                    {
                        attrCN.X -= minDist;
                        attrCN.Y -= minDist;
                    }
                }
                else if (attrAngle2 >= 90 && attrAngle2 < 180)
                {
                    attrCN.X -= minDist;
                }
                else if (attrAngle2 >= 270 && attrAngle2 < 360)
                {
                    attrCN.Y += minDist;
                }
            }
            else if (attrAngle1 >= 270 && attrAngle1 < 360)
            {
                if (attrAngle2 >= 0 && attrAngle2 < 90)
                {
                    attrCN.X -= minDist;
                }
                else if (attrAngle2 >= 90 && attrAngle2 < 180)
                {
                    if ((attrAngle1 > attrAngle2 + 180))
                    {
                        attrCN.X += minDist;
                        attrCN.Y -= minDist;
                    }
                    else
                    {
                        attrCN.X -= minDist;
                        attrCN.Y += minDist;
                    }
                }
                else if (attrAngle2 >= 180 && attrAngle2 < 270)
                {
                    attrCN.Y += minDist;
                }
            }
            control.I(new ImGearPoint(HeadPoint.X + attrCN.X, HeadPoint.Y + attrCN.Y));
            // When the arms are nearly opposite, differing by 179 to 181 degrees, either half
            // circle might be the shorter arc, so the mirrored extreme point is added as well.
            if (Math.Abs(attrAngle1 - attrAngle2) > 179 && Math.Abs(attrAngle1 - attrAngle2) < 181)
            {
                control.I(new ImGearPoint(HeadPoint.X - attrCN.X, HeadPoint.Y - attrCN.Y));
            }

            // The label region is included only when the label is visible, as in Render.
            if (IsLabelVisible)
            {
                ImGearPoint attrCenter = new ImGearPoint(HeadPoint.X, HeadPoint.Y);
                control.D(attrCenter, attrSweepAngle, m_xmlProtractor.Font, Precision, "0"); 
            }
            control.H(this.SelectionType, this.SelectionPoints, 4, Bounds, 4);
            return control.C();
        }

        internal override void ResetState()
        {
            // Refreshes the stored XML bounds from the current points when all three slots are
            // present, so the origin WriteToXml uses matches the computed Bounds again. It then
            // stores RC()'s result as the mark's UserData and passes the mark to XC.
            if (m_xmlProtractor != null)
            {
                if (m_xmlProtractor.Points[0] != null && m_xmlProtractor.Points[1] != null && m_xmlProtractor.Points[2] != null)
                {
                    m_xmlProtractor.Bounds = A.F.CreateXMLRect(Bounds);
                }
            }

            if (m_xmlProtractor != null && m_xmlProtractor.Mark != null)
            {
                m_xmlProtractor.Mark.UserData = RC();
                XC(m_xmlProtractor.Mark);
            }
        }

        internal override void ApplyState(A.NB cachedData)
        {
            // m_UserData is cleared first. TC and VC run only when the stored UserData is
            // non-empty, so empty or missing data leaves it cleared.
            m_UserData = null;

            if (m_xmlProtractor != null)
            {
                if (m_xmlProtractor.Mark != null && m_xmlProtractor.Mark.UserData != null)
                {
                    if (m_xmlProtractor.Mark.UserData.Length > 0)
                    {
                        TC(m_xmlProtractor.Mark.UserData);
                        VC(m_xmlProtractor.Mark);
                    }
                }
            }
        }

    }



}
