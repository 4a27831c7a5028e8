/*
 * Mutable scroll-bar state with a Min to Max range, Page, Pos and a mode; the TypeConverter
 * attribute names its converter.
 */
using System.ComponentModel;

namespace ImageGear.Display
{
	[TypeConverter(typeof(ImGearScrollComponentInfoConverter))]
	public struct ImGearScrollComponentInfo
	{
		public int Max;

		public int Min;

		public int Page;

		public int Pos;

		public ImGearScrollBarModes Mode;
	}
}
