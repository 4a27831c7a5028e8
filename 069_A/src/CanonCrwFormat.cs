/*
 * Reads a raw camera file laid out as a heap with a directory. It checks the header signature,
 * parses the directories recursively into an ImGear metadata tree, and matches the make/model
 * string against a built-in model table. It then prepares a TCR2HDRImageDecoder from that tree. JP
 * does detection and stores the parsed tree in ml.A. RP reuses that tree or parses again, sets the
 * camera model on the decoder before analysis, then expands the focal-length entry, builds the
 * final tree and derives TIFF/EXIF tags, in that order. A separate path finds the embedded JPEG
 * through the top-level directory for thumbnail read and write, and UP copies the orientation that
 * EXIF conversion recorded.
 */
using System;
using System.Runtime.CompilerServices;
using ImageGear.Core;
using ImageGear.Formats;

namespace A
{
    /// <summary>
    /// Per-format entry points of CameraRawFormatBase. The only instance state is what format2
    /// sets. Parsing lives in the static helpers and the nested decoder, processor and thumbnail
    /// classes.
    /// </summary>
    internal class CanonCrwFormat : CameraRawFormatBase 
    {
        /// <summary>
        /// The top two bits of a directory entry's 16-bit tag give its StorageLocation.
        /// DecodeDirectory and GetJpegOffset clear only these bits, so the stored tag keeps its
        /// data-type bits. For example, 0x102D keeps its 0x1000 Word bits.
        /// </summary>
        private const int kStorageMask = 0xC000;
        /// <summary>
        /// Bits 11 to 13 of the tag select the CiffDataType: 0x102D gives 0x1000 (Word) and 0x300A
        /// gives 0x3000 (SubDirectory2). The pattern 0x3800 has no CiffDataType member and no
        /// SugMap row, so GetIndexKind and GetMultiplier return their defaults for it.
        /// </summary>
        private const int kDataTypeMask = 0x3800;

        #region Constants
        private const ImGearFormats FormatCode = (ImGearFormats)52;
        private const ImGearErrorCodes LoadErrorCode = ImGearErrorCodes.INVALID_HEADER_FOR_FORMAT;
        private const ImGearCompressions DecoderCompression = (ImGearCompressions)21;
        private const ImGearCompressions ThumbnailCompression = ImGearCompressions.JPEG;

        /// <summary>
        /// RDB values paired with an offset in every stm.OB call in this file.
        /// </summary>
        private const RDB SeekBegin = (RDB)0;
        private const RDB SeekCurrent = (RDB)1;
        private const RDB SeekEnd = (RDB)2;

        /// <summary>
        /// Assigned to stm.BC after the signature check in GetJpegOffset and
        /// readCameraSettingsMetaData. Little-endian is also passed to RAB.C when white-balance
        /// words are taken from the ColorDataTag bytes.
        /// </summary>
        private const ABB ByteOrderLittleEndian = (ABB)0;
        private const ABB ByteOrderBigEndian = (ABB)1;

        private const ImGearMetadataFormats UnknownFormat = ImGearMetadataFormats.UNKNOWN;
        private const ImGearMetadataFormats TiffFormat = ImGearMetadataFormats.TIF;
        private const ImGearMetadataFormats ExifFormat = ImGearMetadataFormats.EXIF;
        /// <summary>
        /// Format of the outer head built in JP and of the root tree built in buildFinalTree.
        /// Individual directory entries use CiffEntryFormat instead, which is also
        /// GetMessageFormat's fallback for tags without a dedicated format.
        /// </summary>
        private const ImGearMetadataFormats CiffFormat = ImGearMetadataFormats.VPG;
        private const ImGearMetadataFormats CiffEntryFormat = ImGearMetadataFormats.CIFF;
        private const ImGearMetadataFormats CameraSettingsFormat = ImGearMetadataFormats.CIFFCanonCameraSettings;
        private const ImGearMetadataFormats FocalLengthFormat = ImGearMetadataFormats.CIFFFocalLength;
        private const ImGearMetadataFormats ShotInfoFormat = ImGearMetadataFormats.CIFFShotInfo;
        private const ImGearMetadataFormats AFInfoFormat = ImGearMetadataFormats.CIFFAFInfo;
        private const ImGearMetadataFormats ImageInfoFormat = ImGearMetadataFormats.CIFFImageInfo;
        /// <summary>
        /// Tag of the subtree FindSourceLeaf searches when a TagMap source is an ImGearDCRAWTagIDs
        /// value. FindSubTree looks for it anywhere below B.
        /// </summary>
        private const int DcrawTreeTag = 4200;

        private const ImGearNativeDataTypes NativeUnknown = ImGearNativeDataTypes.UNKNOWN;
        private const ImGearNativeDataTypes NativeByte = ImGearNativeDataTypes.UINT8;
        private const ImGearNativeDataTypes NativeUShort = ImGearNativeDataTypes.INT16;
        private const ImGearNativeDataTypes NativeShort = ImGearNativeDataTypes.UINT16;
        private const ImGearNativeDataTypes NativeLong = ImGearNativeDataTypes.UINT32;
        private const ImGearNativeDataTypes NativeAscii = ImGearNativeDataTypes.STRING;
        private const ImGearNativeDataTypes NativeSRational = ImGearNativeDataTypes.RATIONAL_INT32;
        private const ImGearNativeDataTypes NativeRational = ImGearNativeDataTypes.RATIONAL_UINT32;

        private const ImGearOrientationModes OrientationTopLeft = ImGearOrientationModes.TOP_LEFT;
        private const ImGearOrientationModes OrientationBottomRight = ImGearOrientationModes.BOTTOM_RIGHT;
        private const ImGearOrientationModes OrientationRightTop = ImGearOrientationModes.RIGHT_TOP;
        private const ImGearOrientationModes OrientationLeftBottom = ImGearOrientationModes.LEFT_BOTTOM;

        private const ImGearCIFFTagIDs ImagePropsTag = ImGearCIFFTagIDs.IMAGE_PROPS;
        private const ImGearCIFFTagIDs ExifInfoTag = ImGearCIFFTagIDs.EXIF_INFORMATION;
        private const ImGearCIFFTagIDs MakeModelDirTag = ImGearCIFFTagIDs.CAMERA_OBJECT;
        private const ImGearCIFFTagIDs CiffColorSpace = ImGearCIFFTagIDs.COLOR_SPACE;

        /// <summary>
        /// Entry tags as they look after the storage bits are cleared, so each still carries its
        /// data-type bits. 0x080A decodes as Ascii (a String), 0x0032 as Byte, and the 0x10xx tags
        /// as Word arrays. 0x180E, 0x1810 and 0x1835 decode as DWord, and 0x2005 and 0x2007 as
        /// Mixed. Readers below cast leaf data to match, for example byte[] for ColorDataTag and
        /// short[] for ColorInfoTag.
        /// </summary>
        private const int MakeModelTag = 0x080A;
        private const int ColorDataTag = 0x0032;
        private const int FocalLengthTag = 0x1029;
        private const int ShotInfoTag = 0x102A;
        private const int ColorInfoTag = 0x102C;
        private const int CameraSettingsTag = 0x102D;
        private const int SensorInfoTag = 0x1031;
        private const int AFInfoTag = 0x1038;
        private const int WhiteBalanceTableTag = 0x10A9;
        private const int CapturedTimeTag = 0x180E;
        private const int ImageInfoTag = 0x1810;
        private const int DecoderTableTag = 0x1835;
        private const int RawDataTag = 0x2005;
        private const int JpgFromRawTag = 0x2007;
        /// <summary>
        /// Element positions inside the per-element subtrees that CreateLeaf_From builds for
        /// ShotInfoTag and CameraSettingsTag. Leaves in those subtrees are tagged by array index.
        /// </summary>
        private const int ShotInfoWhiteBalanceIndex = 7;
        private const int CameraSettingsFlashIndex = 28;

        private const ImGearTIFTagIDs TiffImageWidth = ImGearTIFTagIDs.IMAGE_WIDTH;
        private const ImGearTIFTagIDs TiffImageLength = ImGearTIFTagIDs.IMAGE_LENGTH;
        private const ImGearTIFTagIDs TiffMake = ImGearTIFTagIDs.MAKE;
        private const ImGearTIFTagIDs TiffModel = ImGearTIFTagIDs.MODEL;
        private const ImGearTIFTagIDs TiffOrientation = ImGearTIFTagIDs.ORIENTATION;
        private const ImGearTIFTagIDs TiffDateTime = ImGearTIFTagIDs.DATE_TIME;

        private const ImGearEXIFTagIDs ExifExposureTime = ImGearEXIFTagIDs.EXPOSURETIME;
        private const ImGearEXIFTagIDs ExifFNumber = ImGearEXIFTagIDs.FNUMBER;
        private const ImGearEXIFTagIDs ExifVersion = ImGearEXIFTagIDs.VERSION;
        private const ImGearEXIFTagIDs ExifDateTimeOriginal = ImGearEXIFTagIDs.DATETIMEORIGINAL;
        private const ImGearEXIFTagIDs ExifDateTimeDigitized = ImGearEXIFTagIDs.DATETIMEDIGITIZED;
        private const ImGearEXIFTagIDs ExifShutterSpeed = ImGearEXIFTagIDs.SHUTTERSPEEDVALUE;
        private const ImGearEXIFTagIDs ExifAperture = ImGearEXIFTagIDs.APERTUREVALUE;
        private const ImGearEXIFTagIDs ExifBrightness = ImGearEXIFTagIDs.BRIGHTNESSVALUE;
        private const ImGearEXIFTagIDs ExifExposureBias = ImGearEXIFTagIDs.EXPOSUREBIASVALUE;
        private const ImGearEXIFTagIDs ExifMaxAperture = ImGearEXIFTagIDs.MAXAPERTUREVALUE;
        private const ImGearEXIFTagIDs ExifSubjectDistance = ImGearEXIFTagIDs.SUBJECTDISTANCE;
        private const ImGearEXIFTagIDs ExifMeteringMode = ImGearEXIFTagIDs.METERINGMODE;
        private const ImGearEXIFTagIDs ExifLightSource = ImGearEXIFTagIDs.LIGHTSOURCE;
        private const ImGearEXIFTagIDs ExifFlash = ImGearEXIFTagIDs.FLASH;
        private const ImGearEXIFTagIDs ExifFocalLength = ImGearEXIFTagIDs.FOCALLENGTH;
        private const ImGearEXIFTagIDs ExifColorSpace = ImGearEXIFTagIDs.COLORSPACE;
        private const ImGearEXIFTagIDs ExifExposureMode = ImGearEXIFTagIDs.EXPOSUREMODE;
        private const ImGearEXIFTagIDs ExifWhiteBalance = ImGearEXIFTagIDs.WHITEBALANCE;
        private const ImGearEXIFTagIDs ExifSceneCaptureType = ImGearEXIFTagIDs.SCENECAPTURETYPE;

