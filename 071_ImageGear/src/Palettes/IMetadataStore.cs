/*
 * Reads IPTC metadata for a metadata head, writes metadata for a head, and reports its metadata
 * format as a read-only property.
 */
using ImageGear.Core;
using ImageGear.Formats;

#nullable disable
namespace Palettes;

internal interface IMetadataStore
{
    ImGearFormatMetadata GetIptcMetadata(ImGearMetadataHead head);

    void SetMetadata(ImGearMetadataHead head, ImGearFormatMetadata metadata);

    ImGearMetadataFormats Format { get; }
}
