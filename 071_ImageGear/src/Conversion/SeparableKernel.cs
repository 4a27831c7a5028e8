/*
 * Holds a kernel as one weight array for rows and one for columns, sized from the base Width and
 * Height, and can crop both arrays around their centres to fit an image.
 */
namespace Conversion
{
	/// <summary>
	/// Kernel given by separate row and column weights.
	/// </summary>
	internal class SeparableKernel : Imaging.Kernel
	{
		public int[]    Row;
		public int[]    ColumnWeights;

		#region Constructors
		/// <summary>
		/// Both arrays start zero-filled; GaussianKernel fills them after this constructor returns.
		/// </summary>
		public SeparableKernel(int m, int n, double sum) : base(m, n, sum)
		{
			Row = new int[Width];
			ColumnWeights = new int[Height];
		}

		
		/// <summary>
		/// The caller's arrays are kept by reference, and TrimToImage replaces them with new arrays
		/// rather than editing them when it crops.
		/// </summary>
		public SeparableKernel(int[] row, int[] col, double sum, ImageGear.Core.ImGearDIB image) : base(row.Length, col.Length, sum)
		{
			Row = row;
			ColumnWeights = col;
			TrimToImage(image);
		}
		#endregion // Constructors

		#region Protected methods
		/// <summary>
		/// A Width or Height larger than the image drops to (size / 2) * 2 + 1, and the excess is
		/// split evenly between both ends. For example, a 15-entry Row on an image 10 wide keeps
		/// Row[2] through Row[12], 11 entries.
		/// </summary>
		protected void TrimToImage(ImageGear.Core.ImGearDIB image)
		{
			int leftShift   = 0;
			int topShift    = 0;

			if (Width > image.Width)
			{
				Width       = (image.Width / 2) * 2 + 1;	
				leftShift   = (Row.Length - Width) / 2;
			}

			if (Height > image.Height)
			{
				Height       = (image.Height / 2) * 2 + 1;	
				topShift    = (ColumnWeights.Length - Height) / 2;			
			}

			if (leftShift != 0)
			{
				int[] newRow = new int[Width];

				for (int i = 0; i < Width; i++)
				{
					newRow[i] = Row[i + leftShift];
				}

				Row = newRow;
			}

			if (topShift != 0)
			{
				int[] newCol = new int[Height];
				
				for (int i = 0; i < Height; i++)
				{
					newCol[i] = ColumnWeights[i + topShift];
				}
				

				ColumnWeights = newCol;
			}
		}
		#endregion		// Protected methods
	}
}
