/*
 * Holds one known maker-note layout: the leading characters that identify it, the prefix length
 * skipped before its directory, the layout type, whether read_ifd range-checks entry offsets, and
 * a vendor code.
 */
using System;

namespace App.Core
{
    struct MakerNoteSignature
    {
        public MakerNoteSignature(char[] a_tiff_identification_tag, int a_header_length, ImageGear.Formats.ImGearEXIFMakerNoteType a_type_id, Boolean a_check_endianness, CompressionType a_manufacturer_code)
        {
            Signature = a_tiff_identification_tag;
            Offset = a_header_length;
            NoteType = a_type_id;
            OffsetRelative = a_check_endianness;
            Vendor = a_manufacturer_code;
        }

        public Char[] Signature;
        public int Offset;
        public ImageGear.Formats.ImGearEXIFMakerNoteType NoteType;
        public Boolean OffsetRelative;
        public CompressionType Vendor;
    }
}
