/*
 * Maps DICOM coded values to ImageGear enum values and back, using fixed arrays that are scanned
 * linearly. The arrays cover photometric interpretation names, transfer syntax UIDs with
 * descriptions, per-syntax encoding settings (byte order, explicit or implicit VR, compression),
 * and value representation codes with length, padding and string flags. Text read from a file goes
 * through GetInterpretation, FindByUid or ValueRepresentationTable.Find, and the opposite
 * direction goes through GetName or GetUid. GetEncoding(string) chains two tables: it resolves the
 * UID to a syntax through TransferSyntaxTable, then looks that syntax up in
 * TransferSyntaxEncodingTable. A value that matches no row does not throw; the lookup returns an
 * unknown enum value, an empty string or the last row of its table, so the order of rows matters.
 */
using System;
using ByteOrder = A.ABB;

namespace A
{
    /// <summary>
    /// Pairs one ImageGear photometric interpretation with the exact text written for it.
    /// PhotoInterpretationTable compares that text ordinally, so case and the inner space of
    /// "PALETTE COLOR" must match exactly.
    /// </summary>
    internal struct PhotoInterpretationEntry
    {
        public ImageGear.Formats.DICOM.ImGearDICOMPhotoInterpretations Interpretation;
        /// <summary>
        /// GetInterpretation compares this against the trimmed input, and GetName returns it
        /// unchanged, so its spelling is both the accepted form and the written form.
        /// </summary>
        public string Name;
        public PhotoInterpretationEntry(ImageGear.Formats.DICOM.ImGearDICOMPhotoInterpretations interpretation, string name)
        {
            this.Interpretation = interpretation;
            this.Name = name;
        }
    }

    /// <summary>
    /// Two-way lookup between photometric interpretation names and the ImageGear enum. Each
    /// direction is a linear scan of Entries that returns at the first equal row.
    /// </summary>
    internal class PhotoInterpretationTable
    {
        /// <summary>
        /// Each enum value and each name appears exactly once, so both directions are one-to-one
        /// and row order does not change any result. The last row maps UNKNOWN to the bracketed
        /// text "[UNKNOWN]". That text is also what GetName returns for an enum value with no row,
        /// and GetInterpretation("[UNKNOWN]") yields UNKNOWN.
        /// </summary>
        public static PhotoInterpretationEntry[] Entries =
        {
            new PhotoInterpretationEntry(
                ImageGear.Formats.DICOM.ImGearDICOMPhotoInterpretations.MONOCHROME1,
                "MONOCHROME1"),
            new PhotoInterpretationEntry(
                ImageGear.Formats.DICOM.ImGearDICOMPhotoInterpretations.MONOCHROME2,
                "MONOCHROME2"),
            new PhotoInterpretationEntry(
                ImageGear.Formats.DICOM.ImGearDICOMPhotoInterpretations.PALETTE_COLOR,
                "PALETTE COLOR"),
            new PhotoInterpretationEntry(
                ImageGear.Formats.DICOM.ImGearDICOMPhotoInterpretations.RGB,
                "RGB"),
            new PhotoInterpretationEntry(
                ImageGear.Formats.DICOM.ImGearDICOMPhotoInterpretations.HSV,
                "HSV"),
            new PhotoInterpretationEntry(
                ImageGear.Formats.DICOM.ImGearDICOMPhotoInterpretations.ARGB,
                "ARGB"),
            new PhotoInterpretationEntry(
                ImageGear.Formats.DICOM.ImGearDICOMPhotoInterpretations.CMYK,
                "CMYK"),
            new PhotoInterpretationEntry(
                ImageGear.Formats.DICOM.ImGearDICOMPhotoInterpretations.YBR_FULL,
                "YBR_FULL"),
            new PhotoInterpretationEntry(
                ImageGear.Formats.DICOM.ImGearDICOMPhotoInterpretations.YBR_FULL_422,
                "YBR_FULL_422"),
            new PhotoInterpretationEntry(
                ImageGear.Formats.DICOM.ImGearDICOMPhotoInterpretations.YBR_PARTIAL_422,
                "YBR_PARTIAL_422"),
            new PhotoInterpretationEntry(
                ImageGear.Formats.DICOM.ImGearDICOMPhotoInterpretations.YBR_ICT,
                "YBR_ICT"),
            new PhotoInterpretationEntry(
                ImageGear.Formats.DICOM.ImGearDICOMPhotoInterpretations.YBR_RCT,
                "YBR_RCT"),
            new PhotoInterpretationEntry(
                ImageGear.Formats.DICOM.ImGearDICOMPhotoInterpretations.UNKNOWN,
                "[UNKNOWN]")
        };

        /// <summary>
        /// Resolves a name read from a file to the enum. A null name throws at the first TrimEnd
        /// call before any lookup happens. A name equal to no row after trimming gives UNKNOWN.
        /// </summary>
        public static ImageGear.Formats.DICOM.ImGearDICOMPhotoInterpretations GetInterpretation(
            string name)
        {
            // TrimEnd(null) strips trailing white space only, so "MONOCHROME2 " becomes
            // "MONOCHROME2". Leading spaces and the inner space of "PALETTE COLOR" are kept.
            string s = name.TrimEnd(null);
            // new char[1] holds a single default char, '\0', so this second pass strips trailing
            // NUL padding. For example, "RGB\0\0" becomes "RGB". White space is removed before
            // NULs, not alongside them.
            s = s.TrimEnd(new char[1]);
            foreach (PhotoInterpretationEntry item in PhotoInterpretationTable.Entries)
            {
                // Ordinal comparison is case-sensitive and culture-independent, so "rgb" or
                // "Monochrome2" matches no row and falls through to UNKNOWN.
                if (string.Compare(s, item.Name, StringComparison.Ordinal) == 0)
                {
                    return item.Interpretation;
                }
            }

            // Reached both for unrecognised text and for an empty string, such as an input made
            // only of spaces or NULs.
            return ImageGear.Formats.DICOM.ImGearDICOMPhotoInterpretations.UNKNOWN;
        }

