namespace ImageGear.Web
{
    // The strings of the annotation request format (field keys, format strings, literals) are resource strings
    // whose data is not in the repository: each constant below is a stable token made of its own name.

    /// <summary>Keys and formats of the polygon and polyline request strings.</summary>
    internal static class StringCtrl
    {
        internal const string Closed = "StringCtrl.Closed";
        internal const string EndHeadAngle = "StringCtrl.EndHeadAngle";
        internal const string EndHeadLength = "StringCtrl.EndHeadLength";
        internal const string EndHeadType = "StringCtrl.EndHeadType";
        internal const string EntHeadAngle = "StringCtrl.EntHeadAngle";
        internal const string EntHeadLength = "StringCtrl.EntHeadLength";
        internal const string FillColor = "StringCtrl.FillColor";
        internal const string FillColorVisible = "StringCtrl.FillColorVisible";
        internal const string FillRule = "StringCtrl.FillRule";
        internal const string HeadFillColor = "StringCtrl.HeadFillColor";
        internal const string IsClosed = "StringCtrl.IsClosed";
        internal const string MarkAndType = "StringCtrl.MarkAndType";
        internal const string StartHeadAngle = "StringCtrl.StartHeadAngle";
        internal const string StartHeadLength = "StringCtrl.StartHeadLength";
        internal const string StartHeadType = "StringCtrl.StartHeadType";
        internal const string SystemDrawing = "StringCtrl.SystemDrawing";
        internal const string SystemDrawingDefaultColor = "StringCtrl.SystemDrawingDefaultColor";
        internal const string True = "StringCtrl.True";
        internal const string VisibleBorderColor = "StringCtrl.VisibleBorderColor";
        internal const string VisibleColor = "StringCtrl.VisibleColor";
    }

    /// <summary>Formats of the text mark request string.</summary>
    internal static class InternalService
    {
        internal const string CalloutColorFormat = "InternalService.CalloutColorFormat";
        internal const string CalloutLineFormat = "InternalService.CalloutLineFormat";
        internal const string CalloutPointFormat = "InternalService.CalloutPointFormat";
        internal const string CalloutStyleFormat = "InternalService.CalloutStyleFormat";
        internal const string CalloutTypeFormat = "InternalService.CalloutTypeFormat";
        internal const string CalloutVisibleFormat = "InternalService.CalloutVisibleFormat";
        internal const string CalloutWidthFormat = "InternalService.CalloutWidthFormat";
        internal const string DefaultTextOpacityFormat = "InternalService.DefaultTextOpacityFormat";
        internal const string EmptyTextFormat = "InternalService.EmptyTextFormat";
        internal const string FillColorFormat = "InternalService.FillColorFormat";
        internal const string FillVisibleFormat = "InternalService.FillVisibleFormat";
        internal const string FontNameFormat = "InternalService.FontNameFormat";
        internal const string FontSizeFormat = "InternalService.FontSizeFormat";
        internal const string FontStyleFormat = "InternalService.FontStyleFormat";
        internal const string HorizontalAlignmentFormat = "InternalService.HorizontalAlignmentFormat";
        internal const string LineVisibleFormat = "InternalService.LineVisibleFormat";
        internal const string TextColorFormat = "InternalService.TextColorFormat";
        internal const string TextFormat = "InternalService.TextFormat";
        internal const string TextMarkTypeName = "InternalService.TextMarkTypeName";
        internal const string TextOpacityFormat = "InternalService.TextOpacityFormat";
        internal const string TextOrientationFormat = "InternalService.TextOrientationFormat";
        internal const string TypeFormat = "InternalService.TypeFormat";
        internal const string VerticalAlignmentFormat = "InternalService.VerticalAlignmentFormat";
    }

    /// <summary>Keys and formats of the rectangle request string.</summary>
    internal static class ImageMarkStrings
    {
        internal const string ERR_ARRAY_FORMAT_MARKER = "ImageMarkStrings.ERR_ARRAY_FORMAT_MARKER";
        internal const string ERR_LINE_VISIBLE_FORMAT = "ImageMarkStrings.ERR_LINE_VISIBLE_FORMAT";
        internal const string ERR_MARK_FILL_COLOR = "ImageMarkStrings.ERR_MARK_FILL_COLOR";
        internal const string ERR_RECTANGLE_FILLED_FORMAT = "ImageMarkStrings.ERR_RECTANGLE_FILLED_FORMAT";
        internal const string KEY_MARK_FILL_COLOR = "ImageMarkStrings.KEY_MARK_FILL_COLOR";
        internal const string KEY_MARK_TYPE = "ImageMarkStrings.KEY_MARK_TYPE";
        internal const string KEY_RECTANGLE_BORDER = "ImageMarkStrings.KEY_RECTANGLE_BORDER";
        internal const string KEY_RECTANGLE_FILLED = "ImageMarkStrings.KEY_RECTANGLE_FILLED";

        /// <summary>The request key a mark string stands for: the string itself.</summary>
        internal static string GetMarkString(string key)
        {
            return key;
        }
    }
}
