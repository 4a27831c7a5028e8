using Imaging;

namespace App.Core
{
	/// <summary>
	/// Moves bilevel run-length rows (<see cref="RunLengthRows"/>) to and from rows of packed
	/// bits, the form the cleanup routines edit.
	/// </summary>
	internal static class PackedRowUtil
	{
		/// <summary>A scratch row with room for every transition a row of this width can hold.</summary>
		public static int[] CreateRow(int width)
		{
			return RunLengthRows.Allocate(width + 1);
		}

		public static int[] CreateBlankRow(int width)
		{
			return RunLengthRows.CreateBlank(width);
		}

		public static bool IsBlank(int[] row)
		{
			return RunLengthRows.IsEmpty(row);
		}

		/// <summary>The used part of a scratch row, to store in the image.</summary>
		public static int[] Trim(int[] row)
		{
			return RunLengthRows.Copy(row);
		}

		public static void Unpack(int[] row, byte[] packed, int bitOffset, int count)
		{
			RunLengthRows.Unpack(row, packed, bitOffset, count);
		}

		public static void Pack(byte[] packed, int bitOffset, int[] row, int width)
		{
			RunLengthRows.Pack(packed, bitOffset, row, width);
		}
	}
}
