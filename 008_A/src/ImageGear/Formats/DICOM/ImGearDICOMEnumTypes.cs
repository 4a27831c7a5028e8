using System;

namespace ImageGear.Formats.DICOM
{
    /// <summary>
    /// Describes the transfer syntax.
    /// </summary>
    public enum ImGearDICOMTransferSyntaxes
    {
         /// <summary>
        /// DICOM implicit VR little endian.
        /// </summary>
        IMPLICIT_VR_LE,

        /// <summary>
        /// DICOM explicit VR little endian.
        /// </summary>
        EXPLICIT_VR_LE,

        /// <summary>
        /// DICOM explicit VR big endian.
        /// </summary>
        EXPLICIT_VR_BE,

        /// <summary>
        /// DICOM deflated explicit VR little endian.
        /// </summary>
        DEFLATED_EXPLICIT_VR_LE,

        /// <summary>
        /// JPEG Baseline (Process 1). Default Transfer Syntax for Lossy JPEG 8 Bit Image Compression.
        /// </summary>
        JPEG_BASELINE_PR_1,

        /// <summary>
        /// JPEG Extended (Process 2 &amp; 4, Default Transfer Syntax for Lossy JPEG 12 Bit Image Compression (Process 4 only)). Not yet supported.
        /// </summary>
        JPEG_EXTENDED_PR_2_4,

        /// <summary>
        /// JPEG Extended (Process 3 &amp; 5). Retired. Not yet supported.
        /// </summary>
        JPEG_EXTENDED_PR_3_5,

        /// <summary>
        /// JPEG Spectral Selection, Non-Hierarchical (Process 6 &amp; 8). Retired. Or alternative JPEG 12-bit baseline where Progressive Process 10 is used for baseline. Not yet supported.
        /// </summary>
        JPEG_SPECTRAL_NONH_PR_6_8,

        /// <summary>
        /// JPEG Spectral Selection, Non-Hierarchical (Process 7 &amp; 9). Retired. Or alternative JPEG 12-bit extended or baseline where Progressive Process 11 is used for baseline. Not yet supported 
        /// </summary>
        JPEG_SPECTRAL_NONH_PR_7_9,

        /// <summary>
        /// JPEG Full Progression, Non-Hierarchical (Process 10 &amp; 12). Retired. Or alternative JPEG 12-bit baseline where Progressive Process 10 is used for baseline. Not yet supported.
        /// </summary>
        JPEG_FULL_PROG_NONH_PR_10_12,

        /// <summary>
        /// JPEG Full Progression, Non-Hierarchical (Process 11 &amp; 13)Retired or Alternative JPEG 12-bit extended or baseline where Progressive Process 11 is used for baseline. Not yet supported.
        /// </summary>
        JPEG_FULL_PROG_NONH_PR_11_13,

        /// <summary>
        /// JPEG Lossless, Non-Hierarchical (Process 14). Retained.  Not yet supported.
        /// </summary>
        JPEG_LOSSLESS_NONH_PR_14,

        /// <summary>
        /// JPEG Lossless, Non-Hierarchical (Process 15). Retained   Not yet supported.
        /// </summary>
        JPEG_LOSSLESS_NONH_PR_15,

        /// <summary>
        /// JPEG Extended, Hierarchical (Process 16 &amp; 18). Retired. Not yet supported.
        /// </summary>
        JPEG_EXTENDED_HIER_PR_16_18,

        /// <summary>
        /// JPEG Extended, Hierarchical (Process 17 &amp; 19) Retired. Not yet supported.
        /// </summary>
        JPEG_EXTENDED_HIER_PR_17_19,

        /// <summary>
        /// JPEG Spectral Selection, Hierarchical (Process 20 &amp; 22). Retired. Not yet supported. 
        /// </summary>
        JPEG_SPECTRAL_HIER_PR_20_22,

