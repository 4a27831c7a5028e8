using System;
using App.ByteConversion;
using ImageGear.Core;
using Imaging;

namespace Palettes
{
	/// <summary>
	/// How pixel samples are stored: the element type of a sample array (8, 16 or 32-bit), or
	/// the run-length rows of a bilevel image; and buffers of each kind.
	/// </summary>
	internal static class PixelFormats
	{
		/// <summary>The storage of samples. The kinds go under several names.</summary>
		public enum ColorModelKind
		{
			/// <summary>8-bit samples in a byte array.</summary>
			a = 0,
			Byte = a,
			Bits8 = a,

			/// <summary>16-bit samples in a short array.</summary>
			B = 1,
			Short = B,
			Int16 = B,
			Bits16 = B,

			/// <summary>32-bit samples in an int array.</summary>
			b = 2,
			Int = b,
			Int32 = b,
			Bits32 = b,

			/// <summary>A bilevel image kept as run-length rows.</summary>
			cuB = 3
		}

		/// <summary>How the channels of a buffer are laid out.</summary>
		public enum StorageMode
		{
			Interleaved = 0
		}

		/// <summary>How a buffer is allocated.</summary>
		public enum StorageKind
		{
			Default = 0
		}

		/// <summary>The kind of an image with these depths: run-length for one 1-bit channel, else by <see cref="B"/>.</summary>
		public static ColorModelKind A(int[] channelDepths)
		{
			if (channelDepths.Length == 1 && channelDepths[0] == 1)
			{
				return ColorModelKind.cuB;
			}
			return B(channelDepths);
		}

		/// <summary>The element type that holds the largest of the depths.</summary>
		public static ColorModelKind B(int[] channelDepths)
		{
			return KindForBits(LutDepthChecks.MaxDepth(channelDepths));
		}

		/// <summary>The element type that holds samples of this many bits.</summary>
		public static ColorModelKind KindForBits(int bits)
		{
			switch (LutDepthChecks.A(bits))
			{
			case 16:
				return ColorModelKind.B;
			case 32:
				return ColorModelKind.b;
			default:
				return ColorModelKind.a;
			}
		}

		/// <summary>0 for a bilevel run-length image; else the storage width of a sample (8, 16 or 32).</summary>
		public static int Classify(int[] channelDepths)
		{
			if (A(channelDepths) == ColorModelKind.cuB)
			{
				return 0;
			}
			return LutDepthChecks.A(LutDepthChecks.MaxDepth(channelDepths));
		}

		/// <summary>The kind of a sample array by its element type.</summary>
		public static ColorModelKind GetKind(Array samples)
		{
			if (samples is short[] || samples is ushort[])
			{
				return ColorModelKind.B;
			}
			if (samples is int[] || samples is uint[])
			{
				return ColorModelKind.b;
			}
			return ColorModelKind.a;
		}

		public static ColorModelKind GetElementKind(Array samples)
		{
			return GetKind(samples);
		}

		/// <summary>A zeroed sample array of the kind with <paramref name="length"/> elements.</summary>
		public static Array CreateSamples(ColorModelKind kind, int length)
		{
			switch (kind)
			{
			case ColorModelKind.B:
				return new short[length];
			case ColorModelKind.b:
				return new int[length];
			default:
				return new byte[length];
			}
		}

		/// <summary>A buffer for <paramref name="count"/> pixels of <paramref name="channelCount"/> samples.</summary>
		public static ImGearArrayRef CreateArrayRef(StorageKind storage, ColorModelKind kind, int channelCount, int count)
		{
			return new ImGearArrayRef(CreateSamples(kind, channelCount * count));
		}

		/// <summary>A buffer of <paramref name="rowCount"/> rows of <paramref name="stride"/> samples.</summary>
		public static ImGearArrayRef CreateArray(StorageMode mode, ColorModelKind kind, int stride, int rowCount)
		{
			return new ImGearArrayRef(CreateSamples(kind, stride * rowCount));
		}

		// Run-length rows of bilevel images (see RunLengthRows).

		/// <summary>
		/// A row with no storage (an image row never set is null). The bilevel row adapter and the
		/// row merger put a full-width run in its place; a scratch row given to the adapter to write
		/// into has storage and is written in place.
		/// </summary>
		public static bool IsEmptyRow(int[] row)
		{
			return row == null || row.Length < RunLengthRows.Overhead;
		}

		public static bool a(int[] row)
		{
			return RunLengthRows.IsEmpty(row);
		}

		/// <summary>An all-white row of the width.</summary>
		public static int[] CreateRunRow(int width)
		{
			return RunLengthRows.CreateBlank(width);
		}

		public static int[] a(int width)
		{
			return RunLengthRows.CreateBlank(width);
		}

		/// <summary>A scratch row with room for every transition of a row of the width.</summary>
		public static int[] CreateRowBuffer(int width)
		{
			return RunLengthRows.Allocate(width + 1);
		}

		public static int[] b(int width)
		{
			return CreateRowBuffer(width);
		}

		/// <summary>The used part of a scratch row, to store in an image.</summary>
		public static int[] CopyRow(int[] row)
		{
			return RunLengthRows.Copy(row);
		}

		public static int[] b(int[] row)
		{
			return RunLengthRows.Copy(row);
		}
	}
}
