using System;

namespace ImageGear.Formats.EXIF
{
}
namespace ImageGear.Formats.IPTC
{
    /// <summary>
    /// For backward compatibility, the following definitions are provided. 
    /// </summary>
    public enum ImGearIPTCImageComponentMode
    {
        /// <summary>
        /// The numeric values are the codes stored in the record, so members must not be
        /// renumbered.
        /// </summary>
        NoObjectData = 0,
        SingleComponent = 1, /// The Fill Order Tag (Tag = 266, Type = SHORT, N = 1) should be present.  The default Fill Order is high-order fill.
        MultiComponent2 = 2, /// This is a multi-component image, presented by audio and vide.  Consult Part I of the standard to identify the actual data components.
        MultiComponent3 = 3, /// This is a multi-component image, presented by audio and vide.  Consult Part I of the standard to identify the actual data components.
        MultiComponent4 = 4, /// This is a multi-component image, presented by audio and vide.  Consult Part I of the standard to identify the actual data components.
        /// <summary>
        /// The values jump from 4 to 9, so codes 5 to 8 have no named member.
        /// </summary>
        SupplementalObjects = 9, /// These are bitmaps or vector data which contain additional information about the primary object's components.                   
    }

    /// <summary>
    /// The codes run from 0 to 5 and are stored as is.
    /// </summary>
    public enum ImGearIPTCImageBuildUpStructure
    {
        SingleFrame = 0,
        FrameSequentialInMultipleObjects = 1,
        FrameSequentialInOneObject = 2,
        LineSequential = 3,
        PixelSequential = 4,
        SpecialInterleavingStructure = 5,
    }

    /// <summary>
    /// There is no zero member, so default(ImGearIPTCActionAdvised) is not a named value.
    /// </summary>
    public enum ImGearIPTCActionAdvised
    {
        ObjectKill = 1, //The previous version of this object in its entirety should be replaced with this one. Older versions of the object are deleted.
        ObjectReplace = 2, //This object is a replacement for the previous version of the object. Older versions of the object may be retained, but this one will be used as the default for applications that wish to use it.
        ObjectAppend = 3, //This object is an additional object and is not a replacement for any previous version.
        ObjectReference = 4, //This object is only a reference. The primary object has been transmitted previously and this object's primary datasets need not be completed. The dftf is used only as long as necessary to transmit just the headers from the object.                                                                                       					
    }

    /// <summary>
    /// This shows the reason for an object's appearance in an object stream.
    /// </summary>
    public enum ImGearIPTCAudioContentType
    {
        /// <summary>
        /// The codes run from 0 to 8. Zero is a real content type here, not "no data".
        /// </summary>
        Actuality = 0, //This is the audio track from an actual event of the time
        QuestionAndAnswerSession = 1, //The content consists of a question or answer.
        MusicTransmittedByItself = 2, //The content is a selection of music transmitted without narration.
        ResponseToAQuestion = 3, //The content is a response to a question.
        RawSound = 4, //this is raw sound, unannotated and uninterrupted.
        Scener = 5, //This comment is transmitted normally at the site of an event.
        TextOnly = 6, //This is a text report, which is to be sent as event al audio reconstruction
        Voicer = 7, //This comment is recorded off of the site.
        Wrap = 8, //This is a short news summary.
    }

    public enum ImGearIPTCAudioChannelMode
    {
        NoObjectdata = 0,
        Monaural = 1,
        Stereo = 2,
    }

    /// <summary>
    /// Starts at 1, so a zero value has no named member.
    /// </summary>
    public enum ImGearIPTCInterchangeColourSpace
    {
        CIEXYZ = 1,
        SMPTERGB = 2,
        YUV_K = 3, // CCIR 709
        DeviceDependentRGB = 4,
        DeviceDependentCMYK = 5,
        CIELab_K = 6,
        YCbCr = 7,
        sRGB = 8,
    }

    /// <summary>
    /// Each value is a fixed registry code. New formats must be added with their assigned number,
    /// never by position.
    /// </summary>
    public enum ImGearIPTCFileFormatID
    {
        NoObjectData = 0,
        IPTCNAADigitalNewsphotoParameterRecord = 1,
        IPTC7901RecommendedMessageFormat = 2,
        TIFF = 3, //  Other systems using TIFF need to define a use Class.                             
        Illustrator = 4, //  4.0 .ai format.  Original artwork file format used by Adobe's illustrator program.  Application date may be in this file.                                        
        AppleSingle = 5, //  Used to encode both data and resource forks of the Apple Macintosh HFS files.   
        NAA_89_3_ANPA_1312 = 6, //  Used by all agencies adhering to the NAA/ANPA recommendations for news sematic mark up.  Also used in PC systems to conain both ASCII text and binary information                      
        MacBinaryII = 7, //  Provides simple transport for both Macintosh file forks inside one file to other Macintoshes.  Applications sometimes have problems using MacBinary II.                                                                                      
        UCOFF = 8,
        UPI_ANPA_1312_Variant = 9, //  Variant of ANPA-1312.                                               
        UPIDownLoadMessage = 10, //  Systems running the latest releace of the UPI Download software should be able to accept this format                                               
        JFIF = 11, //  JPEG File Interchange Format uses the JPEG image file.  It restricts the file to blocks readib by 8x8.   It only allows one image / file and supports no extensibility at all.                                 
        PhotoCD = 12, //  A Kodak format for encoding color images in one image / file compatible with JFIF.                                                 
        BMP = 13, //  Bitmap encoding from Microsoft.                                           
        WAV = 14, //  Audio encoding from Microsoft.  May only use 16 bit encoding, either uncompressed or with CCITT ADPCM   
        AVI = 15, //  Movie encoding for Win 3.1 machines from Microsoft.                             
        Executable = 16, //  Information for transmission to non-Microsoft, non Apple systems.                                   
        ZIP = 17, //  Version 2.0 in common use and required for many other related applications.                                
        AIFF = 18, //  Audio interchange file format from Apple. Only uncompressed data is allowed.                                   
        RIFFWave = 19, //  Container format from Microsoft that will eventually encompass all types of Windows multimedia data.                                                        
        Freehand = 20, //  A file structure format that allows multiple objects in the file format.                                               
        HTML = 21, //  V3.0 of Hypertext Markup Language (HTML).                                                
        MPEG2AudioLayer2 = 22, //  The MPEG group defined audio compression standard.  The specification for the format was ISO/IEC  IS 11172                                                     
        MPEG2AudioLayer3 = 23, //  The MPEG group defined audio compression standard.  The specification for the format was ISO/IEC  IS 11172                                                     
        PDF = 24, //  Version 1.1 of Portable Document Formatting Language from Adobe Systems (http://www.adobe.com).                        
        NITF = 25, //  Version 2.00.  An XML version is aso in effect, XML97.                                
        TAR = 26, //  The tar file structure is the basic object archive file format in the UNIX enviroment.                                               
        TTNITF = 27, //  A subset of NITF 1.1 designed by Telegraph Tap for use on its worldwide satellite network.                                   
        RBNITF = 28,
        CorelDraw = 29,
    }

