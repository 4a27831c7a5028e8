/*
 * Detects, loads and prepares saving of DICOM images. Detection looks first for the magic word
 * after the preamble, then tries to parse the stream as implicit little-endian, explicit
 * little-endian and explicit big-endian, in that order. UP turns a loader's parsed header into a
 * raster page, handing JPEG and JPEG 2000 pixel data to those formats' filters. GQ settles the
 * transfer syntax in the caller's DicomParameters, lists the color space and bit-depth layouts
 * that syntax can store, and has the core conversion matcher prepare a writer. The stream's byte
 * order BC is shared state: the trial parses change it, so callers save and restore it around
 * them.
 */
using System;
using System.IO;
using System.Collections;
using System.Globalization;
using ImageGear.Core;
using ImageGear.Formats;
using ImageGear.Formats.DICOM;
namespace A
{
    internal partial class DicomCodec : LY
    {
        /// <summary>
        /// SOB seeks past these bytes to reach the magic word, as in a DICOM Part 10 file, where a
        /// 128-byte preamble comes before it.
        /// </summary>
        protected const int DICOM_PREAMBLE_SIZE = 128;
        /// <summary>
        /// The magic word is read with this length, and JP first checks that the stream has room
        /// for 128 + 4 = 132 bytes.
        /// </summary>
        protected const int DICOM_MAGIC_WORD_SIZE = 4;
        protected const string DICOM_MAGIC_WORD = "DICM";
        protected const int DICOM_MAGIC_WORD_PAPYRUS_LEN = 7;
        protected const string DICOM_MAGIC_WORD_PAPYRUS_STR = "PAPYRUS";
        /// <summary>
        /// GQ uses this as the highest gray bit depth it offers for lossy JPEG, so its loop there
        /// adds depths 9 through 12.
        /// </summary>
        protected const int DICOM_BINARY_FLAG_LEN = 12;
        protected const uint DICOM_MAX_VALUE_LENGTH = 1024000000u;
        protected const uint DICOM_UNDEFINED_ITEM_LENGTH = 0xffffffff;
        protected const int DICOM_ITEM_MIN_LENGTH = 4104;
        protected static bool dummyVar;
        protected const int DICOM_MAX_NESTING_LEVEL = 15;

        // The short names under which the codec's other files call the members above.
        protected const int VN = DICOM_PREAMBLE_SIZE;
        protected const uint BO = DICOM_MAX_VALUE_LENGTH;
        protected const uint CO = DICOM_UNDEFINED_ITEM_LENGTH;
        protected const int DO = DICOM_ITEM_MIN_LENGTH;
        protected const int FO = DICOM_MAX_NESTING_LEVEL;
        protected static bool EO { get { return dummyVar; } }
        private static void MOB(string s) { print(s); }
        private static void MOB(object o, string s) { print(o, s); }
        private static void NOB(object o, string s) { printnonl(o, s); }
        private static void NOB(string s) { printnonl(s); }
        private static BY OOB(ImGearDICOMTransferSyntaxes TS) { return GetPn(TS); }
        /// <summary>
        /// POB is the name under which the codec's other files call CombineAsUINT.
        /// </summary>
        internal static int POB(VDB R) { return CombineAsUINT(R); }
        private static bool QOB(TransferSyntaxEncoding options) { return UseNormalizedPixels(options); }
        private static App.Core.JpegCodec.JpegEncodeOptions CR(int Status) { return ComponentUpImageLicense(Status); }
        private static int AW(int[] array) { return BinaryLen(array); }

        // The codec reads and writes each element by the type the DICOM data dictionary gives its tag.
        static DicomCodec()
        {
            // A static constructor runs once, before the first instance or static member is used,
            // so the dictionary is registered before any element is read or written.
            DICOMDataDictionary.Register();
        }

        /// <summary>
        /// Creates the filter.
        /// </summary>
        public DicomCodec()
            : base()
        {
            IQ();
            XQ();
        }

        private static void print(string s)
        {
            if (dummyVar == true)
                return;
        }
        private static void print(object o, string s)
        {
            if (dummyVar == true)
                return;
        }
        private static void printnonl(object o, string s)
        {
            if (dummyVar == true)
                return;
        }
        private static void printnonl(string s)
        {
            if (dummyVar == true)
                return;
        }

        private static BY GetPn(ImGearDICOMTransferSyntaxes TS)
        {
            // The registered JP2 filter is cast to LY, and its own parameters are returned
            // whatever transfer syntax is passed in.
            LY pn = (LY)ImGearFileFormats.Filters.Get(ImGearFormats.JP2);
            // The core's format base has no compress-settings call (QP with the settings GY: A set, B lossless
            // only): the filter's own parameters are used.
            return pn.PP();
        }