        /// <summary>
        /// JPEG Spectral Selection, Hierarchical (Process 21 &amp; 23). Retired. Not yet supported.
        /// </summary>
        JPEG_SPECTRAL_HIER_PR_21_23,

        /// <summary>
        /// JPEG Full Progression, Hierarchical (Process 24 &amp; 26). Retired. Not yet supported.
        /// </summary>
        JPEG_FULL_PROG_HIER_PR_24_26,

        /// <summary>
        /// JPEG Full Progression, Hierarchical (Process 25 &amp; 27). Retired. Not yet supported.
        /// </summary>
        JPEG_FULL_PROG_HIER_PR_25_27,

        /// <summary>
        /// JPEG Lossless, Hierarchical (Process 28). Retired. Not yet supported.
        /// </summary>
        JPEG_LOSSLESS_HIER_PR_28,

        /// <summary>
        /// JPEG Lossless, Hierarchical (Process 29). Retired. Not yet supported.
        /// </summary>
        JPEG_LOSSLESS_HIER_PR_29,

        /// <summary>
        /// JPEG Lossless, Non-Hierarchical, First-Order Prediction (Process 14 [ Selection Value 1 ]), Default Transfer Syntax for Lossless JPEG Image Compression.
        /// </summary>
        JPEG_LOSSLESS_NONH_FIRSTORDER_PR_14,

        /// <summary>
        /// JPEG-LS Lossless.
        /// </summary>
        JPEG_LS_LOSSLESS,

        /// <summary>
        /// JPEG-LS Lossy.
        /// </summary>
        JPEG_LS_LOSSY,

        /// <summary>
        /// JPEG 2000 Image Compression (Lossless Only)
        /// </summary>
        JPEG_2K_LOSSLESS_ONLY,
        
        /// <summary>
        /// JPEG 2000 Image Compression
        /// </summary>
        JPEG_2K,

        /// <summary>
        /// JPEG 2000 Part 2 Multi-component Image Compression (Lossless Only)
        /// </summary>
        JPEG_2000_PART_2_MULTI_COMPONENT_IMAGE_COMPRESSION_Lossless_Only,

        /// <summary>
        /// JPEG 2000 Part 2 Multi-component Image Compression 
        /// </summary>
        JPEG_2000_PART_2_MULTI_COMPONENT_IMAGE_COMPRESSION,

        /// <summary>
        /// JPIP Referenced.
        /// </summary>
        JPIP_REFERENCED,

        /// <summary>
        /// JPIP Referenced Deflate.
        /// </summary>
        JPIP_REFERENCED_DEFLATE,

        /// <summary>
        /// MPEG2 Main Profile @ Main Level.  Not yet supported.
        /// </summary>
        MPEG2_MAIN_PROFILE,

        /// <summary>
        /// MPEG2 Main Profile @ High Level. Not yet supported.
        /// </summary>
        MPEG2_MAIN_PROFILE_HIGH_LEVEL = 40,

        /// <summary>
        /// MPEG-4 AVC/H.264 High Profile / Level 4.1 Not yet supported.
        /// </summary>
        MPEG4_AVC_H264_HIGH_PROFILE_LEVEL_4_1 = 41,

        /// <summary>
        /// MPEG-4 AVC/H.264 BD-compatible High Profile / Level 4.1 Not yet supported.
        /// </summary>
        MPEG4_AVC_H264_BD_COMPATIBLE_HIGH_PROFILE_LEVEL_4_1 = 42,

        /// <summary>
        /// RLE Lossless.
        /// </summary>
        RLE = 31,

        /// <summary>
        /// RFC 2557 MIME encapsulation. Not yet supported.
        /// </summary>
        RFC_2557_MIME_ENCAPSULATION,

        /// <summary>
        /// XML encoding.
        /// </summary>
        XML,

        /// <summary>
        /// Default Transfer Syntax (Explicit VR – Little Endian).      
        /// </summary>
        DEFAULT,

