using ImageGear.Core;

namespace Annotations.Model
{
	/// <summary>
	/// The interleaved DIB (<see cref="A.InterleavedDIB"/>) under the name its callers use:
	/// samples of 8, 16 or 32 bits, channels interleaved per pixel, rows padded to 32 bits.
	/// </summary>
	internal class AlignedDib : A.InterleavedDIB
	{
		public AlignedDib(int width, int height, ImGearColorSpace colorSpace, int[] channelDepths, bool allocate)
			: base(width, height, colorSpace, channelDepths, allocate)
		{
		}

		/// <summary>The samples, all rows one after the other.</summary>
		public System.Array Pixels
		{
			get { return ImageData; }
			set { ImageData = value; }
		}

		/// <summary>The row length in array elements.</summary>
		public int GetStride()
		{
			return GetRowStride();
		}

		/// <summary>The row length in elements of an image of this width, channel count and sample width.</summary>
		public static int ComputeStride(int width, int channelCount, int bitsPerChannel)
		{
			return CalculateRowStride(width, channelCount, bitsPerChannel);
		}
	}
}