        private const ImGearDCRAWTagIDs DcrawImageWidth = ImGearDCRAWTagIDs.IMAGEWIDTH;
        private const ImGearDCRAWTagIDs DcrawImageHeight = ImGearDCRAWTagIDs.IMAGEHEIGHT;
        private const ImGearDCRAWTagIDs DcrawMake = ImGearDCRAWTagIDs.MAKE;
        private const ImGearDCRAWTagIDs DcrawModel = ImGearDCRAWTagIDs.MODEL;
        private const ImGearDCRAWTagIDs DcrawDateTime = ImGearDCRAWTagIDs.TIMESTAMP;

        private const ImGearCIFFImageInfoTagIDs ImageInfoRotation = ImGearCIFFImageInfoTagIDs.ROTATION;
        private const ImGearCIFFCanonCameraSettingsTagIDs SettingsFlashMode = ImGearCIFFCanonCameraSettingsTagIDs.CANON_FLASH_MODE;
        private const ImGearCIFFCanonCameraSettingsTagIDs SettingsMeteringMode = ImGearCIFFCanonCameraSettingsTagIDs.METERING_MODE;
        private const ImGearCIFFCanonCameraSettingsTagIDs SettingsExposureMode = ImGearCIFFCanonCameraSettingsTagIDs.CANON_EXPOSURE_MODE;
        private const ImGearCIFFShotInfoTagIDs ShotInfoAperture = ImGearCIFFShotInfoTagIDs.TARGET_APERTURE;
        private const ImGearCIFFShotInfoTagIDs ShotInfoExposureTime = ImGearCIFFShotInfoTagIDs.TARGET_EXPOSURETIME;
        private const ImGearCIFFShotInfoTagIDs ShotInfoExposureBias = ImGearCIFFShotInfoTagIDs.EXPOSURE_COMPENSATION;
        private const ImGearCIFFShotInfoTagIDs ShotInfoWhiteBalance = ImGearCIFFShotInfoTagIDs.WHITE_BALANCE;
        private const ImGearCIFFShotInfoTagIDs ShotInfoFNumber = ImGearCIFFShotInfoTagIDs.FNUMBER;
        private const ImGearCIFFFocalLengthTagIDs FocalLengthValue = ImGearCIFFFocalLengthTagIDs.LENGTH;
        #endregion

        /// <summary>
        /// Only delegates to format2, so every instance carries the same format code and strings.
        /// </summary>
        public CanonCrwFormat()
        {
            format2();
        }

        /// <summary>
        /// The tag bits kept by kDataTypeMask. SugMap gives each value a native type and an element
        /// size.
        /// </summary>
        public enum CiffDataType : ushort
        {
            Byte = 0,
            Ascii = 0x0800,
            Word = 0x1000,
            DWord = 0x1800,
            Mixed = 0x2000,
            SubDirectory = 0x2800,
            SubDirectory2 = 0x3000
        }

        /// <summary>
        /// The tag bits kept by kStorageMask. DecodeDirectory handles only these two values and
        /// skips entries with any other storage bits.
        /// </summary>
        private enum StorageLocation
        {
            InHeap = 0,
            InRecord = 0x4000
        }

        #region Private vars
        /// <summary>
        /// Lookup table for GetIndexKind and GetMultiplier. The multiplier turns a heap entry's
        /// byte size into an element count: a 10-byte Word entry holds 5 shorts. Mixed and both
        /// subdirectory types use 1, so their count equals their byte size, and InitAndLoadRead
        /// passes that count on as the child heap's length.
        /// </summary>
        static TypeMapEntry[] SugMap = { new TypeMapEntry(CiffDataType.Byte, NativeByte, 1),
                                         new TypeMapEntry(CiffDataType.Ascii, NativeAscii, 1),
                                         new TypeMapEntry(CiffDataType.Word, NativeShort, 2),
                                         new TypeMapEntry(CiffDataType.DWord, NativeLong, 4),
                                         new TypeMapEntry(CiffDataType.Mixed, NativeByte, 1),
                                         new TypeMapEntry(CiffDataType.SubDirectory, NativeUnknown, 1),
                                         new TypeMapEntry(CiffDataType.SubDirectory2, NativeUnknown, 1)
                                       };
        #endregion //private

        /// <summary>
        /// Sets the inherited A to FormatCode and B, C and D to strings from BUB.B. Runs once from
        /// the constructor.
        /// </summary>
        private void format2()
        {
            this.A = FormatCode;
            this.B = BUB.B(1604);
            this.C = BUB.B(1611);
            this.D = BUB.B(1662);
        }

        /// <summary>
        /// Builds a new array on each call, and GetCameraSetup calls it every time. Each row pairs
        /// a BUB.B name with a CameraModelCode and numeric parameters consumed by CameraModelTable
        /// and the decoder. Three rows share CameraModelCode.PB, so three different name strings
        /// reach the same per-model branches in the decoder.
        /// </summary>
        private CameraModel[] GetCameraTable()
        {
            CameraModel[] Sugcamertable = new CameraModel[] {
                    new CameraModel(BUB.B(1673), "", CameraModelCode.Z, 10, SensorLayout.F,
                       1550, 2088, 0, 0, 8, 4, 0, 0, 0, -0.5 ),
                    new CameraModel(BUB.B(1698), "", CameraModelCode.AB, 10, SensorLayout.D,
                       1720, 2312, 0, 0, 6, 12, 0, 0, 0, -0.5 ),
                    new CameraModel(BUB.B(1723), "", CameraModelCode.BB, 12, SensorLayout.D,
                       1720, 2312, 0, 0, 6, 12, 0, 0, 0, -0.5 ),
                    new CameraModel(BUB.B(1748), "", CameraModelCode.GB, 10, SensorLayout.D,
                       1550, 2088, 0, 0, 8, 4, 0, 0, 0, -0.5 ),
                    new CameraModel(BUB.B(1775), "", CameraModelCode.HB, 10, SensorLayout.D,
                       1720, 2312, 0, 0, 6, 12, 0, 0, 0, -0.5 ),
                    new CameraModel(BUB.B(1802), "", CameraModelCode.IB, 12, SensorLayout.D,
                       1720, 2312, 0, 0, 6, 12, 0, 0, 0, -0.5 ),
                    new CameraModel(BUB.B(1829), "", CameraModelCode.DB, 12, SensorLayout.D,
                       2328, 3112, 0, 0, 12, 44, 0, 0, 0, -0.5 ),
                    new CameraModel(BUB.B(1854), "", CameraModelCode.LB, 12, SensorLayout.D,
                       2328, 3112, 0, 0, 12, 44, 0, 0, 0, -0.5 ),
                    new CameraModel(BUB.B(1881), "", CameraModelCode.JB, 12, SensorLayout.D,
                       1960, 2616, 0, 0, 6, 12, 0, 0, 0, -0.5 ),
                    new CameraModel(BUB.B(1908), "", CameraModelCode.KB, 12, SensorLayout.D,
                       1960, 2616, 0, 0, 6, 12, 0, 0, 0, -0.5 ),
                    new CameraModel(BUB.B(1935), "", CameraModelCode.CB, 12, SensorLayout.D,
                       1960, 2616, 0, 0, 6, 12, 0, 0, 0, -0.5 ),
                    new CameraModel(BUB.B(1960), "", CameraModelCode.V, 10, SensorLayout.I,
                       960, 1290, 960, 1320, 0, 0, 0, 0, 0, -0.5 ),
                    new CameraModel(BUB.B(1987), "", CameraModelCode.T, 10, SensorLayout.J,
                       773, 960, 776, 992, 0, 0, 0, 0, 0, -0.5 ),
                    new CameraModel(BUB.B(2012), "", CameraModelCode.WF, 10, SensorLayout.J,
                       773, 960, 776, 992, 0, 0, 0, 0, 0, -0.5 ),
                    new CameraModel(BUB.B(2047), "", CameraModelCode.U, 12, SensorLayout.H,
                       1024, 1552, 0, 0, 0, 0, 0, 0, 0, -0.5 ),
                    new CameraModel(BUB.B(2078), "", CameraModelCode.S, 12, SensorLayout.K,
                       613, 854, 613, 870, 0, 6, 0, 0, 0, -0.5 ),
                    new CameraModel(BUB.B(2105), "", CameraModelCode.FB, 10, SensorLayout.F,
                       1416, 1896, 0, 0, 0, 20, 0, 0, 0, -0.5 ),
                    new CameraModel(BUB.B(2142), "", CameraModelCode.EB, 12, SensorLayout.D,
                       2472, 3288, 0, 0, 6, 4, 0, 0, 0, -0.5 ),
                    new CameraModel(BUB.B(2171), "", CameraModelCode.PB, 12, SensorLayout.D,
                       2056, 3088, 0, 0, 12, 64, 0, 0, 4000, -0.5 ),
                    new CameraModel(BUB.B(2204), "", CameraModelCode.PB, 12, SensorLayout.D,
                       2056, 3088, 0, 0, 12, 64, 0, 0, 4000, -0.5 ),
                    new CameraModel(BUB.B(2239), "", CameraModelCode.PB, 12, SensorLayout.D,
                       2056, 3088, 0, 0, 12, 64, 0, 0, 4000, -0.5 ),
                    new CameraModel(BUB.B(2272), "", CameraModelCode.E, 12, SensorLayout.D,
                       2056, 3088, 0, 0, 12, 64, 0, 0, 4000, -0.5 ),
                    new CameraModel(BUB.B(2287), "", CameraModelCode.R, 12, SensorLayout.D,
                       2056, 3088, 0, 0, 12, 64, 0, 0, 0, -0.25 ),
                    new CameraModel(BUB.B(2302), "", CameraModelCode.Q, 12, SensorLayout.D,
                       1448, 2176, 0, 0, 6, 48, 0, 0, 0, -0.5 )
                     };
            return Sugcamertable;
        }

        /// <summary>
        /// Walks root, then the ImagePropsTag tree, then the MakeModelDirTag tree, then the
        /// MakeModelTag leaf. It returns String.Empty when any step is missing or the leaf's data
        /// is not a String, so callers never get null. It is static so the nested decoder's
        /// AnalyzeCameraMetaData2 can call it too.
        /// </summary>
        public static String GetMakeModel(ref ImGearMetadataTree Tree)
        {
            String strObjectModel = String.Empty;
            
            ImGearMetadataNode MKNode = Tree.Children.LookUp(ImagePropsTag);
            if (MKNode == null)
                return strObjectModel;

            MKNode = ((ImGearMetadataTree)MKNode).Children.LookUp(MakeModelDirTag);
            if (MKNode == null)
                return strObjectModel;

            ImGearMetadataLeaf node = CameraRawFormatBase.JY((ImGearMetadataTree)MKNode, MakeModelTag);
            if (node != null)
            {
                if (node.Data is String)
                {
                    strObjectModel = (String)node.Data;
                }
            }
            return strObjectModel;
        }

