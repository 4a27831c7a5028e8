/*
 * Connects the JPEG codec routines in OYB to the page and metadata model: it declares named
 * control parameters with defaults, recognizes JPEG streams by their first word, and converts
 * metadata between marker segments and metadata trees. Loading is two-step: RP reads markers
 * through OYB.I and builds resolution and metadata into a LoadState, then UP creates a page from
 * it and TP hands page and state to OYB.J. Saving runs EQ, which gets a pixel format from base.GQ,
 * turns the metadata tree into markers, fills settings in PrepareSaveParameters and calls OYB.H.
 * PP snapshots parameter values into a ZWB that the other methods cast back.
 */
using System;
using System.Collections.Generic;

namespace A
{
    using ImageGear.Core;
    using ImageGear.Formats;
    using ImageGear.Formats.JPG;
    using ImageGear.Processing;

    /// <summary>
    /// This class implements a JPEG image format.
    /// </summary>
    internal partial class BXB : LY
    {
        #region Constructors

        /// <summary>
        /// Default JPEGFileXFER constructor.
        /// </summary>
        public BXB()
            : base()
        {
            // Both initializers must run before PP is called, because PP reads every parameter
            // back by name and expects each one to have been declared here.
            this.initializeInstanceDefaults();
            this.initializeControlParameters();
        }
        #endregion

        #region JPEGFileXFER implementation

        /// <summary>
        /// Used in four places: as the note leaf of the APP1 tree on load, as FileState.J for
        /// OYB.J, as settings.P for OYB.H, and as the default comment text on save.
        /// </summary>
        private const string METADATA_NOTE_JFIF = "Created by ImageGear, DrariVan Corp.";

        /// <summary>
        /// Names of the control parameters. Each one is declared with its default in
        /// initializeControlParameters and read back by the same constant in PP, so both places
        /// must keep using these constants.
        /// </summary>
        private const string P_CMYK_SAVING = "AllowCMYKSaving";
        private const string P_1_2BPC_SAVING = "AllowLossy12bpcSaving";
        private const string P_RGBA_SAVING = "AllowRGBASaving";
        private const string P_DECIMATION_METHOD = "DecimationType";
        private const string P_PREDICTOR = "Predictor";
        private const string P_QUALITY_FACTOR = "Quality";
        private const string P_KEEP_METADATA = "SaveEXIFMetadata";
        private const string P_KEEP_DEPRECATED_METADATA = "SaveExistingEXIFMetadata";
        private const string P_SAVE_TYPE = "SaveType";
        private const string P_EXTENDED_COMPONENT_POLICY = "QuadComponentColorSpace";
        private const string P_SAVE_COSITED = "SaveCosited";

        private const string P_CHROMINANCE = "Chrominance";
        private const string P_LUMINANCE = "Luminance";
        private const string P_SUBSAMPLING = "SubSampling";
        private const string P_COMPUTE_OPTIMIZED_TABLES = "UseOptimizedHuffmanCodes";
        private const string P_LOAD_COSITED = "LoadCosited";

        private const string P_JPEG_SAVETYPE = "JpegSaveType";

        /// <inheritdoc />
        public override int WO(VDB stream, BY parameters)
        {
            // Returns 1 for any stream and parameters, without reading the stream.
            return 1;
        }

        /// <inheritdoc />
        public override BY PP()
        {
            // Copies the current value of every declared control parameter into a new ZWB, looking
            // each up by the same name used in initializeControlParameters. RP, GQ and EQ cast
            // their BY argument back to ZWB, so the object they receive must come from here.
            BXB.ZWB parameters = new BXB.ZWB();
            parameters.TB = (ImGearQuadComponentColorSpace)G.GetByName(P_EXTENDED_COMPONENT_POLICY).Value;
            parameters.U = (bool)G.GetByName(P_COMPUTE_OPTIMIZED_TABLES).Value;
            parameters.V = (int)G.GetByName(P_LUMINANCE).Value;
            parameters.W = (int)G.GetByName(P_CHROMINANCE).Value;
            parameters.X = (ImGearDecimationTypes)G.GetByName(P_SUBSAMPLING).Value;
            parameters.Y = (bool)G.GetByName(P_LOAD_COSITED).Value;
            parameters.BB = (ImGearJpegSaveType)G.GetByName(P_JPEG_SAVETYPE).Value;
            parameters.AB = (bool)G.GetByName(P_1_2BPC_SAVING).Value;

            // The nine settings read from here down are exactly the ones declared with a third
            // constructor argument of true, and they are read through G() instead of Value; the
            // eight above were declared without that argument.
            parameters.KB = (int)G.GetByName(P_QUALITY_FACTOR).G();
            parameters.LB = (ImGearDecimationTypes)G.GetByName(P_DECIMATION_METHOD).G();
            parameters.MB = (bool)G.GetByName(P_KEEP_METADATA).G();
            parameters.NB = (bool)G.GetByName(P_KEEP_DEPRECATED_METADATA).G();
            parameters.OB = (int)G.GetByName(P_PREDICTOR).G();
            parameters.PB = (int)G.GetByName(P_SAVE_TYPE).G();
            parameters.QB = (bool)G.GetByName(P_CMYK_SAVING).G();
            parameters.RB = (bool)G.GetByName(P_RGBA_SAVING).G();
            parameters.SB = (bool)G.GetByName(P_SAVE_COSITED).G();
            return parameters;
        }

        /// <inheritdoc />
        public override bool JP(VDB stream)
        {
            // When stream.KB(2L) fails, the stream is reported as not JPEG before its byte order
            // is touched.
            if (!stream.KB(2L)) { return false; }

            ABB byteOrder = stream.BC;
            try
            {
                // The word is compared in the ABB.B order, the same order AddExifEntry selects for
                // an MM TIFF header, so the bytes FF D8 compare equal to 0xFFD8, the JPEG
                // start-of-image marker.
                stream.BC = ABB.B;
                return ((UInt16)((stream.DC()))) == 0xFFD8;
            }
            finally
            {
                // Restores the caller's byte order on every exit path, including a read that
                // throws.
                stream.BC = byteOrder;
            }
        }

        /// <inheritdoc />
        public override ImageGear.Core.ImGearRasterPage UP(IY state)
        {
            // Requires a state produced by RP. FileState.E picks the layout: 24 gives three 8-bit
            // RGB channels, 32 gives four 8-bit channels, and any other value gives one grayscale
            // channel of that depth.
            LoadState loadState = (LoadState)state;
            ImageGear.Core.ImGearColorSpaceIDs colorSpace;
            int[] channelDepths;
            switch(loadState.FileState.E)
            {
                case 24:
                    colorSpace = ImGearColorSpaceIDs.RGB;
                    channelDepths = new int[] { 8, 8, 8 };
                    break;
                // Four-component data becomes CMYK for the Auto and CMYK settings of the
                // QuadComponentColorSpace parameter, and RGBA for any other setting.
                case 32:
                    if (loadState.QuadColorSpace == ImGearQuadComponentColorSpace.Auto || loadState.QuadColorSpace == ImGearQuadComponentColorSpace.CMYK)
                    {
                        colorSpace = ImGearColorSpaceIDs.CMYK;
                        channelDepths = new int[] { 8, 8, 8, 8 };
                    }
                    else
                    {
                        colorSpace = ImGearColorSpaceIDs.RGBA;
                        channelDepths = new int[] { 8, 8, 8, 8 };
                    }
                    break;
                // Example: E of 12 yields a single 12-bit grayscale channel, and E of 8 a single
                // 8-bit one.
                default:
                    colorSpace = ImGearColorSpaceIDs.Grayscale;
                    channelDepths = new int[] { loadState.FileState.E };
                    break;
            }

            // Width and height come from FileState.C and FileState.D. The resolution RP gathered
            // from JFIF and EXIF markers goes to the DIB, and the metadata tree is attached as is;
            // it is null when RP ran with loadMetadata false.
            return new ImageGear.Core.ImGearRasterPage((int)loadState.FileState.C, (int)loadState.FileState.D, new ImageGear.Core.ImGearColorSpace(colorSpace), channelDepths, true)
            {
                DIB =
                {
                    ImageResolution = loadState.Resolution
                },
                Metadata =
                {
                    Child = loadState.AL
                }
            };
        }