        /// <summary>
        /// Reverse lookup that turns an enum value into the text to write. It returns the Name of
        /// the first row holding that value.
        /// </summary>
        public static string GetName(
            ImageGear.Formats.DICOM.ImGearDICOMPhotoInterpretations interpretation)
        {
            foreach (PhotoInterpretationEntry item in PhotoInterpretationTable.Entries)
            {
                if (interpretation == item.Interpretation)
                {
                    return item.Name;
                }
            }

            // This is the same text as the UNKNOWN row's Name, so UNKNOWN itself and any enum
            // value without a row (for example DEFAULT-like values not listed) both come out as
            // "[UNKNOWN]".
            return "[UNKNOWN]";
        }
    }

    /// <summary>
    /// Maps transfer syntax enum values to their dotted UID strings and descriptions. It also maps
    /// a UID read from a file back to its whole row.
    /// </summary>
    internal class TransferSyntaxTable
    {
        /// <summary>
        /// Two UIDs appear twice: "1.2.840.10008.1.2.4.50" for JPEG_BASELINE_PR_1 and JPEG_LOSSY,
        /// and "1.2.840.10008.1.2.4.57" for JPEG_LOSSLESS_NONH_PR_14 and JPEG_LOSSLESS. GetUid
        /// gives the same UID for both members of a pair. FindByUid stops at the first row, so a
        /// file with either UID always resolves to JPEG_BASELINE_PR_1 or JPEG_LOSSLESS_NONH_PR_14;
        /// reordering these rows changes that result. DEFAULT and UNKNOWN have no row here.
        /// </summary>
        public static TransferSyntaxEntry[] Entries =
        {
            new TransferSyntaxEntry(
                ImageGear.Formats.DICOM.ImGearDICOMTransferSyntaxes.IMPLICIT_VR_LE,
                "1.2.840.10008.1.2",
                "Implicit VR Little Endian: Default Transfer Syntax for DICOM"),
            new TransferSyntaxEntry(
                ImageGear.Formats.DICOM.ImGearDICOMTransferSyntaxes.EXPLICIT_VR_LE,
                "1.2.840.10008.1.2.1",
                "Explicit VR Little Endian"),
            new TransferSyntaxEntry(
                ImageGear.Formats.DICOM.ImGearDICOMTransferSyntaxes.DEFLATED_EXPLICIT_VR_LE,
                "1.2.840.10008.1.2.1.99",
                "Deflated Explicit VR Little Endian"),
            new TransferSyntaxEntry(
                ImageGear.Formats.DICOM.ImGearDICOMTransferSyntaxes.EXPLICIT_VR_BE,
                "1.2.840.10008.1.2.2",
                "Explicit VR Big Endian"),
            new TransferSyntaxEntry(
                ImageGear.Formats.DICOM.ImGearDICOMTransferSyntaxes.JPEG_BASELINE_PR_1,
                "1.2.840.10008.1.2.4.50",
                "JPEG Baseline (Process 1)"),
            new TransferSyntaxEntry(
                ImageGear.Formats.DICOM.ImGearDICOMTransferSyntaxes.JPEG_LOSSY,
                "1.2.840.10008.1.2.4.50",
                "JPEG Baseline (Process 1)"),
            new TransferSyntaxEntry(
                ImageGear.Formats.DICOM.ImGearDICOMTransferSyntaxes.JPEG_EXTENDED_PR_2_4,
                "1.2.840.10008.1.2.4.51",
                "JPEG Extended (Process 2 and 4)"),
            new TransferSyntaxEntry(
                ImageGear.Formats.DICOM.ImGearDICOMTransferSyntaxes.JPEG_EXTENDED_PR_3_5,
                "1.2.840.10008.1.2.4.52",
                "JPEG Extended (Process 3 and 5)"),
            new TransferSyntaxEntry(
                ImageGear.Formats.DICOM.ImGearDICOMTransferSyntaxes.JPEG_SPECTRAL_NONH_PR_6_8,
                "1.2.840.10008.1.2.4.53",
                "JPEG Spectral Selection, Non-Hierarchical (Process 6 and 8)"),
            new TransferSyntaxEntry(
                ImageGear.Formats.DICOM.ImGearDICOMTransferSyntaxes.JPEG_SPECTRAL_NONH_PR_7_9,
                "1.2.840.10008.1.2.4.54",
                "JPEG Spectral Selection, Non-Hierarchical (Process 7 and 9)"),
            new TransferSyntaxEntry(
                ImageGear.Formats.DICOM.ImGearDICOMTransferSyntaxes.JPEG_FULL_PROG_NONH_PR_10_12,
                "1.2.840.10008.1.2.4.55",
                "JPEG Full Progression, Non-Hierarchical (Process 10 and 12)"),
            new TransferSyntaxEntry(
                ImageGear.Formats.DICOM.ImGearDICOMTransferSyntaxes.JPEG_FULL_PROG_NONH_PR_11_13,
                "1.2.840.10008.1.2.4.56",
                "JPEG Full Progression, Non-Hierarchical (Process 11 and 13)"),
            new TransferSyntaxEntry(
                ImageGear.Formats.DICOM.ImGearDICOMTransferSyntaxes.JPEG_LOSSLESS_NONH_PR_14,
                "1.2.840.10008.1.2.4.57",
                "JPEG Lossless, Non-Hierarchical (Process 14)"),
            new TransferSyntaxEntry(
                ImageGear.Formats.DICOM.ImGearDICOMTransferSyntaxes.JPEG_LOSSLESS,
                "1.2.840.10008.1.2.4.57",
                "JPEG Lossless, Non-Hierarchical (Process 14)"),
            new TransferSyntaxEntry(
                ImageGear.Formats.DICOM.ImGearDICOMTransferSyntaxes.JPEG_LOSSLESS_NONH_PR_15,
                "1.2.840.10008.1.2.4.58",
                "JPEG Lossless, Non-Hierarchical (Process 15)"),
            new TransferSyntaxEntry(
                ImageGear.Formats.DICOM.ImGearDICOMTransferSyntaxes.JPEG_EXTENDED_HIER_PR_16_18,
                "1.2.840.10008.1.2.4.59",
                "JPEG Extended, Hierarchical (Process 16 and 18)"),
            new TransferSyntaxEntry(
                ImageGear.Formats.DICOM.ImGearDICOMTransferSyntaxes.JPEG_EXTENDED_HIER_PR_17_19,
                "1.2.840.10008.1.2.4.60",
                "JPEG Extended, Hierarchical (Process 17 and 19)"),
            new TransferSyntaxEntry(
                ImageGear.Formats.DICOM.ImGearDICOMTransferSyntaxes.JPEG_SPECTRAL_HIER_PR_20_22,
                "1.2.840.10008.1.2.4.61",
                "JPEG Spectral Selection, Hierarchical (Process 20 and 22)"),
            new TransferSyntaxEntry(
                ImageGear.Formats.DICOM.ImGearDICOMTransferSyntaxes.JPEG_SPECTRAL_HIER_PR_21_23,
                "1.2.840.10008.1.2.4.62",
                "JPEG Spectral Selection, Hierarchical (Process 21 and 23)"),
            new TransferSyntaxEntry(
                ImageGear.Formats.DICOM.ImGearDICOMTransferSyntaxes.JPEG_FULL_PROG_HIER_PR_24_26,
                "1.2.840.10008.1.2.4.63",
                "JPEG Full Progression, Hierarchical (Process 24 and 26)"),
            new TransferSyntaxEntry(
                ImageGear.Formats.DICOM.ImGearDICOMTransferSyntaxes.JPEG_FULL_PROG_HIER_PR_25_27,
                "1.2.840.10008.1.2.4.64",
                "JPEG Full Progression, Hierarchical (Process 25 and 27)"),
            new TransferSyntaxEntry(
                ImageGear.Formats.DICOM.ImGearDICOMTransferSyntaxes.JPEG_LOSSLESS_HIER_PR_28,
                "1.2.840.10008.1.2.4.65",
                "JPEG Lossless, Hierarchical (Process 28)"),
            new TransferSyntaxEntry(
                ImageGear.Formats.DICOM.ImGearDICOMTransferSyntaxes.JPEG_LOSSLESS_HIER_PR_29,
                "1.2.840.10008.1.2.4.66",
                "JPEG Lossless, Hierarchical (Process 29)"),
            new TransferSyntaxEntry(
                ImageGear.Formats.DICOM.ImGearDICOMTransferSyntaxes.JPEG_LOSSLESS_NONH_FIRSTORDER_PR_14,
                "1.2.840.10008.1.2.4.70",
                "JPEG Lossless, Non-Hierarchical, First-Order Prediction (Process 14 [Selection Value 1])"),
            new TransferSyntaxEntry(
                ImageGear.Formats.DICOM.ImGearDICOMTransferSyntaxes.JPEG_LS_LOSSLESS,
                "1.2.840.10008.1.2.4.80",
                "JPEG-LS Lossless Image Compression"),
            new TransferSyntaxEntry(
                ImageGear.Formats.DICOM.ImGearDICOMTransferSyntaxes.JPEG_LS_LOSSY,
                "1.2.840.10008.1.2.4.81",
                "JPEG-LS Lossy (Near-Lossless) Image Compression"),
            new TransferSyntaxEntry(
                ImageGear.Formats.DICOM.ImGearDICOMTransferSyntaxes.JPEG_2K_LOSSLESS_ONLY,
                "1.2.840.10008.1.2.4.90",
                "JPEG 2000 Image Compression (Lossless Only)"),
            new TransferSyntaxEntry(
                ImageGear.Formats.DICOM.ImGearDICOMTransferSyntaxes.JPEG_2K,
                "1.2.840.10008.1.2.4.91",
                "JPEG 2000 Image Compression"),
            new TransferSyntaxEntry(
                ImageGear.Formats.DICOM.ImGearDICOMTransferSyntaxes.JPEG_2000_PART_2_MULTI_COMPONENT_IMAGE_COMPRESSION_Lossless_Only,
                "1.2.840.10008.1.2.4.92",
                "JPEG 2000 Part 2 Multi-component Image Compression (Lossless Only)"),
            new TransferSyntaxEntry(
                ImageGear.Formats.DICOM.ImGearDICOMTransferSyntaxes.JPEG_2000_PART_2_MULTI_COMPONENT_IMAGE_COMPRESSION,
                "1.2.840.10008.1.2.4.93",
                "JPEG 2000 Part 2 Multi-component Image Compression"),
            new TransferSyntaxEntry(
                ImageGear.Formats.DICOM.ImGearDICOMTransferSyntaxes.JPIP_REFERENCED,
                "1.2.840.10008.1.2.4.94",
                "JPIP Referenced"),
            new TransferSyntaxEntry(
                ImageGear.Formats.DICOM.ImGearDICOMTransferSyntaxes.JPIP_REFERENCED_DEFLATE,
                "1.2.840.10008.1.2.4.95",
                "JPIP Referenced Deflate"),
            new TransferSyntaxEntry(
                ImageGear.Formats.DICOM.ImGearDICOMTransferSyntaxes.MPEG2_MAIN_PROFILE,
                "1.2.840.10008.1.2.4.100",
                "MPEG2 Main Profile / Main Level"),
            new TransferSyntaxEntry(
                ImageGear.Formats.DICOM.ImGearDICOMTransferSyntaxes.MPEG2_MAIN_PROFILE_HIGH_LEVEL,
                "1.2.840.10008.1.2.4.101",
                "MPEG2 Main Profile / High Level"),
            new TransferSyntaxEntry(
                ImageGear.Formats.DICOM.ImGearDICOMTransferSyntaxes.MPEG4_AVC_H264_HIGH_PROFILE_LEVEL_4_1,
                "1.2.840.10008.1.2.4.102",
                "MPEG-4 AVC/H.264 High Profile / Level 4.1"),
            new TransferSyntaxEntry(
                ImageGear.Formats.DICOM.ImGearDICOMTransferSyntaxes.MPEG4_AVC_H264_BD_COMPATIBLE_HIGH_PROFILE_LEVEL_4_1,
                "1.2.840.10008.1.2.4.103",
                "MPEG-4 AVC/H.264 BD-compatible High Profile / Level 4.1"),
            new TransferSyntaxEntry(
                ImageGear.Formats.DICOM.ImGearDICOMTransferSyntaxes.RLE,
                "1.2.840.10008.1.2.5",
                "RLE (Run-length encoding) Lossless"),
            new TransferSyntaxEntry(
                ImageGear.Formats.DICOM.ImGearDICOMTransferSyntaxes.RFC_2557_MIME_ENCAPSULATION,
                "1.2.840.10008.1.2.6.1",
                "RFC 2557 MIME encapsulation"),
            new TransferSyntaxEntry(
                ImageGear.Formats.DICOM.ImGearDICOMTransferSyntaxes.XML,
                "1.2.840.10008.1.2.6.2",
                "XML encoding")
        };