        /// <summary>
        /// Turns the make/model string into a CameraModel from GetCameraTable. Any string that
        /// cannot be matched gives CameraModelTable.B. JP (through AnalyzeCFCR2Header) and RP both
        /// depend on this lookup.
        /// </summary>
        private CameraModel GetCameraSetup(ImGearMetadataTree Tree)
        {
            String strObjectmodel = String.Empty;
            String ColorData      = String.Empty;
            CameraModelTable yObj = new CameraModelTable(GetCameraTable());
            strObjectmodel = GetMakeModel(ref Tree);

            // Strings that do not start with the BUB.B(1542) prefix give CameraModelTable.B
            // without any table lookup.
            if (strObjectmodel.IndexOf(BUB.B(1542)) != 0)
                return CameraModelTable.B;

            // Drops twice the prefix length plus two characters from the front. For a 5-character
            // prefix the first 12 characters go, and the rest becomes the table key. The string
            // must be at least that long for Substring to accept the arguments.
            ColorData =
                strObjectmodel.Substring(BUB.B(1542).Length * 2 + 2, strObjectmodel.Length - BUB.B(1542).Length * 2 - 2);

            // A key that contains the BUB.B(2078) text after its first character is replaced by
            // exactly that text. It then matches the table row built from the same string. A match
            // at position 0 leaves the key unchanged.
            if (ColorData.IndexOf(BUB.B(2078)) > 0)
            {
                ColorData = BUB.B(2078);
            }
            // A lookup result whose C is 0 counts as no match, and the shared CameraModelTable.B
            // is returned in its place.
            CameraModel XOB1 = yObj.C(ColorData);
            if (XOB1.C != 0)
                return XOB1;
            else
            {
                return CameraModelTable.B;
            }
        }

        //Load image data
        public override IY RP(VDB stm, int pnum, bool firstPage, BY dloptions, CY ml, ImGearLoadOptions options)
        {
            ImGearMetadataTree Tree = null;

            // Uses the Clone result of the tree JP stored in ml.A, not ml.A.Child itself. Later
            // steps such as ExpandFocalLength edit the tree they are given.
            if ((ml != null) && (ml.A != null))
                Tree = (ImGearMetadataTree)ml.A.Child.Clone();

            // Without detection results the stream is parsed again, and a parsed tree with no
            // children is treated the same as none.
            if (Tree == null)
            {
                ImGearMetadataTree TmpTree = readCameraSettingsMetaData(stm);

                if ((TmpTree != null) && (TmpTree.Children.Count > 0))
                    Tree = (ImGearMetadataTree)((ImGearMetadataNode)TmpTree).Clone();
            }

            // With no usable tree, ImGearException.ThrowError is called with LoadErrorCode before
            // any decoder is created.
            if (null == Tree)
                ImGearException.ThrowError(LoadErrorCode, BUB.B(2317));

            TCR2HDRImageDecoder ImageDecoder = new TCR2HDRImageDecoder();

            // TE must be set first. AnalyzeCameraMetaData2, the white-balance readers,
            // GetWhiteBalanceIndex and DefinePageInfo all branch on TE.C.
            ImageDecoder.TE = GetCameraSetup(Tree);

            // ReadSensorInfo runs inside this call and sets GE. DefinePageInfo uses GE for three
            // model codes, so this call has to come before DefinePageInfo.
            ImageDecoder.AnalyzeCameraMetaData2(ref Tree);

            ImageDecoder.KE = 1;
            ImageDecoder.CM();
            ImageDecoder.DefinePageInfo();
            // Must run before InitExifInfo. It replaces the FocalLengthTag leaf with a tree tagged
            // FocalLengthFormat, and that is the subtree FindLeaf searches for the
            // FocalLengthValue source of the EXIF focal length.
            ImageDecoder.ExpandFocalLength(Tree);
            
            // Only the first page gets the combined tree and the TIFF/EXIF tree. InitExifInfo is
            // also where orientationMode gets set, so other pages keep TopLeft in UP.
            if (firstPage)
            {
                ImageDecoder.buildFinalTree(Tree);
                ImageDecoder.InitExifInfo();
            }

            // dloptions must be a RawLoadOptions, or the cast throws InvalidCastException. Its J,
            // K and L values are copied onto the decoder.
            RawLoadOptions cb = (RawLoadOptions)dloptions;
            ImageDecoder.UE = cb.J;
            ImageDecoder.VE = cb.K;
            ImageDecoder.WE = cb.L;

            return ImageDecoder;
        }

        //Create a raster page from a decoder
        public override ImGearRasterPage UP(IY dec)
        {
            ImGearRasterPage page = base.UP(dec);

            // Update page's orientation from image.
            TCR2HDRImageDecoder decoder = (dec as TCR2HDRImageDecoder);
            // orientationMode is written by ConvertTagValue when InitExifInfo maps the ImageInfo
            // rotation. Without that mapping it stays TopLeft.
            page.Orientation = new ImGearOrientation(decoder.orientationMode);

            return page;
        }

        /// <summary>
        /// True only when GetCameraSetup returns a model whose C is nonzero. JP therefore accepts
        /// only files whose make/model string resolves to a row of GetCameraTable.
        /// </summary>
        private bool AnalyzeCFCR2Header(ImGearMetadataTree tree)
        {
            CameraModel Model = GetCameraSetup(tree);

            return (Model.C != 0);
        }

