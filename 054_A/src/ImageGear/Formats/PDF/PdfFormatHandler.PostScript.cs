namespace Core {
	using ImageGear.Core;
	using ImageGear.Formats;
	using ImageGear.Formats.PDF;
	using App.Pdf;

	// The PostScript filter (ImGearPDF.CreatePSFormat): the PDF filter under the PostScript id (XFA and Xdp name the
	// same filter); it claims PostScript input, which the PostScript engine converts to PDF by the parameters that
	// PdfDocument.Open reads from it by name.
	internal partial class PdfFormatHandler {
		public static IImGearFormat CreatePostScript() {
			PdfFormatHandler handler = new PdfFormatHandler();
			handler.formatId = ImGearFormats.PS;
			handler.parameters.Add(new ImGearControlParameter(hb.ResourceStrings.ag(), 150));
			handler.parameters.Add(new ImGearControlParameter(hb.ResourceStrings.aH(), 1));
			handler.parameters.Add(new ImGearControlParameter(hb.ResourceStrings.ah(), string.Empty));
			handler.parameters.Add(new ImGearControlParameter(hb.ResourceStrings.aI(), false));
			return handler;
		}

		private ImGearMetadataFormats DetectedFormat {
			get { return formatId == ImGearFormats.PS ? ImGearMetadataFormats.PS : ImGearMetadataFormats.Pdf; }
		}

		private PdfDocument Open(global::Palettes.BinaryStream stream, PdfSaveSettings settings) {
			if(formatId != ImGearFormats.PS)
				return PdfDocument.OpenWithPassword(stream, settings.Password);
			return PdfDocument.OpenConverted(stream, (int) parameters.GetByName(hb.ResourceStrings.ag()).Value,
				(int) parameters.GetByName(hb.ResourceStrings.aH()).Value, (string) parameters.GetByName(hb.ResourceStrings.ah()).Value,
				(bool) parameters.GetByName(hb.ResourceStrings.aI()).Value);
		}
	}
}
