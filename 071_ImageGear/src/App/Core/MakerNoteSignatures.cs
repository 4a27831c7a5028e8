/*
 * Keeps the table of recognized maker-note signatures and matches a note's leading bytes against
 * it. ExifMakerNoteReader calls FindSignature once per note that is long enough. It then uses the
 * returned row's Offset, NoteType, OffsetRelative and Vendor to drive parsing. The reader's
 * default field also reads the table's last row directly.
 */
namespace App.Core
{
    class MakerNoteSignatures
    {
        private static char[] _IT_OLYMPUS_2 = { 'O', 'L', 'Y', 'M', 'P', 'U', 'S', '\0' };
        private static char[] _IT_OLYMPUS = { 'O', 'L', 'Y', 'M', 'P' };
        private static char[] _IT_NIKON_1 = { 'N', 'i', 'k', 'o', 'n', '\0', '\u0001' };
        private static char[] _IT_SANYO = { 'S', 'A', 'N', 'Y', 'O' };
        private static char[] _IT_EPSON = { 'E', 'P', 'S', 'O', 'N' };
        private static char[] _IT_RICOH = { 'R', 'I', 'C', 'O', 'H' };
        private static char[] _IT_PANASONIC = { 'P', 'a', 'n', 'a', 's', 'o', 'n', 'i', 'c' };
        private static char[] _IT_NIKON_2 = { 'N', 'i', 'k', 'o', 'n', '\0', '\u0002' };
        private static char[] _IT_FUJI = { 'F', 'U', 'J', 'I', 'F', 'I', 'L', 'M' };
        private static char[] _IT_SIGMA = { 'S', 'I', 'G', 'M', 'A', '\0', '\0', '\0', '\u0001', '\0' };
        private static char[] _IT_FOVEON = { 'F', 'O', 'V', 'E', 'O', 'N', '\0', '\0', '\u0001', '\0' };
        private static char[] _IT_PENTAX = { 'A', 'O', 'C', '\0', 'M', 'M' };
        private static char[] IT_LEICA = { 'L', 'E', 'I', 'C', 'A' };

        /// <summary>
        /// The first match wins, so row order matters. The second row's five characters are a
        /// prefix of the first row's eight, and listing the longer one first is what lets notes
        /// carrying all eight characters resolve to the first row's vendor. The row with a null
        /// signature must stay last: FindSignature skips it during the scan and returns it as the
        /// default, and the reader's initial field reads it as well.
        /// </summary>
        public static MakerNoteSignature[] Signatures = new MakerNoteSignature[]
            {
                new MakerNoteSignature (_IT_OLYMPUS_2, 8, ImageGear.Formats.ImGearEXIFMakerNoteType.IFD_PREFIXED, false, CompressionType.OLYMPUS2),
                new MakerNoteSignature (_IT_OLYMPUS, 8, ImageGear.Formats.ImGearEXIFMakerNoteType.IFD_PREFIXED, false, CompressionType.OLYMPUS),
                    new MakerNoteSignature (_IT_NIKON_1, 8, ImageGear.Formats.ImGearEXIFMakerNoteType.IFD_PREFIXED, true, CompressionType.NIKON1),
                    new MakerNoteSignature (_IT_SANYO, 8, ImageGear.Formats.ImGearEXIFMakerNoteType.IFD_PREFIXED, true, CompressionType.SANYO),
                    new MakerNoteSignature (_IT_EPSON, 8, ImageGear.Formats.ImGearEXIFMakerNoteType.IFD_PREFIXED, true, CompressionType.EPSON),
                    new MakerNoteSignature (_IT_RICOH, 8, ImageGear.Formats.ImGearEXIFMakerNoteType.IFD_PREFIXED, true, CompressionType.RICOH),
                    new MakerNoteSignature (_IT_PANASONIC, 12, ImageGear.Formats.ImGearEXIFMakerNoteType.IFD_PREFIXED, true, CompressionType.PANASONIC),
                    new MakerNoteSignature (_IT_NIKON_2, 10, ImageGear.Formats.ImGearEXIFMakerNoteType.TIF_HEADER_PREFIXED, true, CompressionType.NIKON2),
                    new MakerNoteSignature (_IT_FUJI, 8, ImageGear.Formats.ImGearEXIFMakerNoteType.IFD_PREFIXED_OFFSET_II, true, CompressionType.FUJI),
                    new MakerNoteSignature (_IT_SIGMA, 10, ImageGear.Formats.ImGearEXIFMakerNoteType.IFD_PREFIXED, true, CompressionType.SIGMA),
                    new MakerNoteSignature (_IT_FOVEON, 10, ImageGear.Formats.ImGearEXIFMakerNoteType.IFD_PREFIXED, true, CompressionType.FOVEON),
                    new MakerNoteSignature (_IT_PENTAX, 6, ImageGear.Formats.ImGearEXIFMakerNoteType.IFD_PREFIXED, true, CompressionType.PENTAX),
                    new MakerNoteSignature (IT_LEICA, 8, ImageGear.Formats.ImGearEXIFMakerNoteType.IFD_PREFIXED, true, CompressionType.LEICA),
                new MakerNoteSignature (null, 0, ImageGear.Formats.ImGearEXIFMakerNoteType.IFD, true, CompressionType.UNKNOWN)
            };


        public static MakerNoteSignature FindSignature(byte[] a_makernote)
        {
            foreach (MakerNoteSignature irecord in MakerNoteSignatures.Signatures)
            {
                // A signature longer than the note cannot match and is skipped, which also keeps
                // the index inside a_makernote.
                if (irecord.Signature != null && irecord.Signature.Length <= a_makernote.Length)
                {
                    bool is_equal = true;
                    for (int i = 0; (i < irecord.Signature.Length) && is_equal; i++)
                    {
                        if (irecord.Signature[i] != (char)a_makernote[i])
                        {
                            is_equal = false;
                        }
                    }
                    if (is_equal == true)
                    {
                        return irecord;			// found the right entry : exit
                    }
                }
            }
            // No match yields vendor UNKNOWN with NoteType IFD and Offset 0, so the note is still
            // read as a plain IFD from its start.
            return MakerNoteSignatures.Signatures[MakerNoteSignatures.Signatures.Length - 1]; //returns Unknown/Default here
        }

    }
}