        /// <summary>
        /// Unknown Transfer Syntax.
        /// </summary>
        UNKNOWN,

        /// <summary>
        /// Standard DICOM file format defined by NEMA.
        /// </summary>
        PART_10,

        /// <summary>
        /// Auto-detect Transfer Syntax.
        /// </summary>
        AUTODETECT,

        /// <summary>
        /// Lossy, any version of JPEG.
        /// </summary>
        JPEG_LOSSY,

        /// <summary>
        /// Lossless, any version of JPEG.
        /// </summary>
        JPEG_LOSSLESS,
    }

    /// <summary>
    /// This enumeration describes the DICOM Value Representations (VR's) and is used when 
    /// inspecting individual DICOM elements.
    /// </summary>
    public enum ImGearDICOMValueRepresentations
    {
        /// <summary>
        /// The value representation is unknown.
        /// </summary>
        None = 999,

        /// <summary>
        /// Application entity.
        /// </summary>
        ApplicationEntity = 0,

        /// <summary>
        /// Age string.
        /// </summary>
        AgeString,

        /// <summary>
        /// Number of bytes in an attribute tag.
        /// </summary>
        AttributeTag,

        /// <summary>
        /// Code string.
        /// </summary>
        CodeString,

        /// <summary>
        /// Date value.
        /// </summary>
        Date,         

        /// <summary>
        /// Decimal string type.
        /// </summary>
        DecimalString,

        /// <summary>
        /// Date and Time value.
        /// </summary>
        DateTime,
                  
        /// <summary>
        /// Floating point value for size 4.
        /// </summary>
        FloatingPointSingle,

        /// <summary>
        /// Floating point value for size 8.
        /// </summary>
        FloatingPointDouble,
                 
        /// <summary>
        /// Integer string.
        /// </summary>
        IntegerString,
          
        /// <summary>
        /// Long string.
        /// </summary>
        LongString,

        /// <summary>
        /// Long text string.
        /// </summary>
        LongText,     

        /// <summary>
        /// Array of bytes.
        /// </summary>
        OtherByteString,

        /// <summary>
        /// Array of float values.
        /// </summary>
        OtherFloatString,

        /// <summary>
        /// Array of two byte words.
        /// </summary>
        OtherWordString, 

        /// <summary>
        /// Person name.
        /// </summary>
        PersonName,  

        /// <summary>
        /// Short string.
        /// </summary>
        ShortString,

        /// <summary>
        /// Signed long.
        /// </summary>
        SignedLong,

        /// <summary>
        /// Defined by the standard not to have a value and used internally to describe start, end and size of items.
        /// </summary>
        SequenceOfItems, 

        /// <summary>
        /// Signed short.
        /// </summary>
        SignedShort,
              
        /// <summary>
        /// Short text string.
        /// </summary>
        ShortText,

        /// <summary>
        /// Time value.
        /// </summary>
        Time,              

        /// <summary>
        /// Unique identifier.
        /// </summary>
        UniqueIdentifier,  

        /// <summary>
        /// Unsigned long.
        /// </summary>
        UnsignedLong,      

        /// <summary>
        /// Uinsigned short.
        /// </summary>
        UnsignedShort,

        /// <summary>
        /// No value representation available.
        /// </summary>
        Unknown,

        /// <summary>
        /// Unlimited text.
        /// </summary>
        UnlimitedText
   }

    /// <summary>
    /// This enumeration describes the possible MPR view types to adjust.
    /// </summary>
    public enum ImGearMprViewType
    {
        /// <summary>
        /// Adjust the axial slice for the MPR viewer.
        /// </summary>
        Axial,

        /// <summary>
        /// Adjust the coronal slice for the MPR viewer.
        /// </summary>
        Coronal,

        /// <summary>
        /// Adjust the sagittal slice for the MPR viewer.
        /// </summary>
        Sagittal,
    }
}
