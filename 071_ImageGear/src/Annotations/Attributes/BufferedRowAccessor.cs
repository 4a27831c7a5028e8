/*
 * Gives row access to a DibBitmap through one private int buffer: SelectRow points the stream at
 * that buffer, and Commit resets the stream, then stores PixelFormats.b of the buffer into the
 * selected row of cuv.
 */
using Annotations.Model;
using BitmapCodec;
using BitmapFormats;
using Palettes;

namespace Annotations.Attributes
{
	internal class BufferedRowAccessor : DibRowAccessor
	{
		private DibBitmap bitmap;

		private int[] rowBuffer;

		/// <summary>
		/// Set by SelectRow and used by Commit, which writes row 0 if SelectRow was never called.
		/// </summary>
		private int row;

		public BufferedRowAccessor(DibBitmap bitmap)
		{
			this.Stream = new BilevelAdapter();
			this.rowBuffer = PixelFormats.b((this.bitmap = bitmap).Width);
		}

		public override void SelectRow(int row)
		{
			this.row = row;
			this.Stream.Attach(this.rowBuffer, 0, this.bitmap.Width);
		}

		public override void Commit()
		{
			this.Stream.Reset();
			this.bitmap.cuv[this.row] = PixelFormats.b(this.rowBuffer);
		}
	}
}
