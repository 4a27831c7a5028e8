namespace PngCodec
{
	// The JPEG codec under the short names the camera RAW formats (069) call it by, on the short-named stream
	// VDB: KP LoadPage, RP ReadHeader / ReadHeaderWithState, UP CreatePage.
	internal partial class JpegFormat
	{
		public ImageGear.Core.ImGearPage KP(A.VDB stream, int pageIndex, App.Core.PageMode mode, App.Core.LoadParameters options)
		{
			return LoadPage(A.VDBStreams.Readable(stream), pageIndex, mode, options);
		}

		public App.Core.ImageDataBase RP(A.VDB stream, int pageIndex, bool headerOnly, App.Core.LoadParameters options)
		{
			return ReadHeader(A.VDBStreams.Readable(stream), pageIndex, headerOnly, options);
		}

		public App.Core.ImageDataBase RP(A.VDB stream, int pageIndex, bool headerOnly, App.Core.LoadParameters options, App.Core.MetadataHeadHolder holder, ImageGear.Formats.ImGearLoadOptions loadOptions)
		{
			return ReadHeaderWithState(A.VDBStreams.Readable(stream), pageIndex, headerOnly, options, holder, loadOptions);
		}

		public ImageGear.Core.ImGearRasterPage UP(App.Core.ImageDataBase data) { return CreatePage(data); }
	}
}
