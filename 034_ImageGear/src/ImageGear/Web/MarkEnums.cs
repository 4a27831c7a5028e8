namespace ImageGear.Web
{
    // The annotation values the web client sends and gets back (JSON and query strings). Their numbers are
    // those of the ART model and its XML, which the marks convert from and to by casting.

    /// <summary>Kind of a web annotation mark (numbers of ImGearARTMarkType).</summary>
    public enum MarkType
    {
        Select = 0,
        Line = 3,
        Polyline = 502,
        Rectangle = 600,
        Ellipse = 601,
        Polygon = 604,
        Text = 605,
    }

    /// <summary>Line style of a mark's border or line (numbers of ImGearARTPenStyle).</summary>
    public enum PenStyle
    {
        Solid = 0,
        Dash = 1,
        Dot = 2,
        DashDot = 3,
        DashDotDot = 4,
    }

    /// <summary>End of a line or polyline (numbers of ImGearARTLineHeadType).</summary>
    public enum LineHeadType
    {
        Pointer = 0,
        Solid = 1,
        Open = 2,
        PointerSolid = 3,
        None = 4,
        Square = 5,
        Diamond = 6,
        Circle = 7,
        Slash = 8,
    }

    /// <summary>Shape of a text mark's callout (numbers of ImGearARTCalloutType).</summary>
    public enum CalloutType
    {
        Line = 0,
        Triangle = 1,
    }

    /// <summary>Text rotation of a text mark (numbers of ImGearOrientationModes).</summary>
    public enum OrientationModes
    {
        Top_Left = 1,
        Top_Right = 2,
        Bottom_Right = 3,
        Bottom_Left = 4,
        Left_Top = 5,
        Right_Top = 6,
        Right_Bottom = 7,
        Left_Bottom = 8,
    }

    /// <summary>Font style of a text mark (numbers of System.Drawing.FontStyle).</summary>
    [System.Flags]
    public enum FontStyles
    {
        Regular = 0,
        Bold = 1,
        Italic = 2,
        Underline = 4,
        Strikeout = 8,
    }
}
