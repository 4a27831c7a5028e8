using System;

namespace Imaging
{
	/// <summary>
	/// Rows of a bilevel run-length image. Entry 0 holds the number of used entries (itself
	/// included), then come the x positions where the value changes, then three entries equal to
	/// the width that end every scan. The value before the first transition is 1 (white); the run
	/// that starts at transition index i has value (i + 1) &amp; 1. A null row, or one without
	/// transitions, is all white.
	/// </summary>
	internal static class RunLengthRows
	{
		/// <summary>Entries a row needs beside its transitions: the count and three width sentinels.</summary>
		public const int Overhead = 4;

		/// <summary>A row array with room for <paramref name="transitions"/> transitions.</summary>
		public static int[] Allocate(int transitions)
		{
			return new int[Math.Max(transitions, 0) + Overhead];
		}

		/// <summary>An all-white row of the given width.</summary>
		public static int[] CreateBlank(int width)
		{
			return new int[] { Overhead, width, width, width };
		}

		/// <summary>Makes an existing row all white, of the given width, in place.</summary>
		public static void Reset(int[] row, int width)
		{
			row[0] = Overhead;
			row[1] = width;
			row[2] = width;
			row[3] = width;
		}

		/// <summary>
		/// Writes into <paramref name="target"/> the row of the <paramref name="width"/> pixels of
		/// <paramref name="source"/> from <paramref name="start"/> on. A span that starts black
		/// begins with a transition at 0.
		/// </summary>
		public static void CopySpan(int[] source, int start, int width, int[] target)
		{
			int index = 1;
			if (!IsEmpty(source))
			{
				int sourceWidth = source[source[0] - 3];
				int from = 1;
				while (from < source[0] - 3 && source[from] <= start)
				{
					from++;
				}
				// An odd number of transitions up to start means the span starts black.
				if (((from - 1) & 1) != 0)
				{
					target[index++] = 0;
				}
				int end = Math.Min(start + width, sourceWidth);
				while (from < source[0] - 3 && source[from] < end)
				{
					target[index++] = source[from++] - start;
				}
			}
			target[index++] = width;
			target[index++] = width;
			target[index++] = width;
			target[0] = index;
		}

		/// <summary>Whether the row holds no transition (all white).</summary>
		public static bool IsEmpty(int[] row)
		{
			return row == null || row.Length < Overhead || row[0] <= Overhead;
		}

		/// <summary>A copy of the used part of the row; null stays null.</summary>
		public static int[] Copy(int[] row)
		{
			if (row == null)
			{
				return null;
			}
			int length = Math.Min(row[0], row.Length);
			int[] copy = new int[length];
			Array.Copy(row, copy, length);
			return copy;
		}

		/// <summary>
		/// Writes the row's pixels as bits, most significant bit first, from bit
		/// <paramref name="bitOffset"/> of <paramref name="packed"/>. A negative
		/// <paramref name="count"/> writes the whole row.
		/// </summary>
		public static void Unpack(int[] row, byte[] packed, int bitOffset, int count)
		{
			int width = IsEmpty(row) ? (row != null && row.Length >= Overhead ? row[row[0] - 3] : packed.Length * 8 - bitOffset) : row[row[0] - 3];
			if (count < 0 || count > width)
			{
				count = width;
			}
			int index = 1;
			int x = 0;
			int value = 1;
			while (x < count)
			{
				int end = IsEmpty(row) ? count : Math.Min(row[index], count);
				for (; x < end; x++)
				{
					int bit = bitOffset + x;
					int mask = 1 << (7 - (bit & 7));
					if (value != 0)
					{
						packed[bit >> 3] = (byte)(packed[bit >> 3] | mask);
					}
					else
					{
						packed[bit >> 3] = (byte)(packed[bit >> 3] & ~mask);
					}
				}
				if (IsEmpty(row))
				{
					break;
				}
				value = (index + 1) & 1;
				index++;
			}
		}

		/// <summary>
		/// Builds the row of <paramref name="width"/> pixels read as bits, most significant bit
		/// first, from bit <paramref name="bitOffset"/> of <paramref name="packed"/>.
		/// <paramref name="row"/> must have room for width + 1 transitions.
		/// </summary>
		public static void Pack(byte[] packed, int bitOffset, int[] row, int width)
		{
			int index = 1;
			int value = 1;
			for (int x = 0; x < width; x++)
			{
				int bit = bitOffset + x;
				int pixel = (packed[bit >> 3] >> (7 - (bit & 7))) & 1;
				if (pixel != value)
				{
					row[index++] = x;
					value = pixel;
				}
			}
			row[index++] = width;
			row[index++] = width;
			row[index++] = width;
			row[0] = index;
		}
	}
}