        /// <summary>
        /// Returns the UID to write for a syntax. It returns an empty string when the syntax has no
        /// row, which includes UNKNOWN.
        /// </summary>
        public static string GetUid(
            ImageGear.Formats.DICOM.ImGearDICOMTransferSyntaxes syntax)
        {
            // DEFAULT has no row of its own, so it is swapped for IMPLICIT_VR_LE and yields
            // "1.2.840.10008.1.2". Without this step DEFAULT would fall through to the empty
            // string.
            if (syntax == ImageGear.Formats.DICOM.ImGearDICOMTransferSyntaxes.DEFAULT)
            {
                syntax = ImageGear.Formats.DICOM.ImGearDICOMTransferSyntaxes.IMPLICIT_VR_LE;
            }

            // Scans in table order and returns the first row whose Syntax equals the argument.
            // Each enum value listed appears once, so order does not matter in this direction.
            foreach (TransferSyntaxEntry item in TransferSyntaxTable.Entries)
            {
                if (syntax == item.Syntax)
                {
                    return item.Uid;
                }
            }

            // An empty string, not null, signals "no UID". A caller that writes the result
            // unchecked would write an empty value.
            return "";
        }

        /// <summary>
        /// Finds the row for a UID read from a file. Trailing NUL and space padding is stripped.
        /// The comparison is ordinal.
        /// </summary>
        public static TransferSyntaxEntry FindByUid(string uid)
        {
            // A UID value with an odd length carries a trailing '\0' (or space) pad byte, which
            // must go before the exact comparison.
            uid = uid.TrimEnd('\0', ' ');
            // Runs after padding is removed, so "1.2.840.10008.1.2.1\0" matches the explicit
            // little endian row. A null uid has already thrown at TrimEnd.
            foreach (TransferSyntaxEntry item in TransferSyntaxTable.Entries)
            {
                // The comparison is ordinal, so the UID must match digit for digit; leading spaces
                // are not trimmed and make the match fail.
                if (string.Compare(uid, item.Uid, StringComparison.Ordinal) == 0)
                {
                    // For the duplicated UIDs this returns the earlier row; see the note on
                    // Entries.
                    return item;
                }
            }

            // A miss yields a row with UNKNOWN syntax and empty UID and description, because the
            // struct return cannot be null. Passing this row's Syntax to
            // TransferSyntaxEncodingTable.GetEncoding finds the UNKNOWN encoding row.
            return new TransferSyntaxEntry(
                ImageGear.Formats.DICOM.ImGearDICOMTransferSyntaxes.UNKNOWN,
                "",
                "");
        }
    }

