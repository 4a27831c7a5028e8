using Conversion;
using Palettes;
using Resources;
using ColorTransform = Conversion.ColorTransform;
namespace  Imaging {
	internal sealed class PlanValidator {
		private static readonly ArrayHelpers.BufferKind[] supportedKinds = new ArrayHelpers.BufferKind[] {
			ArrayHelpers.BufferKind.Byte, 
			ArrayHelpers.BufferKind.Short, 
			ArrayHelpers.BufferKind.Int
		};

		/// <summary>
		/// Throws unless the layout's buffer kind is byte, short or int.
		/// </summary>
		public static void AssertKnownDepth(ColorTransform.TransformLayout layout) {
			bool found = false;
			foreach (ArrayHelpers.BufferKind kind in supportedKinds) {
				if (found = kind == layout.Depth) {
					break;
				}
			}
			Guard.RequireTrue(found, ResourceStrings.UnknownBufferKind());
		}
	}
}
