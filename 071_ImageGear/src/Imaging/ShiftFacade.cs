using ImageGear.Core;

namespace Imaging {

	internal sealed class ShiftFacade {

		/// <param name="dib"> This is the raster DIB representing the image to process. </param>
		/// <param name="pattern"> The pattern string that drives the shifts. </param>
		/// <param name="rect"> This is an ImGearRectangle defining the part of the image
		///                 to process.  An empty rectangle results
		///                 in processing of the entire image. </param>
		public static ImGearDIB ShiftForward(ImGearDIB dib, string pattern, ImGearRectangle rect) {
	        // This scrambles the region in place. Pass the returned DIB, the same pattern and the
	        // same rectangle to ShiftBackward to restore it.
	        PixelShifter grp = new PixelShifter(dib, pattern, rect);
	        return grp.ApplyForward();
        }

		/// <param name="dib"> This is the raster DIB representing the image to process. </param>
		/// <param name="pattern"> The pattern string that drives the shifts. </param>
		/// <param name="rect"> This is an ImGearRectangle defining the part of the image
		///                 to process.  An empty rectangle results
		///                 in processing of the entire image. </param>
		public static ImGearDIB ShiftBackward(ImGearDIB dib, string pattern, ImGearRectangle rect) {
	        // This restores a region that ShiftForward scrambled. It needs the same pattern and
	        // rectangle as that call.
	        PixelShifter grp = new PixelShifter(dib, pattern, rect);
	        return grp.ApplyReverse();
        }
	}
}
