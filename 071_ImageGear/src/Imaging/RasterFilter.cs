using Annotations.Model;
using ImageGear.Core;
using Palettes;

namespace Imaging {
	/// <summary>
	/// Base color conversion class. This can only be instantiated by one of its child classes.  The conversion function comes
	/// in one flavor: TransformRow, which converts a single raster at a time.
	/// </summary>
	internal abstract class RasterFilter {

        /// <param name="source">
		/// The ImGearArrayRef of data to convert
		/// </param>
		/// <param name="target">
		/// An ImGearArrayRef where the output samples should be written
		/// </param>
		/// <param name="pixelCount">
		/// The pixel count of the array
		/// </param>
		public abstract void TransformRow(ImGearArrayRef source, ImGearArrayRef target, int pixelCount);

		/// <summary>
		/// Returns a destination DIB into which the output data should be written before transfering to the output object.
		/// </summary>
		/// <param name="source">
		/// The input DIB
		/// </param>
		protected abstract ImGearDIB PrepareDib(ImGearDIB source);

        protected abstract void FinishPage(ImGearRasterPage page);

		/// <param name="page">
		/// A raster page containing the input data.  The conversion function,
		/// as directed, will modify the DIB attached to this raster page.
		/// </param>
		public virtual void ProcessPage(ImGearRasterPage page) {
	        // The whole page is converted row by row, and the result then replaces the page's DIB.
	        ImGearDIB source = page.DIB;
	        ImGearDIB target = this.PrepareDib(source);

	        // A packed target cannot be written in place. Each row is therefore converted into a
	        // shared buffer and then stored in the row table.
	        if (target is DibBitmap) {
		        // build a packed DIB with temporary buffers
		        DibBitmap packed = (DibBitmap) target;

		        int[] buffer = ArrayHelpers.b(target.Width);
		        ImGearArrayRef bufferRef = new ImGearArrayRef(buffer);

		        // Rows are processed from the last one to the first. A height of zero processes
		        // nothing.
		        for (int row = target.Height; row-- != 0; ) {
			        this.TransformRow(source.GetRaster(row), bufferRef, target.Width);
			        // The stored row is produced from the buffer, which the next iteration
			        // overwrites.
			        packed.cuv[row] = ArrayHelpers.b(buffer);
		        }
	        }
	        else {
		        for (int row = target.Height; row-- != 0; ) {
			        this.TransformRow(source.GetRaster(row), target.GetRaster(row), target.Width);
		        }
	        }

	        // The target must be attached before FinishPage, which receives the page that now
	        // holds the new DIB.
	        page.A(target);

	        this.FinishPage(page);
        }
    }
}
