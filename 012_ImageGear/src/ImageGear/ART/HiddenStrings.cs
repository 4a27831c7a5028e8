namespace ImageGear.ART
{
	// Hidden strings of this part: property names and messages that the shipped assembly decoded from data that
	// is not in the repository. Each answers a stable token made from its own name or number.

	internal static class StringTable
	{
		internal static string Get(int index) { return "#" + index; }
	}

	internal static class LocalizablePhrases
	{
		internal static string Get(int index) { return "#" + index; }
	}

	internal enum ImGearARTDString
	{
		DIARTRichText_ExceptionMessage,
		DIARTRichText_ExceptionRTFFormat,
		DIBorder,
		DIDefaultFontName,
		DIFillColor,
		DIHeight,
		DIOpacity,
		DIOrientation,
		DIText,
		DIVisible,
		DIWidth,
		DIXLocation,
		DIYLocation
	}

	internal static class ImGearDynamicString
	{
		internal static string GetString(ImGearARTDString id) { return "ImGearARTDString." + id; }
	}

	internal static class ImGearARTPropertyReference
	{
		internal const string BorderColorPropertyReference = "ImGearARTPropertyReference.BorderColorPropertyReference";
		internal const string BorderWidthPropertyReference = "ImGearARTPropertyReference.BorderWidthPropertyReference";
		internal const string BoundsPropertyReference = "ImGearARTPropertyReference.BoundsPropertyReference";
		internal const string ClosedPropertyReference = "ImGearARTPropertyReference.ClosedPropertyReference";
		internal const string ColorPropertyReference = "ImGearARTPropertyReference.ColorPropertyReference";
		internal const string FillColorPropertyReference = "ImGearARTPropertyReference.FillColorPropertyReference";
		internal const string HeightPropertyReference = "ImGearARTPropertyReference.HeightPropertyReference";
		internal const string HighlightPropertyReference = "ImGearARTPropertyReference.HighlightPropertyReference";
		internal const string LeftPropertyReference = "ImGearARTPropertyReference.LeftPropertyReference";
		internal const string LineWidthPropertyReference = "ImGearARTPropertyReference.LineWidthPropertyReference";
		internal const string TopPropertyReference = "ImGearARTPropertyReference.TopPropertyReference";
		internal const string UserDataPropertyReference = "ImGearARTPropertyReference.UserDataPropertyReference";
		internal const string VisiblePropertyReference = "ImGearARTPropertyReference.VisiblePropertyReference";
	}

	internal static class PropertyNames
	{
		internal const string CapStyle = "PropertyNames.CapStyle";
		internal const string Color = "PropertyNames.Color";
		internal const string Opacity = "PropertyNames.Opacity";
		internal const string Points = "PropertyNames.Points";
		internal const string Style = "PropertyNames.Style";
		internal const string Tension = "PropertyNames.Tension";
		internal const string Visible = "PropertyNames.Visible";
		internal const string Width = "PropertyNames.Width";
	}

	internal static class PropertyName
	{
		internal const string CapStylePropertyName = "PropertyName.CapStylePropertyName";
		internal const string ColorPropertyName = "PropertyName.ColorPropertyName";
		internal const string EndHeadAnglePropertyName = "PropertyName.EndHeadAnglePropertyName";
		internal const string EndHeadLengthPropertyName = "PropertyName.EndHeadLengthPropertyName";
		internal const string EndHeadTypePropertyName = "PropertyName.EndHeadTypePropertyName";
		internal const string EndPointPropertyName = "PropertyName.EndPointPropertyName";
		internal const string HeadFillColorPropertyName = "PropertyName.HeadFillColorPropertyName";
		internal const string IsHighlighterPropertyName = "PropertyName.IsHighlighterPropertyName";
		internal const string OpacityPropertyName = "PropertyName.OpacityPropertyName";
		internal const string StartHeadAnglePropertyName = "PropertyName.StartHeadAnglePropertyName";
		internal const string StartHeadLengthPropertyName = "PropertyName.StartHeadLengthPropertyName";
		internal const string StartHeadTypePropertyName = "PropertyName.StartHeadTypePropertyName";
		internal const string StartPointPropertyName = "PropertyName.StartPointPropertyName";
		internal const string StylePropertyName = "PropertyName.StylePropertyName";
		internal const string VisibilityPropertyName = "PropertyName.VisibilityPropertyName";
		internal const string WidthPropertyName = "PropertyName.WidthPropertyName";
	}

	internal static class ART_TAG
	{
		internal const string TAG_ARCRADIUS = "ART_TAG.TAG_ARCRADIUS";
		internal const string TAG_COLOR = "ART_TAG.TAG_COLOR";
		internal const string TAG_DENOMINATORX = "ART_TAG.TAG_DENOMINATORX";
		internal const string TAG_DENOMINATORY = "ART_TAG.TAG_DENOMINATORY";
		internal const string TAG_END_POINT = "ART_TAG.TAG_END_POINT";
		internal const string TAG_FONT_DISABLE_PPM = "ART_TAG.TAG_FONT_DISABLE_PPM";
		internal const string TAG_FONT_NAME = "ART_TAG.TAG_FONT_NAME";
		internal const string TAG_FONT_SIZE = "ART_TAG.TAG_FONT_SIZE";
		internal const string TAG_FONT_STYLE = "ART_TAG.TAG_FONT_STYLE";
		internal const string TAG_HEAD_POINT = "ART_TAG.TAG_HEAD_POINT";
		internal const string TAG_IS_LABEL_VISIBLE = "ART_TAG.TAG_IS_LABEL_VISIBLE";
		internal const string TAG_MARK_BEGGING_CAP_STYLE = "ART_TAG.TAG_MARK_BEGGING_CAP_STYLE";
		internal const string TAG_MARK_JOIN_STYLE = "ART_TAG.TAG_MARK_JOIN_STYLE";
		internal const string TAG_NUMERATORX = "ART_TAG.TAG_NUMERATORX";
		internal const string TAG_NUMERATORY = "ART_TAG.TAG_NUMERATORY";
		internal const string TAG_OPACITY = "ART_TAG.TAG_OPACITY";
		internal const string TAG_PRECISION = "ART_TAG.TAG_PRECISION";
		internal const string TAG_START_POINT = "ART_TAG.TAG_START_POINT";
		internal const string TAG_STYLE = "ART_TAG.TAG_STYLE";
		internal const string TAG_VISIBLE = "ART_TAG.TAG_VISIBLE";
		internal const string TAG_WIDTH = "ART_TAG.TAG_WIDTH";
	}

	internal static class ImGearARTUtils
	{
		internal const string UserData = "ImGearARTUtils.UserData";
	}

	internal enum ImGearResID
	{
		ARTPOLYRULERLABEL,
		ART_ARTMARKLENGTHUNITS,
		ART_ARTMARKMEASUREMENTUNITS,
		ART_POLYRULERTEXTFORMATCOMPLETE,
		ERRARGOUTOFRANGE,
		ERRNOPARENTMARK,
		ERRNORESOLUTION,
		MARKASPECTDENOMINATORX,
		MARKASPECTDENOMINATORY,
		MARKASPECTNUMERATORX,
		MARKASPECTNUMERATORY,
		MARKCAPSTYLE,
		MARKCOLOR,
		MARKENDELINELENGTH,
		MARKFONTDISABLEPPM,
		MARKFONTNAME,
		MARKFONTSIZE,
		MARKFONTSTYLE,
		MARKJOINSTYLE,
		MARKLABEL,
		MARKMEASUREMENTUNIT,
		MARKOPACITY,
		MARKPOINTS,
		MARKPOLYGONLABELVISIBLE,
		MARKPRECISION,
		MARKSTARTLINELENGTH,
		MARKSTYLE,
		MARKVISIBLE,
		MARKWDTH,
		MPMUNITLABEL
	}

	internal static class ImGearRes
	{
		internal static string GetString(ImGearResID id) { return "ImGearResID." + id; }
	}

	internal static class ImGearResources
	{
		internal static string GetImGearString(int index) { return "#" + index; }
	}
}