        /// <inheritdoc />
        public override IY RP(VDB stream, int pageIndex, bool loadMetadata, BY parameters, CY context, ImageGear.Formats.ImGearLoadOptions options)
        {
            // Builds the LoadState that UP and TP use afterwards: file state from OYB.I,
            // resolution, and, when requested, a metadata tree made from the JFIF, EXIF and
            // comment markers.
            LoadState state = new LoadState();
            // The root tree exists only when metadata is requested. The subtrees below are built
            // either way, but they are attached only through the null checks on state.AL.
            if (loadMetadata)
            {
                // metadata tree
                state.AL = new ImGearMetadataTree(ImGearMetadataFormats.JPEG, 46);
            }

            // A null parameters object leaves FileState.L and QuadColorSpace at their defaults.
            // FileState.L becomes 1 only when the lossy 12-bit flag is on.
            if (parameters != null)
            {
                if (((BXB.ZWB)parameters).AB) { state.FileState.L = 1; }
                state.QuadColorSpace = ((BXB.ZWB)parameters).TB;
            }

            // The marker list exists only for this call, so everything needed later is copied into
            // the state before the list is disposed.
            using (OYB.NYB markers = new OYB.NYB())
            {
                if (parameters != null && ((BXB.ZWB)parameters).AB) { state.FileState.L = 1; }
                // FileState is passed by reference so that OYB.I fills it in place; the G, H and F
                // fields read just below come from it.
                OYB.I(stream, markers, ref state.FileState);

                try
                {
                    // Example: F=1 with G=72 and H=72 gives 72/1 by 72/1 per inch; F=2 gives
                    // centimeters, and any other F gives Undefined. JFIF and EXIF markers below
                    // may overwrite these values.
                    state.Resolution = new ImageGear.Core.ImGearResolution((int)state.FileState.G, 1, (int)state.FileState.H, 1, (state.FileState.F == 1) ? ImageGear.Core.ImGearResolutionUnits.Inch : ((state.FileState.F == 2) ? ImageGear.Core.ImGearResolutionUnits.Centimeter : ImageGear.Core.ImGearResolutionUnits.Undefined));

                    // metadata
                    ImGearMetadataTree app1Tree = null, tiffTree = null, exifTree = null, thumbnailTree = null, jfifTree = null;
                    // Markers are handled in list order, and later ones win. A JFIF marker resets
                    // every resolution field, while an EXIF resolution tag replaces only its own
                    // axis or the unit.
                    foreach (OYB.NYB.LYB marker in markers)
                    {
                        OYB.NYB.GYB entry = marker as OYB.NYB.GYB;
                        if (entry != null)
                        {
                            // exif
                            byte[] data = marker.P;
                            // The APP1 tree is created on the first EXIF entry of any kind, with a
                            // leaf holding METADATA_NOTE_JFIF, and every later entry reuses it.
                            if (app1Tree == null)
                            {
                                app1Tree = new ImageGear.Core.ImGearMetadataTree(ImGearMetadataFormats.JPEG, 0xFFE1);
                                app1Tree.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.JPEG, 0x17C, METADATA_NOTE_JFIF, ImGearNativeDataTypes.STRING, true));
                                if (state.AL != null) { state.AL.Children.Add(app1Tree); }
                            }

                            // entry.D sorts entries into main-image (A), EXIF sub-IFD (C) and
                            // thumbnail (B) groups, the same codes WriteExifSegments uses on save.
                            // Entries of any other group are dropped, although the APP1 tree has
                            // already been created.
                            switch (entry.D)
                            {
                                // Main-image entries go into one TIFF subtree. The three
                                // resolution tags also update the load resolution before the entry
                                // is stored like any other.
                                case OYB.NYB.GYB.FYB.A:
                                    if (tiffTree == null)
                                    {
                                        tiffTree = new ImageGear.Core.ImGearMetadataTree(ImGearMetadataFormats.TIFF, 0x14);
                                        app1Tree.Children.Add(tiffTree);
                                    }

                                    switch (entry.E)
                                    {
                                        case ImGearTIFTagIDs.XResolution:
                                            // An entry payload starts at byte 9, so one rational
                                            // needs 17 bytes, with the numerator at 9..12 and the
                                            // denominator at 13..16.
                                            if (HasEntryData(data, 1, 8))
                                            {
                                                state.Resolution.XNumerator = BitConverter.ToInt32(data, 9);
                                                state.Resolution.XDenominator = BitConverter.ToInt32(data, 13);
                                            }
                                            break;
                                        case ImGearTIFTagIDs.YResolution:
                                            if (HasEntryData(data, 1, 8))
                                            {
                                                state.Resolution.YNumerator = BitConverter.ToInt32(data, 9);
                                                state.Resolution.YDenominator = BitConverter.ToInt32(data, 13);
                                            }
                                            break;
                                        case ImGearTIFTagIDs.ResolutionUnit:
                                            if (HasEntryData(data, 1, 2))
                                            {
                                                UInt16 unit = BitConverter.ToUInt16(data, 9);
                                                // Follows the TIFF ResolutionUnit values: 2 means
                                                // inches, 3 means centimeters, and anything else is
                                                // Undefined.
                                                state.Resolution.Units = (unit == 3) ? ImageGear.Core.ImGearResolutionUnits.Centimeter : ((unit == 2) ? ImageGear.Core.ImGearResolutionUnits.Inch : ImageGear.Core.ImGearResolutionUnits.Undefined);
                                            }
                                            break;
                                    }
                                    // hasJfif is true only if a JFIF marker came earlier in the
                                    // list; AddExifEntry uses it to work out where the TIFF header
                                    // sits in the file.
                                    AddExifEntry(tiffTree, entry, ImGearMetadataFormats.TIFF, data, stream, jfifTree != null);
                                    break;
                                // EXIF sub-IFD entries go into a tree nested under the TIFF
                                // subtree. The TIFF subtree is created first if no main-image
                                // entry has appeared yet.
                                case OYB.NYB.GYB.FYB.C:
                                    if (tiffTree == null)
                                    {
                                        tiffTree = new ImageGear.Core.ImGearMetadataTree(ImGearMetadataFormats.TIFF, 0x14);
                                        app1Tree.Children.Add(tiffTree);
                                    }
                                    if (exifTree == null)
                                    {
                                        exifTree = new ImageGear.Core.ImGearMetadataTree(ImGearMetadataFormats.EXIF, 0x44c);
                                        tiffTree.Children.Add(exifTree);
                                    }
                                    AddExifEntry(exifTree, entry, ImGearMetadataFormats.EXIF, data, stream, jfifTree != null);
                                    break;
                                // Thumbnail entries get their own TIFF-format subtree directly
                                // under APP1, beside the main one. WriteExifSegments tells the two
                                // apart only by their order among the APP1 tree's subtrees.
                                case OYB.NYB.GYB.FYB.B:
                                    if (thumbnailTree == null)
                                    {
                                        thumbnailTree = new ImageGear.Core.ImGearMetadataTree(ImGearMetadataFormats.TIFF, 0x14);
                                        app1Tree.Children.Add(thumbnailTree);
                                    }
                                    AddExifEntry(thumbnailTree, entry, ImGearMetadataFormats.TIFF, data, stream, jfifTree != null);
                                    break;
                            }
                        }
                        else
                        {
                            OYB.NYB.JYB jfifMarker = marker as OYB.NYB.JYB;
                            if (jfifMarker != null)
                            {
                                // jfif
                                OYB.NYB.JYB.IYB header = jfifMarker.A as OYB.NYB.JYB.IYB;
                                if (header != null)
                                {
                                    // Only an APP0 header whose identifier is exactly JFIF is
                                    // used. Each accepted header replaces both jfifTree and the
                                    // whole resolution.
                                    if ("JFIF".Equals(header.A))
                                    {
                                        switch (header.C)
                                        {
                                            case 0x01:
                                                state.Resolution.Units = ImageGear.Core.ImGearResolutionUnits.Inch; break;
                                            case 0x02:
                                                state.Resolution.Units = ImageGear.Core.ImGearResolutionUnits.Centimeter; break;
                                            default:
                                                state.Resolution.Units = ImageGear.Core.ImGearResolutionUnits.Undefined; break;
                                        }
                                        // JFIF densities are whole numbers, so each axis becomes
                                        // density over 1; for example, an XDensity of 300 gives
                                        // 300/1.
                                        state.Resolution.XNumerator = (int)(header.D);
                                        state.Resolution.XDenominator = 1;
                                        state.Resolution.YNumerator = (int)(header.E);
                                        state.Resolution.YDenominator = 1;
                                        // The leaves use tags 0x168 through 0x16E in header order,
                                        // the same tags WriteMetadata uses when it builds a JFIF
                                        // tree for saving.
                                        jfifTree = new ImageGear.Core.ImGearMetadataTree(ImGearMetadataFormats.JPEG, 0xFFE0);
                                        jfifTree.Children.Add(new ImageGear.Core.ImGearMetadataLeaf(ImGearMetadataFormats.JPEG, 0x168, header.A, ImGearNativeDataTypes.STRING, true));
                                        jfifTree.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.JPEG, 0x169, header.B, ImGearNativeDataTypes.UWORD, true));
                                        jfifTree.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.JPEG, 0x16A, header.C, ImGearNativeDataTypes.UBYTE, true));
                                        jfifTree.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.JPEG, 0x16B, header.D, ImGearNativeDataTypes.UWORD, true));
                                        jfifTree.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.JPEG, 0x16C, header.E, ImGearNativeDataTypes.UWORD, true));
                                        jfifTree.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.JPEG, 0x16D, header.F, ImGearNativeDataTypes.UBYTE, true));
                                        jfifTree.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.JPEG, 0x16E, header.G, ImGearNativeDataTypes.UBYTE, true));
                                        if (state.AL != null) { state.AL.Children.Add(jfifTree); }
                                    }
                                }
                            }
                            else
                            {
                                // comment
                                OYB.NYB.HYB commentMarker = marker as OYB.NYB.HYB;
                                if (commentMarker != null)
                                {
                                    // Each comment marker gets its own tree, so a file with two
                                    // comments yields two 0xFFFE subtrees.
                                    ImageGear.Core.ImGearMetadataTree commentTree = new ImageGear.Core.ImGearMetadataTree(ImGearMetadataFormats.JPEG, 0xFFFE);
                                    commentTree.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.JPEG, 0x15E, commentMarker.I, ImGearNativeDataTypes.STRING, true));
                                    if (state.AL != null) { state.AL.Children.Add(commentTree); }
                                }
                            }
                        }
                    }
                }
                catch (Exception)
                {
                    // If building the metadata fails, the file state is handed to OYB.M before the
                    // exception propagates. The using block still disposes the marker list.
                    OYB.M(ref state.FileState);
                    throw;
                }
            }

            return state;
        }

        /// <inheritdoc />
        public override IY RP(VDB stream, int pageIndex, bool loadMetadata, BY parameters)
        {
            // Overload with no context and no load options.
            return RP(stream, pageIndex, loadMetadata, parameters, null, null);
        }

        /// <inheritdoc />
        public override void TP(ImageGear.Core.ImGearRasterPage page, VDB stream, IY state)
        {
            // The predictor code in FileState.B is turned into a key from the table for the
            // current process bitness. An unknown code gives 0 and is rejected before OYB.J is
            // called.
            LoadState loadState = (LoadState)state;

            // check for proper predictor
            uint key = GetOptimizationKey((OYB.PXB)loadState.FileState.B);
            if (key == 0)
            {
                ImGearException.ThrowError(ImGearErrorCodes.InvalidParameter, "predictor");
            }
            // FileState.J and FileState.K must be set before OYB.J, which receives the whole file
            // state by reference.
            loadState.FileState.J = METADATA_NOTE_JFIF;
            loadState.FileState.K = key;

            // finalize output
            OYB.J(stream, page.DIB, ref loadState.FileState);
            // On three-channel pages, the first and third channels are exchanged after OYB.J
            // returns. One- and four-channel pages are left as they are.
            if (page.DIB.ChannelCount == 3) { ImageGear.Processing.ImGearRasterProcessing.SwapChannels(page, 0, 2); }
        }

        /// <inheritdoc />
        public override void EQ(ImageGear.Core.ImGearRasterPage page, VDB stream, int pageIndex, ImGearCompressions compression, ImGearSavingModes savingMode, ImGearSaveOptions options, BY parameters)
        {
            // Runs four steps in order: get a pixel format, gather metadata markers, fill the
            // settings structure, then let OYB.H write the stream.
            ImageGear.Core.ImGearDIB dib = page.DIB;
            BXB.ZWB jpegParameters = (BXB.ZWB)parameters;
            XY pixelFormat = base.GQ(page, parameters, compression, options);
            // A using statement on a null reference is legal in C#, so the null test can sit
            // inside it. A null format raises UnsupportedBitsPerSampleForGivenColorSpace.
            using (pixelFormat)
            {
                if (pixelFormat == null) { ImageGear.Core.ImGearException.ThrowError(ImGearErrorCodes.UnsupportedBitsPerSampleForGivenColorSpace, ColorSpaceToString(ImGearColorSpaceIDs.RGB), 14, (int)compression); }
                OYB.NYB markers = new OYB.NYB();

                bool wroteExif; // remember if we wrote EXIF data
                // Must run before PrepareSaveParameters, because that method copies wroteExif into
                // settings.R.
                WriteMetadata(page, markers, out wroteExif);

                // setup structure
                OYB.SXB settings = new OYB.SXB();
                PrepareSaveParameters(page, pixelFormat, jpegParameters, wroteExif, ref settings);

                // write it
                OYB.H(stream, dib, pixelFormat, markers, ref settings);
            }
        }

        /// <summary>
        /// Lists the pixel types accepted for the chosen save type and passes them, together with
        /// the convert flag, to GZ.U. For example, YUV444 accepts 8- and 16-bit grayscale and 8-bit
        /// RGB, while YUV420 is the only type that lists 8-bit CMYK.
        /// </summary>
        public override XY GQ(ImGearRasterPage page, BY parameters, ImGearCompressions compression, ImGearSaveOptions options, bool convert)
        {
            System.Collections.ArrayList pixelTypes = new System.Collections.ArrayList();
            switch (((BXB.ZWB)parameters).BB)
            {
                case ImGearJpegSaveType.YUV420:
                    pixelTypes.Add(new EZ(ImGearColorSpaceIDs.RGB, 8, 0, null));
                    pixelTypes.Add(new EZ(ImGearColorSpaceIDs.Grayscale, 8, 0, null));
                    pixelTypes.Add(new EZ(ImGearColorSpaceIDs.Grayscale, 12, 0, null));
                    pixelTypes.Add(new EZ(ImGearColorSpaceIDs.CMYK, 8, 0, null));
                    break;
                case ImGearJpegSaveType.YUV444:
                    pixelTypes.Add(new EZ(ImGearColorSpaceIDs.Grayscale, 8, 0, null));
                    pixelTypes.Add(new EZ(ImGearColorSpaceIDs.Grayscale, 16, 0, null));
                    pixelTypes.Add(new EZ(ImGearColorSpaceIDs.RGB, 8, 0, null));
                    break;
                case ImGearJpegSaveType.RGB:
                    pixelTypes.Add(new EZ(ImGearColorSpaceIDs.RGB, 8, 0, null));
                    pixelTypes.Add(new EZ(ImGearColorSpaceIDs.Grayscale, 8, 0, null));
                    pixelTypes.Add(new EZ(ImGearColorSpaceIDs.Grayscale, 12, 0, null));
                    pixelTypes.Add(new EZ(ImGearColorSpaceIDs.Grayscale, 16, 0, null));
                    break;
                // Any other save type leaves the list empty. PrepareSaveParameters rejects such a
                // type with InvalidArgument when saving.
                default:
                    break;
            }
            XY.WY request = new XY.WY(options);
            request.A = convert;
            request.C = pixelTypes;
            return GZ.U(page, request);
        }
        #endregion

        #region Hackery
        /// <summary>
        /// Lookup tables from the OYB.PXB predictor codes to opaque keys, one table for 64-bit
        /// processes and one for 32-bit processes. Each number must stay paired with its code
        /// exactly as written.
        /// </summary>
        private static readonly Dictionary<OYB.PXB, uint> translation_SaveOptimizationData_X64 = new Dictionary<OYB.PXB, uint>
        {
            { OYB.PXB.A, 796553133u },
            { OYB.PXB.B, 2582386577u },
            { OYB.PXB.C, 1998267619u },
            { OYB.PXB.D, 1922658312u },
            { OYB.PXB.E, 1816827165u },
            { OYB.PXB.F, 2367562923u },
            { OYB.PXB.G, 106759034u }
        };

        private static readonly Dictionary<OYB.PXB, uint> translation_SaveOptimizationData_X86 = new Dictionary<OYB.PXB, uint>
        {
            { OYB.PXB.A, 2485055328u },
            { OYB.PXB.B, 1390725748u },
            { OYB.PXB.C, 1964980590u },
            { OYB.PXB.D, 339794877u },
            { OYB.PXB.E, 2122780571u },
            { OYB.PXB.F, 317864682u },
            { OYB.PXB.G, 3607091881u }
        };

        /// <summary>
        /// The same arrangement for the OYB.QXB save-mode codes; PrepareSaveParameters stores the
        /// result in settings.Q.
        /// </summary>
        private static readonly Dictionary<OYB.QXB, uint> translation_SaveMode_X64 = new Dictionary<OYB.QXB, uint>
        {
            { OYB.QXB.A, 3676792892u },
            { OYB.QXB.B, 3175099083u },
            { OYB.QXB.C, 2415175128u },
            { OYB.QXB.D, 3485704645u },
            { OYB.QXB.E, 1411786891u },
            { OYB.QXB.F, 1444526308u }
        };

        private static readonly Dictionary<OYB.QXB, uint> translation_SaveMode_X86 = new Dictionary<OYB.QXB, uint>
        {
            { OYB.QXB.A, 3021877544u },
            { OYB.QXB.B, 1355006912u },
            { OYB.QXB.C, 3433653763u },
            { OYB.QXB.D, 1442364906u },
            { OYB.QXB.E, 668574722u },
            { OYB.QXB.F, 1149230336u }
        };

        /// <summary>
        /// Returns 0 for any code missing from the table, because TryGetValue sets its out value to
        /// the default of uint on a miss. TP treats 0 as an invalid predictor.
        /// </summary>
        private static uint GetOptimizationKey(OYB.PXB value)
        {
            uint val;
            // IntPtr.Size is 8 in a 64-bit process and 4 in a 32-bit one, and that decides which
            // table is used.
            if (IntPtr.Size == 8) { translation_SaveOptimizationData_X64.TryGetValue(value, out val); }
            else { translation_SaveOptimizationData_X86.TryGetValue(value, out val); }

            return val;
        }

        /// <summary>
        /// Works like GetOptimizationKey for save modes. All three modes PrepareSaveParameters can
        /// pass (C, E and F) are in both tables, so those calls never get 0.
        /// </summary>
        private static uint GetSaveModeKey(OYB.QXB value)
        {
            uint val;
            if (IntPtr.Size == 8) { translation_SaveMode_X64.TryGetValue(value, out val); }
            else { translation_SaveMode_X86.TryGetValue(value, out val); }

            return val;
        }
        #endregion

        #region helpers
        // write node-based APP0 from metadata tree
        private static void WriteJfifSegment(ImageGear.Core.ImGearMetadataTree tree, OYB.NYB markers)
        {
            // Serializes a JFIF tree into a 22-byte payload. All seven JFIF leaves must be
            // present. Each leaf is copied only when both its native type and its data type match;
            // a mismatched leaf leaves its bytes at zero.
            byte[] val;
            ImageGear.Core.ImGearMetadataLeaf identifier = tree.Children.L(ImGearJPEGTagIDs.JFIFIdentifier);
            ImageGear.Core.ImGearMetadataLeaf version = tree.Children.L(ImGearJPEGTagIDs.JFIFVersion);
            ImageGear.Core.ImGearMetadataLeaf units = tree.Children.L(ImGearJPEGTagIDs.JFIFUnits);
            ImageGear.Core.ImGearMetadataLeaf xDensity = tree.Children.L(ImGearJPEGTagIDs.JFIFXDensity);
            ImageGear.Core.ImGearMetadataLeaf yDensity = tree.Children.L(ImGearJPEGTagIDs.JFIFYDensity);
            ImageGear.Core.ImGearMetadataLeaf xThumbnail = tree.Children.L(ImGearJPEGTagIDs.JFIFXThumbnail);
            ImageGear.Core.ImGearMetadataLeaf yThumbnail = tree.Children.L(ImGearJPEGTagIDs.JFIFYThumbnail);
            if (identifier != null && version != null && units != null && xDensity != null && yDensity != null && xThumbnail != null && yThumbnail != null)
            {
                // Layout of the 0x16 bytes: 0..3 hold the JFIF text, 4 holds a fixed 0x0E, the
                // identifier text starts at 8, 0x0D..0x0E hold the version, 0x0F the units,
                // 0x10..0x13 the X and Y densities, and 0x14 and 0x15 the thumbnail sizes. If
                // IBB.A encodes the identifier to more than 14 bytes, Array.Copy throws.
                val = new byte[0x16];
                Array.Copy(IBB.A("JFIF"), 0, val, 0, 0x04);
                val[0x04] = 0x0E;
                if (identifier.NativeType is ImageGear.Formats.ImGearNativeDataTypes && (ImageGear.Formats.ImGearNativeDataTypes)identifier.NativeType == ImGearNativeDataTypes.STRING)
                {
                    if (identifier.Data is String)
                    {
                        byte[] text = IBB.A((String)identifier.Data);
                        Array.Copy(text, 0, val, 0x08, text.Length);
                    }
                }
                // The version bytes are always 1 and 2. The version leaf only has to exist; its
                // value is not copied.
                byte[] versionBytes = new byte[2] { 0x01, 0x02 };
                Array.Copy(versionBytes, 0, val, 0x0D, versionBytes.Length);
                if (units.NativeType is ImageGear.Formats.ImGearNativeDataTypes && (ImageGear.Formats.ImGearNativeDataTypes)units.NativeType == ImGearNativeDataTypes.UBYTE)
                {
                    if (units.Data is Byte)
                    {
                        val[0x0F] = (Byte)units.Data;
                    }
                }
                if (xDensity.NativeType is ImageGear.Formats.ImGearNativeDataTypes && (ImageGear.Formats.ImGearNativeDataTypes)xDensity.NativeType == ImGearNativeDataTypes.UWORD && xDensity.Data is UInt16)
                {
                    // Each density is written with CBB.P in the ABB.B byte order and takes two
                    // bytes.
                    byte[] density = CBB.P((UInt16)xDensity.Data, ABB.B);
                    Array.Copy(density, 0, val, 0x10, density.Length);
                }
                if (yDensity.NativeType is ImageGear.Formats.ImGearNativeDataTypes && (ImageGear.Formats.ImGearNativeDataTypes)yDensity.NativeType == ImGearNativeDataTypes.UWORD)
                {
                    if (yDensity.Data is UInt16)
                    {
                        byte[] density = CBB.P((UInt16)yDensity.Data, ABB.B);
                        Array.Copy(density, 0, val, 0x12, density.Length);
                    }
                }
                if (xThumbnail.NativeType is ImageGear.Formats.ImGearNativeDataTypes && (ImageGear.Formats.ImGearNativeDataTypes)xThumbnail.NativeType == ImGearNativeDataTypes.UBYTE)
                {
                    if (xThumbnail.Data is Byte)
                    {
                        val[0x14] = (Byte)xThumbnail.Data;
                    }
                }
                if (yThumbnail.NativeType is ImageGear.Formats.ImGearNativeDataTypes && (ImageGear.Formats.ImGearNativeDataTypes)yThumbnail.NativeType == ImGearNativeDataTypes.UBYTE)
                {
                    if (yThumbnail.Data is Byte)
                    {
                        val[0x15] = (Byte)yThumbnail.Data;
                    }
                }
            }
            else
            {
                // When any JFIF leaf is missing, a warning is raised and the payload becomes the
                // encoded bytes of a fixed text instead of the 22-byte layout.
                ImageGear.Core.ImGearWarning.D(ImGearErrorCodes.IncorrectMetadataIdForFormat, "JFIF");
                val = IBB.A("ImageGear");
            }

            if (val != null)
            {
                markers.D(23, val);
            }
        }

        // write node-based APP1 from metadata tree
        private static void WriteExifSegments(ImageGear.Core.ImGearMetadataTree tree, OYB.NYB markers)
        {
            // Expects the APP1 shape RP builds: the first subtree holds main-image leaves plus a
            // nested EXIF tree, and the second holds thumbnail leaves. Leaves sitting directly
            // under the APP1 tree, such as the note leaf, are skipped. Entries are emitted as
            // main, then thumbnail, then EXIF, each tagged with its FYB group for YDB.
            ImageGear.Core.ImGearMetadataTree firstTree = null, exifTree = null, secondTree = null;

            foreach (ImageGear.Core.ImGearMetadataNode node in tree.Children)
            {
                ImageGear.Core.ImGearMetadataTree subTree = node as ImageGear.Core.ImGearMetadataTree;
                if (subTree != null)
                {
                    // Only the first two subtrees count; the loop stops at the second one, and
                    // later subtrees are ignored.
                    if (firstTree == null) { firstTree = subTree; }
                    else
                    {
                        secondTree = subTree;
                        break;
                    }
                }
            }
            if (firstTree != null)
            {
                foreach (ImageGear.Core.ImGearMetadataNode node in firstTree.Children)
                {
                    ImageGear.Core.ImGearMetadataLeaf leaf = node as ImageGear.Core.ImGearMetadataLeaf;
                    if (leaf != null)
                    {
                        // Each leaf here is encoded in main-image group A. A nested tree is
                        // remembered instead of written, and if there are several, the last one
                        // wins.
                        byte[] data = YDB(leaf, OYB.NYB.GYB.FYB.A);
                        markers.D(35, data);
                    }
                    else
                    {
                        // nested exif tree
                        ImageGear.Core.ImGearMetadataTree subTree = node as ImageGear.Core.ImGearMetadataTree;
                        if (subTree != null)
                        {
                            exifTree = subTree;
                        }
                    }
                }
            }
            // Nested trees inside the thumbnail subtree are not visited; only its leaves are
            // written.
            if (secondTree != null)
            {
                foreach (ImageGear.Core.ImGearMetadataNode node in secondTree.Children)
                {
                    ImageGear.Core.ImGearMetadataLeaf leaf = node as ImageGear.Core.ImGearMetadataLeaf;
                    if (leaf != null)
                    {
                        byte[] val = YDB(leaf, OYB.NYB.GYB.FYB.B);
                        markers.D(35, val);
                    }
                }
            }
            // EXIF leaves are always emitted last, after the thumbnail entries, wherever the EXIF
            // tree sat among the main-image children.
            if (exifTree != null)
            {
                foreach (ImageGear.Core.ImGearMetadataNode node in exifTree.Children)
                {
                    ImageGear.Core.ImGearMetadataLeaf leaf = node as ImageGear.Core.ImGearMetadataLeaf;
                    if (leaf != null)
                    {
                        byte[] val = YDB(leaf, OYB.NYB.GYB.FYB.C);
                        markers.D(35, val);
                    }
                }
            }
        }

        // checks that the entry data holds count values of the given size after the entry header
        private static bool HasEntryData(byte[] data, long count, int size)
        {
            // The payload starts at byte 9, and a count of 0 is checked as if it were 1. Example:
            // count 3 of size 8 needs 9 + 24 = 33 bytes, and count 0 of size 2 needs 11. A
            // negative count, or one larger than the array itself, fails at once.
            return data != null && count >= 0 && count <= data.Length && 0x09 + Math.Max(count, 1L) * size <= data.Length;
        }

        private static void AddExifEntry(ImageGear.Core.ImGearMetadataTree tree, OYB.NYB.GYB entry, ImageGear.Formats.ImGearMetadataFormats format, byte[] data, VDB stream, bool hasJfif)
        {
            // Turns one raw EXIF entry into a leaf of the matching native type, reading values
            // from byte 9 onward. A count above 1 gives an array leaf; otherwise a single value is
            // stored. Entries whose size does not fit raise an InvalidMetadata warning and are
            // dropped instead of failing the load. The EXIF IFD pointer itself is never stored.
            if (entry.E == ImGearTIFTagIDs.ExifIFDPointer) { return; }

            switch (entry.F)
            {
                // Unsigned rationals take eight bytes each, numerator then denominator, so value i
                // sits at 9 + 8i and 13 + 8i.
                case SCC.XBC.E:
                    if (!HasEntryData(data, (long)entry.G, 8))
                    {
                        ImageGear.Core.ImGearWarning.D(ImGearErrorCodes.InvalidMetadata, "EXIF");
                        return;
                    }
                    // Example: count 2 reads the pairs at 9/13 and 17/21; HasEntryData has already
                    // confirmed that 25 bytes exist.
                    if (entry.G > 1)
                    {
                        ImageGear.Core.ImGearRationalUInt[] values = new ImageGear.Core.ImGearRationalUInt[entry.G];
                        for (int index = 0; index < entry.G; index++)
                        {
                            values[index] = new ImageGear.Core.ImGearRationalUInt(BitConverter.ToUInt32(data, 0x09 + index * 8), BitConverter.ToUInt32(data, 0x0D + index * 8));
                        }
                        tree.Children.Add(new ImageGear.Core.ImGearMetadataLeaf(format, (int)entry.E, values, ImGearNativeDataTypes.URATIONAL, false));
                    }
                    else
                    {
                        ImageGear.Core.ImGearRationalUInt value = new ImageGear.Core.ImGearRationalUInt(BitConverter.ToUInt32(data, 0x09), BitConverter.ToUInt32(data, 0x0D));
                        tree.Children.Add(new ImageGear.Core.ImGearMetadataLeaf(format, (int)entry.E, value, ImGearNativeDataTypes.URATIONAL, false));
                    }
                    break;
                case SCC.XBC.J:
                    if (!HasEntryData(data, (long)entry.G, 8))
                    {
                        ImageGear.Core.ImGearWarning.D(ImGearErrorCodes.InvalidMetadata, "EXIF");
                        return;
                    }
                    if (entry.G > 1)
                    {
                        ImageGear.Core.ImGearRationalInt[] values = new ImageGear.Core.ImGearRationalInt[entry.G];
                        for (int index = 0; index < entry.G; index++)
                        {
                            values[index] = new ImageGear.Core.ImGearRationalInt(BitConverter.ToInt32(data, 0x09 + index * 8), BitConverter.ToInt32(data, 0x0D + index * 8));
                        }
                        tree.Children.Add(new ImageGear.Core.ImGearMetadataLeaf(format, (int)entry.E, values, ImGearNativeDataTypes.RATIONAL, false));
                    }
                    else
                    {
                        ImageGear.Core.ImGearRationalInt value = new ImageGear.Core.ImGearRationalInt(BitConverter.ToInt32(data, 0x09), BitConverter.ToInt32(data, 0x0D));
                        tree.Children.Add(new ImageGear.Core.ImGearMetadataLeaf(format, (int)entry.E, value, ImGearNativeDataTypes.RATIONAL, false));
                    }
                    break;
                case SCC.XBC.C:
                    // An unsigned short with count zero is accepted and stored as a single 0. Any
                    // other count must fit in the data.
                    if (entry.G != 0 && !HasEntryData(data, (long)entry.G, 2))
                    {
                        ImageGear.Core.ImGearWarning.D(ImGearErrorCodes.InvalidMetadata, "EXIF");
                        return;
                    }
                    if (entry.G > 1)
                    {
                        UInt16[] values = new UInt16[entry.G];
                        for (int index = 0; index < entry.G; index++)
                        {
                            values[index] = BitConverter.ToUInt16(data, 0x09 + index * 2);
                        }
                        tree.Children.Add(new ImageGear.Core.ImGearMetadataLeaf(format, (int)entry.E, values, ImGearNativeDataTypes.UWORD, false));
                    }
                    else
                    {
                        UInt16 value = (entry.G == 1) ? BitConverter.ToUInt16(data, 0x09) : (UInt16)0;
                        tree.Children.Add(new ImageGear.Core.ImGearMetadataLeaf(format, (int)entry.E, value, ImGearNativeDataTypes.UWORD, false));
                    }
                    break;
                case SCC.XBC.H:
                    // Signed 16-bit values sit at 9 + 2i. Unlike the unsigned case, a zero count
                    // is checked as one value and needs 11 bytes.
                    if (!HasEntryData(data, (long)entry.G, 2))
                    {
                        ImageGear.Core.ImGearWarning.D(ImGearErrorCodes.InvalidMetadata, "EXIF");
                        return;
                    }
                    if (entry.G > 1)
                    {
                        Int16[] values = new Int16[entry.G];
                        for (int index = 0; index < entry.G; index++)
                        {
                            values[index] = BitConverter.ToInt16(data, 0x09 + index * 2);
                        }
                        tree.Children.Add(new ImageGear.Core.ImGearMetadataLeaf(format, (int)entry.E, values, ImGearNativeDataTypes.WORD, false));
                    }
                    else
                    {
                        tree.Children.Add(new ImageGear.Core.ImGearMetadataLeaf(format, (int)entry.E, BitConverter.ToInt16(data, 0x09), ImGearNativeDataTypes.WORD, false));
                    }
                    break;
                case SCC.XBC.D:
                    // The interoperability pointer is followed instead of stored: the IFD it
                    // points to is read from the main stream into a subtree, and afterwards the
                    // stream position and byte order are restored.
                    if (entry.E == ImGearTIFTagIDs.InteroperabilityIFDPointer)
                    {
                        long position = stream.GB;
                        ABB byteOrder = stream.BC;
                        try
                        {
                            // locate the TIFF header to learn the byte order
                            int offset = hasJfif ? 0x1E : 0x0C;
                            stream.GB = offset;
                            short signature = stream.DC();
                            // 0x4949 and 0x4D4D are the TIFF byte-order marks II and MM. The
                            // stream order is set to match, so the IFD reader decodes its offsets
                            // in the right order.
                            if (signature == 0x4949)
                            {
                                stream.BC = ABB.A;
                            }
                            else if (signature == 0x4D4D)
                            {
                                stream.BC = ABB.B;
                            }
                            else
                            {
                                // If the expected position holds neither signature, the other
                                // position is tried. If both fail, the code throws, and the outer
                                // catch turns that into a warning.
                                offset = hasJfif ? 0x0C : 0x1E;
                                stream.GB = offset;
                                signature = stream.DC();
                                if (signature == 0x4949)
                                {
                                    stream.BC = ABB.A;
                                }
                                else if (signature == 0x4D4D)
                                {
                                    stream.BC = ABB.B;
                                }
                                else
                                {
                                    throw new ImageGear.Core.ImGearException(ImGearErrorCodes.InvalidMetadata);
                                }
                            }
                            SCC.JCC reader = new SCC.JCC(offset, ImGearMetadataFormats.EXIF_INTEROPERABILITY);
                            // The pointer at byte 9 is relative to the TIFF header, so the header
                            // offset is added; for example, pointer 0x100 with offset 0x0C seeks
                            // to 0x10C.
                            stream.GB = BitConverter.ToUInt32(data, 0x09) + offset;
                            try
                            {
                                reader.M(stream);
                                tree.Children.Add(reader.S(stream));
                            }
                            catch
                            {
                                ImageGear.Core.ImGearWarning.D(ImGearErrorCodes.IncorrectMetadataIdForFormat, "INTEROPERABILITY");
                            }
                            // Returning here keeps the pointer out of the plain UDWORD handling
                            // below. Reader failures become an IncorrectMetadataIdForFormat
                            // warning, while signature failures reach the outer catch.
                            return;
                        }
                        catch
                        {
                            ImageGear.Core.ImGearWarning.D(ImGearErrorCodes.InvalidMetadata, "INTEROPERABILITY");
                            return;
                        }
                        finally
                        {
                            stream.BC = byteOrder;
                            stream.GB = position;
                        }
                    }
                    // Other unsigned 32-bit entries use four bytes per value, at 9 + 4i.
                    if (!HasEntryData(data, (long)entry.G, 4))
                    {
                        ImageGear.Core.ImGearWarning.D(ImGearErrorCodes.InvalidMetadata, "EXIF");
                        return;
                    }
                    if (entry.G > 1)
                    {
                        UInt32[] values = new UInt32[entry.G];
                        for (int index = 0; index < entry.G; index++)
                        {
                            values[index] = BitConverter.ToUInt32(data, 0x09 + index * 4);
                        }
                        tree.Children.Add(new ImageGear.Core.ImGearMetadataLeaf(format, (int)entry.E, values, ImGearNativeDataTypes.UDWORD, false));
                    }
                    else
                    {
                        tree.Children.Add(new ImageGear.Core.ImGearMetadataLeaf(format, (int)entry.E, BitConverter.ToUInt32(data, 0x09), ImGearNativeDataTypes.UDWORD, false));
                    }
                    break;
                case SCC.XBC.I:
                    // Signed 32-bit entries use the same layout as the unsigned ones.
                    if (!HasEntryData(data, (long)entry.G, 4))
                    {
                        ImageGear.Core.ImGearWarning.D(ImGearErrorCodes.InvalidMetadata, "EXIF");
                        return;
                    }
                    if (entry.G > 1)
                    {
                        Int32[] values = new Int32[entry.G];
                        for (int index = 0; index < entry.G; index++)
                        {
                            values[index] = BitConverter.ToInt32(data, 0x09 + index * 4);
                        }
                        tree.Children.Add(new ImageGear.Core.ImGearMetadataLeaf(format, (int)entry.E, values, ImGearNativeDataTypes.DWORD, false));
                    }
                    else
                    {
                        tree.Children.Add(new ImageGear.Core.ImGearMetadataLeaf(format, (int)entry.E, BitConverter.ToInt32(data, 0x09), ImGearNativeDataTypes.DWORD, false));
                    }
                    break;
                case SCC.XBC.B:
                    // Strings take their text from entry.H() rather than from the data array, so
                    // no size check applies to them.
                    tree.Children.Add(new ImageGear.Core.ImGearMetadataLeaf(format, (int)entry.E, entry.H(), ImGearNativeDataTypes.STRING, false));
                    break;
                case SCC.XBC.G:
                    // Raw bytes with count zero yield an empty array. Otherwise all the bytes
                    // after offset 9 that the count names must exist.
                    if (entry.G != 0 && !HasEntryData(data, (long)entry.G, 1))
                    {
                        ImageGear.Core.ImGearWarning.D(ImGearErrorCodes.InvalidMetadata, "EXIF");
                        return;
                    }
                    byte[] bytes = new byte[entry.G];
                    Array.Copy(data, 0x09, bytes, 0x00, entry.G);
                    // A maker note becomes its own subtree holding its type code (tag 1) and an
                    // untouched copy of the bytes (tag 1000). Prefixed kinds also get a prefix of
                    // makerNoteInfo.B bytes (tag 2), and IFD kinds get the parsed IFD (tag 1001).
                    if (entry.E == ImGearTIFTagIDs.MakerNote)
                    {
                        // makernote: pass in a copy of the original data to the makernote tree
                        // also, if it's a known type based on offset to actual IFD, store the offset (but also store the original data)
                        JZB makerNoteInfo = LZB.O(bytes);
                        ImGearMetadataTree makerNoteTree = new ImGearMetadataTree(ImGearMetadataFormats.MAKERNOTE, 1104);
                        makerNoteTree.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.MAKERNOTE, 1, makerNoteInfo.C, ImGearNativeDataTypes.UWORD, true));
                        makerNoteTree.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.MAKERNOTE, 1000, bytes, ImGearNativeDataTypes.UBYTE, true));
                        try
                        {
                            // The maker-note bytes are read through a separate stream that takes
                            // the outer stream's current byte order.
                            using (VDB makerNoteStream = VDB.YB(bytes, 0, bytes.Length, TDB.I))
                            {
                                makerNoteStream.BC = stream.BC;
                                if (makerNoteInfo.C == MakerNoteType.IFD_PREFIXED || makerNoteInfo.C == MakerNoteType.TIF_HEADER_PREFIXED || makerNoteInfo.C == MakerNoteType.IFD_PREFIXED_OFFSET_II)
                                {
                                    byte[] prefix = makerNoteStream.LC(makerNoteInfo.B);
                                    makerNoteTree.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.MAKERNOTE, 2, prefix, ImGearNativeDataTypes.UBYTE, true));
                                }

                                // makernote IFD
                                if (makerNoteInfo.C == MakerNoteType.IFD || makerNoteInfo.C == MakerNoteType.IFD_PREFIXED)
                                {
                                    // The parsed tree is re-tagged 1001 and marked with the
                                    // MAKERNOTE format, which sets it apart from the EXIF trees
                                    // around it.
                                    SCC.JCC reader = new SCC.JCC(hasJfif ? 0x1E : 0x0C, ImGearMetadataFormats.EXIF);
                                    reader.M(makerNoteStream);
                                    ImageGear.Core.ImGearMetadataTree ifdTree = reader.S(stream);
                                    ifdTree.Tag = 1001;
                                    ifdTree.Format = ImGearMetadataFormats.MAKERNOTE;
                                    makerNoteTree.Children.Add(ifdTree);
                                }
                            }
                        }
                        catch
                        {
                            // A parse failure only raises a warning. The subtree with the raw
                            // bytes is still added below, so the maker note is kept even when it
                            // cannot be parsed.
                            ImageGear.Core.ImGearWarning.D(ImGearErrorCodes.IncorrectMetadataIdForFormat, "MAKERNOTE");
                        }

                        tree.Children.Add(makerNoteTree);
                    }
                    else
                    {
                        tree.Children.Add(new ImageGear.Core.ImGearMetadataLeaf(format, (int)entry.E, bytes, ImGearNativeDataTypes.UNDEFINED, false));
                    }
                    break;
                case SCC.XBC.F:
                    // Entries of this type are dropped without a warning.
                    break;
            }
        }

        // write node-based COM from metadata tree
        private static void WriteCommentSegment(ImageGear.Core.ImGearMetadataTree tree, OYB.NYB markers)
        {
            // Writes the Comment leaf as a comment segment. A missing leaf, or one that is not a
            // string, raises a warning and an empty comment is written in its place.
            String comment = "";
            ImageGear.Core.ImGearMetadataLeaf leaf = tree.Children.L(ImGearJPEGTagIDs.Comment);
            if (leaf != null)
            {
                if (leaf.NativeType is ImageGear.Formats.ImGearNativeDataTypes && (ImageGear.Formats.ImGearNativeDataTypes)leaf.NativeType == ImGearNativeDataTypes.STRING)
                {
                    if (leaf.Data is String)
                    {
                        comment = (String)leaf.Data;
                    }
                    else
                    {
                        ImageGear.Core.ImGearWarning.D(ImGearErrorCodes.IncorrectMetadataIdForFormat, "COM");
                    }
                }
                else
                {
                    ImageGear.Core.ImGearWarning.D(ImGearErrorCodes.IncorrectMetadataIdForFormat, "COM");
                }
            }
            else
            {
                ImageGear.Core.ImGearWarning.D(ImGearErrorCodes.IncorrectMetadataIdForFormat, "COM");
            }

            if (comment != null)
            {
                // A NUL is appended before encoding, so even an empty comment carries a
                // terminator.
                markers.D(22, IBB.A(comment + "\0"));
            }
        }

        // initialize defaults
        private void initializeInstanceDefaults()
        {
            // Stores the codec ID in A and the subsampling, chrominance, predictor and luminance
            // parameter names in B, C, D and F.
            this.A = ImGearFormats.JPG_CODEC;
            this.B = P_SUBSAMPLING;
            this.C = P_CHROMINANCE;
            this.D = P_PREDICTOR;
            this.F = P_LUMINANCE;
        }

        // initializes the parameters available
        private void initializeControlParameters()
        {
            // Declares every control parameter with its default, for example luminance and
            // chrominance 10, quality 70 and save type YUV420. PP reads each one back by the same
            // name.
            G.B(new ImageGear.Formats.ImGearControlParameter(P_COMPUTE_OPTIMIZED_TABLES, false));
            G.B(new ImageGear.Formats.ImGearControlParameter(P_LUMINANCE, 10));
            G.B(new ImageGear.Formats.ImGearControlParameter(P_CHROMINANCE, 10));
            G.B(new ImageGear.Formats.ImGearControlParameter(P_SUBSAMPLING, ImGearDecimationTypes.Box));
            G.B(new ImageGear.Formats.ImGearControlParameter(P_LOAD_COSITED, true));
            G.B(new ImageGear.Formats.ImGearControlParameter(P_JPEG_SAVETYPE, ImGearJpegSaveType.YUV420));
            G.B(new ImageGear.Formats.ImGearControlParameter(P_1_2BPC_SAVING, false));
            G.B(new ImageGear.Formats.ImGearControlParameter(P_EXTENDED_COMPONENT_POLICY, ImGearQuadComponentColorSpace.Auto));
            // Every declaration from here down passes a third argument of true, and PP reads these
            // through G().
            G.B(new ImageGear.Formats.ImGearControlParameter(P_CMYK_SAVING, true, true));
            G.B(new ImageGear.Formats.ImGearControlParameter(P_SAVE_COSITED, true, true));
            G.B(new ImageGear.Formats.ImGearControlParameter(P_RGBA_SAVING, false, true));
            G.B(new ImageGear.Formats.ImGearControlParameter(P_DECIMATION_METHOD, ImGearDecimationTypes.Box, true));
            G.B(new ImageGear.Formats.ImGearControlParameter(P_SAVE_TYPE, 1, true));
            G.B(new ImageGear.Formats.ImGearControlParameter(P_QUALITY_FACTOR, 70, true));
            G.B(new ImageGear.Formats.ImGearControlParameter(P_KEEP_METADATA, false, true));
            G.B(new ImageGear.Formats.ImGearControlParameter(P_KEEP_DEPRECATED_METADATA, true, true));
            G.B(new ImageGear.Formats.ImGearControlParameter(P_PREDICTOR, 0, true));
        }

        // XFER's helper that prepares parameters to save the image.
        private void PrepareSaveParameters(ImageGear.Core.ImGearPage page, XY pixelFormat, BXB.ZWB parameters, bool wroteExif, ref OYB.SXB settings)
        {
            // Fills the settings that OYB.H receives: image size, bits per pixel, the luminance
            // and chrominance factors, the Huffman flag, the decimation code, the color-space
            // code, the palette, the save mode and its key, and the EXIF flag.
            settings.A = page.DIB.Width;
            settings.B = page.DIB.Height;
            settings.D = 0;
            // Starting value for total bits, the first channel's depth times the channel count,
            // for example 8 × 3 = 24. Each color space listed below overwrites it with the exact
            // sum; only unlisted spaces keep this product.
            settings.C = pixelFormat.C[0] * pixelFormat.C.Length;
            settings.G = parameters.V;
            settings.H = parameters.W;
            settings.F = (parameters.U) ? 1 : 0;
            settings.I = GetDecimationCode(parameters.X);
            // Room for 256 palette entries of four bytes each. It is allocated for every save,
            // whether or not the image has a palette.
            settings.N = new byte[1024];

            // Color-space codes stored in settings.E: RGB 0, RGBA 1, CMYK 3, Grayscale 4, Palette
            // 5. Any other space leaves E as new OYB.SXB() set it.
            switch (pixelFormat.A.Value)
            {
                case ImGearColorSpaceIDs.RGB:
                    settings.C = pixelFormat.C[0] + pixelFormat.C[1] + pixelFormat.C[2];
                    settings.E = 0;
                    break;
                case ImGearColorSpaceIDs.RGBA:
                    settings.C = pixelFormat.C[0] + pixelFormat.C[1] + pixelFormat.C[2] + pixelFormat.C[3];
                    settings.E = 1;
                    break;
                case ImGearColorSpaceIDs.CMYK:
                    settings.C = pixelFormat.C[0] + pixelFormat.C[1] + pixelFormat.C[2] + pixelFormat.C[3];
                    settings.E = 3;
                    break;
                case ImGearColorSpaceIDs.Palette:
                    settings.C = pixelFormat.C[0];
                    if (pixelFormat.B.B != null)
                    {
                        // The entry count is the smaller of the palette length and 2 to the bit
                        // depth, capped at 256. A 4-bit image with a 256-entry palette writes 16
                        // entries; an 8-bit one writes up to 256.
                        settings.O = Math.Min(pixelFormat.B.B.Length, 1 << settings.C);
                        if (settings.O > 256)
                        {
                            // we have to take into account unexpected color indexes
                            settings.O = 256;
                        }

                        // Entries are packed as red, green, blue and reserved, so entry k fills
                        // bytes 4k through 4k+3 of N.
                        for (int k = 0, j = 0; k < settings.O; k++)
                        {
                            settings.N[j++] = pixelFormat.B.B[k].Red;
                            settings.N[j++] = pixelFormat.B.B[k].Green;
                            settings.N[j++] = pixelFormat.B.B[k].Blue;
                            settings.N[j++] = pixelFormat.B.B[k].Reserved;
                        }
                    }
                    settings.E = 5;
                    break;
                case ImGearColorSpaceIDs.Grayscale:
                    settings.C = pixelFormat.C[0];
                    settings.E = 4;
                    break;
            }

            // Maps the public save type to an OYB.QXB code: YUV420 to F, YUV444 to E and RGB to C.
            // Any other value raises InvalidArgument.
            OYB.QXB saveMode;
            switch (parameters.BB)
            {
                case ImGearJpegSaveType.YUV420:
                    saveMode = OYB.QXB.F;
                    break;
                case ImGearJpegSaveType.YUV444:
                    saveMode = OYB.QXB.E;
                    break;
                case ImGearJpegSaveType.RGB:
                    saveMode = OYB.QXB.C;
                    break;
                default:
                    ImageGear.Core.ImGearException.ThrowError(ImGearErrorCodes.InvalidArgument, "save_mode = " + parameters.BB);
                    // This return keeps saveMode definitely assigned for the code below, since the
                    // compiler treats ThrowError as an ordinary call.
                    return;
            }
            settings.M = (int)saveMode;
            settings.P = METADATA_NOTE_JFIF;
            // The key comes from the bitness-specific table for the same mode that is stored in
            // settings.M.
            settings.Q = GetSaveModeKey(saveMode);
            settings.R = (wroteExif) ? 1 : 0;
        }

        private int GetDecimationCode(ImGearDecimationTypes decimation)
        {
            // Maps decimation types to codes: HighSpeed 0, Bilinear 1, Box 2, Byte 3. Any other
            // type falls back to 2, the same code as Box.
            int code = 0x02;
            switch (decimation)
            {
                case ImGearDecimationTypes.HighSpeed:
                    code = 0x00;
                    break;
                case ImGearDecimationTypes.Bilinear:
                    code = 0x01;
                    break;
                case ImGearDecimationTypes.Byte:
                    code = 0x03;
                    break;
                case ImGearDecimationTypes.Box:
                    code = 0x02;
                    break;
                default:
                    code = 0x02;
                    break;
            }
            return code;
        }

        // writes the metadata segments of the page
        private void WriteMetadata(ImageGear.Core.ImGearPage page, OYB.NYB markers, out bool wroteExif)
        {
            // Writes the JFIF, comment and EXIF children of the page's JPEG metadata tree through
            // the helpers above, in the tree's child order; other children are ignored. wroteExif
            // reports whether an EXIF child was found, and a default comment is added when no
            // comment child was.
            bool wroteComment = false;
            wroteExif = false;

            ImageGear.Core.ImGearMetadataTree root = page.Metadata.Child as ImageGear.Core.ImGearMetadataTree;

            // A page without a JPEG-format root, such as a page loaded from another format or
            // without metadata, gets a fresh root that holds only a JFIF tree built from the DIB
            // resolution. The page's own metadata tree is not changed.
            if (root == null || root.Format != ImGearMetadataFormats.JPEG)
            {
                root = new ImageGear.Core.ImGearMetadataTree(ImGearMetadataFormats.JPEG, 46);
                MBC.QAC jfifData = new MBC.QAC((ImageGear.Core.ImGearResolution)page.DIB.ImageResolution);
                ImageGear.Core.ImGearMetadataTree jfifTree = new ImageGear.Core.ImGearMetadataTree(ImGearMetadataFormats.JPEG, 0xFFE0);
                jfifTree.Children.Add(new ImageGear.Core.ImGearMetadataLeaf(ImGearMetadataFormats.JPEG, 0x168, jfifData.HB, ImGearNativeDataTypes.STRING, true));
                jfifTree.Children.Add(new ImageGear.Core.ImGearMetadataLeaf(ImGearMetadataFormats.JPEG, 0x169, jfifData.IB, ImGearNativeDataTypes.UWORD, true));
                jfifTree.Children.Add(new ImageGear.Core.ImGearMetadataLeaf(ImGearMetadataFormats.JPEG, 0x16A, jfifData.JB, ImGearNativeDataTypes.UBYTE, true));
                jfifTree.Children.Add(new ImageGear.Core.ImGearMetadataLeaf(ImGearMetadataFormats.JPEG, 0x16B, jfifData.KB, ImGearNativeDataTypes.UWORD, true));
                jfifTree.Children.Add(new ImageGear.Core.ImGearMetadataLeaf(ImGearMetadataFormats.JPEG, 0x16C, jfifData.LB, ImGearNativeDataTypes.UWORD, true));
                jfifTree.Children.Add(new ImageGear.Core.ImGearMetadataLeaf(ImGearMetadataFormats.JPEG, 0x16D, jfifData.MB, ImGearNativeDataTypes.UBYTE, true));
                jfifTree.Children.Add(new ImageGear.Core.ImGearMetadataLeaf(ImGearMetadataFormats.JPEG, 0x16E, jfifData.NB, ImGearNativeDataTypes.UBYTE, true));
                root.Children.Add(jfifTree);
            }

            foreach (ImageGear.Core.ImGearMetadataNode node in root.Children)
            {
                ImageGear.Core.ImGearMetadataTree child = node as ImageGear.Core.ImGearMetadataTree;
                if (child != null)
                {
                    switch ((ImGearJPEGTagIDs)child.Tag)
                    {
                        case ImageGear.Formats.ImGearJPEGTagIDs.JFIF:
                            // MBC.QAC receives the stored tree through QD and then the page
                            // resolution through OD, in that order, and the tree returned by PC is
                            // the one written.
                            MBC.QAC jfif = new MBC.QAC(0x00);
                            jfif.QD(child);
                            jfif.OD((ImageGear.Core.ImGearResolution)page.DIB.ImageResolution);
                            WriteJfifSegment(jfif.PC() as ImageGear.Core.ImGearMetadataTree, markers);
                            break;
                        case ImageGear.Formats.ImGearJPEGTagIDs.CommentOriginal:
                            WriteCommentSegment(child, markers);
                            wroteComment = true;
                            break;
                        case ImageGear.Formats.ImGearJPEGTagIDs.EXIF:
                            WriteExifSegments(child, markers);
                            wroteExif = true;
                            break;
                    }
                }
            }

            // Makes sure the output has a comment segment whenever the tree had no comment child.
            if (!wroteComment)
            {
                WriteDefaultComment(markers);
            }
        }

        private void WriteDefaultComment(OYB.NYB markers)
        {
            // Writes METADATA_NOTE_JFIF, NUL-terminated in the same way as WriteCommentSegment's
            // output.
            markers.D(22, IBB.A(METADATA_NOTE_JFIF + "\0"));
        }
        #endregion

        #region Nested classes

        /// <summary>
        /// ImageGear representation of the tweak control parameters.
        /// </summary>
        public class ZWB : WZB.UZB
        {
            /// <summary>
            /// Whether optimized Huffman tables are computed.
            /// </summary>
            public bool U;

            /// <summary>
            /// Luminance quantization factor.
            /// </summary>
            public int V;

            /// <summary>
            /// Chrominance quantization factor.
            /// </summary>
            public int W;

            /// <summary>
            /// Decimation type value. Box is the default for encoding.
            /// </summary>
            public ImageGear.Formats.JPG.ImGearDecimationTypes X;

            /// <summary>
            /// Bool value indicating whether sub-sampled chroma samples are treated as co-sited when loading.
            /// </summary>
            public bool Y;

            public bool Z;

            /// <summary>
            /// Bool value indicating whether lossy 12 bits per channel is allowed.
            /// </summary>
            public bool AB;

            /// <summary>
            /// JPEG save type.
            /// </summary>
            public ImageGear.Formats.JPG.ImGearJpegSaveType BB;
        }

        /// <summary>
        /// Carries what RP learns about a file to UP and TP: the file state filled by OYB.I, the
        /// QuadComponentColorSpace choice, and the resolution, which starts as Undefined until RP
        /// sets it.
        /// </summary>
        private class LoadState : IY
        {
            /// <summary>
            /// Contains the filestate parameters of the image.
            /// </summary>
            public OYB.RXB FileState;

            /// <summary>
            /// ImageGear representation of the QuadComponentColorSpace setting.
            /// </summary>
            public ImageGear.Formats.JPG.ImGearQuadComponentColorSpace QuadColorSpace;

            /// <summary>
            /// Resolution of the image.
            /// </summary>
            public ImageGear.Core.ImGearResolution Resolution = new ImageGear.Core.ImGearResolution(ImageGear.Core.ImGearResolutionUnits.Undefined);

            /// <summary>
            /// Reports Reserved1 as the compression of every JPEG load state.
            /// </summary>
            public override ImageGear.Formats.ImGearCompressions ZK
            {
                get
                {
                    return ImGearCompressions.Reserved1;
                }
            }
        }
        #endregion
    }
}
