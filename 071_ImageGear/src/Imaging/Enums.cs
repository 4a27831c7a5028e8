/*
 * Declares internal channel, resize, view and alignment mode enums; in ChannelMode, each named
 * channel is followed by an Alt value.
 */
namespace Imaging
{
	internal enum ChannelMode
	{
		DefaultChannel = 0,
		DefaultChannelAlt = 1,
		PrimaryChannel = 2,
		PrimaryChannelAlt = 3,
		SecondaryChannel = 4,
		SecondaryChannelAlt = 5,
		TertiaryChannel = 6,
		TertiaryChannelAlt = 7,
		QuaternaryChannel = 8,
	}

	internal enum ResizeMode
	{
		FixedSize = 0,
		FixedSizeAlt = 1,
	}

	internal enum ViewMode
	{
		DefaultView = 0,
		AlternateView = 1,
		ExtendedView = 2,
	}

	internal enum AlignMode
	{
		DefaultAlign = 0,
		AlternateAlign = 1,
	}
}