    /// <summary>
    /// The value (2, 3 or 4) identifies the manner in which stereo colour components (RGB) are grouped.  
    /// This reflects the Tags Samples / Pixel = 3 (Tag #277) and Planar Configuraion (Tag #284).
    /// <para>
    ///     When Image Component mode = 2, the two components have no defined relationship between the two.
    /// </para>
    /// <para>
    ///     When Image Component mode = 4, there are four components, without specific relationships between all four.
    ///     When an Image Component mode = 1, 2 or 4, the Colour Control will indicate the Photometric Interpretation (Tag # \262).  See the chapter on Colour Control for specifics.
    /// </para>
    /// </summary>
    public enum ImGearIPTCImageColourMode
    {
        /// <summary>
        /// Codes 0 and 8 mark objects with no colour components. Codes 1 to 4 and 5 to 7 pick
        /// single components of CMYK and RGB objects.
        /// </summary>
        Monochrome = 0, //     The Colour Definition Code field is not included and the Colour Ordering field (Record Number 4) must be omitted.  This is an audio object.This is an audio object.
        YellowComponent = 1, //     Applies to a four-component colour object comprising CMYK components.
        MagentaComponent = 2, //     as above.
        CyanComponent = 3, //     as above.
        BlackComponent = 4, //     as above.
        RedComponent = 5, //     Applies to a three-component colour object comprising RGB components.
        GreenComponent = 6, //     as above.
        BlueComponent = 7, //     as above.
        TextOnly = 8, //     The Colour Definition Code field is not included and the Colour Ordering field (Record Number 4) must be omitted.  This is for a text only object, such as narrative highlights.
        FullColourCompositeFrameSequential = 9, //     Applies to a multi-component image which may or may not be in colour, but which is composed as a full-colour composite in frame sequential structure.
        FullColourCompositeLineSequential = 10, //     Applies to a multi-component image which may or may not be in colour, but which is composed as a full-colour composite in line sequential structure.
        FullColourCompositePixelSequential = 11, //     Applies to a multi-component image which may or may not be in colour, but which is composed as a full-colour composite in pixel sequential structure.
        FullColourCompositeSpecialInterleaving = 12, //     Applies to a multi-component image which may or may not be in colour, but which is composed as a full-colour composite in special sequential structure.
    }

    /// <summary>
    /// The excursion Tolerance defines whether or not the pixel component values may fall outside the half-open interval.
    /// </summary>
    public enum ImGearIPTCExcursionTolerance
    {
        /// <summary>
        /// Only two codes are defined; any other stored number has no named member.
        /// </summary>
        NotAllowed = 0, //The component values will be restricted to the half-open interval.
        MayOccur = 1, //overlow and underflow regions may be used to accommodate values which lie beyond ithe restricted interval.
    }

    /// <summary>
    /// This section defines the values to be used with TIFF 
    /// tag 274 to indicate the original vs. current orientation
    /// of the image.
    /// 
    /// The original use of tag 274 was to indicate the actual
    /// position of the lines and pixels on the rectangular piece
    /// of paper containing the image data compared with the
    /// correct position for the object which that piece of paper
    /// represented.  
    /// 
    /// The authors of this document felt that the concept
    /// was getting a little stretched by assuming that we could
    /// assign a reference point and declare how the line and
    /// pixel axis was mapped onto that reference point. 
    ///
    /// The ImGearIPTCImageOrientation means the width / length relationship.
    /// </summary>
    public enum ImGearIPTCImageOrientation
    {
        /// <summary>
        /// Describes how width relates to length. Rotation is held separately in
        /// ImGearIPTCImageRotation.
        /// </summary>
        Portrait = 0,
        Landscape = 1,
        Square = 2,
    }

    public enum ImGearIPTCImageRotation
    {
        /// <summary>
        /// The codes count quarter turns, from 0 to 3.
        /// </summary>
        NoRotation = 0,
        Rotation90Degrees = 1,
        Rotation180Degrees = 2,
        Rotation270Degrees = 3,
    }

    public enum ImGearIPTCDataCompressionMethod
    {
        /// <summary>
        /// These values are not contiguous, and stored codes must match them exactly. Any other
        /// number has no named member.
        /// </summary>
        JPEG = 65793,
        JFIF_1_01 = 66049,
        JFIF_1_02 = 66050,
        Hasselblad_2 = 131585,
        Hasselblad_3 = 131841,
    }
}
