/*
 * Declares six interfaces for the settings of annotation marks, twenty enums holding the numbers
 * those settings and mark kinds take, and seven event delegates; none of it runs on its own. An
 * implementer of an interface must supply every accessor it lists. Many enums give several names
 * to one number, so stored values, comparisons and switches work on the number, not the name.
 * Several enums start at 1, which leaves their default value of 0 naming no member.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Text;
using System.Resources; 

using ImageGear.Display;
using ImageGear.Core;
using ImageGear.ART.XML;

namespace ImageGear.ART
{
    /// <summary>
    /// Points are read and written one at a time by index through GetPoint and SetPoint. The
    /// interface sets no bounds, so an out-of-range index is handled however the implementer
    /// chooses. Each end has its own angle, length and head type, while only one HeadFillColor is
    /// declared for both sets of head settings.
    /// </summary>
    public interface IImGearARTPolyline
    {
        ImGearPoint GetPoint(int index);

        void SetPoint(int index, ImGearPoint point);

        /// <summary>
        /// Obsolete without its error argument only warns callers at build time. Implementers must
        /// still provide this getter, and NumberOfPoints below keeps both its accessors.
        /// </summary>
        [Obsolete("This property is deprecated and will be removed from the public API in a future release. Please use the ImGearARTPolyline.SelectionPoints property instead.")]
        ImGearPoint[] Points
        {
            get;
        }

        [Obsolete("This property is deprecated and will be removed from the public API in a future release. Please use the ImGearARTPolyline.SelectionPoints.Count property instead.")]
        int NumberOfPoints
        {
            get;
            set;
        }

        IImGearRGBQuad Color
        {
            get;
            set;
        }
		
        int Width
        {
            get;
            set;
        }

        ImGearARTPenStyle Style
        {
            get;
            set;
        }

        int Opacity
        {
            get;
            set;
        }

        bool IsClosed
        {
            get;
            set;
        }

        IImGearRGBQuad HeadFillColor
        {
            get;
            set;
        }

        int EndHeadAngle
        {
            get;
            set;
        }

        int EndHeadLength
        {
            get;
            set;
        }

        ImGearARTLineHeadType EndHeadType
        {
            get;
            set;
        }

        int StartHeadAngle
        {
            get;
            set;
        }

        int StartHeadLength
        {
            get;
            set;
        }

        ImGearARTLineHeadType StartHeadType
        {
            get;
            set;
        }

        ImGearARTCapStyle CapStyle
        {
            get;
            set;
        }
        
        ImGearARTJoinStyle JoinStyle 
        { 
            get; 
            set; 
        }

        bool IsHighlighter
        {
            get;
            set;
        }
    }

    /// <summary>
    /// Declares the same thirteen text, colour, border, opacity, font and trimming members as
    /// IImGearARTText, but the two share no base interface, so a member added or changed on one has
    /// to be repeated on the other. Position and size come as four ints, with a separate anchor
    /// point in AnchorX and AnchorY.
    /// </summary>
    public interface IImGearARTPopupText
    {
        int X
        {
            get;
            set;
        }
		
        int Y
        {
            get;
            set;
        }
		
        int Width
        {
            get;
            set;
        }
		
        int Height
        {
            get;
            set;
        }

        int AnchorX
        {
            get;
            set;
        }

        int AnchorY
        {
            get;
            set;
        }

        ImGearOrientationModes Orientation
        {
            get;
            set;
        }
        
        ImGearAlignmentHModes AlignmentH
        {
            get;
            set;
        }

        ImGearAlignmentVModes AlignmentV
        {
            get;
            set;
        }

        ImGearARTThickness Padding
        {
            get;
            set;
        }

        string Text
        {
            get;
            set;
        }

        string ActualText
        {
            get;
            set;
        }

        ImGearARTTextType TextType
        {
            get;
            set;
        }

        IImGearRGBQuad TextColor
        {
            get;
            set;
        }

        IImGearRGBQuad FillColor
        {
            get;
            set;
        }

        ImGearARTBorder Border
        {
            get;
            set;
        }

        int Opacity
        {
            get;
            set;
        }

        int TextOpacity
        {
            get;
            set;
        }

        /// <summary>
        /// The same four font members appear in the popup text, protractor, ruler and text
        /// interfaces. FontStyleART is a flags value, so a style such as Bold | Underline (5) is
        /// one setting.
        /// </summary>
        string FontName
        {
            get;
            set;
        }

        float FontSize
        {
            get;
            set;
        }

        ImGearARTFontStyles FontStyleART
        {
            get;
            set;
        }

        bool FontDisablePPM
        {
            get;
            set;
        }

        ImGearARTTextTrimming TextTrimming
        {
            get;
            set;
        }

        bool IsOpen
        {
            get;
            set;
        }
    }

    /// <summary>
    /// Shares with IImGearARTRuler the pen, opacity, aspect, precision, font, label visibility and
    /// cap members, and adds a third point, an arc radius and a join style. The ruler instead adds
    /// two line lengths, a label, a measurement unit and a read-only Length.
    /// </summary>
    public interface IImGearARTProtractor
    {
        ImGearPoint StartPoint
        {
            get;
            set;
        }
		
        ImGearPoint HeadPoint
        {
            get;
            set;
        }

        ImGearPoint EndPoint
        {
            get;
            set;
        }

        IImGearRGBQuad Color
        {
            get;
            set;
        }

        int Width
        {
            get;
            set;
        }

        ImGearARTPenStyle Style
        {
            get;
            set;
        }

        int Opacity
        {
            get;
            set;
        }

        /// <summary>
        /// Each axis gets its own numerator and denominator as plain ints, and nothing here rejects
        /// zero or negative values, so any check belongs to the implementer.
        /// </summary>
        int AspectNumeratorX
        {
            get;
            set;
        }

        int AspectDenominatorX
        {
            get;
            set;
        }

        int AspectNumeratorY
        {
            get;
            set;
        }

        int AspectDenominatorY
        {
            get;
            set;
        }

        int ArcRadius
        {
            get;
            set;
        }
		
        int Precision
        {
            get;
            set;
        }

        string FontName
        {
            get;
            set;
        }

        float FontSize
        {
            get;
            set;
        }

        ImGearARTFontStyles FontStyleART
        {
            get;
            set;
        }

        bool FontDisablePPM
        {
            get;
            set;
        }

        bool IsLabelVisible
        {
            get;
            set;
        }

        ImGearARTCapStyle CapStyle
        {
            get;
            set;
        }
        
        ImGearARTJoinStyle JoinStyle 
        { 
            get; 
            set; 
        }
    }

    /// <summary>
    /// Holds only fill, border, opacity and highlighter settings; position and size are not part of
    /// this interface. Putting set before get inside a property has no effect.
    /// </summary>
    public interface IImGearARTRectangle
    {
        IImGearRGBQuad FillColor
        {
            get;
            set;
        }

        ImGearARTBorder Border
        {
            set;
            get;
        }

        int Opacity
        {
            get;
            set;
        }

        bool IsHighlighter
        {
            set;
            get;
        }
    }

    public interface IImGearARTRuler
    {
        ImGearPoint StartPoint
        {
            get;
            set;
        }

        ImGearPoint EndPoint
        {
            get;
            set;
        }

        IImGearRGBQuad Color
        {
            get;
            set;
        }

        int Width
        {
            get;
            set;
        }

        ImGearARTPenStyle Style
        {
            get;
            set;
        }

        int Opacity
        {
            get;
            set;
        }

        int AspectNumeratorX
        {
            get;
            set;
        }

        int AspectDenominatorX
        {
            get;
            set;
        }

        int AspectNumeratorY
        {
            get;
            set;
        }

        int AspectDenominatorY
        {
            get;
            set;
        }

        int StartLineLength
        {
            get;
            set;
        }

        int EndLineLength
        {
            get;
            set;
        }

        int Precision
        {
            get;
            set;
        }

        string Label
        {
            get;
            set;
        }

        string FontName
        {
            get;
            set;
        }
	
        float FontSize
        {
            get;
            set;
        }

        ImGearARTFontStyles FontStyleART
        {
            get;
            set;
        }

        bool FontDisablePPM
        {
            get;
            set;
        }

        bool IsLabelVisible
        {
            get;
            set;
        }

        ImGearARTCapStyle CapStyle
        {
            get;
            set;
        }
        
        /// <summary>
        /// Only a getter is declared, so callers can read Length but not set it through this
        /// interface; it is the ruler's sole read-only member.
        /// </summary>
        double Length
        {
            get;
        }

        ImGearARTMeasurementUnit MeasurementUnit
        {
            get;
            set;
        }
    }

    /// <summary>
    /// Beyond the members it shares with the popup text interface, it adds BorderShading, Pin and
    /// Callout, and it declares no position or size.
    /// </summary>
    public interface IImGearARTText
    {
        string Text
        {
            get;
            set;
        }

        string ActualText
        {
            get;
            set;
        }

        ImGearARTTextType TextType
        {
            get;
            set;
        }

        IImGearRGBQuad TextColor
        {
            get;
            set;
        }

        IImGearRGBQuad FillColor
        {
            get;
            set;
        }

        ImGearARTBorder Border
        {
            get;
            set;
        }

        int Opacity
        {
            get;
            set;
        }

        int TextOpacity
        {
            get;
            set;
        }

        bool BorderShading 
        {
            get;
            set;
        }

        ImGearARTPin Pin
        {
            get;
            set;
        }
		
        ImGearARTCallout Callout 
        {
            get;
            set;
        }

        string FontName
        {
            get;
            set;
        }

        float FontSize
        {
            get;
            set;
        }

        ImGearARTFontStyles FontStyleART
        {
            get;
            set;
        }

        bool FontDisablePPM
        {
            get;
            set;
        }

        ImGearARTTextTrimming TextTrimming
        {
            get;
            set;
        }
    }

    /// <summary>
    /// Numbering starts at 1, so default(ImGearARTSaveType) is 0, matches no member and fails
    /// Enum.IsDefined. The coordinates, access, hit-test and selection enums below behave the same
    /// way.
    /// </summary>
    public enum ImGearARTSaveType
    {
        XML = 1,
        LEGACY = 2,
        WANG = 3
    }

    public enum ImGearARTCoordinatesType
    {
        IMAGE_COORD = 1,
        DEVICE_COORD = 2
    }

    /// <summary>
    /// Values fall in four bands: 0 to 10, 500 to 518, 600 to 608, and 800. An unnamed number
    /// inside a band, such as 602, can still be cast to this type but fails Enum.IsDefined. Zero is
    /// SELECT, so an unset field reads as SELECT.
    /// </summary>
    public enum ImGearARTMarkType
    {
        SELECT          = 0,
        IMAGE_EMBEDDED  = 1,
        IMAGE_REFERENCE = 2,
        LINE            = 3,
        FREEHAND_LINE   = 4,
        HOLLOW_RECTANGLE= 5,
        FILLED_RECTANGLE= 6,
        TYPED_TEXT = 7,
        TEXT_FROM_FILE  = 8,
        TEXT_STAMP      = 9,
        ATTACH_A_NOTE   = 10,

        FILLED_POLYGON  = 500,
        HOLLOW_POLYGON  = 501,
        POLYLINE        = 502,
        AUDIO           = 503,
        FILLED_ELLIPSE  = 504,
        HOLLOW_ELLIPSE  = 505,
        ARROW           = 506,

        HOTSPOT         = 507,
        REDACTION       = 508,
        ENCRYPTION      = 509,
        
        RULER           = 510, 
        PROTRACTOR      = 511,

        BUTTON          = 512,
        PIN_UP_TEXT     = 513,
        HIGHLIGHTER     = 514,

        RICH_TEXT       = 515,

        POINT           = 516,
        CURVE           = 517,

        CALLOUT         = 518, 

        RECTANGLE       = 600,
        ELLIPSE         = 601,

        POLYGON         = 604,
        TEXT            = 605,
        IMAGE           = 606,
        POLYRULER       = 607,
        POPUPTEXT       = 608,

        CUSTOM          = 800,

        /// <summary>
        /// Names other parts give the same kinds (their enum versions); each has the value of the
        /// name it is set to.
        /// </summary>
        NONE = SELECT,
        /// <summary>
        /// FREEHAND_LINE, FreeLine, Freehand and iartnMTFreehand all equal 4. Enum.Parse of any of
        /// them gives 4, but ToString on 4 returns just one of these names, and which one is not
        /// specified. A switch can carry a case for only one of them, because the others would be
        /// duplicate labels.
        /// </summary>
        Line = LINE, FreeLine = FREEHAND_LINE, Freehand = FREEHAND_LINE,
        HollowRectangle = HOLLOW_RECTANGLE, FilledRectangle = FILLED_RECTANGLE, Note = ATTACH_A_NOTE,
        FilledPolygon = FILLED_POLYGON, HollowPolygon = HOLLOW_POLYGON, Polyline = POLYLINE,
        FilledEllipse = FILLED_ELLIPSE, HollowEllipse = HOLLOW_ELLIPSE, Arrow = ARROW, HotSpot = HOTSPOT,
        Ruler = RULER, Protractor = PROTRACTOR, Button = BUTTON, PinUpText = PIN_UP_TEXT, RichText = RICH_TEXT,
        Point = POINT, Curve = CURVE, TextCallout = CALLOUT, Rectangle = RECTANGLE, Ellipse = ELLIPSE,
        Polygon = POLYGON, Text = TEXT, Image = IMAGE, PolyRuler = POLYRULER, PopupText = POPUPTEXT,
        /// <summary>
        /// eAMT_3D has IMAGE's value (606) and eAMT_BUTTON has BUTTON's (512), so each compares
        /// equal to that member.
        /// </summary>
        eAMT_3D = IMAGE, eAMT_BUTTON = BUTTON,
        iartnMTLine = LINE, iartnMTFreehand = FREEHAND_LINE, iartnMTPolyline = POLYLINE, iartnMTRuler = RULER,
        iartnMTProtractor = PROTRACTOR, iartnMTPoint = POINT, iartnMTCurve = CURVE, iartnMTRectangle = RECTANGLE,
        iartnMTEllipse = ELLIPSE, iartnMTPolygon = POLYGON, iartnMTText = TEXT, iartnMTImage = IMAGE,
        iartnMTPolyRuler = POLYRULER, iartnMTPopupText = POPUPTEXT, iartnMTCustom = CUSTOM
    }

    public enum ImGearARTAccess  
    {
        LOCKED = 1,
        UNLOCKED = 2
    }

    public enum ImGearARTButtonState 
    {
        NORMAL = 0,
        PRESSED = 1
    }

    public enum ImGearARTPenStyle
    {
        SOLID    = 0, 
        DASH     = 1, 
        DOT      = 2, 
        DASHDOT  = 3, 
        DASHDOTDOT = 4, 
        PDFDASH1 = 5,
	    PDFDASH2 = 6,
	    PDFDASH3 = 7,
	    PDFDASH4 = 8,
	    PDFDASH5 = 9,
	    PDFDASH6 = 10,
        /// <summary>
        /// Solid equals SOLID (0), which is also the default pen style; PDFDASH1 to PDFDASH6 take 5
        /// to 10.
        /// </summary>
        Solid = SOLID
	
    }

    /// <summary>
    /// NONE is 4 rather than 0, so default(ImGearARTLineHeadType) is POINTER, and a head type never
    /// assigned reads as POINTER, not NONE.
    /// </summary>
    public enum ImGearARTLineHeadType 
    { 
        POINTER = 0, 
        SOLID = 1, 
        OPEN = 2, 
        POINTER_SOLID = 3, 
        NONE = 4,
        SQUARE = 5, 
        DIAMOND = 6,
        CIRCLE = 7,
        SLASH = 8,
        /// <summary>A filled square; the presentation draws it, the bounds code here has no case for it.</summary>
        SquareFilled = 9,
        None = NONE
    }

    /// <summary>
    /// None is an alias of OUTSIDE (1), not 0, so default(ImGearARTMarkHitTest) equals none of
    /// these names. Compare a result with OUTSIDE, INBOUNDARY or ONMARK, not with the default.
    /// </summary>
    public enum ImGearARTMarkHitTest 
    {
        OUTSIDE = 1, 
        INBOUNDARY = 2, 
        ONMARK = 3,

        /// <summary>
        /// Names the presentation parts give the same results: a miss, a hit on a handle or the
        /// outline, a hit on the mark.
        /// </summary>
        None = OUTSIDE, Outside = OUTSIDE, OutsideMark = OUTSIDE, HitTestOutside = OUTSIDE, Miss = OUTSIDE,
        Border = INBOUNDARY, Handle = INBOUNDARY, HitMarkUnit = INBOUNDARY,
        Inside = ONMARK, InsideMark = ONMARK, HitTestInside = ONMARK, Mark = ONMARK, Hit = ONMARK, Full = ONMARK, Filled = ONMARK
    }

    public enum ImGearARTPinAlignment 
    {
        LEFT_TOP = 0, 
        LEFT_BOTTOM = 1, 
        RIGHT_TOP = 2, 
        RIGHT_BOTTON = 3, 
        /// <summary>
        /// RIGHT_BOTTON and RIGHT_BOTTOM are both 3, so either name stores, compares and switches
        /// the same way; ToString on 3 may return either one.
        /// </summary>
        RIGHT_BOTTOM = 3,
        /// <summary>Centre of the first text line at its baseline; drawn by the presentation.</summary>
        BaselineCenter = 4
    }
    
    public enum ImGearARTCalloutType
    {
        LINE = 0, 
        TRIANGLE = 1,
        Line = LINE
    }

    /// <summary>
    /// Each option is its own bit and options combine with |: for example, VISIBLE | SELECTED gives
    /// 0x18. Without [Flags], ToString on that combination prints 24, not the names. ALL is the
    /// single bit 0x1, not the union of the others, and bits 0x20 to 0x8000 hold no option.
    /// </summary>
    public enum ImGearARTBurnInOptions
    {
        ALL = 0x000001,
        // the burnt-in page is left uncompressed: BurnIn always makes a new uncompressed raster page, and this
        // flag filters no mark (053 burns in with it alone)
        NoArtCompression = 0x000002,
        // a draft of the marks alone: they are burned onto the black ground, the page's image is not drawn under them
        BLACK_DRAFT = 0x000004,
        VISIBLE = 0x000008,
        SELECTED = 0x000010,
        DELETE_MARKS = 0x010000
    }

    /// <summary>
    /// Points equals PointList (2); since numbering starts at 1, the default of 0 is undefined.
    /// </summary>
    public enum ImGearARTSelectionType
    {
        Rectangle = 1,
        PointList = 2,
        Points = PointList
    }

    public enum ImGearARTTextType
    {
        DIRECT_TEXT = 0, 
        FILE_NAME = 1,
        // text given directly, as DIRECT_TEXT, in a box filled with the mark's fill colour
        FILLED = 2,
        /// <summary>
        /// Fixed and imGearARTTextTypeUnicode both equal DIRECT_TEXT (0), which is also the default
        /// text type.
        /// </summary>
        Fixed = DIRECT_TEXT,
        imGearARTTextTypeUnicode = DIRECT_TEXT
    }

    public enum ImGearARTCapStyle
    {
        /// <summary>
        /// Because None, Square and Bevel all equal Flat, a cap set to Square reads back as 0 and
        /// cannot be told apart from Flat.
        /// </summary>
        Flat = 0,
        Round = 1,
        /// <summary>Other names of the flat cap (the presentation draws them flat).</summary>
        None = Flat, Square = Flat, Bevel = Flat
    }

    public enum ImGearARTFillRule 
    {
        EvenOdd = 0,
        NonZero = 1
    }

    /// <summary>
    /// Mitered equals Miter (0), the default join.
    /// </summary>
    public enum ImGearARTJoinStyle
    {
        Miter = 0,
        Round = 1,
        Mitered = Miter
    }

    /// <summary>
    /// Static equals Absolute (1); the default is Relative (0).
    /// </summary>
    public enum ImGearARTAspectKind
    {
        Relative = 0,
        Absolute = 1,
        Static = Absolute
    }

	/// <summary>
	/// Each delegate takes a sender and its own event-args type. A method fits one only if its
	/// second parameter accepts that type, and delegates of different types cannot be assigned to
	/// one another even when their signatures match.
	/// </summary>
	public delegate void ImGearARTHistoryEventHandler(Object sender, ImGearARTHistoryEventArgs e);
	public delegate void ImGearARTMarkEventHandler(Object sender, ImGearARTMarkEventArgs e);
	public delegate void ImGearARTMarkFlipEventHandler(Object sender, ImGearARTMarkFlipEventArgs e);
	public delegate void ImGearARTMarkMoveEventHandler(Object sender, ImGearARTMarkMoveEventArgs e);
	public delegate void ImGearARTMarkPointEventHandler(Object sender, ImGearARTMarkPointEventArgs e);
	public delegate void ImGearARTMarkRotateEventHandler(Object sender, ImGearARTMarkRotateEventArgs e);
	public delegate void ImGearARTMarkScaleEventHandler(Object sender, ImGearARTMarkScaleEventArgs e);

    /// <summary>
    /// Powers of two let styles combine: Bold | Italic is 3. Regular is 0, so HasFlag(Regular) is
    /// true for every value; test a style with (value &amp; Bold) != 0 or HasFlag(Bold) instead.
    /// </summary>
    [Flags]
    public enum ImGearARTFontStyles
    {
        Regular = 0,
        Bold = 1,
        Italic = 2,
        Underline = 4,
        Strikeout = 8
    }

    /// <summary>
    /// AdjustHeight | AdjustWidth gives 3, which ToString prints as "AdjustHeight, AdjustWidth";
    /// None (0) has no bit set.
    /// </summary>
    [Flags]
    public enum ImGearARTTextAutoFitMode
    {
        None = 0,
        AdjustHeight = 1,
        AdjustWidth = 2
    }

    public enum ImGearARTTextTrimming
    {
        None = 0,
        WordEllipsis = 1
    }
}