    /// <summary>
    /// One row of TransferSyntaxTable. FindByUid returns it by value, so changing a returned copy
    /// leaves the table untouched.
    /// </summary>
    internal struct TransferSyntaxEntry
    {
        /// <summary>
        /// Key used by GetUid, and the value GetEncoding(string) passes on to the encoding table.
        /// </summary>
        public ImageGear.Formats.DICOM.ImGearDICOMTransferSyntaxes Syntax;
        /// <summary>
        /// Dotted UID text stored without padding. FindByUid trims only its input, never this
        /// field, so any new row must be stored unpadded or it can never match.
        /// </summary>
        public string Uid;
        /// <summary>
        /// Readable label copied from the row; no lookup here compares against it.
        /// </summary>
        public string Description;
        public TransferSyntaxEntry(
            ImageGear.Formats.DICOM.ImGearDICOMTransferSyntaxes syntax,
            string uid,
            string description)
        {
            this.Syntax = syntax;
            this.Uid = uid;
            this.Description = description;
        }
    }

    /// <summary>
    /// Gives, for each transfer syntax, the byte order, whether VR is explicit, and the ImageGear
    /// compression value. Lookups go by enum or, through TransferSyntaxTable, by UID.
    /// </summary>
    internal class TransferSyntaxEncodingTable
    {
        /// <summary>
        /// DEFAULT repeats the IMPLICIT_VR_LE settings: little endian, implicit VR, no compression.
        /// EXPLICIT_VR_BE is the only big-endian row. The UNKNOWN row must stay last, because
        /// GetEncoding returns Entries[Length - 1] on a miss. Whatever row sits at the end becomes
        /// the fallback for any unlisted syntax.
        /// </summary>
        public static TransferSyntaxEncoding[] Entries =
        {
            new TransferSyntaxEncoding(
                ImageGear.Formats.DICOM.ImGearDICOMTransferSyntaxes.DEFAULT,
                ByteOrder.LITTLE_ENDIAN,
                false,
                ImageGear.Formats.ImGearCompressions.NONE),
            new TransferSyntaxEncoding(
                ImageGear.Formats.DICOM.ImGearDICOMTransferSyntaxes.IMPLICIT_VR_LE,
                ByteOrder.LITTLE_ENDIAN,
                false,
                ImageGear.Formats.ImGearCompressions.NONE),
            new TransferSyntaxEncoding(
                ImageGear.Formats.DICOM.ImGearDICOMTransferSyntaxes.EXPLICIT_VR_LE,
                ByteOrder.LITTLE_ENDIAN,
                true,
                ImageGear.Formats.ImGearCompressions.NONE),
            new TransferSyntaxEncoding(
                ImageGear.Formats.DICOM.ImGearDICOMTransferSyntaxes.DEFLATED_EXPLICIT_VR_LE,
                ByteOrder.LITTLE_ENDIAN,
                true,
                ImageGear.Formats.ImGearCompressions.NONE),
            new TransferSyntaxEncoding(
                ImageGear.Formats.DICOM.ImGearDICOMTransferSyntaxes.EXPLICIT_VR_BE,
                ByteOrder.BIG_ENDIAN,
                true,
                ImageGear.Formats.ImGearCompressions.NONE),
            new TransferSyntaxEncoding(
                ImageGear.Formats.DICOM.ImGearDICOMTransferSyntaxes.RLE,
                ByteOrder.LITTLE_ENDIAN,
                true,
                ImageGear.Formats.ImGearCompressions.RLE),
            new TransferSyntaxEncoding(
                ImageGear.Formats.DICOM.ImGearDICOMTransferSyntaxes.JPEG_BASELINE_PR_1,
                ByteOrder.LITTLE_ENDIAN,
                true,
                ImageGear.Formats.ImGearCompressions.JPEG),
            new TransferSyntaxEncoding(
                ImageGear.Formats.DICOM.ImGearDICOMTransferSyntaxes.JPEG_LOSSY,
                ByteOrder.LITTLE_ENDIAN,
                true,
                ImageGear.Formats.ImGearCompressions.JPEG),
            new TransferSyntaxEncoding(
                ImageGear.Formats.DICOM.ImGearDICOMTransferSyntaxes.JPEG_EXTENDED_PR_2_4,
                ByteOrder.LITTLE_ENDIAN,
                true,
                ImageGear.Formats.ImGearCompressions.JPEG),
            new TransferSyntaxEncoding(
                ImageGear.Formats.DICOM.ImGearDICOMTransferSyntaxes.JPEG_EXTENDED_PR_3_5,
                ByteOrder.LITTLE_ENDIAN,
                true,
                ImageGear.Formats.ImGearCompressions.JPEG),
            new TransferSyntaxEncoding(
                ImageGear.Formats.DICOM.ImGearDICOMTransferSyntaxes.JPEG_SPECTRAL_NONH_PR_6_8,
                ByteOrder.LITTLE_ENDIAN,
                true,
                ImageGear.Formats.ImGearCompressions.JPEG),
            new TransferSyntaxEncoding(
                ImageGear.Formats.DICOM.ImGearDICOMTransferSyntaxes.JPEG_SPECTRAL_NONH_PR_7_9,
                ByteOrder.LITTLE_ENDIAN,
                true,
                ImageGear.Formats.ImGearCompressions.JPEG),
            new TransferSyntaxEncoding(
                ImageGear.Formats.DICOM.ImGearDICOMTransferSyntaxes
                    .JPEG_FULL_PROG_NONH_PR_10_12,
                ByteOrder.LITTLE_ENDIAN,
                true,
                ImageGear.Formats.ImGearCompressions.JPEG),
            new TransferSyntaxEncoding(
                ImageGear.Formats.DICOM.ImGearDICOMTransferSyntaxes.JPEG_FULL_PROG_NONH_PR_11_13,
                ByteOrder.LITTLE_ENDIAN,
                true,
                ImageGear.Formats.ImGearCompressions.JPEG),
            new TransferSyntaxEncoding(
                ImageGear.Formats.DICOM.ImGearDICOMTransferSyntaxes.JPEG_LOSSLESS_NONH_PR_14,
                ByteOrder.LITTLE_ENDIAN,
                true,
                ImageGear.Formats.ImGearCompressions.JPEG),
            new TransferSyntaxEncoding(
                ImageGear.Formats.DICOM.ImGearDICOMTransferSyntaxes.JPEG_LOSSLESS,
                ByteOrder.LITTLE_ENDIAN,
                true,
                ImageGear.Formats.ImGearCompressions.JPEG),
            new TransferSyntaxEncoding(
                ImageGear.Formats.DICOM.ImGearDICOMTransferSyntaxes.JPEG_LOSSLESS_NONH_PR_15,
                ByteOrder.LITTLE_ENDIAN,
                true,
                ImageGear.Formats.ImGearCompressions.JPEG),
            new TransferSyntaxEncoding(
                ImageGear.Formats.DICOM.ImGearDICOMTransferSyntaxes.JPEG_EXTENDED_HIER_PR_16_18,
                ByteOrder.LITTLE_ENDIAN,
                true,
                ImageGear.Formats.ImGearCompressions.JPEG),
            new TransferSyntaxEncoding(
                ImageGear.Formats.DICOM.ImGearDICOMTransferSyntaxes.JPEG_EXTENDED_HIER_PR_17_19,
                ByteOrder.LITTLE_ENDIAN,
                true,
                ImageGear.Formats.ImGearCompressions.JPEG),
            new TransferSyntaxEncoding(
                ImageGear.Formats.DICOM.ImGearDICOMTransferSyntaxes.JPEG_SPECTRAL_HIER_PR_20_22,
                ByteOrder.LITTLE_ENDIAN,
                true,
                ImageGear.Formats.ImGearCompressions.JPEG),
            new TransferSyntaxEncoding(
                ImageGear.Formats.DICOM.ImGearDICOMTransferSyntaxes.JPEG_SPECTRAL_HIER_PR_21_23,
                ByteOrder.LITTLE_ENDIAN,
                true,
                ImageGear.Formats.ImGearCompressions.JPEG),
            new TransferSyntaxEncoding(
                ImageGear.Formats.DICOM.ImGearDICOMTransferSyntaxes.JPEG_FULL_PROG_HIER_PR_24_26,
                ByteOrder.LITTLE_ENDIAN,
                true,
                ImageGear.Formats.ImGearCompressions.JPEG),
            new TransferSyntaxEncoding(
                ImageGear.Formats.DICOM.ImGearDICOMTransferSyntaxes.JPEG_FULL_PROG_HIER_PR_25_27,
                ByteOrder.LITTLE_ENDIAN,
                true,
                ImageGear.Formats.ImGearCompressions.JPEG),
            new TransferSyntaxEncoding(
                ImageGear.Formats.DICOM.ImGearDICOMTransferSyntaxes.JPEG_LOSSLESS_HIER_PR_28,
                ByteOrder.LITTLE_ENDIAN,
                true,
                ImageGear.Formats.ImGearCompressions.JPEG),
            new TransferSyntaxEncoding(
                ImageGear.Formats.DICOM.ImGearDICOMTransferSyntaxes.JPEG_LOSSLESS_HIER_PR_29,
                ByteOrder.LITTLE_ENDIAN,
                true,
                ImageGear.Formats.ImGearCompressions.JPEG),
            new TransferSyntaxEncoding(
                ImageGear.Formats.DICOM.ImGearDICOMTransferSyntaxes.JPEG_LOSSLESS_NONH_FIRSTORDER_PR_14,
                ByteOrder.LITTLE_ENDIAN,
                true,
                ImageGear.Formats.ImGearCompressions.JPEG),
            new TransferSyntaxEncoding(
                ImageGear.Formats.DICOM.ImGearDICOMTransferSyntaxes.JPEG_LS_LOSSLESS,
                ByteOrder.LITTLE_ENDIAN,
                true,
                ImageGear.Formats.ImGearCompressions.NONE),
            new TransferSyntaxEncoding(
                ImageGear.Formats.DICOM.ImGearDICOMTransferSyntaxes.JPEG_LS_LOSSY,
                ByteOrder.LITTLE_ENDIAN,
                true,
                ImageGear.Formats.ImGearCompressions.NONE),
            new TransferSyntaxEncoding(
                ImageGear.Formats.DICOM.ImGearDICOMTransferSyntaxes.JPEG_2K_LOSSLESS_ONLY,
                ByteOrder.LITTLE_ENDIAN,
                true,
                ImageGear.Formats.ImGearCompressions.JPEG2000),
            new TransferSyntaxEncoding(
                ImageGear.Formats.DICOM.ImGearDICOMTransferSyntaxes.JPEG_2K,
                ByteOrder.LITTLE_ENDIAN,
                true,
                ImageGear.Formats.ImGearCompressions.JPEG2000),
            new TransferSyntaxEncoding(
                ImageGear.Formats.DICOM.ImGearDICOMTransferSyntaxes.JPEG_2000_PART_2_MULTI_COMPONENT_IMAGE_COMPRESSION_Lossless_Only,
                ByteOrder.LITTLE_ENDIAN,
                true,
                ImageGear.Formats.ImGearCompressions.JPEG2000),
            new TransferSyntaxEncoding(
                ImageGear.Formats.DICOM.ImGearDICOMTransferSyntaxes.JPEG_2000_PART_2_MULTI_COMPONENT_IMAGE_COMPRESSION,
                ByteOrder.LITTLE_ENDIAN,
                true,
                ImageGear.Formats.ImGearCompressions.JPEG2000),
            new TransferSyntaxEncoding(
                ImageGear.Formats.DICOM.ImGearDICOMTransferSyntaxes.JPIP_REFERENCED,
                ByteOrder.LITTLE_ENDIAN,
                true,
                ImageGear.Formats.ImGearCompressions.NONE),
            new TransferSyntaxEncoding(
                ImageGear.Formats.DICOM.ImGearDICOMTransferSyntaxes.JPIP_REFERENCED_DEFLATE,
                ByteOrder.LITTLE_ENDIAN,
                true,
                ImageGear.Formats.ImGearCompressions.NONE),
            new TransferSyntaxEncoding(
                ImageGear.Formats.DICOM.ImGearDICOMTransferSyntaxes.MPEG2_MAIN_PROFILE,
                ByteOrder.LITTLE_ENDIAN,
                true,
                ImageGear.Formats.ImGearCompressions.NONE),
            new TransferSyntaxEncoding(
                ImageGear.Formats.DICOM.ImGearDICOMTransferSyntaxes.MPEG2_MAIN_PROFILE_HIGH_LEVEL,
                ByteOrder.LITTLE_ENDIAN,
                true,
                ImageGear.Formats.ImGearCompressions.NONE),
            new TransferSyntaxEncoding(
                ImageGear.Formats.DICOM.ImGearDICOMTransferSyntaxes
                    .MPEG4_AVC_H264_HIGH_PROFILE_LEVEL_4_1,
                ByteOrder.LITTLE_ENDIAN,
                true,
                ImageGear.Formats.ImGearCompressions.NONE),
            new TransferSyntaxEncoding(
                ImageGear.Formats.DICOM.ImGearDICOMTransferSyntaxes.MPEG4_AVC_H264_BD_COMPATIBLE_HIGH_PROFILE_LEVEL_4_1,
                ByteOrder.LITTLE_ENDIAN,
                true,
                ImageGear.Formats.ImGearCompressions.NONE),
            new TransferSyntaxEncoding(
                ImageGear.Formats.DICOM.ImGearDICOMTransferSyntaxes.RFC_2557_MIME_ENCAPSULATION,
                ByteOrder.LITTLE_ENDIAN,
                true,
                ImageGear.Formats.ImGearCompressions.NONE),
            new TransferSyntaxEncoding(
                ImageGear.Formats.DICOM.ImGearDICOMTransferSyntaxes.XML,
                ByteOrder.LITTLE_ENDIAN,
                true,
                ImageGear.Formats.ImGearCompressions.NONE),
            new TransferSyntaxEncoding(
                ImageGear.Formats.DICOM.ImGearDICOMTransferSyntaxes.UNKNOWN,
                ByteOrder.LITTLE_ENDIAN,
                false,
                ImageGear.Formats.ImGearCompressions.NONE)
        };

