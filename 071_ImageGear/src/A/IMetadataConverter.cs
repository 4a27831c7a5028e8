/*
 * Converts both ways between an ImGearMetadataHead and ImGearFormatMetadata, for the metadata
 * format that Format names.
 */
using ImageGear.Core;
using ImageGear.Formats;

namespace A
{
	internal interface IMetadataConverter
	{
		ImGearFormatMetadata Read(ImGearMetadataHead head);

		void Write(ImGearMetadataHead head, ImGearFormatMetadata metadata);

		ImGearMetadataFormats Format { get; }
	}
}