        /// <summary>
        /// Builds core JPEG encode options from the shared JPEG options returned by
        /// ImGearCommonFormats.C. Quality, decimation type and smoothing are copied over, and
        /// Huffman optimization is always turned off.
        /// </summary>
        static private App.Core.JpegCodec.JpegEncodeOptions ComponentUpImageLicense(int Status)
        {
            PngCodec.JpegFormat.JpegOptions info = ImGearCommonFormats.C();

            // The core's JPEG encoder writes baseline only: Status (0 lossy, 1 lossless) has no setting there.
            App.Core.JpegCodec.JpegEncodeOptions ic = new App.Core.JpegCodec.JpegEncodeOptions();
            ic.Quality = info.Quality;
            ic.DecimationType = info.DecimationType;
            ic.OptimizeHuffman = false;
            ic.Smoothing = info.Smoothing;

            return ic;
        }
        /// <summary>
        /// Reads two 16-bit values, high half first, and packs them into one int. The low half is
        /// masked with 0xffff so that its sign bit does not spread into the high half. For example,
        /// Hi = 1 and Lo = -1 (0xFFFF) give 0x0001FFFF = 131071; without the mask the OR would give
        /// -1. A Hi of 0x8000 or more makes the result negative.
        /// </summary>
        internal static int CombineAsUINT(VDB R) {
            Int16 Hi = R.DC();
            Int16 Lo = R.DC();
            return Hi << 16 | (Lo & 0xffff);
        }
        /// <summary>
        /// Returns true only for the JPEG, RLE and JPEG2000 compressions. NONE, AUTO and every
        /// other value return false.
        /// </summary>
        private static bool UseNormalizedPixels(TransferSyntaxEncoding options) {
            switch (options.Compression)
            {
                case ImGearCompressions.JPEG:
                case ImGearCompressions.RLE:
                case ImGearCompressions.JPEG2000:
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Determines whether the JPEG 2000 filter is registered
        /// </summary>
        /// <returns></returns>
        private bool IsJpeg2000FilterAvailable() {
            return ImGearFileFormats.Filters.Contains(ImGearFormats.JP2);
        }

        /// <summary>
        /// required virtual function
        /// </summary>
        /// <param name="Data"></param>
        /// <param name="CompressFilter"></param>
        /// <param name="Compression"></param>
        /// <param name="SaveOpts"></param>
        /// <param name="Unique"></param>
        /// <returns></returns>
        public override XY GQ(ImGearRasterPage Data, BY CompressFilter, ImGearCompressions Compression, ImGearSaveOptions SaveOpts, bool Unique)
        {
            // The caller's DicomParameters object is changed in place: ZC is overwritten by
            // explicit compressions and adjusted again after the writer is prepared.
            DicomFormat.DicomParameters dsz = (DicomFormat.DicomParameters)CompressFilter;
            ArrayList rules = new ArrayList();
            XY writer = null;
            bool signFlag = true;

            // AUTO keeps the syntax already in ZC. When GD is false that syntax must be one of
            // those listed below, and any other raises NOT_IMPLEMENTED_YET. When GD is true it is
            // not checked.
            if (Compression == ImGearCompressions.AUTO)
            {
                //use what comes from image
                if (!dsz.GD)
                {
                    switch (dsz.ZC)
                    {
                        case ImGearDICOMTransferSyntaxes.EXPLICIT_VR_BE:
                        case ImGearDICOMTransferSyntaxes.EXPLICIT_VR_LE:
                        case ImGearDICOMTransferSyntaxes.IMPLICIT_VR_LE:
                        case ImGearDICOMTransferSyntaxes.JPEG_2K:
                        case ImGearDICOMTransferSyntaxes.JPEG_2K_LOSSLESS_ONLY:
                        case ImGearDICOMTransferSyntaxes.JPEG_BASELINE_PR_1:
                        case ImGearDICOMTransferSyntaxes.JPEG_EXTENDED_HIER_PR_16_18:
                        case ImGearDICOMTransferSyntaxes.JPEG_EXTENDED_HIER_PR_17_19:
                        case ImGearDICOMTransferSyntaxes.JPEG_EXTENDED_PR_2_4:
                        case ImGearDICOMTransferSyntaxes.JPEG_EXTENDED_PR_3_5:
                        case ImGearDICOMTransferSyntaxes.JPEG_SPECTRAL_NONH_PR_6_8:
                        case ImGearDICOMTransferSyntaxes.JPEG_SPECTRAL_NONH_PR_7_9:
                        case ImGearDICOMTransferSyntaxes.JPEG_FULL_PROG_HIER_PR_24_26:
                        case ImGearDICOMTransferSyntaxes.JPEG_FULL_PROG_HIER_PR_25_27:
                        case ImGearDICOMTransferSyntaxes.JPEG_FULL_PROG_NONH_PR_10_12:
                        case ImGearDICOMTransferSyntaxes.JPEG_FULL_PROG_NONH_PR_11_13:
                        case ImGearDICOMTransferSyntaxes.JPEG_LOSSLESS:
                        case ImGearDICOMTransferSyntaxes.JPEG_LOSSLESS_HIER_PR_28:
                        case ImGearDICOMTransferSyntaxes.JPEG_LOSSLESS_HIER_PR_29:
                        case ImGearDICOMTransferSyntaxes.JPEG_LOSSLESS_NONH_FIRSTORDER_PR_14:
                        case ImGearDICOMTransferSyntaxes.JPEG_LOSSLESS_NONH_PR_14:
                        case ImGearDICOMTransferSyntaxes.JPEG_LOSSLESS_NONH_PR_15:
                        case ImGearDICOMTransferSyntaxes.JPEG_LOSSY:
                        case ImGearDICOMTransferSyntaxes.JPEG_SPECTRAL_HIER_PR_20_22:
                        case ImGearDICOMTransferSyntaxes.JPEG_SPECTRAL_HIER_PR_21_23:
                        case ImGearDICOMTransferSyntaxes.RLE:
                        case ImGearDICOMTransferSyntaxes.DEFAULT:
                            //do nothing here 
                            break;
                        default:
                            ImGearException.ThrowError(ImGearErrorCodes.NOT_IMPLEMENTED_YET,
                                String.Format(CultureInfo.InvariantCulture,
                                QHC.B(196224),
                                new object[] { dsz.ZC.ToString(CultureInfo.InvariantCulture) }));
                            break;
                    }

                }//else do nothing too
            }
            else
            {
                // An explicit compression replaces ZC. LZW, DEFLATE and any compression not listed
                // here leave ZC as it was.
                switch (Compression)
                {
                    case ImGearCompressions.LZW:
                    case ImGearCompressions.DEFLATE:
                        break;
                    case ImGearCompressions.RLE:
                        dsz.ZC = ImGearDICOMTransferSyntaxes.RLE;
                        break;
                    case ImGearCompressions.NONE:
                        dsz.ZC = ImGearDICOMTransferSyntaxes.IMPLICIT_VR_LE;
                        break;
                    case ImGearCompressions.JPEG:
                        dsz.ZC = ImGearDICOMTransferSyntaxes.JPEG_LOSSY;
                        break;
                    case ImGearCompressions.JPEG2000:
                        dsz.ZC = ImGearDICOMTransferSyntaxes.JPEG_2K;
                        break;


                }
            }

            ImGearColorSpace colorSpace = Data.DIB.ColorSpace;
            // Only a gray source page sets this flag, and later every gray rule carries it.
            bool photoFlag = (colorSpace.Value == ImGearColorSpaceIDs.Gy);
                
            // handle jp2k but delay the decision of storage options until later on
            ImGearDICOMTransferSyntaxes TS = dsz.ZC;
            // Each case lists the color space and bit-depth combinations the chosen syntax can
            // store; the conversion matcher picks from this list.
            switch (TS)
            {
                case ImGearDICOMTransferSyntaxes.JPEG_BASELINE_PR_1:
                    rules.Add(new App.Core.ChannelSpec(ImGearColorSpaceIDs.RGB, 8, 0, null));
                    rules.Add(new App.Core.ChannelSpec(ImGearColorSpaceIDs.Gy, 8, 0, null));
                    break;

                case ImGearDICOMTransferSyntaxes.JPEG_EXTENDED_PR_2_4:
                case ImGearDICOMTransferSyntaxes.JPEG_LOSSY:
                    {	//lossy 8 - 12
                        rules.Add(new App.Core.ChannelSpec(ImGearColorSpaceIDs.RGB, 8, 0, null));
                        rules.Add(new App.Core.ChannelSpec(ImGearColorSpaceIDs.Gy, 8, 0, null));
                        // Lossy JPEG offers gray at depths 8 through 12, but RGB only at 8.
                        for (int i = 9; i <= DICOM_BINARY_FLAG_LEN; i++)
                        {
                            rules.Add(new App.Core.ChannelSpec(ImGearColorSpaceIDs.Gy, i, 0, null));
                        }

                        if (Data.DIB.Signed)
                        {
                            signFlag = false;
                            break;
                        }

                        if (Data.Metadata.Child != null)
                        {
                            ImGearMetadataTree quad_tree = Data.Metadata.Child as ImGearMetadataTree;
                            if (quad_tree != null)
                            {
                                ImGearMetadataTree p1Tree = quad_tree.Children.LookUp(7) as ImGearMetadataTree;
                                // use what comes in metadata unless other bits are presented (bug 21986)
                                if (p1Tree != null && (p1Tree.Children.LookUp(0x283000) != null ||
                                                       p1Tree.Children.LookUp(0x283010) != null))
                                {
                                    signFlag = false;
                                }
                            }
                        }

                        break;
                    }
                case ImGearDICOMTransferSyntaxes.JPEG_LOSSLESS_NONH_PR_14:
                case ImGearDICOMTransferSyntaxes.JPEG_LOSSLESS_NONH_FIRSTORDER_PR_14:
                case ImGearDICOMTransferSyntaxes.JPEG_LOSSLESS:
                    {
                        rules.Add(new App.Core.ChannelSpec(ImGearColorSpaceIDs.RGB, 8, 0, null));
                        rules.Add(new App.Core.ChannelSpec(ImGearColorSpaceIDs.Gy, 8, 0, null));
                        rules.Add(new App.Core.ChannelSpec(ImGearColorSpaceIDs.I, 8, 0, null));
                        for (int i = 9; i <= 16; i++)
                        {
                            rules.Add(new App.Core.ChannelSpec(ImGearColorSpaceIDs.Gy, i, 0, null));
                        }
                        break;
                    }
                case ImGearDICOMTransferSyntaxes.JPEG_2K_LOSSLESS_ONLY:
                case ImGearDICOMTransferSyntaxes.JPEG_2K:
                    {
                        // When the JP2 filter is not registered, or its parameters are null, no
                        // rules are added and the list stays empty. The availability check comes
                        // first, so GetPn is reached only when the filter is registered.
                        if (!IsJpeg2000FilterAvailable() || GetPn(dsz.ZC) == null)
                            break;

                        rules.Add(new App.Core.ChannelSpec(ImGearColorSpaceIDs.Gy, 8, 0, null));
                        rules.Add(new App.Core.ChannelSpec(ImGearColorSpaceIDs.RGB, 8, 0, null));

                        for (int i = 9; i <= 16; i++)
                        {
                            rules.Add(new App.Core.ChannelSpec(ImGearColorSpaceIDs.Gy, i, 0, null));
                        }
                    }
                    break;
                case ImGearDICOMTransferSyntaxes.RLE:
                    {
                        // The third RLE rule is 8-bit RGB unless the planar configuration is
                        // PLANE_BY_PLANE. In that case it uses the page's own color space; for
                        // example, a plane-by-plane YCbCr page adds an 8-bit YCbCr rule.
                        ImGearColorSpaceIDs rleColorSpace = ImGearColorSpaceIDs.RGB;

                        rules.Add(new App.Core.ChannelSpec(ImGearColorSpaceIDs.Gy, 8, 0, null));
                        rules.Add(new App.Core.ChannelSpec(ImGearColorSpaceIDs.I, 8, 0, null));
                        if (dsz.CD == ImGearDICOMPlanarConfigurations.PLANE_BY_PLANE && Data.DIB != null)
                        {
                            ImGearRasterPage Page = Data;
                            colorSpace = Page.DIB.ColorSpace;
                            rleColorSpace = colorSpace.Value;
                        }
                        rules.Add(new App.Core.ChannelSpec(rleColorSpace, 8, 0, null));
                        for (int i = 9; i <= 16; i++)
                        {
                            rules.Add(new App.Core.ChannelSpec(ImGearColorSpaceIDs.Gy, i, 0, null));
                        }
                        break;
                    }
                default: //others
                    rules.Add(new App.Core.ChannelSpec(ImGearColorSpaceIDs.Gy, 8, 0, null));
                    for (int i = 9; i <= 32; i++)
                    {
                        rules.Add(new App.Core.ChannelSpec(ImGearColorSpaceIDs.Gy, i, 0, null));
                    }
                    rules.Add(new App.Core.ChannelSpec(ImGearColorSpaceIDs.I, 8, 0, null));
                    rules.Add(new App.Core.ChannelSpec(ImGearColorSpaceIDs.RGB, 8, 0, null));
                    break;

            }
            // set the flags for possible signedness info and photo iterpretation, that's all
            // The core's conversion flag holds one bit: it carries the photometric flag (read back from the
            // writer's Transparency); the signedness reaches the writer as its IsFinalized (the page's Signed).
            App.Core.ConversionFlag flags = new App.Core.ConversionFlag();
            // The flag's single bit carries the photometric flag.
            flags.Enabled = photoFlag;

            foreach (App.Core.ChannelSpec Rule in rules)
            {
                if (Rule.Space.Value == ImGearColorSpaceIDs.Gy)
                    Rule.Transform = flags;
            }

            // create generic writer
            writer = (XY)App.Core.ConversionMatcher.PrepareSave(Data, rules, SaveOpts, Unique);


            // Now we found the conversion complited and writer initialized
            // update the option that was not defined initially
            if ((dsz.ZC == ImGearDICOMTransferSyntaxes.JPEG_LOSSY) && (writer.C[0] > 8))
            {
                dsz.ZC = ImGearDICOMTransferSyntaxes.JPEG_EXTENDED_PR_2_4;
            }
            else if ((dsz.ZC == ImGearDICOMTransferSyntaxes.JPEG_EXTENDED_PR_2_4) && (writer.C[0] <= 8))
            {
                dsz.ZC = ImGearDICOMTransferSyntaxes.JPEG_BASELINE_PR_1;
            }
            return writer;
        }

        /// <summary>
        /// Sums the array's entries, so {8, 8, 8} gives 24 and an empty array gives 0. The addition
        /// is unchecked unless the project enables overflow checking.
        /// </summary>
        static private int BinaryLen(int[] array)
        {
            int res = 0;
            for (int i = 0; i < array.Length; i++)
            {
                res += array[i];
            }
            return res;
        }
        /// <summary>
        /// Returns the page, that Load functions produced with accoring to options
        /// </summary>
        /// <param name="loadResult">produced with Load functions </param>
        /// <returns></returns>
        public override ImGearRasterPage UP(IY loadResult)
        {
            // Builds the page either from a decoder (JPEG or JPEG 2000) or from the header values
            // in CR. In both cases resolution, signedness, metadata and gray display settings are
            // then applied.
            UFC dicomLoader = (UFC)loadResult;
            int[] bits = new int[1];
            // This color space and the single 0 bit depth are used as they stand when CR.A is 0,
            // or neither 1 nor 3, and no decoder produced a page.
            ImGearColorSpace pageColorSpace = new ImGearColorSpace((ImGearColorSpaceIDs)1024);
            ImGearRasterPage Page = null;

            bool pageDone = false;
            // convert and check what we've got inside
            if (dicomLoader.CR.A != 0) // not a vector
            {
                // Only the JPEG 2000 and JPEG syntaxes decode pixels through another filter here;
                // every other syntax falls through to the header-based page below.
                switch (dicomLoader.XJ.C)
                {
                    case ImGearDICOMTransferSyntaxes.JPEG_2K_LOSSLESS_ONLY:
                    case ImGearDICOMTransferSyntaxes.JPEG_2K:
                        {
                            // EH's byte order is saved before the JP2 filter reads the stream and
                            // put back afterwards, so that reading cannot leave it changed for the
                            // rest of the loader.
                            ABB byteOrder = dicomLoader.EH.BC;
                            VDB stream = dicomLoader.TQ();
                            LY jp2kFilter = (LY)ImGearFileFormats.Filters.Get(ImGearFormats.JP2);
                            if (jp2kFilter != null)
                            {
                                BY compressFilter = jp2kFilter.PP();

                                dicomLoader.BK = jp2kFilter.RP(stream, dicomLoader.CR.S, false, compressFilter);

                                Page = jp2kFilter.UP(dicomLoader.BK);

                                dicomLoader.EH.BC = byteOrder;

                                // For YBR_FULL or PALETTE_COLOR the decoded page is replaced by a
                                // new page of the same width, height and depths, in YCbCr or I.
                                // The color profile, a clone of the metadata child and the
                                // resolution are copied across.
                                if (dicomLoader.CR.B == ImGearDICOMPhotoInterpretations.YBR_FULL ||
                                    dicomLoader.CR.B == ImGearDICOMPhotoInterpretations.PALETTE_COLOR)
                                {
                                    ImGearRasterPage Temp;
                                    if (dicomLoader.CR.B == ImGearDICOMPhotoInterpretations.YBR_FULL)
                                    {
                                        Temp = new ImGearRasterPage(Page. DIB.Width, Page.DIB.Height,
                                            new ImGearColorSpace(ImGearColorSpaceIDs.YCbCr), Page.DIB.ChannelDepths, true);
                                    } else
                                    {
                                        Temp = new ImGearRasterPage(Page.DIB.Width, Page.DIB.Height, new ImGearColorSpace(ImGearColorSpaceIDs.I), Page.DIB.ChannelDepths, false);
                                    }
                                    

                                    Temp.ColorProfile = Page.ColorProfile;
                                    if (Page.Metadata != null)
                                    {
                                        Temp.Metadata.Child = Page.Metadata.Child.Clone();
                                    }
                                    Temp.DIB.ImageResolution = Page.DIB.ImageResolution;
                                    Page = Temp;
                                }
                            }
                            // pageDone is set only when a page was produced; otherwise the page
                            // is built from the header values below.
                            pageDone = Page != null;
                            break;
                        }
                    case ImGearDICOMTransferSyntaxes.JPEG_BASELINE_PR_1:
                    case ImGearDICOMTransferSyntaxes.JPEG_EXTENDED_PR_2_4:
                    case ImGearDICOMTransferSyntaxes.JPEG_EXTENDED_PR_3_5:
                    case ImGearDICOMTransferSyntaxes.JPEG_SPECTRAL_NONH_PR_6_8:
                    case ImGearDICOMTransferSyntaxes.JPEG_SPECTRAL_NONH_PR_7_9:
                    case ImGearDICOMTransferSyntaxes.JPEG_FULL_PROG_NONH_PR_10_12:
                    case ImGearDICOMTransferSyntaxes.JPEG_FULL_PROG_NONH_PR_11_13:
                    case ImGearDICOMTransferSyntaxes.JPEG_LOSSLESS_NONH_PR_14:
                    case ImGearDICOMTransferSyntaxes.JPEG_LOSSLESS_NONH_PR_15:
                    case ImGearDICOMTransferSyntaxes.JPEG_EXTENDED_HIER_PR_16_18:
                    case ImGearDICOMTransferSyntaxes.JPEG_EXTENDED_HIER_PR_17_19:
                    case ImGearDICOMTransferSyntaxes.JPEG_SPECTRAL_HIER_PR_20_22:
                    case ImGearDICOMTransferSyntaxes.JPEG_SPECTRAL_HIER_PR_21_23:
                    case ImGearDICOMTransferSyntaxes.JPEG_FULL_PROG_HIER_PR_24_26:
                    case ImGearDICOMTransferSyntaxes.JPEG_FULL_PROG_HIER_PR_25_27:
                    case ImGearDICOMTransferSyntaxes.JPEG_LOSSLESS_HIER_PR_28:
                    case ImGearDICOMTransferSyntaxes.JPEG_LOSSLESS_HIER_PR_29:
                    case ImGearDICOMTransferSyntaxes.JPEG_LOSSLESS_NONH_FIRSTORDER_PR_14:
                    case ImGearDICOMTransferSyntaxes.JPEG_LOSSY:
                    case ImGearDICOMTransferSyntaxes.JPEG_LOSSLESS:
                    {
                        // The same byte-order save and restore as in the JPEG 2000 case, here
                        // around the JPEG filter's header read.
                        ABB byteOrder = dicomLoader.EH.BC;
                        VDB stream = dicomLoader.TQ();
                        PngCodec.JpegFormat jpegFilter = ImGearCommonFormats.B();
                        PngCodec.JpegFormat.JpegOptions jpegInfo = ImGearCommonFormats.C();

                        if (jpegFilter != null)
                        {
                            // The JPEG filter reads the header through a VDBStream wrapper around
                            // the loader's stream. The resulting frame reader is kept in CK and
                            // used to create the page.
                            dicomLoader.CK = (PngCodec.JpegFormat.JpegFrameReader)jpegFilter.ReadHeader(new VDBStream(stream), dicomLoader.CR.S, false, jpegInfo);
                            dicomLoader.EH.BC = byteOrder;

                            Page = jpegFilter.CreatePage(dicomLoader.CK);

                            if (dicomLoader.CR.B == ImGearDICOMPhotoInterpretations.
                                PALETTE_COLOR)
                            {
                                if (Page.DIB.ColorSpace.Value == ImGearColorSpaceIDs.Gy)
                                {
                                    ImGearRasterPage Temp = new ImGearRasterPage(Page.
                                        DIB.Width, Page.DIB.Height, new ImGearColorSpace(ImGearColorSpaceIDs.I), Page.DIB.ChannelDepths, false);
                                    Temp.ColorProfile = Page.ColorProfile;
                                    if (Page.Metadata != null)
                                    {
                                        Temp.Metadata.Child = Page.Metadata.Child.Clone();
                                    }
                                    Temp.DIB.ImageResolution = Page.DIB.ImageResolution;
                                    Page = Temp;
                                }
                            }

                        }
                        pageDone = Page != null;
                        break;
                    }
                }
                // This switch runs even when a decoder produced the page. Its color space and
                // depths are used only when pageDone is false.
                switch (dicomLoader.CR.A)
                {
                    case 1: // grayscale
                        // CR.F picks the layout. 32 gives 32-bit gray, and 1 gives RGB with a
                        // single 1-bit depth. Above 8, palette color gets three depths filled by
                        // RAB.O with RGB; otherwise gray at CR.F bits, so 12 gives gray {12}. Any
                        // other value gives 8 bits.
                        if (dicomLoader.CR.F == 32)
                        {
                            pageColorSpace = new ImGearColorSpace(ImGearColorSpaceIDs.Gy);
                            bits[0] = 32;
                        }
                        else if (dicomLoader.CR.F == 1)
                        {
                            pageColorSpace = new ImGearColorSpace(ImGearColorSpaceIDs.RGB);
                            bits = new int[] {1};
                        }
                        else if (dicomLoader.CR.F > 8)
                        {
                            if (dicomLoader.CR.B == ImGearDICOMPhotoInterpretations.PALETTE_COLOR)
                            {
                                bits = new int[3];
                                RAB.O(bits, dicomLoader.CR.F);
                                pageColorSpace = new ImGearColorSpace(ImGearColorSpaceIDs.RGB);
                            }
                            else
                            {
                                pageColorSpace = new ImGearColorSpace(ImGearColorSpaceIDs.Gy);
                                bits[0] = dicomLoader.CR.F;
                            }
                        }

                        else
                        {
                            if (dicomLoader.CR.B == ImGearDICOMPhotoInterpretations.PALETTE_COLOR
                                && dicomLoader.CR.T != null &&
                                dicomLoader.CR.U != null && dicomLoader.CR.V != null)
                                pageColorSpace = new ImGearColorSpace(ImGearColorSpaceIDs.I);
                            else
                                pageColorSpace = new ImGearColorSpace(ImGearColorSpaceIDs.Gy);

                            bits = new int[1] { 8 };
                        }
                        break;
                    // Truecolor is RGB only when the photometric interpretation is RGB; every
                    // other value becomes YCbCr. The depths are always 8, 8, 8.
                    case 3:	// truecolor
                        if (dicomLoader.CR.B == ImGearDICOMPhotoInterpretations.RGB)
                            pageColorSpace = new ImGearColorSpace(ImGearColorSpaceIDs.RGB);
                        else
                            pageColorSpace = new ImGearColorSpace(ImGearColorSpaceIDs.YCbCr);
                        bits = new int[3] { 8, 8, 8 };
                        break;
                }
            }
            if (!pageDone)
            {
                // No decoder page exists, so one is built from CR.D and CR.C with the color space
                // and depths chosen above.
                Page = new ImGearRasterPage(dicomLoader.CR.D, dicomLoader.CR.C, pageColorSpace,
                    bits, false);
            }
            // Resolution, signedness and metadata are applied to decoded and built pages alike.
            Page.DIB.ImageResolution = (IImGearResolution)dicomLoader.CR.BB();

            // Only two's complement sets Signed; any other pixel representation leaves the page's
            // value as it is.
            if (dicomLoader.CR.H == ImGearDICOMPixelRepresenations.COMPLEMENT_2S)
            {
                Page.DIB.Signed = true;
            }
            // The loader's metadata replaces the child, including a clone copied onto a recreated
            // page above.
            Page.Metadata.Child = (ImGearMetadataNode)dicomLoader.AL;

            // Display settings are read from the metadata, so this step must follow the metadata
            // assignment. Only gray pages get them.
            if (Page.DIB.ColorSpace.Value == ImGearColorSpaceIDs.Gy)
            {
                ImGearDICOMDisplaySettings ds = new ImGearDICOMDisplaySettings();
                ds.UpdateFromMetadata(Page.Metadata);
                Page.DICOMDisplaySettings =  ds;
            }
            return Page;
        }

        /// <summary>
        /// Creates an object of VFC type.
        /// </summary>
        /// <param name="stream"></param>
        /// <param name="prepare"></param>
        /// <param name="CompressFilter"></param>
        /// <returns></returns>
        public override KY CQ(VDB stream, bool prepare, BY CompressFilter) {
            // prepare runs the loader's setup step before the compress filter is attached; the
            // filter is passed as null when it is not a DicomFormat.DicomParameters.
            VFC loader = new VFC(stream);
            if (prepare)
                loader.Q();
            loader.X(CompressFilter as DicomFormat.DicomParameters);
            return loader;
        }

        /// <summary>
        /// static version of JP
        /// </summary>
        /// <param name="stream"></param>
        /// <param name="info"></param>
        /// <param name="options"></param>
        /// <returns></returns>
        public static bool SOB(VDB stream, QFC info, DicomFormat.DicomParameters options)
        {
            // Detection stops at the first success, in this order: magic word, implicit VR
            // little-endian, explicit VR little-endian, explicit VR big-endian. options must not
            // be null, because VF is read from it at once.
            bool found = false;
            // A VF of 0 allows every trial parse; a specific StageKind allows only the matching
            // one.
            StageKind Endianness = options.VF; //use it externaly

            //check magic word to see if it is any dcm file
            byte[] intBuf = null;
            try
            {
                // If the stream ends before the preamble and magic word are read,
                // EndOfStreamException is caught and intBuf stays null. The stream is rewound to
                // its start in every case.
                stream.OB(DICOM_PREAMBLE_SIZE, RDB.IMG_BUFBEGIN);

                intBuf = stream.LC(DICOM_MAGIC_WORD_SIZE);
            }
            catch (EndOfStreamException)
            {
            }
            stream.OB(0, RDB.IMG_BUFBEGIN);

            // The four bytes after the preamble are compared with the string from QHC.B(196311).
            if (QHC.B(196311).CompareTo(IBB.E(DICOM_MAGIC_WORD_SIZE, intBuf, 0)) == 0)
            {
                // A Part 10 file is marked with info.D = PART_10 and info.E = true, and no trial
                // parse runs.
                info.D = ImGearDICOMTransferSyntaxes.PART_10;
                info.E = true;
                found = true;
            }
 //load as ImplicitLittleEndian
            if (!found)
            {
                // Each trial parse rewinds to the start and sets stream.BC before ZFC.J runs. Its
                // first argument is false for implicit VR and true for explicit VR; BC is 0 for
                // both little-endian trials and 1 for big-endian.
                if (Endianness == StageKind.Second || Endianness == 0)
                {
                    stream.OB(0, RDB.IMG_BUFBEGIN);
                    stream.BC = 0;
                    bool Value = false;
                    found = new ZFC(stream, info, null, null).J(Value, 3, options.XC);
                    if (found)
                    {
                        // A successful trial records the source kind and the detected syntax in C.
                        // D is set to AUTODETECT and E cleared, telling this result apart from a
                        // Part 10 match.
                        info.A = SourceKind.Second;
                        info.C = ImGearDICOMTransferSyntaxes.IMPLICIT_VR_LE;
                        info.D = ImGearDICOMTransferSyntaxes.AUTODETECT;
                        info.E = false;
                    }
                }
//load as LittleEndian
                if (Endianness == StageKind.Fifth ||
                   Endianness == 0
                   )
                {
                    if (!found)
                    {
                        stream.OB(0, RDB.IMG_BUFBEGIN);
                        stream.BC = 0;
                        bool Value = true;
                        found = new ZFC(stream, info, null, null).J(Value, 3, options.XC);
                        if (found)
                        {
                            info.A = SourceKind.First;
                            info.C = ImGearDICOMTransferSyntaxes.EXPLICIT_VR_LE;
                            info.D = ImGearDICOMTransferSyntaxes.AUTODETECT;
                            info.E = false;
                        }
                    }
                }

//load as BigEndian(must not be used in new applications)
                if (Endianness == StageKind.Fourth || Endianness == 0)
                {
                    if (!found)
                    {
                        stream.OB(0, RDB.IMG_BUFBEGIN);
                        stream.BC = (ABB)1;
                        bool Value = true;
                        found = new ZFC(stream, info, null, null).J(Value, 3, options.XC);
                        if (found)
                        {
                            info.A = SourceKind.First;
                            info.C = ImGearDICOMTransferSyntaxes.EXPLICIT_VR_BE;
                            info.D = ImGearDICOMTransferSyntaxes.AUTODETECT;
                            info.E = false;
                        }
                    }
                }
            }
            return found;
        }

        /// <summary>
        /// load not allowed as type BY 
        /// </summary>
        /// <param name="stream"></param>
        /// <returns></returns>
        public override bool JP(VDB stream)
        {
            // This overload refuses loading by raising INTERNAL_FAILURE.
            ImGearException.ThrowError(ImGearErrorCodes.INTERNAL_FAILURE);
            return false;
        }
        //implemented in order to get DICOM version if the file
        public override bool JP(VDB stream, ref CY ppLoadOpts, BY ppCompressFilter, ImGearLoadOptions ImageLoadOptions)
        {
            // Detection runs only when stream.KB accepts 132 bytes, the preamble plus the magic
            // word; otherwise false is returned. ppLoadOpts is not assigned.
            bool found = false;
            if (stream.KB(
                DICOM_PREAMBLE_SIZE + DICOM_MAGIC_WORD_SIZE))
            {
                // SOB's trial parses set stream.BC to 0 or 1, so the caller's byte order is saved
                // here and restored afterwards.
                ABB byteOrder = stream.BC;

                // The QFC filled in by SOB is local and is dropped; only the found flag reaches
                // the caller.
                QFC info = new QFC();
                found = SOB(stream, info, ppCompressFilter as DicomFormat.DicomParameters);

                stream.BC = byteOrder;

                
            }
            return found;
        }
    }

}
