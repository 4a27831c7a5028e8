using System;
using App.ByteConversion;
using ImageGear.Core;
using Imaging;

namespace Palettes
{
	/// <summary>
	/// The row conversions of <see cref="BitPacker"/> under the short name the PNG, fax and
	/// scanning code uses, with the few forms only that code calls.
	/// </summary>
	internal static class D
	{
		public static bool a(int[] row)
		{
			return RunLengthRows.IsEmpty(row);
		}

		/// <summary>An all-white run-length row of the width.</summary>
		public static int[] a(int width)
		{
			return RunLengthRows.CreateBlank(width);
		}

		/// <summary>Makes an existing run-length row all white, in place.</summary>
		public static void a(int[] row, int width)
		{
			RunLengthRows.Reset(row, width);
		}

		/// <summary>Writes a run-length row as packed bits from byte <paramref name="offset"/>; a negative count writes the whole row.</summary>
		public static void a(int[] row, byte[] buffer, int offset, int count)
		{
			BitPacker.PackBits(row, buffer, offset, count);
		}

		/// <summary>
		/// Packs <paramref name="width"/> pixels of one byte each (the low bit) into 1 bit each,
		/// first pixel in the high bit, into <paramref name="count"/> bytes of the target (the GIF
		/// reader's bilevel rows).
		/// </summary>
		public static void a(byte[] source, int sourceOffset, byte[] target, int count, int width)
		{
			Array.Clear(target, 0, Math.Min(count, target.Length));
			for (int i = 0; i < width && (i >> 3) < count; i++)
			{
				if ((source[sourceOffset + i] & 1) != 0)
				{
					target[i >> 3] |= (byte)(0x80 >> (i & 7));
				}
			}
		}

		/// <summary>
		/// Spreads <paramref name="width"/> 1-bit pixels, first pixel in the high bit, to one byte
		/// each from <paramref name="targetOffset"/> (the GIF writer's bilevel rows).
		/// </summary>
		public static void A(byte[] source, int sourceOffset, byte[] target, int targetOffset, int width)
		{
			for (int i = 0; i < width; i++)
			{
				target[targetOffset + i] = (byte)((source[sourceOffset + (i >> 3)] >> (7 - (i & 7))) & 1);
			}
		}

		public static int[] b(int width)
		{
			return BitPacker.AllocateRow(width);
		}

		public static int[] b(int[] row)
		{
			return BitPacker.PackRow(row);
		}

		public static void b(byte[] source, int sourceOffset, byte[] target, int targetOffset, int count)
		{
			BitPacker.b(source, sourceOffset, target, targetOffset, count);
		}

		public static void A(byte[] pixels, int offset, int width)
		{
			BitPacker.A(pixels, offset, width);
		}

		public static void A(byte[] data, int offset, int[] row, int width)
		{
			BitPacker.UnpackBits(data, offset, row, width);
		}

		public static void A(int[] row, byte[] buffer, int offset, int count)
		{
			BitPacker.PackBits(row, buffer, offset, count);
		}

		/// <summary>
		/// Packs <paramref name="width"/> pixels of one byte each into 4 bits each, two to a
		/// byte, into <paramref name="count"/> bytes of the target from
		/// <paramref name="targetOffset"/>: the first pixel in the high nibble, or in the low
		/// nibble when <paramref name="lowNibbleFirst"/> is set.
		/// </summary>
		public static void A(byte[] source, int sourceOffset, byte[] target, int targetOffset, int count, int width, bool lowNibbleFirst)
		{
			Array.Clear(target, targetOffset, Math.Min(count, target.Length - targetOffset));
			for (int i = 0; i < width && (i >> 1) < count; i++)
			{
				int value = source[sourceOffset + i] & 0x0F;
				bool high = ((i & 1) == 0) != lowNibbleFirst;
				target[targetOffset + (i >> 1)] |= (byte)(high ? value << 4 : value);
			}
		}
	}

	/// <summary>The run-length row conversions of <see cref="BitPacker"/> under the name the raw camera code uses.</summary>
	internal static class BitRowHelper
	{
		public static int[] b(int width)
		{
			return BitPacker.AllocateRow(width);
		}

		public static int[] b(int[] row)
		{
			return BitPacker.PackRow(row);
		}

		public static void A(byte[] data, int offset, int[] row, int width)
		{
			BitPacker.UnpackBits(data, offset, row, width);
		}
	}

	/// <summary>Row buffers of the conversion pipeline.</summary>
	internal static class RasterRows
	{
		/// <summary>
		/// A buffer for one row of <paramref name="width"/> pixels of these depths: a run-length
		/// scratch row for a bilevel image, else samples of the storage width.
		/// </summary>
		public static ImGearArrayRef Allocate(int[] channelDepths, int width)
		{
			if (PixelFormats.A(channelDepths) == PixelFormats.ColorModelKind.cuB)
			{
				return new ImGearArrayRef(RunLengthRows.Allocate(width + 1));
			}
			return new ImGearArrayRef(PixelFormats.CreateSamples(PixelFormats.B(channelDepths), width * channelDepths.Length));
		}

		/// <summary>Writes into <paramref name="target"/> the run-length row of a span of <paramref name="source"/>.</summary>
		public static void CopySpan(int[] source, int start, int width, int[] target)
		{
			RunLengthRows.CopySpan(source, start, width, target);
		}
	}
}
