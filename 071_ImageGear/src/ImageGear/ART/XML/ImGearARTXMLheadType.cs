namespace ImageGear.ART.XML {

/// <summary>
/// The values ImGearARTXMLhead.Type holds: the ART line heads, numbered as the ART file stores them
/// (4, the default of the head, is no head). The PDF library (054) maps them to PDF line endings.
/// </summary>
public enum ImGearARTXMLheadType {
    HEAD_X = 0,
    HEAD_ARROW = 1,
    HEAD_CLASSICAL = 2,
    HEAD_STYLED = 3,
    HEAD_REDLINE_LINE = 4,
    HEAD_REDLINE_RECTANGLE = 5,
    HEAD_DIAMOND = 6,
    HEAD_CLOUD = 7,
    HEAD_REDLINE_ELLIPSE = 8,
    // the web service's (034) name for the closed arrow head
    ArtFileMarkupHeadArrow = HEAD_ARROW,
}

/// <summary>The value ImGearARTXMLcallout.Type holds for a callout drawn as a line (its default, 0).</summary>
public enum ImGearARTXMLcalloutType {
    CALLOUT_LINE = 0,
}
}