        /// <summary>
        /// Linear scan by enum. Unlike TransferSyntaxTable, this table has its own DEFAULT row, so
        /// DEFAULT needs no substitution here.
        /// </summary>
        public static TransferSyntaxEncoding GetEncoding(
            ImageGear.Formats.DICOM.ImGearDICOMTransferSyntaxes syntax)
        {
            foreach (TransferSyntaxEncoding item in TransferSyntaxEncodingTable.Entries)
            {
                // Returns the first equal row; each syntax appears once, so order only matters for
                // the fallback below.
                if (item.Syntax == syntax)
                {
                    return item;
                }
            }

            // Falls back to the final row, currently UNKNOWN with little endian, implicit VR and
            // no compression. Appending a row after it would silently change this default. An
            // empty array would throw here.
            return TransferSyntaxEncodingTable.Entries[TransferSyntaxEncodingTable.Entries.Length - 1];
        }

        /// <summary>
        /// Chains both tables. For example, "1.2.840.10008.1.2.2\0" is trimmed inside FindByUid,
        /// resolves to EXPLICIT_VR_BE, and returns BIG_ENDIAN with ExplicitVR true and compression
        /// NONE. An unrecognised UID resolves to UNKNOWN, which has its own row here.
        /// </summary>
        public static TransferSyntaxEncoding GetEncoding(string uid)
        {
            // Padding removal and ordinal matching both happen inside FindByUid; a null uid throws
            // there.
            TransferSyntaxEntry item = TransferSyntaxTable.FindByUid(uid);
            // For the duplicated UIDs, the first-listed syntax is used, but each pair has
            // identical encoding rows, so the result is the same either way.
            return TransferSyntaxEncodingTable.GetEncoding(item.Syntax);
        }
    }

