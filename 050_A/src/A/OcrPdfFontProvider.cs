/*
 * Picks the PDF font to use for OCR text with given font flags. When the MONOSPACED bit is set,
 * the monospace override is returned if there is one; otherwise the proportional override is used
 * if set. Without a matching override, the font comes from a per-flags cache, which the factory
 * fills on first use. Dispose releases only the cached fonts and leaves the overrides to their
 * owner.
 */
namespace A {
	internal class OcrPdfFontProvider : System.IDisposable, IOcrPdfFontProvider {
		private ImageGear.Formats.PDF.ImGearPDEFont MonospaceFont;
		private ImageGear.Formats.PDF.ImGearPDEFont ProportionalFont;
		private IOcrPdfFontFactory _FontFactory;
		private System.Collections.Generic.Dictionary<ImageGear.OCR.ImGearOCRFontFlags, ImageGear.Formats.PDF.ImGearPDEFont> _CachedFonts;
		public OcrPdfFontProvider(IOcrPdfFontFactory fontFactory) {
			FontFactory = fontFactory;
			CachedFonts = new System.Collections.Generic.Dictionary<ImageGear.OCR.ImGearOCRFontFlags, ImageGear.Formats.PDF.ImGearPDEFont>();
		}
		public ImageGear.Formats.PDF.ImGearPDEFont MonospaceFontOverride {
			get {
				return MonospaceFont;
			}
			set {
				MonospaceFont = value;
			}
		}
		public ImageGear.Formats.PDF.ImGearPDEFont ProportionalFontOverride {
			get {
				return ProportionalFont;
			}
			set {
				ProportionalFont = value;
			}
		}
		private IOcrPdfFontFactory FontFactory {
			get {
				return _FontFactory;
			}
			set {
				_FontFactory = value;
			}
		}
		private System.Collections.Generic.Dictionary<ImageGear.OCR.ImGearOCRFontFlags, ImageGear.Formats.PDF.ImGearPDEFont> CachedFonts {
			get {
				return _CachedFonts;
			}
			set {
				_CachedFonts = value;
			}
		}
		/// <summary>
		/// For example, a first call with MONOSPACED and no monospace override calls the factory
		/// and caches the font, and a repeat call with the same flags returns it without calling
		/// the factory. Overrides are never stored in the cache.
		/// </summary>
		public ImageGear.Formats.PDF.ImGearPDEFont E(ImageGear.OCR.ImGearOCRFontFlags flags) {
			if ((flags & ImageGear.OCR.ImGearOCRFontFlags.MONOSPACED) != 0) {
				if ((object)MonospaceFontOverride != null)
					return MonospaceFontOverride;
			} else if ((object)ProportionalFontOverride != null)
				return ProportionalFontOverride;
			ImageGear.Formats.PDF.ImGearPDEFont face;
			if (!CachedFonts.TryGetValue (flags, out face)) {
				face = FontFactory.C (flags);
				CachedFonts [flags] = face;
			}
			return face;
		}
		/// <summary>
		/// Disposes each cached font. The cache itself is left filled.
		/// </summary>
		public void Dispose() {
			using (System.Collections.Generic.Dictionary<ImageGear.OCR.ImGearOCRFontFlags, ImageGear.Formats.PDF.ImGearPDEFont>.Enumerator enumerator = CachedFonts.GetEnumerator()) {
				while (enumerator.MoveNext())
					enumerator.Current.Value.Dispose();
			}
		}
	}
}
