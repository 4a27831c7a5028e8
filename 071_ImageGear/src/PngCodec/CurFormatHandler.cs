/*
 * Handles the CUR format by forwarding reading, writing, probing and metadata copying to a new
 * IcoFormatHandler on each call. No state is kept between calls; what each call needs travels in
 * the stream, LoadParameters and ImageDataBase arguments.
 */
using App.Core;
using ColorTransforms;
using ImageGear.Core;
using ImageGear.Formats;
using Palettes;

namespace PngCodec
{
	internal class CurFormatHandler : RasterCodecBase
	{
		public override ConversionContext CreateWriter(ImGearRasterPage page, LoadParameters state, ImGearCompressions compression, ImGearSaveOptions options, bool flag)
		{
			return new IcoFormatHandler().CreateWriter(page, state, compression, options, flag);
		}
		public CurFormatHandler()
		{
			this.Initialize();
		}
		/// <summary>
		/// Sets the id, names and extension that the base class reports.
		/// </summary>
		private void Initialize()
		{
			base.formatId = ImGearFormats.CUR;
			base.formatName = Resources.ResourceStrings.CurFormatName();
			base.fullFormatName = Resources.ResourceStrings.CurFullFormatName();
			base.defaultExtension = Resources.ResourceStrings.CurExtension();
		}
		/// <summary>
		/// No load state, so the forwarded calls receive null.
		/// </summary>
		public override LoadParameters CreateLoadState()
		{
			return null;
		}
		public override int GetPageCount(BinaryStream stream, LoadParameters state)
		{
			// The page count is requested through the handler's AnnotationModels.FormatBase type.
			return ((AnnotationModels.FormatBase)new IcoFormatHandler()).GetPageCount(stream, state);
		}
		public override PageIndex ReadDocumentHeader(BinaryStream stream, bool readMetadata, LoadParameters state)
		{
			return new IcoFormatHandler().ReadDocumentHeader(stream, readMetadata, state);
		}
		/// <summary>
		/// Probing and saving pass IcoLoadMode.Extended; the other forwarded calls take no mode
		/// argument.
		/// </summary>
		public override bool IsFormat(BinaryStream stream)
		{
			IcoFormatHandler handler = new IcoFormatHandler();
			return handler.ProbeSignature(stream, IcoFormatHandler.IcoLoadMode.Extended);
		}
		public override ImageDataBase ReadHeader(BinaryStream stream, int pageIndex, bool readMetadata, LoadParameters state)
		{
			return new IcoFormatHandler().ReadHeader(stream, pageIndex, readMetadata, state);
		}
		public override void CopyPageMetadata(BinaryStream source, BinaryStream target, ImGearMetadataHead head, int pageIndex)
		{
			IcoFormatHandler handler = new IcoFormatHandler();
			handler.CopyPageMetadata(source, target, head, pageIndex);
		}
		/// <summary>
		/// The whole image is written through IcoFormatHandler.WriteImage; pageIndex and savingMode
		/// are not passed on.
		/// </summary>
		public override void SavePage(ImGearRasterPage page, BinaryStream stream, int pageIndex, ImGearCompressions compression, ImGearSavingModes savingMode, ImGearSaveOptions options, LoadParameters state)
		{
			IcoFormatHandler handler = new IcoFormatHandler();
			handler.WriteImage(page, stream, compression, state, IcoFormatHandler.IcoLoadMode.Extended, options);
		}
		public override void ApplyHeader(ImGearRasterPage page, BinaryStream stream, ImageDataBase data)
		{
			IcoFormatHandler handler = new IcoFormatHandler();
			handler.ApplyHeader(page, stream, data);
		}
		public override ImGearRasterPage CreatePage(ImageDataBase data)
		{
			return new IcoFormatHandler().CreatePage(data);
		}
	}
}
