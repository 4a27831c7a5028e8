using ImageGear.Core;

namespace Annotations.Model
{
	/// <summary>
	/// The bilevel run-length DIB (<see cref="A.BilevelRunLengthDIB"/>) under the name its callers
	/// use, with the names they give its two values and its run parity. Value 0 is black (the
	/// foreground), value 1 white (the background). In a row, the run that starts at transition
	/// index i has value (i + 1) &amp; 1.
	/// </summary>
	internal class DibBitmap : A.BilevelRunLengthDIB
	{
		/// <summary>Black, the foreground.</summary>
		public const int Black = 0;
		public const int ZeroColor = 0;
		public const int OffValue = 0;
		public const int cut = 0;

		/// <summary>White, the background.</summary>
		public const int White = 1;
		public const int OneColor = 1;
		public const int OnValue = 1;
		public const int a = 1;
		public const int DefaultFillValue = 1;

		public const int OddParity = 1;

		public DibBitmap(int width, int height, ImGearColorSpace colorSpace, bool allocate)
			: base(width, height, colorSpace, allocate)
		{
		}

		/// <summary>The rows of transitions, under the other names callers use.</summary>
		public int[][] Runs
		{
			get { return Rows; }
			set { Rows = value; }
		}

		public int[][] RunRows
		{
			get { return Rows; }
			set { Rows = value; }
		}

		public int[][] RowRuns
		{
			get { return Rows; }
			set { Rows = value; }
		}

		public int[][] cuv
		{
			get { return Rows; }
			set { Rows = value; }
		}

		/// <summary>The value of the pixel.</summary>
		public int GetIndex(int x, int y)
		{
			return GetValue(x, y);
		}

		/// <summary>The value of the run starting at transition index <paramref name="index"/>.</summary>
		public static int ColorAtRun(int index)
		{
			return (index + 1) & 1;
		}

		public static int ColorOfRun(int index)
		{
			return ColorAtRun(index);
		}

		public static int RunColor(int index)
		{
			return ColorAtRun(index);
		}

		public static int GetParity(int value)
		{
			return value & 1;
		}

		public static int A(int value)
		{
			return value & 1;
		}
	}
}
