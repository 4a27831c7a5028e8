namespace Core
{
	/// <summary>
	/// Renders PDF pages, with a default resolution of 150.
	/// </summary>
	class PdfPageRenderer : global::App.ByteConversion.IPageProvider<ImageGear.Formats.PDF.ImGearPDFPage>
	{
		/// <summary>
		/// Resolution used when the caller gives none.
		/// </summary>
		private const int DefaultResolution = 150;

		private ImageGear.Core.ImGearRasterPage rasterPage;

		/// <summary>
		/// Renders the page at the default resolution, hands the raster to the callback and lays
		/// what it returns over the page.
		/// </summary>
		public ImageGear.Formats.PDF.ImGearPDFPage Provide(ImageGear.Formats.PDF.ImGearPDFPage page, global::App.ByteConversion.IPageProvider<ImageGear.Formats.PDF.ImGearPDFPage>.PageCallback callback)
		{
			this.rasterPage = callback(page.Rasterize(24, DefaultResolution, DefaultResolution));
			page.AddImage(this.rasterPage);
			return page;
		}
	}
}
