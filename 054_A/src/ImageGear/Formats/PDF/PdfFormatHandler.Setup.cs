namespace Core {
	using ImageGear.Core;
	using ImageGear.Formats;
	using ImageGear.Formats.PDF;
	using ImageGear.Formats.PDF.ToSVG;

	// What the constructor sets up: the identity of the PDF filter (b) and the parameters the PDF code reads from
	// it by name (C): saving image pages, rasterizing, the SVG export and the document save.
	internal partial class PdfFormatHandler {
		private void b() {
			base.formatId = ImGearFormats.PDF;
			base.formatName = hb.ResourceStrings.PdfFormatName();
			base.fullFormatName = hb.ResourceStrings.PdfFullFormatName();
			base.defaultExtension = hb.ResourceStrings.PdfExtension();
			base.mimeType = hb.ResourceStrings.PdfMimeType();
		}

		private void C() {
			// the password a document is opened with
			parameters.Add(new ImGearControlParameter(hb.ResourceStrings.aD(), string.Empty));
			// how image pages are put into a PDF: text encoding, embedded fonts, resolution, colour depth, compression
			parameters.Add(new ImGearControlParameter(hb.ResourceStrings.aG(), ImGearPDFTextEncoding.NONE));
			parameters.Add(new ImGearControlParameter(hb.ResourceStrings.@as(), false));
			parameters.Add(new ImGearControlParameter(hb.ResourceStrings.aT(), 300));
			parameters.Add(new ImGearControlParameter(hb.ResourceStrings.at(), 24));
			parameters.Add(new ImGearControlParameter(hb.ResourceStrings.aU(), ImGearCompressions.AUTO));
			// rasterizing a page: bit depth and resolutions, and the smoothing
			parameters.Add(new ImGearControlParameter(hb.ResourceStrings.ax(), 24));
			parameters.Add(new ImGearControlParameter(hb.ResourceStrings.aW(), 150));
			parameters.Add(new ImGearControlParameter(hb.ResourceStrings.aw(), 150));
			parameters.Add(new ImGearControlParameter(hb.ResourceStrings.aX(), 24));
			parameters.Add(new ImGearControlParameter(hb.ResourceStrings.E(), 150));
			parameters.Add(new ImGearControlParameter(hb.ResourceStrings.e(), 150));
			parameters.Add(new ImGearControlParameter(hb.ResourceStrings.aY(), ImGearPDFSmoothFlags.NONE));
			// the SVG export, under both names its callers read
			parameters.Add(new ImGearControlParameter(hb.ResourceStrings.aM(), new ImGearRGBQuad(255, 255, 255)));
			parameters.Add(new ImGearControlParameter(hb.ResourceStrings.am(), 96));
			parameters.Add(new ImGearControlParameter(hb.ResourceStrings.aN(), ImGearPDFToSVGAnnotationFeatures.None));
			parameters.Add(new ImGearControlParameter(hb.ResourceStrings.an(), ImGearPDFToSVGAcroformFeatures.None));
			parameters.Add(new ImGearControlParameter(hb.ResourceStrings.Background(), new ImGearRGBQuad(255, 255, 255)));
			parameters.Add(new ImGearControlParameter(hb.ResourceStrings.SVGResolution(), 96));
			parameters.Add(new ImGearControlParameter(hb.ResourceStrings.SVGAnnotationFeatures(), ImGearPDFToSVGAnnotationFeatures.None));
			parameters.Add(new ImGearControlParameter(hb.ResourceStrings.SVGAcroformFeatures(), ImGearPDFToSVGAcroformFeatures.None));
			// the document save: colour profile, save flags, image quality and components
			parameters.Add(new ImGearControlParameter(hb.ResourceStrings.ProfileID(), string.Empty));
			parameters.Add(new ImGearControlParameter(hb.ResourceStrings.Options(), ImGearPDFSaveFlags.FULL));
			parameters.Add(new ImGearControlParameter(hb.ResourceStrings.ImageQuality(), 75));
			parameters.Add(new ImGearControlParameter(hb.ResourceStrings.MaxImageComponents(), 4));
			// whether XFA forms are read, under the name the programs set it by; kept by the engine
			ImGearControlParameter xfaAllowed = new ImGearControlParameter("XFAAllowed", false);
			xfaAllowed.AddValueGetter(GetXfaAllowed);
			xfaAllowed.AddValueSetter(SetXfaAllowed);
			parameters.Add(xfaAllowed);
		}
	}
}
