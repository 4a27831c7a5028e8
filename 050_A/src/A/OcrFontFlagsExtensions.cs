/*
 * Masks integer font attributes down to the spaced, italic and bold bits, and tests font flag
 * values for single style bits.
 */
namespace A {
internal static class OcrFontFlagsExtensions {
        /// <summary>
        /// Mask applied by B. Any bit outside these three is dropped there.
        /// </summary>
        internal static ImageGear.OCR.ImGearOCRFontFlags A = ImageGear.OCR.ImGearOCRFontFlags.SPACED | ImageGear.OCR.ImGearOCRFontFlags.ITALIC | ImageGear.OCR.ImGearOCRFontFlags.BOLD;

        internal static ImageGear.OCR.ImGearOCRFontFlags B(int value) {
            return (ImageGear.OCR.ImGearOCRFontFlags)(value & (int)OcrFontFlagsExtensions.A);
        }

        /// <summary>
        /// C, D, E and F each return true when their one bit is set, whatever other bits are also
        /// set.
        /// </summary>
        internal static bool C(this ImageGear.OCR.ImGearOCRFontFlags flags) {
            return (flags & ImageGear.OCR.ImGearOCRFontFlags.MONOSPACED) != 0;
        }

        internal static bool D(this ImageGear.OCR.ImGearOCRFontFlags flags) {
            return (flags & ImageGear.OCR.ImGearOCRFontFlags.PROPORTIONAL) != 0;
        }

        internal static bool E(this ImageGear.OCR.ImGearOCRFontFlags flags) {
            return (flags & ImageGear.OCR.ImGearOCRFontFlags.SERIF) != 0;
        }

        internal static bool F(this ImageGear.OCR.ImGearOCRFontFlags flags) {
            return (flags & ImageGear.OCR.ImGearOCRFontFlags.SANSSERIF) != 0;
        }
    }
}
