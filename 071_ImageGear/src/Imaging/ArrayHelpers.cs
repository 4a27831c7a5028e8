using Palettes;

namespace Imaging
{
	/// <summary>
	/// The sample storage kinds of the conversion pipelines and the run-length row helpers, under
	/// the names the imaging code uses (see <see cref="PixelFormats"/> and <see cref="RunLengthRows"/>).
	/// </summary>
	internal static class ArrayHelpers
	{
		/// <summary>Entries a run-length row needs beside its transitions.</summary>
		public const int cyx = RunLengthRows.Overhead;

		public static PixelFormats.ColorModelKind KindForBits(int bits)
		{
			return PixelFormats.KindForBits(bits);
		}

		public static bool IsEmpty(int[] row)
		{
			return RunLengthRows.IsEmpty(row);
		}

		public static bool a(int[] row)
		{
			return RunLengthRows.IsEmpty(row);
		}

		/// <summary>A scratch row with room for every transition of a row of the width.</summary>
		public static int[] CreateRow(int width)
		{
			return RunLengthRows.Allocate(width + 1);
		}

		public static int[] b(int width)
		{
			return CreateRow(width);
		}

		public static int[] Copy(int[] row)
		{
			return RunLengthRows.Copy(row);
		}

		public static int[] b(int[] row)
		{
			return RunLengthRows.Copy(row);
		}
	}
}
