namespace Imaging
{
	/// <summary>The run-length row helpers (see <see cref="RunLengthRows"/>) under the names the rotation code uses.</summary>
	internal static class RunLengthHelpers
	{
		public static bool IsEmpty(int[] row)
		{
			return RunLengthRows.IsEmpty(row);
		}

		public static int[] CreateBlankRuns(int width)
		{
			return RunLengthRows.CreateBlank(width);
		}

		/// <summary>A scratch row with room for every transition of a row of the width.</summary>
		public static int[] CreateRuns(int width)
		{
			return RunLengthRows.Allocate(width + 1);
		}

		public static int[] TrimRuns(int[] row)
		{
			return RunLengthRows.Copy(row);
		}

		/// <summary>Reads <paramref name="width"/> packed bits from byte <paramref name="offset"/> into a row.</summary>
		public static void PackedBitsToRuns(byte[] bits, int offset, int[] row, int width)
		{
			RunLengthRows.Pack(bits, offset * 8, row, width);
		}

		/// <summary>Writes a row as packed bits from byte <paramref name="offset"/>; a negative count writes the whole row.</summary>
		public static void RunsToPackedBits(int[] row, byte[] bits, int offset, int count)
		{
			RunLengthRows.Unpack(row, bits, offset * 8, count);
		}
	}

	/// <summary>The run-length row helpers under the names the cropping code uses.</summary>
	internal static class RunLengthRow
	{
		public static bool IsBlank(int[] row)
		{
			return RunLengthRows.IsEmpty(row);
		}

		public static int[] CreateBlankRow(int width)
		{
			return RunLengthRows.CreateBlank(width);
		}

		public static int[] CreateBuffer(int width)
		{
			return RunLengthRows.Allocate(width + 1);
		}

		public static int[] Compact(int[] row)
		{
			return RunLengthRows.Copy(row);
		}
	}
}
