/*
 * Checks that a transform layout's element kind is Byte, Short or Int and raises the
 * unknown-buffer-kind error otherwise; the assignment inside the loop's condition records the
 * match before breaking.
 */
using Conversion;
using Palettes;
using Resources;
using ColorTransform = Conversion.ColorTransform;
namespace  Imaging {
	internal sealed class PlanValidator {
		private static readonly PixelFormats.ColorModelKind[] supportedKinds = new PixelFormats.ColorModelKind[] {
			PixelFormats.ColorModelKind.Byte, 
			PixelFormats.ColorModelKind.Short, 
			PixelFormats.ColorModelKind.Int
		};

		public static void AssertKnownDepth(ColorTransform.TransformLayout layout) {
			bool found = false;
			foreach (PixelFormats.ColorModelKind kind in supportedKinds) {
				if (found = kind == layout.Depth) {
					break;
				}
			}
			Guard.RequireTrue(found, ResourceStrings.UnknownBufferKind());
		}
	}
}
