/*
 * Declares the enums of an XML annotation format read and written through
 * System.Xml.Serialization. XmlSerializer writes each member by its name, or by its XmlEnum
 * attribute text where one is given. No member sets a number, so each takes its position from 0.
 * Reordering members changes their numbers but not the XML, while renaming an unattributed member
 * changes the XML, and documents written with the old name no longer read.
 */
namespace ImageGear.ART.NotateXpress.Xml
{
    using System.Xml.Serialization;


    public enum FontScaling
    {
        
        Normal,
        
        Normal2,
        
        IResY,

    }

    public enum AutoSize
    {
        
        SizeToContents,
        
        NoAutoSize,

    }

    public enum Virtual
    {
        
        None,
        
        PDF,
        
        User,

    }

    public enum Wang
    {
        
        TypedText,
        
        Note,

    }

    public enum Tool
    {
        
        NoTool,
        
        PointerTool,
        
        TextTool,
        
        RectangleTool,
        
        EllipseTool,
        
        PolygonTool,
        
        PolyLineTool,
        
        LineTool,
        
        FreehandTool,
        
        StampTool,
        
        ImageTool,
        
        ButtonTool,
        
        RulerTool,
        
        BlockHighlightTool,
        
        NoteTool,
        
        ProtractorTool,

    }
    
    public enum InteractMode
    {
        
        EditMode,
        
        InteractMode,

    }

    public enum PenFillStyle
    {
        
        Opaque,
        
        Translucent,
        
        Invert,

    }

    /// <summary>
    /// Solid to DashDotDot take 0 to 4, the same numbers as SOLID to DASHDOTDOT in
    /// ImGearARTPenStyle; its PDFDASH values have no counterpart here.
    /// </summary>
    public enum PenStyle
    {
        
        Solid,
        
        Dash,
        
        Dot,
        
        DashDot,
        
        DashDotDot,

    }

    /// <summary>
    /// The XML carries the attribute text, so Item900 is written and read as "900". Reading text
    /// that matches no attribute makes XmlSerializer throw InvalidOperationException.
    /// </summary>
    public enum TextOrientation
    {
        
        [System.Xml.Serialization.XmlEnumAttribute("0")]
        Item0,
        
        [System.Xml.Serialization.XmlEnumAttribute("900")]
        Item900,
        
        [System.Xml.Serialization.XmlEnumAttribute("1800")]
        Item1800,
        
        [System.Xml.Serialization.XmlEnumAttribute("2700")]
        Item2700,

    }

    public enum BackStyle
    {
        
        Transparent,
        
        Opaque,
        
        Translucent,

    }

    /// <summary>
    /// These names contain a space in the XML, for example "Left Justify", as do the two diagonal
    /// hatch styles and the diagonal cross below.
    /// </summary>
    public enum TextJustification
    {
        
        [System.Xml.Serialization.XmlEnumAttribute("Left Justify")]
        LeftJustify,
        
        [System.Xml.Serialization.XmlEnumAttribute("Right Justify")]
        RightJustify,
        
        [System.Xml.Serialization.XmlEnumAttribute("Center Justify")]
        CenterJustify,
    }

    /// <summary>
    /// Degrees and Radians (14 and 15) sit in the same list as the length units.
    /// </summary>
    public enum Measurement
    {
        
        Inches,
        
        Feet,
        
        Yards,
        
        Miles,
        
        Micrometers,
        
        Millimeters,
        
        Centimeters,
        
        Decimeters,
        
        Meters,
        
        Dekameters,
        
        Kilometers,
        
        Points,
        
        Pixels,
        
        Twips,
        
        Degrees,
        
        Radians,

    }

    public enum LineEndStyle
    {
        
        Arrow,
        
        Plain,
        
        ClosedArrow,
        
        ReverseArrow,
        
        ReverseClosedArrow,
        
        Butt,
        
        Square,
        
        Diamond,
        
        Circle,
        
        Slash,
    }

    public enum HatchStyle
    {
        
        None,
        
        Horizontal,
        
        Vertical,
        
        [System.Xml.Serialization.XmlEnumAttribute("Forward Diagonal")]
        ForwardDiagonal,
        
        [System.Xml.Serialization.XmlEnumAttribute("Backward Diagonal")]
        BackwardDiagonal,
        
        Cross,
        
        [System.Xml.Serialization.XmlEnumAttribute("Diagonal Cross")]
        DiagonalCross,

    }
}