        /// <summary>
        /// Two checks. The two-unit signature after OB(0, SeekBegin) must begin with BUB.B(2370) or
        /// BUB.B(2375), and the eight units after OB(6, SeekBegin) must begin with BUB.B(2380).
        /// Either mismatch returns false. Of the two accepted signatures, only BUB.B(2375) later
        /// selects big-endian order.
        /// </summary>
        private bool IsCiffHeader(VDB stm)
        {
            stm.OB(0, SeekBegin);
            String sSignature = IBB.E(2, stm.LC(2), 0);
            if ((sSignature.IndexOf(BUB.B(2370)) == 0) || (sSignature.IndexOf(BUB.B(2375)) == 0))
            {
                stm.OB(6, SeekBegin);
                String sHeap = IBB.E(8, stm.LC(8), 0);

                if (sHeap.IndexOf(BUB.B(2380)) == 0)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Linear search of SugMap. Only the unlisted 0x3800 bit pattern can miss, and it yields
        /// NativeUnknown.
        /// </summary>
        private static ImGearNativeDataTypes GetIndexKind(CiffDataType buildType)
        {
            ImGearNativeDataTypes nativeType = NativeUnknown;

            foreach (TypeMapEntry entry in SugMap)
            {
                if (entry.DataType == buildType)
                {
                    nativeType = entry.Kind;
                    break;
                }
            }

            return nativeType;
        }

        /// <summary>
        /// Same linear search as GetIndexKind, returning the element size in bytes, or 0 when the
        /// type has no SugMap row.
        /// </summary>
        private static int GetMultiplier(CiffDataType buildType)
        {
            int multiplier = 0;

            foreach (TypeMapEntry entry in SugMap)
            {
                if (entry.DataType == buildType)
                {
                    multiplier = entry.Multiplier;
                    break;
                }
            }

            return multiplier;
        }

        /// <summary>
        /// Finds the embedded JPEG (JpgFromRawTag) and returns its absolute position, or 0 when no
        /// such entry exists. ThumbnailReader reads 0 as "no thumbnail". Only the top-level
        /// directory is scanned, so an entry inside a subdirectory is not found.
        /// </summary>
        public static int GetJpegOffset(VDB stm)
        {
            int offset = 0;
            stm.OB(0, SeekBegin);

            // BUB.B(2375) selects big-endian; anything else, including the other accepted
            // signature, gives little-endian.
            if (IBB.E(2, stm.LC(2), 0) == BUB.B(2375))
                stm.BC = ByteOrderBigEndian;
            else
                stm.BC = ByteOrderLittleEndian;

            // fileOffsetBegin is the FC value taken right after the signature. Both the table
            // offset and the returned offset are relative to it.
            int fileOffsetBegin = stm.FC();
            // The int at four bytes before the end is the directory's offset from fileOffsetBegin,
            // the same layout ReadHeap uses with fromEnd.
            stm.OB(-4, SeekEnd);
            int tableOffset = stm.FC();
            stm.OB(fileOffsetBegin + tableOffset, SeekBegin);

            int countEntries = stm.DC();
            for (int idx = 0; idx < countEntries; idx++)
            {
                short entryTag = stm.DC();
                // Clear storage flags
                int tag = entryTag & ~kStorageMask;
                // Each entry is a 2-byte tag followed by 8 bytes (size, then offset), so pos is
                // where the next entry begins. It is restored after every entry that does not
                // match.
                int pos = (int)stm.GB + 8;
                if (tag == JpgFromRawTag)
                {
                    // Skips the size word. The stored offset plus fileOffsetBegin gives the
                    // absolute thumbnail position: for example, fileOffsetBegin 26 and stored
                    // offset 1000 give 1026.
                    stm.OB(4, SeekCurrent);
                    offset = stm.FC() + fileOffsetBegin;
                    break;
                }
                stm.OB(pos, SeekBegin);
            }
            return offset;
        }

        /// <summary>
        /// Uses the same byte-order choice as GetJpegOffset. The header int then becomes the heap
        /// start, and CR2HDRStringProcessor parses from there to the end of the stream. Returns a
        /// Clone of the parsed root.
        /// </summary>
        private ImGearMetadataTree readCameraSettingsMetaData(VDB stm)
        {
            stm.OB(0, SeekBegin);
            if (IBB.E(2, stm.LC(2), 0) == BUB.B(2375))
                stm.BC = ByteOrderBigEndian;
            else
                stm.BC = ByteOrderLittleEndian;

            stm.OB(stm.FC(), SeekBegin);

            return (ImGearMetadataTree)((ImGearMetadataNode)new CR2HDRStringProcessor(stm, (int)stm.GB).Tree).Clone();
        }

        /// <summary>
        /// Detection entry point. When the header matches and the parsed tree has children, ml.A
        /// gets a CiffFormat head wrapping the tree. That happens even if the model lookup then
        /// fails and false is returned. RP later reads ml.A.Child.
        /// </summary>
        public override bool JP(VDB stm, ref CY ml)
        {
            if (IsCiffHeader(stm))
            {
                ImGearMetadataTree Tree = readCameraSettingsMetaData(stm);
                if (null != Tree && Tree.Children.Count > 0)
                {
                    ImGearMetadataHead anode = new ImGearMetadataHead(CiffFormat);

                    anode.Child = Tree;
                    ml.A = anode;

                    return AnalyzeCFCR2Header(Tree);
                }
            }
            return false;
        }

        public override JY ZP(VDB stm, int pnum, bool firstPage, BY dloptions)
        {
            // The reader locates and loads the thumbnail in its constructor. An Offset of 0 means
            // no JpgFromRawTag entry was found, so null is returned.
            ThumbnailReader pDec = new ThumbnailReader(stm);

            if (0 == pDec.Offset)
                return null;
            else
                return pDec;
        }

        /// <summary>
        /// Builds the thumbnail page through the JPEG format object kept in ThumbFormat, using the
        /// loaded Thumb. Offset 0 gives null.
        /// </summary>
        public override ImGearRasterPage BQ(JY thumbReader)
        {
            ThumbnailReader pDec = (ThumbnailReader)thumbReader;

            if (pDec.Offset > 0)
                return pDec.ThumbFormat.UP(pDec.Thumb);
            else
                return null;
        }

        /// <summary>
        /// Acts only when Offset is positive. It calls stm.OB with Offset and SeekBegin, then
        /// passes MBC.AB the page's DIB, the stream and the header of the thumbnail found at load
        /// time.
        /// </summary>
        public override void AQ(ImGearRasterPage page, VDB stm, JY thumbWriter)
        {
            ThumbnailReader pDec = (ThumbnailReader)thumbWriter;

            if (pDec.Offset > 0)
            {
                stm.OB(pDec.Offset, SeekBegin);
                MBC.AB((LBB)page.DIB, stm, pDec.Thumb.Header);
            }
        }

        /// <summary>
        /// Per-load state built by RP. TE comes from the camera table, PE is filled by the
        /// white-balance readers and the model overrides, orientationMode comes from EXIF
        /// conversion, and B is the final metadata root that FindLeaf searches.
        /// </summary>
        internal class TCR2HDRImageDecoder : CameraRawImageInfo
        {
            /// <summary>
            /// Set by ReadSensorInfo from the DecoderTableTag entry: the first element when the
            /// data is an array, otherwise the whole value. Stays 0 when the entry is absent.
            /// </summary>
            public int decoderTable;
            /// <summary>
            /// Starts as TopLeft and changes only in ConvertTagValue's TiffOrientation branch. UP
            /// reads it to orient the page.
            /// </summary>
            public ImGearOrientationModes orientationMode = OrientationTopLeft;

            public TCR2HDRImageDecoder()
            {
            }

            /// <summary>
            /// Reads CapturedTimeTag under ImagePropsTag as seconds since the Unix epoch, taking
            /// element 0 when the data is an array. The DateTime is formatted with BUB.B(8746) into
            /// NE. Nothing is written when either node is missing.
            /// </summary>
            private void ReadCapturedTime(ref ImGearMetadataTree tree)
            {
                ImGearMetadataLeaf leaf;
                ImGearMetadataNode node = tree.Children.LookUp(ImagePropsTag);
                if (node != null)
                {
                    leaf = CameraRawFormatBase.JY((ImGearMetadataTree)node, CapturedTimeTag);
                    if (leaf != null)
                    {
                        int seconds;
                        if (leaf.Data is Array)
                            seconds = (int)((Array)leaf.Data).GetValue(0);
                        else
                            seconds = (int)leaf.Data;

                        DateTime epoch = new DateTime(1970, 1, 1, 0, 0, 0, 0);
                        // 10,000,000 ticks make one second, and the L suffix makes the multiply
                        // long before it can overflow int. For example, 86400 seconds adds
                        // 864,000,000,000 ticks, exactly one day past the epoch.
                        long ticks = epoch.Ticks + seconds * 10000000L;
                        DateTime captured = new DateTime(ticks);
                        NE = captured.ToString(BUB.B(8746));
                    }
                }
            }

            /// <summary>
            /// Uses ColorInfoTag elements 50 to 53, each XORed with the alternating mask words.
            /// PE[0] becomes element 51 over 50, PE[1] becomes 1 and PE[2] becomes element 52 over
            /// 53. A zero at 53 resets PE to null, which lets ReadWhiteBalance's ColorDataTag path
            /// take over, since that path runs only while PE is null. A zero at 50 leaves PE[0] at
            /// 0.
            /// </summary>
            private void ReadColorInfoBalance(ref ImGearMetadataTree tree, short[] wbMask)
            {
                short red, green1, green2, blue;
                ImGearMetadataLeaf leaf = CameraRawFormatBase.JY(tree, ColorInfoTag);
                if (leaf != null && leaf.Data is Array)
                {
                    PE = new double[3];
                    short[] values = (short[])leaf.Data;
                    red = (short)(values[50] ^ wbMask[0]);
                    green1 = (short)(values[51] ^ wbMask[1]);
                    if (red != 0)
                        PE[0] = (double)green1 / red;
                    PE[1] = 1d;
                    green2 = (short)(values[52] ^ wbMask[0]);
                    blue = (short)(values[53] ^ wbMask[1]);
                    if (blue != 0)
                    {
                        PE[2] = (double)green2 / blue;
                        return;
                    }
                    PE = null;
                }
            }

            private void ReadWhiteBalance(ref ImGearMetadataTree tree)
            {
                short first, second, third, fourth;
                // Mask words XORed into stored values. For model codes other than EB, DB, KB and
                // LB, RAB.O is applied to the array with 0 before any use.
                short[] wbMask = new short[] { 1040, 17907 };
                ImGearMetadataLeaf leaf = null;
                int wbIndex = 0;

                if (TE.C != CameraModelCode.EB && TE.C != CameraModelCode.DB)
                {
                    if (TE.C != CameraModelCode.KB && TE.C != CameraModelCode.LB)
                        RAB.O(wbMask, (short)0);
                }

                // Computed once and used as the row index into whichever table the chosen branch
                // reads.
                wbIndex = GetWhiteBalanceIndex(ref tree);

                switch (TE.C)
                {
                    // Copies ColorInfoTag words 60 to 63 into PE[j ^ 2], swapping the two halves.
                    // Word 60 goes to PE[2], 61 to PE[3], 62 to PE[0] and 63 to PE[1]. Neither the
                    // mask nor the index is used here. A missing leaf leaves PE unchanged.
                    case CameraModelCode.Z:
                    case CameraModelCode.FB:
                        leaf = CameraRawFormatBase.JY(tree, ColorInfoTag);
                        if (leaf != null && leaf.Data is Array)
                        {
                            PE = new double[4];
                            short[] colorValues = (short[])leaf.Data;
                            for (int j = 0; j < 4; j++)
                            {
                                PE[j ^ 2] = colorValues[60 + j];
                            }
                            return;
                        }
                        break;
                    // Reads rows of four words after one leading word. For example, wbIndex 2
                    // copies elements 9 to 12. After masking, PE[0] is first over second and PE[2]
                    // is fourth over third. If third is 0, the branch breaks with PE[2] still 0
                    // from the new array.
                    case CameraModelCode.E:
                    case CameraModelCode.R:
                    case CameraModelCode.PB:
                        leaf = CameraRawFormatBase.JY(tree, WhiteBalanceTableTag);
                        if (leaf != null && leaf.Data is Array)
                        {
                            int tableStart = 1;
                            PE = new double[3];
                            short[] balanceTable = (short[])leaf.Data;
                            short[] balanceValues = new short[4];
                            Array.Copy(balanceTable, tableStart + wbIndex * 4, balanceValues, 0, 4);
                            first = (short)(balanceValues[0] ^ wbMask[0]);
                            second = (short)(balanceValues[1] ^ wbMask[1]);
                            if (second != 0)
                                PE[0] = (double)first / second;
                            PE[1] = 1d;
                            third = (short)(balanceValues[2] ^ wbMask[0]);
                            fourth = (short)(balanceValues[3] ^ wbMask[1]);
                            if (third != 0)
                            {
                                PE[2] = (double)fourth / third;
                                return;
                            }
                        }
                        break;
                    default:
                        // AB, BB, GB and HB try the ColorInfoTag words first. Every model reaching
                        // this branch then reads ColorDataTag bytes only if PE is still null,
                        // including when ReadColorInfoBalance has just reset it.
                        if (TE.C == CameraModelCode.AB || TE.C == CameraModelCode.BB || TE.C == CameraModelCode.GB || TE.C == CameraModelCode.HB)
                            ReadColorInfoBalance(ref tree, wbMask);

                        leaf = CameraRawFormatBase.JY(tree, ColorDataTag);
                        if (leaf != null && PE == null && leaf.Data is Array)
                        {
                            PE = new double[3];
                            byte[] colorData = (byte[])leaf.Data;
                            // Row 0 starts at the model's byte offset, and each row is 8 bytes:
                            // four words decoded by RAB.C in little-endian order. For example, Q
                            // with index 0 starts at byte 72 and an ordinary model with index 1
                            // starts at 80 + 8 = 88.
                            int dataOffset = GetWhiteBalanceOffset();
                            short[] decoded = RAB.C(4, colorData, dataOffset + wbIndex * 8, ByteOrderLittleEndian);
                            first = (short)(decoded[0] ^ wbMask[0]);
                            second = (short)(decoded[1] ^ wbMask[1]);
                            // Here the ratios are second over first and third over fourth. A zero
                            // denominator leaves 0 in that slot instead of dividing.
                            if (first != 0)
                                PE[0] = (double)second / first;
                            PE[1] = 1d;
                            third = (short)(decoded[2] ^ wbMask[0]);
                            fourth = (short)(decoded[3] ^ wbMask[1]);
                            if (fourth != 0)
                                PE[2] = (double)third / fourth;
                        }
                        break;
                }
            }

            /// <summary>
            /// Byte offset of the first ColorDataTag white-balance row: 72 for Q, 96 for EB, DB, KB
            /// and LB, and 80 for every other code.
            /// </summary>
            private int GetWhiteBalanceOffset()
            {
                int offset = 0;
                if (TE.C == CameraModelCode.Q)
                    offset = 72;
                else if (TE.C == CameraModelCode.EB || TE.C == CameraModelCode.DB || TE.C == CameraModelCode.KB || TE.C == CameraModelCode.LB)
                    offset = 96;
                else
                    offset = 80;
                return offset;
            }

            /// <summary>
            /// Looks up the ShotInfo subtree, tagged (int)ShotInfoFormat by CreateLeaf_From, and
            /// its element 7, then maps the raw value by model. PB with raw 8 gives rebelMap[8] = 2
            /// and E with raw 8 gives eMap[8] = 2. EB uses the raw value directly and Q always
            /// gives 0. Other codes use defaultMap for raw 0 to 5 (raw 5 gives 1) and 0 otherwise.
            /// Returns 0 when the subtree or the leaf is missing.
            /// </summary>
            private int GetWhiteBalanceIndex(ref ImGearMetadataTree tree)
            {
                int index = 0;
                int[] defaultMap = new int[] { 1, 2, 3, 4, 5, 1 };
                int[] rebelMap = new int[] { 0, 1, 3, 4, 5, 6, 7, 0, 2, 8 };
                int[] eMap = new int[] { 0, 1, 3, 4, 5, 6, 0, 0, 2, 8 };
                int[] proMap = new int[] { 0, 1, 2, 9, 4, 3, 6, 7, 8, 9, 10, 0, 0, 0, 7, 0, 0, 8 };

                ImGearMetadataNode node = tree.Children.LookUp((int)ShotInfoFormat);
                if (node is ImGearMetadataTree)
                {
                    ImGearMetadataLeaf leaf = CameraRawFormatBase.JY((ImGearMetadataTree)node, ShotInfoWhiteBalanceIndex);
                    if (leaf != null)
                    {
                        // The (short) unboxing expects the boxed short that CreateLeaf_From stores
                        // for each Word array element.
                        if (TE.C == CameraModelCode.PB)
                            index = rebelMap[(short)leaf.Data];
                        else if (TE.C == CameraModelCode.Q)
                            index = 0;
                        else if (TE.C == CameraModelCode.E)
                            index = eMap[(short)leaf.Data];
                        else if (TE.C == CameraModelCode.DB || TE.C == CameraModelCode.KB || TE.C == CameraModelCode.LB)
                            index = proMap[(short)leaf.Data];
                        else if (TE.C == CameraModelCode.EB)
                            index = (short)leaf.Data;
                        else
                            index = (short)leaf.Data < 6 ? defaultMap[(short)leaf.Data] : 0;
                    }
                }
                return index;
            }

            /// <summary>
            /// Everything here hangs off the ImagePropsTag, then ExifInfoTag, subtree. If either is
            /// missing, decoderTable, GE, FE and PE stay untouched. ReadWhiteBalance receives that
            /// subtree, not the root, so its tag lookups are relative to it.
            /// </summary>
            private void ReadSensorInfo(ref ImGearMetadataTree tree)
            {
                ImGearMetadataTree MK = null;
                ImGearMetadataLeaf node = null;

                ImGearMetadataNode nodale = tree.Children.LookUp(ImagePropsTag);

                if (nodale != null)
                {
                    nodale = ((ImGearMetadataTree)nodale).Children.LookUp(ExifInfoTag);
                    if (nodale != null)
                        MK = (ImGearMetadataTree)nodale;

                    if (MK != null)
                        node = CameraRawFormatBase.JY(MK, DecoderTableTag);

                    if (node != null)
                    {
                        if (node.Data is Array)
                        {
                            // Takes the first element of SCC.FMB's result for the array case. The
                            // scalar case goes through SCC.WEB instead.
                            decoderTable = SCC.FMB(node.Data, null)[0];
                        }
                        else
                        {
                            decoderTable = SCC.WEB(node.Data);
                        }
                    }

                    if (MK != null)
                        node = CameraRawFormatBase.JY(MK, SensorInfoTag);

                    if (node != null)
                    {
                        if (node.Data is Array)
                        {
                            // Elements 1 and 2 of the SensorInfoTag data go to GE and FE. For S, T
                            // and V, DefinePageInfo later uses GE as the x of the rectangle's
                            // second corner.
                            GE = SCC.FMB(node.Data, null)[1];
                            FE = SCC.FMB(node.Data, null)[2];
                        }
                    }

                    if (MK != null)
                        ReadWhiteBalance(ref MK);
                }
            }

            /// <summary>
            /// Sets ME to the BUB.B(1542) prefix and OE to that prefix, BUB.B(4156) and TE.A
            /// joined. It then reads captured time and sensor/white-balance data from the tree. The
            /// model overrides come after ReadSensorInfo: for Q, S, V, T and U, PE from BM(TE)
            /// replaces whatever the tree gave, and Q's result then passes through RAB.K with 3.
            /// </summary>
            public void AnalyzeCameraMetaData2(ref ImGearMetadataTree tree)
            {
                ME = BUB.B(1542);
                string model = CanonCrwFormat.GetMakeModel(ref tree);
                model = model.Substring(ME.Length * 2 + 2, model.Length - ME.Length * 2 - 2);
                OE = BUB.B(1542) + BUB.B(4156) + TE.A;
                ReadCapturedTime(ref tree);
                ReadSensorInfo(ref tree);

                if (TE.C == CameraModelCode.Q)
                {
                    PE = CameraRawFormatBase.CameraRawImageInfo.BM(TE);
                    PE = (double[])RAB.K(PE, 3);
                }
                if (TE.C == CameraModelCode.S || TE.C == CameraModelCode.V || TE.C == CameraModelCode.T || TE.C == CameraModelCode.U)
                {
                    PE = CameraRawFormatBase.CameraRawImageInfo.BM(TE);
                }
            }

            /// <summary>
            /// S, T and V get a rectangle from (EE, 0) to (GE, DE). U leaves RE as it was. Every
            /// other code spans (0, 0) to (IE, DE). GE comes from ReadSensorInfo, so
            /// AnalyzeCameraMetaData2 must run first.
            /// </summary>
            public void DefinePageInfo()
            {
                if (TE.C == CameraModelCode.S || TE.C == CameraModelCode.T || TE.C == CameraModelCode.V)
                {
                    RE = new ImGearRectangle(new ImGearPoint(EE, 0), new ImGearPoint(GE, DE));
                    return;
                }
                if (TE.C != CameraModelCode.U)
                {
                    RE = new ImGearRectangle(new ImGearPoint(0, 0), new ImGearPoint(IE, DE));
                }
            }

            /// <summary>
            /// Replaces B with a new CiffFormat root holding, in order, FM(false)'s node, the
            /// parsed tree, and ZL(ref QE)'s tree when it is not null. FindLeaf searches this B, so
            /// InitExifInfo has to run after this.
            /// </summary>
            public void buildFinalTree(ImGearMetadataTree tree)
            {
                B = new ImGearMetadataTree(CiffFormat, (int)CiffFormat);
                B.Children.Add((ImGearMetadataNode)FM(false));
                B.Children.Add(tree);
                ImGearMetadataTree exifTree = ZL(ref QE);
                if (exifTree != null)
                    B.Children.Add(exifTree);
            }

            /// <summary>
            /// Picks the subtree tag to search from the boxed enum type of a TagMap source, and
            /// reads the same boxed value as the leaf tag. Sources of any type not listed return
            /// null, so AddMappedTag adds nothing for them.
            /// </summary>
            private ImGearMetadataLeaf FindSourceLeaf(object source)
            {
                int tag = (int)source;
                ImGearMetadataLeaf leaf = null;
                if (source is ImGearDCRAWTagIDs)
                    leaf = FindLeaf(DcrawTreeTag, tag);
                else if (source is ImGearCIFFTagIDs)
                    leaf = FindLeaf((int)CiffEntryFormat, tag);
                else if (source is ImGearCIFFCanonCameraSettingsTagIDs)
                    leaf = FindLeaf((int)CameraSettingsFormat, tag);
                else if (source is ImGearCIFFFocalLengthTagIDs)
                    leaf = FindLeaf((int)FocalLengthFormat, tag);
                else if (source is ImGearCIFFImageInfoTagIDs)
                    leaf = FindLeaf((int)ImageInfoFormat, tag);
                else if (source is ImGearCIFFAFInfoTagIDs)
                    leaf = FindLeaf((int)AFInfoFormat, tag);
                else if (source is ImGearCIFFShotInfoTagIDs)
                    leaf = FindLeaf((int)ShotInfoFormat, tag);
                return leaf;
            }

            /// <summary>
            /// Depth-first search over child trees only: leaves are skipped and the tree passed in
            /// is never compared itself. A node is checked before its descendants, and they before
            /// later siblings, so the first match in that order wins when tags repeat.
            /// </summary>
            private ImGearMetadataTree FindSubTree(ImGearMetadataTree tree, int tag)
            {
                for (int i = 0; i < tree.Children.Count; i++)
                {
                    ImGearMetadataNode node = tree.Children[i];
                    if (node is ImGearMetadataTree)
                    {
                        if (node.Tag == tag)
                            return (ImGearMetadataTree)node;

                        ImGearMetadataTree found = FindSubTree((ImGearMetadataTree)node, tag);
                        if (found != null)
                            return found;
                    }
                }
                return null;
            }

            /// <summary>
            /// Always searches from B, so it sees only what buildFinalTree and later additions put
            /// there. Returns null when either the subtree or the leaf is missing.
            /// </summary>
            private ImGearMetadataLeaf FindLeaf(int treeTag, int tag)
            {
                ImGearMetadataLeaf leaf = null;
                ImGearMetadataTree subTree = FindSubTree(this.B, treeTag);
                if (subTree != null)
                    leaf = CameraRawFormatBase.JY(subTree, tag);
                return leaf;
            }

            /// <summary>
            /// An int source adds a leaf only when it equals Unmapped, built from DefaultValue and
            /// NativeType. Any other int adds nothing. An enum source copies the found leaf,
            /// converts its value for the target, then retags and reformats it. When no source leaf
            /// exists nothing is added, and DefaultValue is not used.
            /// </summary>
            private void AddMappedTag(ImGearMetadataTree target, TagMapping mapping)
            {
                ImGearMetadataLeaf source = null;
                ImGearMetadataLeaf leaf = null;
                ImGearMetadataFormats format = mapping.Target is ImGearTIFTagIDs ? TiffFormat
                                             : mapping.Target is ImGearEXIFTagIDs ? ExifFormat
                                             : UnknownFormat;
                if (mapping.Source is int)
                {
                    if ((int)mapping.Source == TagMap.Unmapped)
                        leaf = new ImGearMetadataLeaf(format, (int)mapping.Target, mapping.DefaultValue, mapping.NativeType, true);
                }
                else
                {
                    source = FindSourceLeaf(mapping.Source);
                    if (source != null)
                    {
                        leaf = (ImGearMetadataLeaf)((ImGearMetadataNode)source).Clone();
                        ConvertTagValue(ref leaf, mapping.Target);
                        leaf.Tag = (int)mapping.Target;
                        leaf.Format = format;
                    }
                }
                if (leaf != null)
                    target.Children.Add(leaf);
            }

            /// <summary>
            /// SCC.WEB's integer result is looked up through ShutterSpeed. The leaf gets the
            /// matching rational and NativeRational as its type.
            /// </summary>
            private void ConvertShutterSpeed(ref ImGearMetadataLeaf leaf)
            {
                using (ShutterSpeed speed = new ShutterSpeed(SCC.WEB(leaf.Data)))
                {
                    leaf.Data = speed.Value;
                    leaf.NativeType = NativeRational;
                }
            }

            /// <summary>
            /// Rewrites a copied source value into the target tag's convention. Only EXIF and TIFF
            /// targets are handled, and EXIF IDs without a case keep their data. The orientation
            /// branch also sets orientationMode as a side effect.
            /// </summary>
            private void ConvertTagValue(ref ImGearMetadataLeaf leaf, object target)
            {
                if (target is ImGearEXIFTagIDs)
                {
                    ImGearEXIFTagIDs exifTag = (ImGearEXIFTagIDs)target;
                    switch (exifTag)
                    {
                        // These four targets keep the copied value unchanged.
                        case ExifBrightness:
                        case ExifMaxAperture:
                        case ExifSubjectDistance:
                        case ExifLightSource:
                            break;
                        case ExifColorSpace:
                            // Only 1 stays 1; any other value, including 0, becomes 65535.
                            leaf.Data = SCC.WEB(leaf.Data) == 1 ? 1 : 65535;
                            break;
                        case ExifExposureMode:
                            // Values 0 to 3 and 5 become 0, and 4 and 6 become 1. Any other value
                            // keeps the copied data untouched.
                            switch (SCC.WEB(leaf.Data))
                            {
                                case 0:
                                case 1:
                                case 2:
                                case 3:
                                case 5:
                                    leaf.Data = 0;
                                    break;
                                case 4:
                                case 6:
                                    leaf.Data = 1;
                                    break;
                            }
                            break;
                        case ExifExposureTime:
                            ConvertShutterSpeed(ref leaf);
                            break;
                        case ExifExposureBias:
                            // Stored in thirty-seconds: 64 becomes 64/32, which is 2, and -32
                            // becomes -32/32, which is -1.
                            ImGearRationalInt bias = new ImGearRationalInt(SCC.WEB(leaf.Data), 32);
                            leaf.Data = bias;
                            leaf.NativeType = NativeSRational;
                            break;
                        case ExifShutterSpeed:
                        case ExifAperture:
                            // The numerator is set only for int or short data. Anything else, such
                            // as an array, leaves 0/32.
                            ImGearRationalInt apex = new ImGearRationalInt(0, 32);
                            if (leaf.Data is int || leaf.Data is short)
                                apex.Numerator = SCC.WEB(leaf.Data);
                            leaf.Data = apex;
                            leaf.NativeType = NativeSRational;
                            break;
                        case ExifFNumber:
                            ImGearRationalInt fNumber = new ImGearRationalInt(0, 10);
                            // Value / 64 is used as a base-2 exponent and the result is kept to
                            // one decimal place. For example, 128 gives 2^2 = 4, stored as 40/10,
                            // and 160 gives 2^2.5 ≈ 5.657, stored as 57/10.
                            double aperture = Convert.ToDouble(SCC.WEB(leaf.Data) / 64d);
                            fNumber.Numerator = Convert.ToInt32(Math.Round(Math.Pow(2d, aperture) * 10d));
                            leaf.Data = fNumber;
                            leaf.NativeType = NativeSRational;
                            break;
                        case ExifMeteringMode:
                            // Maps 1→3, 2→1, 3→5, 4→6 and 5→2. Any other value, including 0, keeps
                            // the copied data.
                            switch (SCC.WEB(leaf.Data))
                            {
                                case 1:
                                    leaf.Data = 3;
                                    break;
                                case 2:
                                    leaf.Data = 1;
                                    break;
                                case 3:
                                    leaf.Data = 5;
                                    break;
                                case 4:
                                    leaf.Data = 6;
                                    break;
                                case 5:
                                    leaf.Data = 2;
                                    break;
                            }
                            break;
                        case ExifFocalLength:
                            // Same thirty-seconds scaling as exposure bias: 1600 becomes 1600/32,
                            // which is 50.
                            leaf.Data = new ImGearRationalInt(SCC.WEB(leaf.Data), 32);
                            leaf.NativeType = NativeSRational;
                            break;
                        case ExifWhiteBalance:
                            // Zero stays 0 and every nonzero value becomes 1.
                            leaf.Data = SCC.WEB(leaf.Data) == 0 ? 0 : 1;
                            break;
                        case ExifFlash:
                            // Builds the EXIF flash bit field. Bit 0 is fired, bits 1 and 2 are
                            // returned (always 0 here), bits 3 and 4 are mode, bit 5 is function
                            // (always 0) and bit 6 is red-eye. Mode is 2 for source 0, 3 for 1 or
                            // 5, 1 for 2 or 6, and 0 otherwise. Red-eye is set for 3, 5 or 6.
                            int flashMode = SCC.WEB(leaf.Data);
                            int fired = 0;
                            int returned = 0;
                            int mode = 0;
                            int function = 0;
                            int redEye = 0;
                            if (flashMode == 0)
                                mode = 2;
                            else if (flashMode == 1 || flashMode == 5)
                                mode = 3;
                            else if (flashMode == 2 || flashMode == 6)
                                mode = 1;

                            if (flashMode == 3 || flashMode == 5 || flashMode == 6)
                                redEye = 1;

                            // Whether the flash fired comes from CameraSettings element 28, not
                            // from the mode value. Any value above 0 counts as fired, and a
                            // missing leaf counts as not fired.
                            ImGearMetadataLeaf flashLeaf = FindLeaf((int)CameraSettingsFormat, CameraSettingsFlashIndex);
                            if (flashLeaf != null)
                                fired = SCC.WEB(flashLeaf.Data) > 0 ? 1 : 0;

                            // For example, source 5 with element 28 set gives 1 + (3 << 3) + (1 <<
                            // 6) = 1 + 24 + 64 = 89.
                            flashMode = fired + (returned << 1) + (mode << 3) + (function << 5) + (redEye << 6);
                            leaf.Data = flashMode;
                            break;
                    }
                }
                else if (target is ImGearTIFTagIDs)
                {
                    ImGearTIFTagIDs tiffTag = (ImGearTIFTagIDs)target;
                    // Accepts both the codes 0 to 3 and the degree values. Any other value keeps
                    // the current orientationMode, which is TopLeft unless changed earlier. The
                    // leaf then holds that mode as a short, and UP applies the same mode to the
                    // page.
                    if (tiffTag == TiffOrientation)
                    {
                        switch (SCC.WEB(leaf.Data))
                        {
                            case 0:
                                orientationMode = OrientationTopLeft;
                                break;
                            case 1:
                            case 270:
                                orientationMode = OrientationLeftBottom;
                                break;
                            case 2:
                            case 180:
                                orientationMode = OrientationBottomRight;
                                break;
                            case 3:
                            case 90:
                                orientationMode = OrientationRightTop;
                                break;
                        }
                        leaf.Data = (short)orientationMode;
                    }
                }
            }

            /// <summary>
            /// Makes two passes over TagMap.Mappings: TIFF targets go into tiffTree, which is then
            /// sorted, and EXIF targets go into exifTree. If no mapping produced a color-space
            /// leaf, one holding 65535 is added. The sorted exifTree is appended after tiffTree's
            /// sort, so it ends up as tiffTree's last child.
            /// </summary>
            private ImGearMetadataTree BuildTiffExifTree()
            {
                ImGearMetadataTree tiffTree = new ImGearMetadataTree(TiffFormat, (int)TiffFormat);
                ImGearMetadataTree exifTree;

                foreach (TagMapping mapping in TagMap.Mappings)
                {
                    if (mapping.Target is ImGearTIFTagIDs)
                        AddMappedTag(tiffTree, mapping);
                }
                tiffTree.Children.Sort();

                exifTree = new ImGearMetadataTree(ExifFormat, (int)ExifFormat);
                foreach (TagMapping mapping in TagMap.Mappings)
                {
                    if (mapping.Target is ImGearEXIFTagIDs)
                        AddMappedTag(exifTree, mapping);
                }

                if ((ImGearMetadataLeaf)exifTree.Children.LookUp(ExifColorSpace) == null)
                    exifTree.Children.Add(new ImGearMetadataLeaf(ExifFormat, (int)ExifColorSpace, 65535, NativeUShort, true));

                if (exifTree.Children.Count > 0)
                {
                    exifTree.Children.Sort();
                    tiffTree.Children.Add(exifTree);
                }
                return tiffTree;
            }

            /// <summary>
            /// Finds ImagePropsTag and then ExifInfoTag below the given tree. When the
            /// FocalLengthTag leaf holds an array, it swaps that leaf for a FocalLengthFormat tree
            /// of leaves 0 to 3 taken from SCC.GMB's shorts. The data must have at least four
            /// values. IndexOf, Remove and Insert keep the new tree at the leaf's old position.
            /// </summary>
            public void ExpandFocalLength(ImGearMetadataTree tree)
            {
                ImGearMetadataTree exifInfo = FindSubTree(tree, (int)ImagePropsTag);
                if (exifInfo != null)
                    exifInfo = FindSubTree(exifInfo, (int)ExifInfoTag);

                if (exifInfo != null)
                {
                    ImGearMetadataLeaf leaf = CameraRawFormatBase.JY(exifInfo, FocalLengthTag);
                    if (leaf != null && leaf.Data is Array)
                    {
                        short[] values = SCC.GMB(leaf.Data);
                        ImGearMetadataTree focalTree = new ImGearMetadataTree(FocalLengthFormat, (int)FocalLengthFormat);
                        for (int i = 0; i < 4; i++)
                        {
                            focalTree.Children.Add(new ImGearMetadataLeaf(FocalLengthFormat, i, values[i], NativeShort, true));
                        }
                        int index = exifInfo.Children.IndexOf(leaf);
                        exifInfo.Children.Remove(leaf);
                        exifInfo.Children.Insert(index, focalTree);
                    }
                }
            }

            /// <summary>
            /// Needs buildFinalTree first: AddMappedTag's lookups search B, and the result is added
            /// to B's children.
            /// </summary>
            public void InitExifInfo()
            {
                ImGearMetadataTree tiffTree = BuildTiffExifTree();
                B.Children.Add(tiffTree);
            }

            /// <summary>
            /// Compression code reported for the main image. ThumbnailReader reports JPEG instead.
            /// </summary>
            public override ImGearCompressions ZK
            {
                get
                {
                    return DecoderCompression;
                }
            }

            /// <summary>
            /// One target tag, its source (an enum tag ID or the int Unmapped), the native type,
            /// and the default value. The native type and default are used only for Unmapped
            /// sources. The boxed type of Target decides whether the leaf goes to the TIFF tree or
            /// the EXIF tree.
            /// </summary>
            internal struct TagMapping
            {
                public object Target;
                public object Source;
                public ImGearNativeDataTypes NativeType;
                public object DefaultValue;

                public TagMapping(object target, object source, ImGearNativeDataTypes nativeType, object defaultValue)
                {
                    Target = target;
                    Source = source;
                    NativeType = nativeType;
                    DefaultValue = defaultValue;
                }
            }

            /// <summary>
            /// Static table that BuildTiffExifTree walks twice, once for TIFF targets and once for
            /// EXIF targets. Unmapped entries always produce their default leaf. All other entries
            /// produce a leaf only when their source leaf is found in B.
            /// </summary>
            internal class TagMap
            {
                /// <summary>
                /// Source value meaning no source leaf: AddMappedTag builds the leaf from
                /// DefaultValue and NativeType.
                /// </summary>
                public const int Unmapped = -1;

                static TagMap()
                {
                    Mappings = new TagMapping[] {
                        new TagMapping(TiffMake, DcrawMake, NativeUnknown, 0),
                        new TagMapping(TiffModel, DcrawModel, NativeUnknown, 0),
                        new TagMapping(ExifVersion, Unmapped, NativeByte, new byte[] { 48, 50, 50, 48 }),
                        new TagMapping(TiffDateTime, DcrawDateTime, NativeUnknown, 0),
                        new TagMapping(ExifDateTimeOriginal, DcrawDateTime, NativeAscii, ""),
                        new TagMapping(ExifDateTimeDigitized, DcrawDateTime, NativeAscii, ""),
                        new TagMapping(TiffOrientation, ImageInfoRotation, NativeShort, 1),
                        new TagMapping(TiffImageLength, DcrawImageHeight, NativeLong, 0),
                        new TagMapping(TiffImageWidth, DcrawImageWidth, NativeLong, 0),
                        new TagMapping(ExifColorSpace, CiffColorSpace, NativeShort, 65535),
                        new TagMapping(ExifSceneCaptureType, Unmapped, NativeShort, 0),
                        new TagMapping(ExifExposureMode, SettingsExposureMode, NativeShort, 0),
                        new TagMapping(ExifExposureBias, ShotInfoExposureBias, NativeSRational, 0),
                        new TagMapping(ExifExposureTime, ShotInfoExposureTime, NativeRational, 0),
                        new TagMapping(ExifFNumber, ShotInfoFNumber, NativeRational, 0),
                        new TagMapping(ExifAperture, ShotInfoAperture, NativeRational, 0),
                        new TagMapping(ExifFocalLength, FocalLengthValue, NativeRational, 0),
                        new TagMapping(ExifFlash, SettingsFlashMode, NativeShort, 0),
                        new TagMapping(ExifMeteringMode, SettingsMeteringMode, NativeShort, 0),
                        new TagMapping(ExifWhiteBalance, ShotInfoWhiteBalance, NativeShort, 0)
                    };
                }

                public static TagMapping[] Mappings;
            }

            internal class ShutterSpeed : IDisposable
            {
                public ImGearRationalInt Value;

                /// <summary>
                /// Scans ShutterTable in ascending Ev order and takes the entry just before the
                /// first one whose Ev is at least the input. For example, 100 stops at Ev 101 and
                /// yields the 90 entry, 1/8, and an exact 90 stops at 90 and yields the 79 entry,
                /// 1/6. Inputs at or below -9999 give 600/10. Inputs above 421 match no entry, and
                /// the loop leaves Value unassigned.
                /// </summary>
                public ShutterSpeed(int exposureValue)
                {
                    for (int i = 0; i < ShutterTable.Entries.Length; i++)
                    {
                        ShutterEntry entry = ShutterTable.Entries[i];
                        if (entry.Ev >= exposureValue)
                        {
                            if (i > 0)
                            {
                                entry = ShutterTable.Entries[i - 1];
                                Value = new ImGearRationalInt(entry.Time.Numerator, entry.Time.Denominator);
                                return;
                            }
                            entry = ShutterTable.Entries[0];
                            Value = new ImGearRationalInt(entry.Time.Numerator, entry.Time.Denominator);
                            return;
                        }
                    }
                }

                /// <summary>
                /// Empty; the using block in ConvertShutterSpeed calls it with no effect.
                /// </summary>
                public void Dispose()
                {
                }

                internal struct ShutterEntry
                {
                    public int Ev;
                    public ImGearRationalInt Time;

                    public ShutterEntry(int ev, ImGearRationalInt time)
                    {
                        Ev = ev;
                        Time = time;
                    }
                }

                /// <summary>
                /// Ev thresholds must stay ascending for the constructor's first-match scan. Time
                /// is the exposure in seconds as a rational, from 600/10 down to 1/10000.
                /// </summary>
                internal class ShutterTable
                {
                    public static ShutterEntry[] Entries = new ShutterEntry[] {
                        new ShutterEntry(-9999, new ImGearRationalInt(600, 10)),
                        new ShutterEntry(-173, new ImGearRationalInt(300, 10)),
                        new ShutterEntry(-148, new ImGearRationalInt(200, 10)),
                        new ShutterEntry(-132, new ImGearRationalInt(150, 10)),
                        new ShutterEntry(-122, new ImGearRationalInt(130, 10)),
                        new ShutterEntry(-113, new ImGearRationalInt(100, 10)),
                        new ShutterEntry(-101, new ImGearRationalInt(80, 10)),
                        new ShutterEntry(-90, new ImGearRationalInt(60, 10)),
                        new ShutterEntry(-79, new ImGearRationalInt(50, 10)),
                        new ShutterEntry(-69, new ImGearRationalInt(40, 10)),
                        new ShutterEntry(-59, new ImGearRationalInt(32, 10)),
                        new ShutterEntry(-53, new ImGearRationalInt(30, 10)),
                        new ShutterEntry(-47, new ImGearRationalInt(25, 10)),
                        new ShutterEntry(-39, new ImGearRationalInt(22, 10)),
                        new ShutterEntry(-34, new ImGearRationalInt(20, 10)),
                        new ShutterEntry(-30, new ImGearRationalInt(18, 10)),
                        new ShutterEntry(-25, new ImGearRationalInt(16, 10)),
                        new ShutterEntry(-21, new ImGearRationalInt(15, 10)),
                        new ShutterEntry(-16, new ImGearRationalInt(13, 10)),
                        new ShutterEntry(-10, new ImGearRationalInt(12, 10)),
                        new ShutterEntry(-4, new ImGearRationalInt(11, 10)),
                        new ShutterEntry(0, new ImGearRationalInt(10, 10)),
                        new ShutterEntry(5, new ImGearRationalInt(8, 10)),
                        new ShutterEntry(17, new ImGearRationalInt(6, 10)),
                        new ShutterEntry(28, new ImGearRationalInt(5, 10)),
                        new ShutterEntry(37, new ImGearRationalInt(4, 10)),
                        new ShutterEntry(49, new ImGearRationalInt(3, 10)),
                        new ShutterEntry(60, new ImGearRationalInt(1, 4)),
                        new ShutterEntry(69, new ImGearRationalInt(1, 5)),
                        new ShutterEntry(79, new ImGearRationalInt(1, 6)),
                        new ShutterEntry(90, new ImGearRationalInt(1, 8)),
                        new ShutterEntry(101, new ImGearRationalInt(1, 10)),
                        new ShutterEntry(113, new ImGearRationalInt(1, 13)),
                        new ShutterEntry(122, new ImGearRationalInt(1, 15)),
                        new ShutterEntry(132, new ImGearRationalInt(1, 20)),
                        new ShutterEntry(144, new ImGearRationalInt(1, 25)),
                        new ShutterEntry(153, new ImGearRationalInt(1, 30)),
                        new ShutterEntry(164, new ImGearRationalInt(1, 40)),
                        new ShutterEntry(176, new ImGearRationalInt(1, 50)),
                        new ShutterEntry(185, new ImGearRationalInt(1, 60)),
                        new ShutterEntry(196, new ImGearRationalInt(1, 80)),
                        new ShutterEntry(208, new ImGearRationalInt(1, 100)),
                        new ShutterEntry(218, new ImGearRationalInt(1, 125)),
                        new ShutterEntry(229, new ImGearRationalInt(1, 160)),
                        new ShutterEntry(240, new ImGearRationalInt(1, 200)),
                        new ShutterEntry(250, new ImGearRationalInt(1, 250)),
                        new ShutterEntry(261, new ImGearRationalInt(1, 320)),
                        new ShutterEntry(272, new ImGearRationalInt(1, 400)),
                        new ShutterEntry(282, new ImGearRationalInt(1, 500)),
                        new ShutterEntry(293, new ImGearRationalInt(1, 640)),
                        new ShutterEntry(304, new ImGearRationalInt(1, 800)),
                        new ShutterEntry(314, new ImGearRationalInt(1, 1000)),
                        new ShutterEntry(325, new ImGearRationalInt(1, 1250)),
                        new ShutterEntry(336, new ImGearRationalInt(1, 1600)),
                        new ShutterEntry(346, new ImGearRationalInt(1, 2000)),
                        new ShutterEntry(357, new ImGearRationalInt(1, 2500)),
                        new ShutterEntry(368, new ImGearRationalInt(1, 3200)),
                        new ShutterEntry(378, new ImGearRationalInt(1, 4000)),
                        new ShutterEntry(389, new ImGearRationalInt(1, 5000)),
                        new ShutterEntry(400, new ImGearRationalInt(1, 6400)),
                        new ShutterEntry(410, new ImGearRationalInt(1, 8000)),
                        new ShutterEntry(421, new ImGearRationalInt(1, 10000))
                    };
                }
            }
        }

        /// <summary>
        /// One row of SugMap. Its fields are set only by this constructor.
        /// </summary>
        private class TypeMapEntry
        {
            public TypeMapEntry(CiffDataType aDataType, ImGearNativeDataTypes aKind, int aMultiplier)
            {
                DataType = aDataType;
                Kind = aKind;
                Multiplier = aMultiplier;
            }

            public CiffDataType DataType;       //!< The stored data type.
            public ImGearNativeDataTypes Kind;  //!< The native type of the value.
            public int Multiplier;              //!< Size in bytes per element.
        }

        /// <summary>
        /// Parses one heap, whose last four bytes give the directory offset. Entries become leaves
        /// or, for subdirectories, child processors. tag, buildType, count and spread are scratch
        /// fields rewritten for each entry in a fixed order: DecodeDirectory sets tag and
        /// buildType, the decoders set count, and LoadData sets spread. Each subdirectory gets its
        /// own instance, so nested parsing leaves the parent's fields as they were.
        /// </summary>
        private class CR2HDRStringProcessor
        {
            private int tag;
            private CiffDataType buildType;
            private int count;
            private object spread;
            public ImGearMetadataTree Tree;
            /// <summary>
            /// Absolute start of this heap. Every entry offset, and the directory offset, is
            /// relative to it.
            /// </summary>
            private int startOfEntry;
            /// <summary>
            /// Byte length of this heap, the bound that IsInsideHeap checks entries against.
            /// </summary>
            private int heapLength;

            /// <summary>
            /// Top-level form: the heap runs from start to the end of the stream, and parentTag 0
            /// gives the root CiffEntryFormat.
            /// </summary>
            public CR2HDRStringProcessor(VDB stm, int start)
            {
                ReadHeap(stm, start, 0, true, 0);
            }

            /// <summary>
            /// Nested form: an explicit byte length, with parentTag choosing the root tree's format
            /// and tag.
            /// </summary>
            public CR2HDRStringProcessor(VDB stm, int start, int length, bool fromEnd, int parentTag)
            {
                ReadHeap(stm, start, length, fromEnd, parentTag);
            }

            /// <summary>
            /// Ascii gives an IBB.E string of count units, Word a short[count] and DWord an
            /// int[count]. Byte, Mixed and both subdirectory types keep stm.LC(count) as returned.
            /// Values are read with the byte order set on stm before parsing began.
            /// </summary>
            private void LoadData(VDB stm)
            {
                switch (buildType)
                {
                    case CiffDataType.Ascii:
                        spread = IBB.E(count, stm.LC(count), 0);
                        break;
                    case CiffDataType.Word:
                        spread = new short[count];
                        for (int i = 0; i < count; i++)
                        {
                            ((short[])spread)[i] = stm.DC();
                        }
                        break;
                    case CiffDataType.DWord:
                        spread = new int[count];
                        for (int Idx = 0; Idx < count; Idx++)
                        {
                            ((int[])spread)[Idx] = stm.FC();
                        }
                        break;
                    default:
                        spread = stm.LC(count);
                        break;
                }
            }

            /// <summary>
            /// Here spread holds the absolute child heap start and count its byte size, since the
            /// multiplier is 1. A missing or empty child tree gives null, so empty subdirectories
            /// are dropped.
            /// </summary>
            private ImGearMetadataTree InitAndLoadRead(VDB stm)
            {
                int offset = (int)spread;
                CR2HDRStringProcessor tagDecoder = new CR2HDRStringProcessor(stm, offset, count, false, tag);
                if (tagDecoder.Tree != null && tagDecoder.Tree.Children.Count > 0)
                    return (ImGearMetadataTree)((ImGearMetadataNode)tagDecoder.Tree).Clone();

                return null;
            }

            /// <summary>
            /// Compares offset with heapLength - size rather than computing offset + size, which
            /// could exceed int range for large stored values. For example, with heapLength 100,
            /// offset 90 passes with size 10 but not size 11, and any negative size or offset
            /// fails.
            /// </summary>
            private bool IsInsideHeap(int offset, int size)
            {
                return size >= 0 && offset >= 0 && offset <= heapLength - size;
            }

            private void DecodeHeapEntry(VDB stm)
            {
                // Heap entries store size, then offset relative to startOfEntry. count is the size
                // in elements: a 12-byte DWord entry gives 3.
                int size = stm.FC();
                int offset = stm.FC();
                count = size / GetMultiplier(buildType);
                
                // A child heap must lie inside its parent and be strictly smaller, so heapLength
                // shrinks at each level and nesting depth is bounded by the outer heap's size.
                // ReadHeap also calls EnsureSufficientExecutionStack on entry.
                if (buildType == CiffDataType.SubDirectory || buildType == CiffDataType.SubDirectory2)
                {
                    // A sub-heap lies inside its parent heap and is smaller than it.
                    if (!IsInsideHeap(offset, size) || size >= heapLength)
                        return;
                    spread = offset + startOfEntry;
                    ImGearMetadataTree tree = InitAndLoadRead(stm);
                    if (tree != null)
                    {
                        // The child tree is retagged with the entry's tag, replacing the
                        // format-based tag ReadHeap gave it. That lets lookups by entry tag, such
                        // as ImagePropsTag and ExifInfoTag, find it.
                        tree.Tag = tag;
                        Tree.Children.Add(tree);
                    }
                }
                else
                {
                    // The RawDataTag payload is never loaded. The leaf records the tag with data
                    // 0, and count is reset to 0.
                    if (tag == RawDataTag)
                    {
                        count = 0;
                        Tree.Children.Add(new ImGearMetadataLeaf(CiffEntryFormat, tag, 0, GetIndexKind(buildType), true));
                        return;
                    }
                    // An entry whose range falls outside the heap is skipped and adds no node.
                    if (!IsInsideHeap(offset, size))
                        return;
                    stm.OB(offset + startOfEntry, SeekBegin);
                    
                    LoadData(stm);
                    // The five tags that IsLeafCreationNeededFrom names become per-element
                    // subtrees. Every other entry becomes a single leaf holding spread.
                    if (IsLeafCreationNeededFrom())
                    {
                        Tree.Children.Add(CreateLeaf_From());
                        return;
                    }
                    Tree.Children.Add(new ImGearMetadataLeaf(CiffEntryFormat, tag, spread, GetIndexKind(buildType), true));
                }
            }

            /// <summary>
            /// An array becomes a tree tagged with the int of its format, holding one leaf per
            /// element tagged by index. GetWhiteBalanceIndex finds it through (int)ShotInfoFormat
            /// and element 7, and FindLeaf through CameraSettingsFormat and element 28. Non-array
            /// data, such as an Ascii string, stays a single CiffEntryFormat leaf.
            /// </summary>
            private ImGearMetadataNode CreateLeaf_From()
            {
                if (spread is Array)
                {
                    Array realArray = (Array)spread;
                    ImGearMetadataFormats messageFormat = GetMessageFormat(tag);
                    ImGearMetadataTree leaf = new ImGearMetadataTree(messageFormat, ChildEntryFormat(tag));
                    
                    for (int Index = 0; Index < realArray.Length; Index++)
                    {
                        leaf.Children.Add(new ImGearMetadataLeaf(messageFormat, Index, realArray.GetValue(Index), GetIndexKind(buildType), true));
                    }
                    return leaf;
                }
                return new ImGearMetadataLeaf(CiffEntryFormat, tag, spread, GetIndexKind(buildType), true);
            }

            /// <summary>
            /// The same five tags that GetMessageFormat and ChildEntryFormat map to their own
            /// formats.
            /// </summary>
            private bool IsLeafCreationNeededFrom()
            {
                if (tag == CameraSettingsTag || tag == AFInfoTag || tag == FocalLengthTag || tag == ImageInfoTag || tag == ShotInfoTag)
                {
                    return true;
                }
                else
                    return false;
            }

            /// <summary>
            /// In-record values occupy the 8 bytes after the tag, so count is 8 divided by the
            /// element size: 4 Words, 2 DWords, or 8 Ascii or byte units.
            /// </summary>
            private void DecodeEntry(VDB stm)
            {
                int howBig = 8;
                count = howBig / GetMultiplier(buildType);

                LoadData(stm);

                Tree.Children.Add(new ImGearMetadataLeaf(CiffEntryFormat, tag, spread, GetIndexKind(buildType), true));
            }

            /// <summary>
            /// Reads a 16-bit entry count. Counts above 1000 abandon the directory, and a count of
            /// zero or below reads no entries.
            /// </summary>
            private void DecodeDirectory(VDB stm)
            {
                int pos = 0;
                int countDirectories = stm.DC();
                if (countDirectories > 1000)
                    return;

                for (int idx = 0; idx < countDirectories; idx++)
                {
                    // Get directory entry
                    tag = stm.DC();

                    // For example, raw 0x580E gives DWord (0x1800) and InRecord (0x4000), and the
                    // stored tag becomes 0x180E (CapturedTimeTag).
                    buildType = (CiffDataType)(tag & kDataTypeMask);

                    StorageLocation location = (StorageLocation)(tag & kStorageMask);

                    // Clear flags
                    tag &= ~kStorageMask;
                    pos = (int)stm.GB + 8;

                    // Storage bits 0x8000 or 0xC000 match neither branch, so such entries are
                    // skipped.
                    if (location == StorageLocation.InRecord)
                    {
                        DecodeEntry(stm);
                    }
                    else if (location == StorageLocation.InHeap)
                    {
                        DecodeHeapEntry(stm);
                    }

                    // Returns to the next entry's position whatever the decoder consumed,
                    // including after a nested parse.
                    stm.OB(pos, SeekBegin);
                }
            }

            #region Helper functions

            /// <summary>
            /// Tag-to-format mapping for the five tags with their own formats. Any other tag,
            /// including the 0 passed for the top heap, gives CiffEntryFormat.
            /// </summary>
            private ImGearMetadataFormats GetMessageFormat(int tag)
            {
                ImGearMetadataFormats messageFormat = CiffEntryFormat;
                if (tag == AFInfoTag)
                {
                    messageFormat = AFInfoFormat;
                }
                else if (tag == ShotInfoTag)
                {
                    messageFormat = ShotInfoFormat;
                }
                else if (tag == CameraSettingsTag)
                {
                    messageFormat = CameraSettingsFormat;
                }
                else if (tag == ImageInfoTag)
                {
                    messageFormat = ImageInfoFormat;
                }
                else if (tag == FocalLengthTag)
                {
                    messageFormat = FocalLengthFormat;
                }
                return messageFormat;
            }

            /// <summary>
            /// Int form of the same mapping, used as a tree's Tag. That is why lookups by
            /// (int)ShotInfoFormat or (int)CameraSettingsFormat find these trees.
            /// </summary>
            private int ChildEntryFormat(int tag)
            {
                int result = (int)CiffEntryFormat;
                if (tag == AFInfoTag)
                {
                    result = (int)AFInfoFormat;
                }
                else if (tag == ShotInfoTag)
                {
                    result = (int)ShotInfoFormat;
                }
                else if (tag == CameraSettingsTag)
                {
                    result = (int)CameraSettingsFormat;
                }
                else if (tag == ImageInfoTag)
                {
                    result = (int)ImageInfoFormat;
                }
                else if (tag == FocalLengthTag)
                {
                    result = (int)FocalLengthFormat;
                }
                return result;
            }

            #endregion

            /// <summary>
            /// The last four bytes of the heap give the directory offset relative to start. With
            /// fromEnd the heap ends at the end of the stream and heapLength is measured from the
            /// -4 SeekEnd position. For example, start 26 in a 1,026-byte stream gives 1022 + 4 -
            /// 26 = 1000. Otherwise heapLength is the given length.
            /// </summary>
            private void ReadHeap(VDB stm, int start, int length, bool fromEnd, int parentTag)
            {
                // Throws InsufficientExecutionStackException when too little stack remains, so
                // deep subdirectory nesting ends in that exception before the stack is exhausted.
                RuntimeHelpers.EnsureSufficientExecutionStack();

                ImGearMetadataFormats messageFormat = GetMessageFormat(parentTag);
                int childTag = ChildEntryFormat(parentTag);

                startOfEntry = start;

                if (fromEnd)
                {
                    stm.OB(-4, SeekEnd);
                    heapLength = (int)stm.GB + 4 - start;
                }
                else
                {
                    stm.OB(start + length - 4, SeekBegin);
                    heapLength = length;
                }

                int tableOffset = stm.FC();
                stm.OB(start + tableOffset, SeekBegin);
                Tree = new ImGearMetadataTree(messageFormat, childTag);

                DecodeDirectory(stm);
            }
        }

        /// <summary>
        /// Locates and loads the embedded JPEG in its constructor. An Offset of 0 means no
        /// JpgFromRawTag entry was found, and then Thumb and ThumbFormat are never assigned.
        /// </summary>
        internal class ThumbnailReader : JY
        {
            public int Offset;
            public WZB.JpegFrameReader Thumb;
            public WZB ThumbFormat;

            public ThumbnailReader(VDB stm)
            {
                Offset = CanonCrwFormat.GetJpegOffset(stm);
                if (Offset != 0)
                {
                    stm.OB(Offset, SeekBegin);
                    ThumbFormat = ImGearCommonFormats.B();
                    // Runs the common JPEG format's RP after positioning the stream at Offset,
                    // with fresh default options. The result is kept for BQ and AQ.
                    Thumb = (WZB.JpegFrameReader)ThumbFormat.RP(stm, 0, true, ImGearCommonFormats.C(), new CY(), new ImGearLoadOptions());
                }
            }

            public override ImGearCompressions ZK
            {
                get
                {
                    return ThumbnailCompression;
                }
            }
        }
    }
}
