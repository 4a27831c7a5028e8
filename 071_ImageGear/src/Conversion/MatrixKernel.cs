/*
 * Holds a full two-dimensional integer kernel, crops it around its centre when it is larger than
 * the image, and can report the scale that normalises its weights.
 */
namespace Conversion
{
	/// <summary>
	/// Kernel given by a full weight matrix.
	/// </summary>
	internal class MatrixKernel : Imaging.Kernel
	{
		public int[,] Weights;

		#region Constructors
		/// <summary>
		/// Weights start out zero-filled.
		/// </summary>
		public MatrixKernel(int m, int n, double sum, ImageGear.Core.ImGearDIB image) : base(m, n, sum)
		{
			Weights = new int[m,n];
			RoundSize(image);
		}

		/// <summary>
		/// The clone means later changes to the caller's array do not reach the kernel. The rows of
		/// mat give Height and the columns give Width.
		/// </summary>
		public MatrixKernel(int[,] mat, double sum, ImageGear.Core.ImGearDIB image)
		{
			Weights = (int[,])mat.Clone();

			Height   = Weights.GetLength(0);
			Width   = Weights.GetLength(1);

			Sigma = sum;

			RoundSize(image);
		}
		#endregion // Constructors

		/// <summary>
		/// A side larger than the image becomes (size / 2) * 2 + 1, and the excess is cut evenly
		/// from both ends. For example, 9 columns on an image 6 wide become 7, dropping one column
		/// on each side.
		/// </summary>
		private void RoundSize(ImageGear.Core.ImGearDIB image)
		{
			int leftShift	= 0;
			int topShift	= 0;

			if (Width > image.Width)
			{
				Width = (image.Width / 2) * 2 + 1;
				leftShift	= (Weights.GetLength(1) - Width) / 2;
			}

			if (Height > image.Height)
			{
				Height =(image.Height / 2) * 2 + 1;
				topShift	= (Weights.GetLength(0) - Height) / 2;
			}
		

			if (leftShift != 0 || topShift != 0)
			{
				int[,] newMat = new int[Height, Width];
				for (int i = 0; i < Height; i++)
				{
					for (int j = 0; j < Width; j++)
					{
						newMat[i, j] = Weights[i + topShift, j + leftShift];
					}
				}

				Weights = newMat;
			}
		}

		protected double ComputeScale()
		{
			int i, j;
            double res = 0;
			int sum = 0;

			for (i = 0; i < Height; i++)
			{
				for (j = 0; j < Width; j++)
				{
					sum += Weights[i, j];
				}
			}

			// A zero-sum matrix gets a scale of 1 rather than a division by zero; otherwise the
			// scale is 1 / sum, such as 1/16 for weights totalling 16.
			if (sum == 0)
			{
				res = 1;
			}
			else
			{
				res			= 1.0  / sum;
			}
			
			return res;
		}
	}
}
