/*
 * Normalizes working rectangles for processing: empty or malformed areas fall back to the whole
 * image, areas are limited to where a kernel fits, and rows outside an area are carried over
 * between bitmaps.
 */
namespace Imaging {
	using Palettes;
	using Annotations.Model;
	using ImageGear.Core;
	sealed class RectangleHelper {
		private RectangleHelper() { }

		public static void IntersectWithImage(ImGearDIB image, ref ImGearRectangle area) {
			ImGearRectangle maximal = image.GetBounds();
			// An area that is empty or not well formed is replaced by the full bounds; otherwise
			// it is cut down to them.
			if (!area.IsEmpty() && area.IsWellFormed()) {
				area.Intersect(maximal);
			} else {
				area.CopyFrom(maximal);
			}
		}

		public static ImGearRectangle ResolveRectangle(ImGearDIB image, IImGearRectangle rect) {
			ImGearRectangle r = ImGearRectangle.OriginRectangle;
			// A non-empty rect must be an ImGearRectangle, or the cast throws
			// InvalidCastException.
			if (rect != null && !rect.IsEmpty()) {
				r = (ImGearRectangle)rect; 
			} else {
				r.Left = 0;
				r.Top = 0;
				r.Right = image.Width - 1;
				r.Bottom = image.Height - 1;
			}
			return r;
		}

		public static void ClampToKernelBounds(ImGearDIB dib, ref ImGearRectangle image, KernelExtent mask) {
			if (image.IsEmpty() || !image.IsWellFormed()) {
				image.CopyFrom(dib.GetBounds());
			}

			// Keeps every kernel position inside the image. Example: a 3x3 kernel on a width-10
			// image gives Left at least 1 and Right at most 10 + 1 - 3 = 8.
			image.Left = System.Math.Max(image.Left, -mask.Left());
			image.Top = System.Math.Max(image.Top, -mask.Top());
			image.Right = System.Math.Min(image.Right, dib.Width - mask.Left() - mask.Width());
			image.Bottom = System.Math.Min(image.Bottom, dib.Height - mask.Top() - mask.Height());
		}

		/// <summary>
		/// Rows above area.Top and below area.Bottom are taken from source through
		/// ArrayHelpers.Copy, leaving the area's own rows to the caller.
		/// </summary>
		public static void CopyOutsideRows(DibBitmap target, DibBitmap source, ImGearRectangle area) {
			for (int i = 0; i < area.Top; i++) {
				target.Rows[i] = ArrayHelpers.Copy(source.Rows[i]);
			}
			for (int i = area.Bottom + 1; i < source.Height; i++) {
				target.Rows[i] = ArrayHelpers.Copy(source.Rows[i]);
			}
		}
	}
}
