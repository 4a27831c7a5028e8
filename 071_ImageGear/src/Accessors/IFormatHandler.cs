/*
 * Declares what a format handler must do on top of IImGearFormat. It can count the pages in a
 * BinaryStream and try to read its metadata header. It can load one page, a raster page or a page
 * range as a document, and save a page or document with a chosen compression and saving mode.
 * TryLoad, LoadPage and LoadDocument share the MetadataHeadHolder type, so a holder filled by one
 * call can be passed on to a later load.
 */
using App.Core;
using ImageGear.Core;
using ImageGear.Formats;
using Palettes;

namespace Accessors
{
	/// <summary>
	/// Provides properties and methods for information about format object.
	/// </summary>
	internal interface IFormatHandler : IImGearFormat
	{
		#region Methods

		#region Query

		int GetPageCount(BinaryStream inputStream);

		/// <summary>
		/// Success comes back as a bool; formatInfo is passed by ref, so the implementation can
		/// fill or replace the caller's holder.
		/// </summary>
		bool TryLoad(
			BinaryStream inputStream,
			ImGearLoadOptions loadOptions,
			ref MetadataHeadHolder formatInfo);

		#endregion Query

		#region Load

		ImGearPage LoadPage(
			BinaryStream inputStream,
			int pageNumber,
			PageMode colorSpace,
			MetadataHeadHolder formatInfo,
			ImGearLoadOptions loadOptions);
		ImGearRasterPage LoadRasterPage(
			BinaryStream inputStream,
			int pageNumber,
			PageMode colorSpace);
		ImGearDocument LoadDocument(
			BinaryStream inputStream,
			int fromPage,
			int toPage,
			PageMode colorSpace,
			MetadataHeadHolder formatInfo);

		#endregion Load

		#region Save

		void SavePage(
			ImGearPage page,
			BinaryStream outputStream,
			int pagePosition,
			ImGearCompressions compression,
			ImGearSavingModes savingMode,
			ImGearSaveOptions saveOptions);
		void SaveDocument(
			ImGearDocument document,
			BinaryStream outputStream,
			int toPosition,
			ImGearCompressions compression,
			ImGearSavingModes savingMode,
			ImGearSaveOptions saveOptions);
		/// <summary>
		/// Takes the same page, compression and options that SavePage takes, so a caller can check
		/// a combination before saving it.
		/// </summary>
		bool CanSave(
			ImGearPage page,
			ImGearCompressions compression,
			ImGearSaveOptions saveOptions);

		#endregion Save

		#endregion Methods

		#region Properties

		ImGearFormatParameters FormatParameters { get; }

		#endregion Properties
	}
}