    /// <summary>
    /// Describes each value representation by its two-character code, a maximum length, a padding
    /// mode, a length-check flag, a string flag and the ImageGear enum. Rows can be looked up by
    /// code or by enum.
    /// </summary>
    internal class ValueRepresentationTable
    {
        /// <summary>
        /// The final "??" row is the fallback for both Find overloads and for Default. Two rows map
        /// to Unknown: "UN" and "??". Find by enum stops at the first match, so Unknown resolves to
        /// the "UN" row, not the fallback. MaxLength is 0 in the OB, OW, SQ, UN, UT, OF and "??"
        /// rows. CheckLength is false in the OB, OW, UL, US, UN, UT and OF rows.
        /// </summary>
        public static ValueRepresentationInfo[] Entries =
        {
            new ValueRepresentationInfo(
                "AE",
                16,
                Padding.PAD_3,
                true,
                true,
                ImageGear.Formats.DICOM.ImGearDICOMValueRepresentations
                    .ApplicationEntity),
            new ValueRepresentationInfo(
                "AS",
                4,
                Padding.PAD_9_20,
                true,
                true,
                ImageGear.Formats.DICOM.ImGearDICOMValueRepresentations.AgeString),
            new ValueRepresentationInfo(
                "AT",
                4,
                Padding.PAD_9_20,
                true,
                false,
                ImageGear.Formats.DICOM.ImGearDICOMValueRepresentations.AttributeTag),
            new ValueRepresentationInfo(
                "CS",
                16,
                Padding.PAD_3,
                true,
                true,
                ImageGear.Formats.DICOM.ImGearDICOMValueRepresentations.CodeString),
            new ValueRepresentationInfo(
                "DA",
                21,
                Padding.PAD_3,
                true,
                true,
                ImageGear.Formats.DICOM.ImGearDICOMValueRepresentations.Date),
            new ValueRepresentationInfo(
                "DS",
                16,
                Padding.PAD_3,
                true,
                true,
                ImageGear.Formats.DICOM.ImGearDICOMValueRepresentations.DecimalString),
            new ValueRepresentationInfo(
                "DT",
                53,
                Padding.PAD_3,
                true,
                true,
                ImageGear.Formats.DICOM.ImGearDICOMValueRepresentations.DateTime),
            new ValueRepresentationInfo(
                "FL",
                4,
                Padding.PAD_9_20,
                true,
                false,
                ImageGear.Formats.DICOM.ImGearDICOMValueRepresentations
                    .FloatingPointSingle),
            new ValueRepresentationInfo(
                "FD",
                8,
                Padding.PAD_9_20,
                true,
                false,
                ImageGear.Formats.DICOM.ImGearDICOMValueRepresentations
                    .FloatingPointDouble),
            new ValueRepresentationInfo(
                "IS",
                12,
                Padding.PAD_3,
                true,
                true,
                ImageGear.Formats.DICOM.ImGearDICOMValueRepresentations.IntegerString),
            new ValueRepresentationInfo(
                "LO",
                64,
                Padding.PAD_3,
                true,
                true,
                ImageGear.Formats.DICOM.ImGearDICOMValueRepresentations.LongString),
            new ValueRepresentationInfo(
                "LT",
                10240,
                Padding.PAD_3,
                true,
                true,
                ImageGear.Formats.DICOM.ImGearDICOMValueRepresentations.LongText),
            new ValueRepresentationInfo(
                "OB",
                0,
                Padding.PAD_0,
                false,
                false,
                ImageGear.Formats.DICOM.ImGearDICOMValueRepresentations.OtherByteString),
            new ValueRepresentationInfo(
                "OW",
                0,
                Padding.PAD_0,
                false,
                false,
                ImageGear.Formats.DICOM.ImGearDICOMValueRepresentations.OtherWordString),
            new ValueRepresentationInfo(
                "PN",
                64,
                Padding.PAD_3,
                true,
                true,
                ImageGear.Formats.DICOM.ImGearDICOMValueRepresentations.PersonName),
            new ValueRepresentationInfo(
                "SH",
                16,
                Padding.PAD_3,
                true,
                true,
                ImageGear.Formats.DICOM.ImGearDICOMValueRepresentations.ShortString),
            new ValueRepresentationInfo(
                "SL",
                4,
                Padding.PAD_9_20,
                true,
                false,
                ImageGear.Formats.DICOM.ImGearDICOMValueRepresentations.SignedLong),
            new ValueRepresentationInfo(
                "SQ",
                0,
                Padding.PAD_32,
                true,
                false,
                ImageGear.Formats.DICOM.ImGearDICOMValueRepresentations
                    .SequenceOfItems),
            new ValueRepresentationInfo(
                "SS",
                2,
                Padding.PAD_9_20,
                true,
                false,
                ImageGear.Formats.DICOM.ImGearDICOMValueRepresentations.SignedShort),
            new ValueRepresentationInfo(
                "ST",
                1024,
                Padding.PAD_3,
                true,
                true,
                ImageGear.Formats.DICOM.ImGearDICOMValueRepresentations.ShortText),
            new ValueRepresentationInfo(
                "TM",
                37,
                Padding.PAD_3,
                true,
                true,
                ImageGear.Formats.DICOM.ImGearDICOMValueRepresentations.Time),
            new ValueRepresentationInfo(
                "UI",
                64,
                Padding.PAD_3,
                true,
                true,
                ImageGear.Formats.DICOM.ImGearDICOMValueRepresentations
                    .UniqueIdentifier),
            new ValueRepresentationInfo(
                "UL",
                4,
                Padding.PAD_9_20,
                false,
                false,
                ImageGear.Formats.DICOM.ImGearDICOMValueRepresentations.UnsignedLong),
            new ValueRepresentationInfo(
                "US",
                2,
                Padding.PAD_9_20,
                false,
                false,
                ImageGear.Formats.DICOM.ImGearDICOMValueRepresentations.UnsignedShort),
            new ValueRepresentationInfo(
                "UN",
                0,
                Padding.PAD_0,
                false,
                false,
                ImageGear.Formats.DICOM.ImGearDICOMValueRepresentations.Unknown),
            new ValueRepresentationInfo(
                "UT",
                0,
                Padding.PAD_0,
                false,
                true,
                ImageGear.Formats.DICOM.ImGearDICOMValueRepresentations
                    .UnlimitedText),
            new ValueRepresentationInfo(
                "OF",
                0,
                Padding.PAD_0,
                false,
                false,
                ImageGear.Formats.DICOM.ImGearDICOMValueRepresentations.OtherFloatString),
            new ValueRepresentationInfo(
                "??",
                0,
                Padding.PAD_32,
                true,
                false,
                ImageGear.Formats.DICOM.ImGearDICOMValueRepresentations.Unknown)
        };

