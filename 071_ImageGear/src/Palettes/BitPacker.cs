using System;
using Imaging;

namespace Palettes
{
	/// <summary>
	/// Converts rows between the forms codecs read and write and the forms DIBs keep: packed
	/// bits and run-length rows, 4-bit and 12-bit packing, BGR and RGB order, and bit-field
	/// pixels. Packed bits go most significant bit first.
	/// </summary>
	internal static class BitPacker
	{
		// Run-length rows (see RunLengthRows).

		/// <summary>A scratch run-length row with room for every transition of a row of the width.</summary>
		public static int[] AllocateRow(int width)
		{
			return RunLengthRows.Allocate(width + 1);
		}

		public static int[] b(int width)
		{
			return AllocateRow(width);
		}

		public static int[] CreateBlankRow(int width)
		{
			return RunLengthRows.CreateBlank(width);
		}

		/// <summary>The used part of a scratch row, to store in an image.</summary>
		public static int[] PackRow(int[] row)
		{
			return RunLengthRows.Copy(row);
		}

		public static int[] b(int[] row)
		{
			return RunLengthRows.Copy(row);
		}

		/// <summary>Reads <paramref name="width"/> packed bits from <paramref name="offset"/> into a run-length row.</summary>
		public static void UnpackBits(byte[] data, int offset, int[] row, int width)
		{
			RunLengthRows.Pack(data, offset * 8, row, width);
		}

		public static void A(byte[] data, int offset, int[] row, int width)
		{
			UnpackBits(data, offset, row, width);
		}

		/// <summary>
		/// Writes a run-length row as packed bits into <paramref name="count"/> bytes from byte
		/// <paramref name="offset"/>; a negative count writes the whole row.
		/// </summary>
		public static void PackBits(int[] row, byte[] buffer, int offset, int count)
		{
			RunLengthRows.Unpack(row, buffer, offset * 8, count * 8);
		}

		public static void A(int[] row, byte[] buffer, int offset, int count)
		{
			PackBits(row, buffer, offset, count);
		}

		/// <summary>
		/// Extends a run-length row to <paramref name="width"/> pixels by moving its end
		/// sentinels; the last run covers the added pixels.
		/// </summary>
		public static void PadRow(int[] row, int width)
		{
			int end = row[0];
			row[end - 3] = width;
			row[end - 2] = width;
			row[end - 1] = width;
		}

		// 4-bit and 12-bit packing.

		/// <summary>
		/// Spreads 4-bit pixels, two to a byte (high nibble first), to one byte each:
		/// <paramref name="count"/> pixels, as far as the target holds.
		/// </summary>
		public static void b(byte[] source, int sourceOffset, byte[] target, int targetOffset, int count)
		{
			int end = Math.Min(count, target.Length - targetOffset);
			for (int i = 0; i < end; i++)
			{
				int index = sourceOffset + (i >> 1);
				if (index >= source.Length)
				{
					break;
				}
				int value = source[index];
				target[targetOffset + i] = (byte)((i & 1) == 0 ? value >> 4 : value & 0x0F);
			}
		}

		/// <summary>
		/// Packs <paramref name="width"/> pixels of one byte each into 4 bits each, two to a byte
		/// (high nibble first); the rest of the <paramref name="count"/> target bytes is cleared.
		/// </summary>
		public static void C(byte[] source, int sourceOffset, byte[] target, int count, int width)
		{
			Array.Clear(target, 0, Math.Min(count, target.Length));
			for (int i = 0; i < width && (i >> 1) < count; i++)
			{
				int value = source[sourceOffset + i] & 0x0F;
				target[i >> 1] |= (byte)((i & 1) == 0 ? value << 4 : value);
			}
		}

		public static void CopyPixels(byte[] source, int sourceOffset, byte[] target, int count, int width)
		{
			C(source, sourceOffset, target, count, width);
		}

		/// <summary>
		/// Packs <paramref name="sampleCount"/> 12-bit samples, most significant bit first, into
		/// the first <paramref name="count"/> bytes of the target (three bytes per two samples).
		/// </summary>
		public static void PackWords(short[] samples, int offset, byte[] target, int count, int sampleCount)
		{
			Array.Clear(target, 0, Math.Min(count, target.Length));
			int bit = 0;
			for (int i = 0; i < sampleCount; i++)
			{
				int value = samples[offset + i] & 0x0FFF;
				for (int b = 11; b >= 0; b--, bit++)
				{
					if ((bit >> 3) >= count)
					{
						return;
					}
					if (((value >> b) & 1) != 0)
					{
						target[bit >> 3] |= (byte)(0x80 >> (bit & 7));
					}
				}
			}
		}

