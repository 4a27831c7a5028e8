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

		/// <summary>Writes a row as packed bits from byte <paramref name="offset"/>; a negative count writes the whole row.</summary>
		public static void Unpack(int[] row, byte[] packed, int offset, int count)
		{
			RunLengthRows.Unpack(row, packed, offset * 8, count);
		}

		/// <summary>Reads <paramref name="width"/> packed bits from byte <paramref name="offset"/> into a row.</summary>
		public static void Pack(byte[] packed, int offset, int[] row, int width)
		{
			RunLengthRows.Pack(packed, offset * 8, row, width);
		}
	}
}