        /// <summary>
        /// Row count including the trailing "??" fallback row.
        /// </summary>
        public static int Count => Entries.Length;

        /// <summary>
        /// The last row, "??". Both Find overloads return this same row on a miss, so adding rows
        /// after it changes all three.
        /// </summary>
        public static ValueRepresentationInfo Default => Entries[Count - 1];

        /// <summary>
        /// Looks up a row by enum value and returns the fallback row when no row matches.
        /// </summary>
        public static ValueRepresentationInfo Find(
            ImageGear.Formats.DICOM.ImGearDICOMValueRepresentations valueRepresentation)
        {
            // Starts from the fallback row, so a value with no row returns "??" with no separate
            // not-found check. An empty array would throw here.
            ValueRepresentationInfo result = ValueRepresentationTable.Entries[ValueRepresentationTable.Entries.Length - 1];
            foreach (ValueRepresentationInfo item in ValueRepresentationTable.Entries)
            {
                // For Unknown this stops at "UN", which comes before "??". So Find(Unknown).Code
                // is "UN" and MaxLength is 0.
                if (item.ValueRepresentation == valueRepresentation)
                {
                    result = item;
                    // The break keeps the first match; without it, the last match would win and
                    // Unknown would resolve to "??".
                    break;
                }
            }

            return result;
        }

