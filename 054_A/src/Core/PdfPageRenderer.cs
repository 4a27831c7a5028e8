namespace Core
{
	/// <summary>
	/// Renders PDF pages, with a default resolution of 150.
	/// </summary>
	class PdfPageRenderer : global::b.IVisitor<ImageGear.Formats.PDF.ImGearPDFPage>
	{
		/// <summary>
		/// Resolution used when the caller gives none.
		/// </summary>
		private const int DefaultResolution = 150;

		private ImageGear.Core.ImGearRasterPage rasterPage;
	}
}
