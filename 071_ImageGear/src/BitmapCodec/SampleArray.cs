/*
 * Describes a row of samples that is read and written as uint whatever the element width. Its
 * factory chooses that width.
 */
using Annotations.Attributes;
using ImageGear.Core;
using Palettes;
using Resources;

namespace BitmapCodec
{
	internal abstract class SampleArray
	{
		public abstract ImGearArrayRef Buffer { get; }

		public abstract uint this[int index] { get; set; }

		public abstract int Length { get; set; }

		public abstract void FillRange(int start, int count, uint value);

		public static SampleArray CreateArray(PixelFormats.ColorModelKind kind)
		{
			// a gives bytes, B gives 16-bit values held in shorts and b gives ints; anything else
			// raises PARAMETER_HAS_INVALID_VALUE.
			switch (kind)
			{
			case PixelFormats.ColorModelKind.a:
				return new ByteSampleArray();
			case PixelFormats.ColorModelKind.B:
				return new UShortSampleArray();
			case PixelFormats.ColorModelKind.b:
				return new IntSampleArray();
			default:
				ImGearException.ThrowError(ImGearErrorCodes.PARAMETER_HAS_INVALID_VALUE, ResourceStrings.c(), (int)kind);
				return null;
			}
		}
	}
}
