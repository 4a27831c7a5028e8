/*
 * Implements a three-point angle annotation whose whole state lives in one ImGearARTProtractorXML
 * object, with points, colors and fonts converted through ArtPageConverter. Public getters call
 * Validate with read access. Setters call Validate with edit or layout access, write only when the
 * value differs, and report the old and new values through OnAttributeChanged. Constructors either
 * adopt an existing XML object, build one from explicit points and attributes, or load one from a
 * FileHeader; FillData writes the same data back into a FileHeader, with points stored relative to
 * the bounds origin. The move, rotate, flip and scale operations change the three points, and
 * Reset and ApplyState save and restore the text value through Mark.UserData.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using ImageGear.Core;
using ImageGear.ART.XML;
using Resources;
using Palettes;
using Annotations;
using Annotations.Attributes;
using AnnotationCollections;
using HistoryActions;
using AccessFlags = Annotations.Attributes.AccessFlags;

namespace AnnotationMarks
{
    /// <summary>
    /// Keeps the start, middle and end points in Points[0], Points[1] and Points[2] of the backing
    /// object; GetBounds, Points, the point properties and the transforms all index those three
    /// slots.
    /// </summary>
    internal class ProtractorAnnotation : Mark, ITextAttributes
    {
        /// <summary>
        /// Gives every instance a fresh backing object. The FileHeader constructor relies on it,
        /// because it writes Bounds before anything else, while the other constructors replace it.
        /// </summary>
        private ImGearARTProtractorXML protractor = ArtPageConverter.CreateProtractorXml();

        public override bool IsVisible()
        {
            Validate( AccessFlags.ReadAccess() );

            return protractor.Mark.Visible;
        }

        public override void SetVisible( bool Visible )
        {
            Validate( AccessFlags.EditAccess() );

            // Compares before writing, so setting the current value again raises no
            // OnAttributeChanged.
            if( protractor.Mark.Visible != Visible )
            {
                // The old value is captured through the getter before the write, so the
                // notification carries both values.
                bool lOldValue = IsVisible();
                protractor.Mark.Visible = Visible;

                OnAttributeChanged( ResourceStrings.EI(), lOldValue, Visible );
            }
        }

        public override ConversionCode GetKind()
        {
            Validate( AccessFlags.ReadAccess() );

            // Mark.Type holds the integer that SetKind stores; it is cast straight back to
            // ConversionCode with no range check.
            return (ConversionCode)( protractor.Mark.Type );
        }

        public override ImGearRectangle GetBounds()
        {
            Validate( AccessFlags.ReadAccess() );

            // Starts from the rectangle spanned by the start and end points, then Join widens it
            // with the middle point so all three points are covered.
            ImGearRectangle lResult =
                new ImGearRectangle( StartPoint, EndPoint );
            lResult.Join( MiddlePoint );

            return lResult;
        }

        public override DataFormat State()
        {
                Validate( AccessFlags.ReadAccess() );

                // Returns a constant, whatever the points are.
                return DataFormat.HalfCircle;
        }

        public override ReadOnlyCollection<ImGearPoint> Points()
        {
                Validate( AccessFlags.ReadAccess() );

                // Builds a new list on each call, always in start, middle, end order, so a caller
                // cannot change the stored points through the returned collection.
                return new ReadOnlyCollection<ImGearPoint>( new List<ImGearPoint>
                {
                    StartPoint, MiddlePoint, EndPoint,
                } );
        }

        public ImGearPoint StartPoint
        {
            get
            {
                Validate( AccessFlags.ReadAccess() );

                // Converts the XML point to an ImGearPoint on every read.
                return ArtPageConverter.ToPoint( protractor.Points[0] );
            }
            set
            {
                // Point setters require layout access, while style properties use edit access.
                Validate( AccessFlags.LayoutAccess() );

                ImGearARTXMLpoint lNewPoint =
                    ArtPageConverter.ToPointXml( value );
                if( protractor.Points[0] != lNewPoint )
                {
                    // Reads the old point through the getter before Points[0] is replaced, so
                    // OnAttributeChanged gets both the old and the new position.
                    ImGearPoint lOldPoint = StartPoint;
                    protractor.Points[0] = lNewPoint;
                    OnAttributeChanged( ResourceStrings.qI(), lOldPoint, value );
                }
            }
        }

        public ImGearPoint MiddlePoint
        {
            get
            {
                Validate( AccessFlags.ReadAccess() );

                // Points[1] is the middle point; the Points collection and GetBounds treat it as
                // the vertex between start and end.
                return ArtPageConverter.ToPoint( protractor.Points[1] );
            }
            set
            {
                Validate( AccessFlags.LayoutAccess() );

                ImGearARTXMLpoint lNewPoint =
                    ArtPageConverter.ToPointXml( value );
                if( protractor.Points[1] != lNewPoint )
                {
                    ImGearPoint lOldPoint = MiddlePoint;
                    protractor.Points[1] = lNewPoint;
                    OnAttributeChanged( ResourceStrings.qJ(), lOldPoint, value );
                }
            }
        }

        public ImGearPoint EndPoint
        {
            get
            {
                Validate( AccessFlags.ReadAccess() );

                // Points[2] is the end point, which ImGearRectangle pairs with the start point in
                // GetBounds and in the constructors.
                return ArtPageConverter.ToPoint( protractor.Points[2] );
            }
            set
            {
                Validate( AccessFlags.LayoutAccess() );

                ImGearARTXMLpoint lNewPoint =
                    ArtPageConverter.ToPointXml( value );
                if( protractor.Points[2] != lNewPoint )
                {
                    ImGearPoint lOldPoint = EndPoint;
                    protractor.Points[2] = lNewPoint;
                    OnAttributeChanged( ResourceStrings.qi(), lOldPoint, value );
                }
            }
        }

        public IImGearRGBQuad LineColor
        {
            get
            {
                Validate( AccessFlags.ReadAccess() );

                // The XML rgb value is converted to an IImGearRGBQuad on each read.
                return ArtPageConverter.ToRgbQuad( protractor.Line.Color );
            }
            set
            {
                Validate( AccessFlags.EditAccess() );

                // The incoming color is converted first, so the comparison is made between XML rgb
                // values.
                ImGearARTXMLrgb lNewValue = ArtPageConverter.ToRgbXml( value );
                if( protractor.Line.Color != lNewValue )
                {
                    IImGearRGBQuad lOldValue = LineColor;
                    protractor.Line.Color = lNewValue;
                    OnAttributeChanged( ResourceStrings.IJ(), lOldValue, value );
                }
            }
        }

        public int LineWidth
        {
            get
            {
                Validate( AccessFlags.ReadAccess() );

                // Scale rescales this width through Mark.ScaleLength, but only when
                // protractor.Line is present.
                return protractor.Line.Width;
            }
            set
            {
                Validate( AccessFlags.EditAccess() );

                if( protractor.Line.Width != value )
                {
                    int lOldValue = LineWidth;
                    protractor.Line.Width = value;
                    OnAttributeChanged( ResourceStrings.Ep(), lOldValue, value );
                }
            }
        }

        public PaperSize LineStyle
        {
            get
            {
                Validate( AccessFlags.ReadAccess() );

                // Line.Style stores the integer form of PaperSize, and the cast back is unchecked.
                return (PaperSize)( protractor.Line.Style );
            }
            set
            {
                Validate( AccessFlags.EditAccess() );

                if( protractor.Line.Style != (int)value )
                {
                    PaperSize lOldValue = LineStyle;
                    protractor.Line.Style = (int)value;
                    OnAttributeChanged( ResourceStrings.Rd(), lOldValue, value );
                }
            }
        }

        public int Opacity
        {
            get
            {
                Validate( AccessFlags.ReadAccess() );

                // FillData sets the header's ValueA flag for any opacity below 255. The FileHeader
                // constructor turns a nonzero ValueA into FileHeader.MaxEntries.
                return protractor.Opacity;
            }
            set
            {
                Validate( AccessFlags.EditAccess() );

                if( protractor.Opacity != value )
                {
                    int lOldValue = Opacity;
                    protractor.Opacity = value;
                    OnAttributeChanged( ResourceStrings.lZ(), lOldValue, value );
                }
            }
        }

        public int AspectNumeratorX
        {
            get
            {
                Validate( AccessFlags.ReadAccess() );

                // ComputeAngle uses AspectNumeratorX over AspectDenominatorX as the factor on X
                // differences; when all four aspect values are zero, it treats them as 1:1.
                return protractor.AspectNumeratorX;
            }
            set
            {
                Validate( AccessFlags.EditAccess() );

                if( protractor.AspectNumeratorX != value )
                {
                    int lOldValue = AspectNumeratorX;
                    protractor.AspectNumeratorX = value;
                    OnAttributeChanged( ResourceStrings.vB(), lOldValue, value );
                }
            }
        }

        public int AspectDenominatorX
        {
            get
            {
                Validate( AccessFlags.ReadAccess() );

                // Serves as a divisor in ComputeAngle, and round-trips through SecondValue of a
                // ThreePointRecord.
                return protractor.AspectDenominatorX;
            }
            set
            {
                Validate( AccessFlags.EditAccess() );

                if( protractor.AspectDenominatorX != value )
                {
                    int lOldValue = AspectDenominatorX;
                    protractor.AspectDenominatorX = value;
                    OnAttributeChanged( ResourceStrings.vb(), lOldValue, value );
                }
            }
        }

        public int AspectNumeratorY
        {
            get
            {
                Validate( AccessFlags.ReadAccess() );

                // Used with AspectDenominatorY as the factor on Y differences in ComputeAngle; it
                // round-trips through ThirdValue.
                return protractor.AspectNumeratorY;
            }
            set
            {
                Validate( AccessFlags.EditAccess() );

                if( protractor.AspectNumeratorY != value )
                {
                    int lOldValue = AspectNumeratorY;
                    protractor.AspectNumeratorY = value;
                    OnAttributeChanged( ResourceStrings.vC(), lOldValue, value );
                }
            }
        }

        public int AspectDenominatorY
        {
            get
            {
                Validate( AccessFlags.ReadAccess() );

                return protractor.AspectDenominatorY;
            }
            set
            {
                Validate( AccessFlags.EditAccess() );

                if( protractor.AspectDenominatorY != value )
                {
                    int lOldValue = AspectDenominatorY;
                    protractor.AspectDenominatorY = value;
                    OnAttributeChanged( ResourceStrings.vc(), lOldValue, value );
                }
            }
        }

        public int ArcRadius
        {
            get
            {
                Validate( AccessFlags.ReadAccess() );

                // Backed by the XML field ArcRadisus; it round-trips through FifthValue, and Scale
                // rescales it with Mark.ScaleLength.
                return protractor.ArcRadisus;
            }
            set
            {
                Validate( AccessFlags.EditAccess() );

                if( protractor.ArcRadisus != value )
                {
                    int lOldValue = ArcRadius;
                    protractor.ArcRadisus = value;
                    OnAttributeChanged( ResourceStrings.vk(), lOldValue, value );
                }
            }
        }

        public int Precision
        {
            get
            {
                Validate( AccessFlags.ReadAccess() );

                // Round-trips through SixthValue of the ThreePointRecord that FillData writes.
                return protractor.Precision;
            }
            set
            {
                Validate( AccessFlags.EditAccess() );

                if( protractor.Precision != value )
                {
                    int lOldValue = Precision;
                    protractor.Precision = value;
                    OnAttributeChanged( ResourceStrings.KS(), lOldValue, value );
                }
            }
        }

        public string FontName
        {
            get
            {
                Validate( AccessFlags.ReadAccess() );

                // The font properties read and write protractor.Font one field at a time. The
                // FileHeader constructor and FillData instead swap the whole font through
                // ToFontXml and ApplyFontXml.
                return protractor.Font.Name;
            }
            set
            {
                Validate( AccessFlags.EditAccess() );

                if( protractor.Font.Name != value )
                {
                    string lOldValue = FontName;
                    protractor.Font.Name = value;
                    OnAttributeChanged( ResourceStrings.Vj(), lOldValue, value );
                }
            }
        }

        public float FontSize
        {
            get
            {
                Validate( AccessFlags.ReadAccess() );

                // Scale rescales this with Mark.ScaleValue, not ScaleLength.
                return protractor.Font.Size;
            }
            set
            {
                Validate( AccessFlags.EditAccess() );

                if( protractor.Font.Size != value )
                {
                    float lOldValue = FontSize;
                    protractor.Font.Size = value;
                    OnAttributeChanged( ResourceStrings.VK(), lOldValue, value );
                }
            }
        }

        public Capabilities FontStyle
        {
            get
            {
                Validate( AccessFlags.ReadAccess() );

                // Font.Style holds the integer form of Capabilities; the cast back is unchecked.
                return (Capabilities)( protractor.Font.Style );
            }
            set
            {
                Validate( AccessFlags.EditAccess() );

                if( protractor.Font.Style != (int)value )
                {
                    Capabilities lOldValue = FontStyle;
                    protractor.Font.Style = (int)value;
                    OnAttributeChanged( ResourceStrings.Vk(), lOldValue, value );
                }
            }
        }

        public bool FontDisablePpm
        {
            get
            {
                Validate( AccessFlags.ReadAccess() );

                return protractor.Font.DisablePPM;
            }
            set
            {
                Validate( AccessFlags.EditAccess() );

                if( protractor.Font.DisablePPM != value )
                {
                    bool lOldValue = FontDisablePpm;
                    protractor.Font.DisablePPM = value;
                    OnAttributeChanged( ResourceStrings.VL(), lOldValue, value );
                }
            }
        }

        public bool LabelVisible
        {
            get
            {
                Validate( AccessFlags.ReadAccess() );

                // The flag is stored on the protractor object itself, not on its Font.
                return protractor.IsLabelVisible;
            }
            set
            {
                Validate( AccessFlags.EditAccess() );

                if( protractor.IsLabelVisible != value )
                {
                    bool lOldValue = LabelVisible;
                    protractor.IsLabelVisible = value;
                    OnAttributeChanged( ResourceStrings.vE(), lOldValue, value );
                }
            }
        }

        public Role CapStyle
        {
            get
            {
                Validate( AccessFlags.ReadAccess() );

                // Stored as an int. Each constructor except the XML one sets Role.RoleDefault
                // here, but only when IsLicensed returns true.
                return (Role)( protractor.CapStyle );
            }
            set
            {
                Validate( AccessFlags.EditAccess() );

                // Converts once, so the same integer is used for the comparison and the write.
                int lNewValue = (int)value;
                if( protractor.CapStyle != lNewValue )
                {
                    Role lOldValue = CapStyle;
                    protractor.CapStyle = lNewValue;
                    OnAttributeChanged( ResourceStrings.Vn(), lOldValue, value );
                }
            }
        }

        public SortDirection JoinStyle
        {
            get
            {
                Validate( AccessFlags.ReadAccess() );

                // Stored as an int; the constructors set SortDirection.Backward under the same
                // IsLicensed check as CapStyle.
                return (SortDirection)( protractor.JoinStyle );
            }
            set
            {
                Validate( AccessFlags.EditAccess() );

                int lNewValue = (int)value;
                if( protractor.JoinStyle != lNewValue )
                {
                    SortDirection lOldValue = JoinStyle;
                    protractor.JoinStyle = lNewValue;
                    OnAttributeChanged( ResourceStrings.vA(), lOldValue, value );
                }
            }
        }



        /// <summary>
        /// Adopts the given XML object as backing data without running any setter, so no validation
        /// or change notification takes place.
        /// </summary>
        internal ProtractorAnnotation( ImGearARTProtractorXML mark )
            : base( ConversionCode.LeftTop )
        {
            protractor = mark;
        }

        /// <summary>
        /// Loads from a FileHeader in a fixed order: bounds, line attributes, points, per-record
        /// geometry, then font. Values set through setters raise OnAttributeChanged whenever they
        /// differ from the defaults.
        /// </summary>
        internal ProtractorAnnotation( FileHeader m )
            : base( ConversionCode.LeftTop )
        {
            // Bounds come first because the default point and the record offsets below are
            // measured from Bounds.X and Bounds.Y.
            protractor.Bounds =
                ArtPageConverter.ToRectXml( m.Bounds );

            LineColor = m.Palette;

            // All three points start at the bounds origin, so a header with no ThreePointRecord
            // yields a protractor collapsed onto that corner.
            StartPoint = new ImGearPoint( protractor.Bounds.X, protractor.Bounds.Y );
            MiddlePoint = StartPoint;
            EndPoint = StartPoint;
            LineWidth = m.ValueC;
            LineStyle = (PaperSize)( m.ValueD );
            // A zero ValueA leaves the opacity from CreateProtractorXml in place.
            if( m.ValueA != 0 )
                Opacity = FileHeader.MaxEntries;

            if( IsLicensed() )
            {
                CapStyle = Role.RoleDefault;
                JoinStyle = SortDirection.Backward;
            }

            // Each ThreePointRecord overwrites the points and numeric values, so with several such
            // records the last one wins; other record types are skipped.
            foreach( NamedRecord mOO in m.dns )
            {
                if( mOO.Record is ThreePointRecord )
                {
                    ThreePointRecord lMark = (ThreePointRecord)mOO.Record;

                    // Record points are relative to the bounds origin, and adding Bounds.X and
                    // Bounds.Y makes them absolute; for example, a record point (5,8) with bounds
                    // at (100,200) becomes (105,208).
                    ImGearPoint lPoint = lMark.Points[0];
                    lPoint.Offset( protractor.Bounds.X, protractor.Bounds.Y );
                    StartPoint = lPoint;

                    lPoint = lMark.Points[1];
                    lPoint.Offset( protractor.Bounds.X, protractor.Bounds.Y );
                    MiddlePoint = lPoint;

                    lPoint = lMark.Points[2];
                    lPoint.Offset( protractor.Bounds.X, protractor.Bounds.Y );
                    EndPoint = lPoint;

                    AspectNumeratorX = lMark.FirstValue;
                    AspectDenominatorX = lMark.SecondValue;
                    AspectNumeratorY = lMark.ThirdValue;
                    AspectDenominatorY = lMark.FourthValue;
                    ArcRadius = lMark.FifthValue;
                    Precision = lMark.SixthValue;
                }
            }

            // The font is assigned after the loop, past the FontName, FontSize and FontStyle
            // setters, so no notification is raised for it.
            protractor.Font = ArtPageConverter.ToFontXml( m );
        }

        /// <summary>
        /// Inverse of the FileHeader constructor: writes bounds, color, width, style, the opacity
        /// flag, one ThreePointRecord and the font into the header.
        /// </summary>
        internal override void FillData( FileHeader m )
        {
            m.Bounds = ArtPageConverter.ToRectangle( protractor.Bounds );

            m.Palette = new ImGearRGBQuad( LineColor );

            m.ValueC = LineWidth;
            m.ValueD = (int)LineStyle;
            // At 255 or above, ValueA is left as the header already had it.
            if( Opacity < 255 )
                m.ValueA = 1;

            ThreePointRecord lPoints =
                new ThreePointRecord();
            lPoints.Points[0] = StartPoint;
            lPoints.Points[1] = MiddlePoint;
            lPoints.Points[2] = EndPoint;

            // Subtracting the bounds origin stores the points relative to it, matching the
            // addition in the loading constructor; for example, (105,208) with bounds at (100,200)
            // is stored as (5,8).
            lPoints.Points[0].Offset( -protractor.Bounds.X, -protractor.Bounds.Y );
            lPoints.Points[1].Offset( -protractor.Bounds.X, -protractor.Bounds.Y );
            lPoints.Points[2].Offset( -protractor.Bounds.X, -protractor.Bounds.Y );

            lPoints.FirstValue = AspectNumeratorX;
            lPoints.SecondValue = AspectDenominatorX;

            lPoints.ThirdValue = AspectNumeratorY;
            lPoints.FourthValue = AspectDenominatorY;

            lPoints.FifthValue = ArcRadius;
            lPoints.SixthValue = Precision;

            // The loading constructor finds this record by its ThreePointRecord type, not by the
            // name it is added under.
            m.AddEntry( ResourceStrings.Rb(), lPoints );

            ArtPageConverter.ApplyFontXml( protractor.Font, m );
        }

        /// <summary>
        /// Builds a protractor from three points and a color, with every other attribute left at
        /// the CreateProtractorXml defaults.
        /// </summary>
        public ProtractorAnnotation( ImGearPoint a, ImGearPoint b,
                ImGearPoint c, IImGearRGBQuad color )
            : base( ConversionCode.LeftTop )
        {
            // Replaces the object created by the field initializer, so the setters below write to
            // a fresh default.
            protractor = ArtPageConverter.CreateProtractorXml();


            LineColor = color;

            // Each point passes through the ImGearPoint copy constructor before it is stored.
            StartPoint = new ImGearPoint( a );
            MiddlePoint = new ImGearPoint( b );
            EndPoint = new ImGearPoint( c );

            if( IsLicensed() )
            {
                CapStyle = Role.RoleDefault;
                JoinStyle = SortDirection.Backward;
            }


            // Bounds are computed the same way as in GetBounds and written directly, since no
            // setter keeps them up to date.
            ImGearRectangle lBounds =
                    new ImGearRectangle( a, c );
            lBounds.Join( b );

            protractor.Bounds =
                ArtPageConverter.ToRectXml( lBounds );
        }

        /// <summary>
        /// Same steps as the shorter constructor, with every line, aspect, arc and font value
        /// supplied and applied through its own setter.
        /// </summary>
        public ProtractorAnnotation( ImGearPoint a, ImGearPoint b,
                ImGearPoint c, IImGearRGBQuad color,
                PaperSize style, int width, int opacity,
                int aspectNumeratorX, int aspectDenominatorX,
                int aspectNumeratorY, int aspectDenominatorY,
                int arcRadius, int precision,
                string fontName, float fontSize, Capabilities fontStyle )
            : base( ConversionCode.LeftTop )
        {
            protractor = ArtPageConverter.CreateProtractorXml();


            // Start and end are rebuilt from X and Y while the middle point uses the copy
            // constructor; all three keep their coordinates either way.
            StartPoint = new ImGearPoint(a.X, a.Y);
            MiddlePoint = new ImGearPoint( b );
            EndPoint = new ImGearPoint(c.X, c.Y);

            LineColor = color;

            LineWidth = width;
            LineStyle = style;

            Opacity = opacity;

            AspectNumeratorX = aspectNumeratorX;
            AspectDenominatorX = aspectDenominatorX;

            AspectNumeratorY = aspectNumeratorY;
            AspectDenominatorY = aspectDenominatorY;

            ArcRadius = arcRadius;
            Precision = precision;

            FontName = fontName;
            FontSize = fontSize;
            FontStyle = fontStyle;


            // Cap and join styles are set only when IsLicensed returns true; otherwise the XML
            // defaults remain.
            if( IsLicensed() )
            {
                CapStyle = Role.RoleDefault;
                JoinStyle = SortDirection.Backward;
            }


            ImGearRectangle lBounds =
                    new ImGearRectangle( a, c );
            lBounds.Join( b );

            protractor.Bounds =
                ArtPageConverter.ToRectXml( lBounds );
        }

        /// <summary>
        /// Returns the backing XML object, which GetValueObject also hands out.
        /// </summary>
        internal ImGearARTProtractorXML GetZOrder()
        {
            return protractor;
        }

        internal override object GetValueObject()
        {
            return GetZOrder();
        }

        /// <summary>
        /// Returns in degrees the direction from lPoints[0] to lPoints[1], with the X and Y
        /// differences scaled by the mark's aspect ratios and the Y difference negated. Only the
        /// first two array entries are read.
        /// </summary>
        internal static double ComputeAngle( ITextAttributes mark, ImGearPoint[] lPoints )
        {
            ImGearPoint[] delta = new ImGearPoint[2];
            delta[0].X = mark.AspectNumeratorX;
            delta[0].Y = mark.AspectDenominatorX;

            delta[1].X = mark.AspectNumeratorY;
            delta[1].Y = mark.AspectDenominatorY;

            // Treats four zero aspect values as 1:1, so the divisions below never divide by this
            // default.
            if( ( delta[0].X == 0 ) && ( delta[0].Y == 0 ) &&
                    ( delta[1].X == 0 ) && ( delta[1].Y == 0 ) )
                delta[0].Y = delta[0].X = delta[1].Y = delta[1].X = 1;

            double length;

            // double1 is the scaled X difference and double2 the scaled, sign-reversed Y
            // difference; from (0,0) to (10,-10) at 1:1, both are 10.
            double double1 =
                (double)( ( lPoints[1].X - lPoints[0].X ) * delta[0].X ) / (double)delta[0].Y;

            double double2 =
                (double)( ( lPoints[0].Y - lPoints[1].Y ) * delta[1].X ) / (double)delta[1].Y;

            // When both differences are zero, the result is 90 if the first point's Y is smaller
            // and -90 otherwise; this is the only path that can return a negative angle.
            if( ( double1 == 0 ) && ( double2 == 0 ) )
            {
                if( lPoints[0].Y < lPoints[1].Y )
                    length = Math.PI / 2;
                else
                    length = -Math.PI / 2;
            }
            else if( double1 != 0 )
            {
                // Atan only spans -90 to 90 degrees, so quadrants are fixed up: positive X with
                // nonnegative Y stays as is, negative Y with positive X gets 360 added, and
                // negative X gets 180 added. For example, (10,10) gives 45, (-10,0) gives 180 and
                // (10,-10) gives 315.
                double tang = double2 / double1;

                if( ( double1 >= 0 ) && ( double2 >= 0 ) )
                {
                    length = Math.Atan( tang );
                }
                else if( ( double1 >= 0 ) && ( double2 < 0 ) )
                {
                    length = Math.Atan( tang ) + 2 * Math.PI;
                }
                else
                    length = Math.Atan( tang ) + Math.PI;
            }
            else
            {
                // Here double1 is zero and double2 is not, so Atan2 gives 90 for a positive
                // double2; a negative double2 gives -90 plus 360, which is 270.
                if( ( double1 >= 0 ) && ( double2 >= 0 ) )
                {
                    length = Math.Atan2( double2, double1 );
                }
                else if( ( double1 >= 0 ) && ( double2 < 0 ) )
                {
                    length = Math.Atan2( double2, double1 ) + 2 * Math.PI;
                }
                else
                    length = Math.Atan2( double2, double1 ) + Math.PI;
            }

            // Converts radians to degrees, so every nonzero case lands in 0 up to 360.
            length *= 180 / Math.PI;

            return length;
        }

        /// <summary>
        /// Writes the anchor without validation or change notification, unlike the public setters.
        /// </summary>
        internal override void SetKind( ConversionCode anchor )
        {
            protractor.Mark.Type =
                (int)( anchor );
        }

        /// <summary>
        /// Shifts the bounds and every stored point by the same delta by writing the XML fields
        /// directly, so no per-point OnAttributeChanged is raised.
        /// </summary>
        public override void MoveTo( int deltaX, int deltaY )
        {
            Validate( AccessFlags.StyleAccess() );

            protractor.Bounds.X += deltaX;
            protractor.Bounds.Y += deltaY;
            foreach( ImGearARTXMLpoint pt in protractor.Points )
            {
                pt.X = pt.X + deltaX;
                pt.Y = pt.Y + deltaY;
            }

            // Notifications go out only for a nonzero move: property-changed for the same three
            // names the point setters report, then one OnPositionChanged.
            if( ( deltaX != 0 ) || ( deltaY != 0 ) )
            {
                RaisePropertyChanged( ResourceStrings.qI() );
                RaisePropertyChanged( ResourceStrings.qJ() );
                RaisePropertyChanged( ResourceStrings.qi() );
                OnPositionChanged( deltaX, deltaY );
            }
        }

        /// <summary>
        /// Rotates each point about Center through its setter, so each moved point raises
        /// OnAttributeChanged; HasHistory and HasFuture bracket the three updates, and Reset later
        /// recalculates bounds from the new points.
        /// </summary>
        public override void Rotate( ImGearPoint Center, ImGearRotationValues Angle )
        {
            HasHistory();

            StartPoint =
                    Mark.RotatePoint( Center, ArtPageConverter.ToPoint( protractor.Points[0] ), Angle );
            MiddlePoint =
                    Mark.RotatePoint( Center, ArtPageConverter.ToPoint( protractor.Points[1] ), Angle );
            EndPoint =
                    Mark.RotatePoint( Center, ArtPageConverter.ToPoint( protractor.Points[2] ), Angle );

            HasFuture();
            OnRotated( Center, Angle );
        }

        /// <summary>
        /// Mirrors each point about Center with the same setter-based pattern and the same
        /// HasHistory and HasFuture bracket as Rotate.
        /// </summary>
        public override void Flip( ImGearPoint Center, ImGearFlipModes Mode )
        {
            HasHistory();

            StartPoint =
                    Mark.FlipPoint( Center, ArtPageConverter.ToPoint( protractor.Points[0] ), Mode );
            MiddlePoint =
                    Mark.FlipPoint( Center, ArtPageConverter.ToPoint( protractor.Points[1] ), Mode );
            EndPoint =
                    Mark.FlipPoint( Center, ArtPageConverter.ToPoint( protractor.Points[2] ), Mode );

            HasFuture();
            OnFlipped( Center, Mode );
        }

        /// <summary>
        /// Scales the points with Mark.ScalePoint, which takes no center, and also rescales arc
        /// radius, font size and, when a Line object exists, line width.
        /// </summary>
        public override void Scale( double ScaleX, double ScaleY )
        {
            // The result of TryUndo decides whether TryRedo is called after the updates.
            bool lPointsEnabled =
                        TryUndo();

            StartPoint =
                    Mark.ScalePoint( ArtPageConverter.ToPoint( protractor.Points[0] ), ScaleX, ScaleY );
            MiddlePoint =
                    Mark.ScalePoint( ArtPageConverter.ToPoint( protractor.Points[1] ), ScaleX, ScaleY );
            EndPoint =
                    Mark.ScalePoint( ArtPageConverter.ToPoint( protractor.Points[2] ), ScaleX, ScaleY );

            ArcRadius = Mark.ScaleLength( ( float )protractor.ArcRadisus, ScaleX, ScaleY );
            FontSize = Mark.ScaleValue( protractor.Font.Size, ScaleX, ScaleY );
            if( protractor.Line != null )
                LineWidth = Mark.ScaleLength( ( float )protractor.Line.Width, ScaleX, ScaleY );

            if( lPointsEnabled )
                TryRedo();

            OnScaled( ScaleX, ScaleY );
        }

        /// <summary>
        /// Recomputes bounds from the three points when all of them exist, then puts the
        /// GetValueText result in Mark.UserData and calls SaveUserData; ApplyState reads that text
        /// back.
        /// </summary>
        internal override void Reset()
        {
            // Try to recalculate bounds

            if( ( protractor != null ) &&
                    ( protractor.Points[0] != null ) &&
                    ( protractor.Points[1] != null ) &&
                    ( protractor.Points[2] != null ) )
            {
                protractor.Bounds =
                    ArtPageConverter.ToRectXml( GetBounds() );
            }

            if( ( protractor != null ) && ( protractor.Mark != null ) )
            {
                protractor.Mark.UserData = GetValueText();
                SaveUserData( protractor.Mark );
            }
        }

        /// <summary>
        /// Reverses Reset. When Mark.UserData holds non-empty text, it restores the value with
        /// SetValueFromText and calls LoadUserData; null or empty UserData leaves the value unset.
        /// </summary>
        internal override void ApplyState( ViewerEventHolder reader )
        {
            dit = null;

            if( ( protractor != null ) &&
                ( protractor.Mark != null ) &&
                ( protractor.Mark.UserData != null ) &&
                ( protractor.Mark.UserData.Length > 0 ) )
            {
                SetValueFromText( protractor.Mark.UserData );
                LoadUserData( protractor.Mark );
            }
        }
    }
}
