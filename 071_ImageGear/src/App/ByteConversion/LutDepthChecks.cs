using System;
using ImageGear.Core;

namespace App.ByteConversion
{
	/// <summary>
	/// Bit-depth arithmetic shared by pixels, pixel arrays, DIBs and look-up tables: the storage
	/// width a depth is held in (8, 16 or 32 bits), the value range of a depth, and the largest
	/// depth of a channel list.
	/// </summary>
	internal static class LutDepthChecks
	{
		/// <summary>The largest depth a look-up table or interpolator handles.</summary>
		public const int MaxLUTDepth = 32;

		/// <summary>Number of interpolators, one for each depth from 1 to <see cref="MaxLUTDepth"/>.</summary>
		public const int tableSize = MaxLUTDepth;

		/// <summary>
		/// The storage width of a depth: 8 for 1..8 bits, 16 for 9..16, 32 for 17..32, and 0 for
		/// anything else.
		/// </summary>
		public static int A(int bits)
		{
			if (bits <= 0)
			{
				return 0;
			}
			if (bits <= 8)
			{
				return 8;
			}
			if (bits <= 16)
			{
				return 16;
			}
			if (bits <= 32)
			{
				return 32;
			}
			return 0;
		}

		/// <summary>Whether every channel of the list has the given depth (the display's 8-bit fast path).</summary>
		public static bool A(int[] channelDepths, int bits)
		{
			if (channelDepths == null || channelDepths.Length == 0)
			{
				return false;
			}
			foreach (int depth in channelDepths)
			{
				if (depth != bits)
				{
					return false;
				}
			}
			return true;
		}

		public static int GetStorageBits(int bits)
		{
			return A(bits);
		}

		public static int GetSystemBitCount(int bits)
		{
			return A(bits);
		}

		/// <summary>The largest depth in the list, or 0 for an empty or null list.</summary>
		public static int B(int[] channelDepths)
		{
			return MaxDepth(channelDepths);
		}

		public static int GetBitCount(int[] channelDepths)
		{
			return MaxDepth(channelDepths);
		}

		public static int GetBitsPerPixel(int[] channelDepths)
		{
			return MaxDepth(channelDepths);
		}

		public static int GetTiffBitCount(int[] channelDepths)
		{
			return MaxDepth(channelDepths);
		}

		public static int MaxDepth(int[] channelDepths)
		{
			if (channelDepths == null)
			{
				return 0;
			}
			return MaxRangeDepth(channelDepths, 0, channelDepths.Length);
		}

		/// <summary>The largest of the first <paramref name="count"/> depths.</summary>
		public static int MaxLeadingDepth(int[] channelDepths, int count)
		{
			return MaxRangeDepth(channelDepths, 0, count);
		}

		/// <summary>The largest of <paramref name="count"/> depths from <paramref name="start"/>.</summary>
		public static int MaxRangeDepth(int[] channelDepths, int start, int count)
		{
			int result = 0;
			int end = Math.Min(channelDepths.Length, start + count);
			for (int i = Math.Max(0, start); i < end; i++)
			{
				if (channelDepths[i] > result)
				{
					result = channelDepths[i];
				}
			}
			return result;
		}

		/// <summary>
		/// The largest depth a conversion keeps for a colour model: indexed images hold 8 bits,
		/// grey may hold 32, every other model 16.
		/// </summary>
		public static int MaxDepthFor(ImGearColorSpaceIDs color)
		{
			switch ((ImGearColorSpaceIDs)((int)color & (int)ImGearColorSpaceIDs.ColorMask))
			{
			case ImGearColorSpaceIDs.I:
				return 8;
			case ImGearColorSpaceIDs.Gy:
				return 32;
			default:
				return 16;
			}
		}

		/// <summary>The mask of the low <paramref name="bits"/> bits.</summary>
		public static uint a(int bits)
		{
			return GetDepthBitsMask(bits);
		}

		public static uint GetDepthBitsMask(int bits)
		{
			if (bits <= 0)
			{
				return 0u;
			}
			if (bits >= 32)
			{
				return uint.MaxValue;
			}
			return (1u << bits) - 1u;
		}

		public static long GetUnsignedMinForDepth(int bits)
		{
			return 0L;
		}

		public static long GetUnsignedMaxForDepth(int bits)
		{
			return (1L << bits) - 1L;
		}

		public static long GetMinForDepth(int bits)
		{
			return -(1L << (bits - 1));
		}

		public static long GetMaxForDepth(int bits)
		{
			return (1L << (bits - 1)) - 1L;
		}
	}
}
