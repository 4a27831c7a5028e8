using ImageGear.Core;

namespace ImageGear.Formats
{
	/// <summary>
	/// Finds one metadata format (EXIF, IPTC, TIFF, XMP) in a metadata head and wraps it as its format
	/// metadata object, or stores such an object back into the head.
	/// </summary>
	internal interface ImGearFormatProcessor
	{
		ImGearFormatMetadata GetFormatMetadata(ImGearMetadataHead head);

		void SetFormatMetadata(ImGearMetadataHead head, ImGearFormatMetadata metadata);

		ImGearMetadataFormats MetadataFormat { get; }
	}
}