        /// <summary>
        /// Looks up a row by code. The match is ordinal, so "ob" or a code with trailing padding
        /// returns the "??" row. A null code compares as less than every Code, so it also returns
        /// the fallback without throwing.
        /// </summary>
        public static ValueRepresentationInfo Find(string code)
        {
            // Same fallback rule as the enum overload, so an unrecognised code yields "??" with
            // MaxLength 0 and CheckLength true.
            ValueRepresentationInfo result = ValueRepresentationTable.Entries[ValueRepresentationTable.Entries.Length - 1];
            foreach (ValueRepresentationInfo item in ValueRepresentationTable.Entries)
            {
                // Exact two-character comparison. A caller must pass the code already cut from the
                // data, without extra characters.
                if (string.Compare(code, item.Code, StringComparison.Ordinal) == 0)
                {
                    result = item;
                    // Codes are unique in the table, so the break only ends the scan early and
                    // never changes which row wins.
                    break;
                }
            }

            return result;
        }
    }

    /// <summary>
    /// One row of ValueRepresentationTable. Find returns it by value, so editing a result does not
    /// change the table.
    /// </summary>
    internal struct ValueRepresentationInfo
    {
        /// <summary>
        /// Two-character code compared ordinally by Find(string). "??" is the code of the fallback
        /// row.
        /// </summary>
        public string Code;
        /// <summary>
        /// Zero in the OB, OW, SQ, UN, UT, OF and "??" rows. Other rows range from 2 ("SS", "US")
        /// up to 10240 ("LT").
        /// </summary>
        public int MaxLength;
        public Padding PadMode;
        /// <summary>
        /// False in the OB, OW, UL, US, UN, UT and OF rows; true in every other row, including
        /// "??".
        /// </summary>
        public bool CheckLength;
        /// <summary>
        /// True for the text-style codes, including UT. False for AT, the numeric codes, the
        /// O-codes, SQ, UN and "??".
        /// </summary>
        public bool IsString;
        /// <summary>
        /// Only Unknown is shared by two rows; every other enum value appears once.
        /// </summary>
        public ImageGear.Formats.DICOM.ImGearDICOMValueRepresentations ValueRepresentation;
        public ValueRepresentationInfo(
            string code,
            int maxLength,
            Padding padMode,
            bool checkLength,
            bool isString,
            ImageGear.Formats.DICOM.ImGearDICOMValueRepresentations valueRepresentation)
        {
            this.Code = code;
            this.MaxLength = maxLength;
            this.PadMode = padMode;
            this.CheckLength = checkLength;
            this.IsString = isString;
            this.ValueRepresentation = valueRepresentation;
        }
    }

    /// <summary>
    /// One row of TransferSyntaxEncodingTable: how data is laid out under one transfer syntax.
    /// </summary>
    internal struct TransferSyntaxEncoding
    {
        public ImageGear.Formats.DICOM.ImGearDICOMTransferSyntaxes Syntax;
        /// <summary>
        /// ByteOrder is the using-alias declared at the top of the file. Only EXPLICIT_VR_BE uses
        /// BIG_ENDIAN.
        /// </summary>
        public ByteOrder Order;
        /// <summary>
        /// False only in the DEFAULT, IMPLICIT_VR_LE and UNKNOWN rows; true everywhere else.
        /// </summary>
        public bool ExplicitVR;
        /// <summary>
        /// Takes NONE, RLE, JPEG or JPEG2000 in the table's rows.
        /// </summary>
        public ImageGear.Formats.ImGearCompressions Compression;
        public TransferSyntaxEncoding(
            ImageGear.Formats.DICOM.ImGearDICOMTransferSyntaxes syntax,
            ByteOrder order,
            bool explicitVR,
            ImageGear.Formats.ImGearCompressions compression)
        {
            this.Syntax = syntax;
            this.Order = order;
            this.ExplicitVR = explicitVR;
            this.Compression = compression;
        }
    }

    /// <summary>
    /// Pairs a service-object pair enum value with its UID and description, in the same shape as
    /// TransferSyntaxEntry.
    /// </summary>
    internal struct ServiceObjectPairEntry
    {
        public ImageGear.Formats.DICOM.ImGearDICOMServiceObjectPairs Pair;
        public string Uid;
        public string Description;
        public ServiceObjectPairEntry(
            ImageGear.Formats.DICOM.ImGearDICOMServiceObjectPairs pair,
            string uid,
            string description)
        {
            this.Pair = pair;
            this.Uid = uid;
            this.Description = description;
        }
    }
}