		// Byte order of RGB pixels.

		/// <summary>Swaps the first and third byte of each of <paramref name="width"/> 3-byte pixels, in place.</summary>
		public static void A(byte[] pixels, int offset, int width)
		{
			for (int i = 0; i < width; i++)
			{
				int index = offset + i * 3;
				byte first = pixels[index];
				pixels[index] = pixels[index + 2];
				pixels[index + 2] = first;
			}
		}

		/// <summary>Turns <paramref name="width"/> 4-byte BGRX pixels into 3-byte RGB pixels.</summary>
		public static void A(byte[] source, byte[] target, int offset, int width)
		{
			for (int i = 0; i < width; i++)
			{
				target[offset + i * 3] = source[i * 4 + 2];
				target[offset + i * 3 + 1] = source[i * 4 + 1];
				target[offset + i * 3 + 2] = source[i * 4];
			}
		}

		// Bit-field pixels.

		/// <summary>
		/// Splits <paramref name="width"/> 16-bit pixels into red, green and blue samples by their
		/// masks; each sample keeps its own bits (a 5-bit field gives 0..31).
		/// </summary>
		public static void A(short[] pixels, Array target, int offset, int width, int redMask, int greenMask, int blueMask)
		{
			int[] masks = new int[] { redMask, greenMask, blueMask };
			for (int i = 0; i < width; i++)
			{
				WriteFields(pixels[i] & 0xFFFF, masks, target, offset + i * 3);
			}
		}

		/// <summary>
		/// Splits <paramref name="width"/> 32-bit pixels into red, green, blue and, with a
		/// non-zero alpha mask, alpha samples.
		/// </summary>
		public static void A(int[] pixels, Array target, int offset, int width, int redMask, int greenMask, int blueMask, int alphaMask)
		{
			int[] masks = alphaMask != 0 ? new int[] { redMask, greenMask, blueMask, alphaMask } : new int[] { redMask, greenMask, blueMask };
			for (int i = 0; i < width; i++)
			{
				WriteFields(pixels[i], masks, target, offset + i * masks.Length);
			}
		}

		private static void WriteFields(int pixel, int[] masks, Array target, int index)
		{
			for (int c = 0; c < masks.Length; c++)
			{
				uint mask = (uint)masks[c];
				int value = mask == 0 ? 0 : (int)(((uint)pixel & mask) >> TrailingZeros(mask));
				if (target is byte[])
				{
					((byte[])target)[index + c] = (byte)value;
				}
				else if (target is short[])
				{
					((short[])target)[index + c] = (short)value;
				}
				else
				{
					((int[])target)[index + c] = value;
				}
			}
		}

		private static int TrailingZeros(uint mask)
		{
			int count = 0;
			while ((mask & 1u) == 0u && count < 32)
			{
				mask >>= 1;
				count++;
			}
			return count;
		}
	}

	/// <summary>Row conversions of the JPEG and TIFF strip code (see <see cref="BitPacker"/>).</summary>
	internal static class PixelRowUtil
	{
		/// <summary>0 for a bilevel run-length image; else the storage width of a sample.</summary>
		public static int GetPackingKind(int[] channelDepths)
		{
			return PixelFormats.Classify(channelDepths);
		}

		public static int[] CreateRow(int width)
		{
			return BitPacker.AllocateRow(width);
		}

		public static int[] PackRow(int[] row)
		{
			return BitPacker.PackRow(row);
		}

		/// <summary>Reads packed bits into a run-length row.</summary>
		public static void UnpackRow(byte[] data, int offset, int[] row, int width)
		{
			BitPacker.UnpackBits(data, offset, row, width);
		}

		/// <summary>Writes a run-length row as packed bits.</summary>
		public static void PackToBytes(int[] row, byte[] buffer, int offset, int count)
		{
			BitPacker.PackBits(row, buffer, offset, count);
		}
	}
}
