using System;

namespace ImageGear.ART
{
	/// <summary>
	/// Names of mark properties as change events and the history's property actions carry them; each is
	/// the name of the property itself, since the actions set it back by that name.
	/// </summary>
	internal static class ImGearARTMarkImpl
	{
		internal const string VISIBLE_PROP = "Visible";
		internal const string COLOR_PROP = "Color";
		internal const string WIDTH_PROP = "Width";
		internal const string HEADFILLCOLOR_PROP = "HeadFillColor";
		internal const string OPACITY_PROP = "Opacity";
		internal const string ISCLOSED_PROP = "IsClosed";
		internal const string STARHEADTYPE_PROP = "StartHeadType";
		internal const string STARTHEADANGLE_PROP = "StartHeadAngle";
		internal const string STARTHEADLENGTH_PROP = "StartHeadLength";
		internal const string ENDHEADTYPE_PROP = "EndHeadType";
		internal const string ENDHEADANGLE_PROP = "EndHeadAngle";
		internal const string ENDHEADLENGTH_PROP = "EndHeadLength";
		internal const string CAPSTYLE_PROP = "CapStyle";
		internal const string JOINSTYLE_PROP = "JoinStyle";
		internal const string ISHIGHLIGHTER_PROP = "IsHighlighter";
		internal const string STYLE_PROP = "Style";
		internal const string BOUNDS_PROP = "Bounds";
	}
}
