/*
 * Groups a metadata format, an enum tag and an optional name into one value. The two-argument
 * constructor leaves Name null.
 */
using System;
using ImageGear.Formats;

namespace Palettes
{
    internal struct MetadataKey
    {
        public ImGearMetadataFormats Format;
        public Enum Tag;
        public string Name;

        public MetadataKey(ImGearMetadataFormats format, Enum tag)
        {
            Format = format;
            Tag = tag;
            Name = null;
        }

        public MetadataKey(ImGearMetadataFormats format, Enum tag, string name)
        {
            Format = format;
            Tag = tag;
            Name = name;
        }
    }
}
