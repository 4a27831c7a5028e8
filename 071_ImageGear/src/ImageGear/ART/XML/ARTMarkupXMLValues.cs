namespace ImageGear.ART.XML {

// The values the web service's markup layers (034) write into the ART XML objects, whose fields hold them as numbers
// (ImGearARTMarkObjectXML.CoordinatesType, ImGearARTMarkXML.Type, ImGearARTPageXML.AspectKind and Orientation).

/// <summary>The markup layers' own values: the date format of a mark's times and the type name of a line mark.</summary>
public static class ImGearARTMarkupValues {
    /// <summary>UTC times in ISO 8601 form, to the millisecond.</summary>
    public const string DateFormat = "yyyy'-'MM'-'dd'T'HH':'mm':'ss'.'fff'Z'";
    public const string LineZoneType = "ImGearARTMarkupValues.LineZoneType";
}

/// <summary>ImGearARTMarkObjectXML.CoordinatesType: beside image (1) and device (2) coordinates, millionths of the page.</summary>
public static class CoordinateTypeXML {
    public const byte ArtCoordTypeMicroPercent = 3;
}

/// <summary>ImGearARTMarkXML.Type: the ART mark type numbers (ImGearARTMarkType.LINE is 3).</summary>
public static class ImGearARTMarkObjectTypeXML {
    public const int LineMarkType = 3;
}

/// <summary>ImGearARTPageXML.AspectKind: 1 keeps the page's aspect (ImGearARTAspectKind.Absolute), the default.</summary>
public static class AspectKindXML {
    public const int ArtFileAspectFit = 1;
}

/// <summary>ImGearARTPageXML.Orientation: 1 is upright (ImGearOrientationModes.TOP_LEFT), the default.</summary>
public static class OrientationXML {
    public const int ArtFileOrientationTop = 1;
}
}
