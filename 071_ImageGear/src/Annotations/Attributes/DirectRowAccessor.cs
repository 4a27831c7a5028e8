/*
 * Attaches the stream straight to the selected row array of a DibBitmap, so writes land in the
 * bitmap and Commit needs no copy step.
 */
using Annotations.Model;
using BitmapCodec;
using BitmapFormats;

namespace Annotations.Attributes
{
	internal class DirectRowAccessor : DibRowAccessor
	{
		private DibBitmap bitmap;

		public DirectRowAccessor(DibBitmap bitmap)
		{
			this.bitmap = bitmap;
			this.Stream = new BilevelAdapter();
		}

		public override void SelectRow(int row)
		{
			this.Stream.Attach(this.bitmap.cuv[row], 0, this.bitmap.Width);
		}

		public override void Commit()
		{
		}
	}
}
