/*
 * Adapts the WPF WMP codec (WmpBitmapDecoder and WmpBitmapEncoder) to the library's format
 * interface, covering detection, page counting, loading and saving. Loading runs in two steps. RP
 * opens a decoder on the file stream and stores it with the frame index in a WmpPageInfo. UP or TP
 * later pull that frame through GetFrame and a converter keyed by the WmpPixelFormats table.
 * Metadata is read into an ImGearMetadataTree by a converter built from the HD Photo tag lists,
 * and OnPageLoaded turns its ICC profile tag into the page's color profile. Saving rebuilds the
 * whole file in a WmpBitmapEncoder, copying existing frames first unless the mode is OVERWRITE,
 * and applies the encoder options held in WmpFormatParameters.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Media.Imaging;
using System.IO;
using ImageGear.Core;
using ImageGear.Formats;

namespace A
{
    class WmpFormat : LY
    {
        /// <summary>
        /// Compared with the first four bytes read big-endian, so a matching file starts with the
        /// bytes 0x49, 0x49, 0xBC, 0x01 in that order.
        /// </summary>
        const int WmpSignature = 0x4949BC01;
        const int WmpSignatureAlternate = 0x4949BC00;

        /// <summary>
        /// Fills the format identity fields, then registers the encoder option parameters;
        /// FromParameters later reads those parameters back by the same names.
        /// </summary>
        public WmpFormat()
        {
            InitializeFormatInfo();
            InitializeParameters();
        }

        /// <summary>
        /// Factory returning a new instance, so each caller gets its own parameter collection.
        /// </summary>
        public static ImageGear.Formats.IImGearFormat Create() { return new WmpFormat(); }

        ~WmpFormat()
        {
        }

        void InitializeFormatInfo()
        {
            this.A = ImageGear.Formats.ImGearFormats.WMP;
            this.B = KLE.B(0x18A0);
            this.C = KLE.B(0x18AF);
            this.D = KLE.B(0x18C0);
        }

        /// <summary>
        /// Each parameter's default is read from a freshly constructed WmpBitmapEncoder, so
        /// defaults follow the WPF encoder. The boxed type of each default (Boolean, Single, Byte
        /// or Int16) fixes the cast FromParameters must use for it.
        /// </summary>
        void InitializeParameters()
        {            
            WmpBitmapEncoder Encoder = new WmpBitmapEncoder();            

            G.B(new ImageGear.Formats.ImGearControlParameter(KLE.B(0x18CB), Encoder.Lossless));
            G.B(new ImageGear.Formats.ImGearControlParameter(KLE.B(0x18DC), Encoder.ImageQualityLevel));
            G.B(new ImageGear.Formats.ImGearControlParameter(KLE.B(0x18F5), Encoder.UseCodecOptions));
            G.B(new ImageGear.Formats.ImGearControlParameter(KLE.B(0x1920), Encoder.QualityLevel));
            G.B(new ImageGear.Formats.ImGearControlParameter(KLE.B(0x1941), Encoder.OverlapLevel));
            G.B(new ImageGear.Formats.ImGearControlParameter(KLE.B(0x1962), Encoder.SubsamplingLevel));
            G.B(new ImageGear.Formats.ImGearControlParameter(KLE.B(0x198B), Encoder.HorizontalTileSlices));
            G.B(new ImageGear.Formats.ImGearControlParameter(KLE.B(0x19C6), Encoder.VerticalTileSlices));
            G.B(new ImageGear.Formats.ImGearControlParameter(KLE.B(0x19FD), Encoder.FrequencyOrder));
            G.B(new ImageGear.Formats.ImGearControlParameter(KLE.B(0x1A2C), Encoder.InterleavedAlpha));
            G.B(new ImageGear.Formats.ImGearControlParameter(KLE.B(0x1A5F), Encoder.AlphaQualityLevel));
            G.B(new ImageGear.Formats.ImGearControlParameter(KLE.B(0x1A8A), Encoder.CompressedDomainTranscode));
            G.B(new ImageGear.Formats.ImGearControlParameter(KLE.B(0x1ACF), Encoder.ImageDataDiscardLevel));
            G.B(new ImageGear.Formats.ImGearControlParameter(KLE.B(0x1B02), Encoder.AlphaDataDiscardLevel));
            G.B(new ImageGear.Formats.ImGearControlParameter(KLE.B(0x1B35), Encoder.IgnoreOverlap));
        }

        /// <summary>
        /// Takes a snapshot of the current parameter values as a typed object, the form that RP and
        /// SavePage cast their parameters argument to.
        /// </summary>
        public override BY PP()
        {
            return WmpFormatParameters.FromParameters(G);
        }

        /// <summary>
        /// Returns true only when four bytes can be read and they equal WmpSignature; a short read
        /// or any exception while reading yields false instead of propagating.
        /// </summary>
        public override bool JP(VDB file)
        {
            bool result = false;
            try
            {
                Byte[] buffer = new Byte[4];
                if (file.NB(buffer, 0, 4) == 4)
                {
                    // Big-endian assembly: the bytes 49 49 BC 01 give 0x4949BC01.
                    Int32 signature = CBB.G(buffer, 0, ABB.BigEndian);
                    if (signature == WmpSignature)
                    {
                        result = true;
                    }
                }
            }
            catch (Exception)
            {
            }
            return result;
        }

        /// <summary>
        /// Counts pages by decoding the stream's frame list; decoder failures are not caught here
        /// and reach the caller.
        /// </summary>
        public override int WO(VDB file, BY parameters)
        {
            WmpBitmapDecoder decoder = new WmpBitmapDecoder(file.FB, 
                                                      BitmapCreateOptions.PreservePixelFormat, 
                                                      BitmapCacheOption.Default);
            return decoder.Frames.Count;
        }

        /// <summary>
        /// Builds the page header used by UP and TP. The decoder is kept inside the returned
        /// WmpPageInfo rather than disposed, because the frame pixels are fetched later through it
        /// by GetFrame.
        /// </summary>
        public override IY RP(VDB file, int pageIndex, bool loadMetadata, BY parameters)
        {
            WmpFormatParameters formatParameters = (WmpFormatParameters)parameters;
            WmpPageInfo pageInfo = new WmpPageInfo();
            try
            {
                // The decoder is told to ignore embedded color profiles; the profile is restored
                // instead from the ICC tag of the metadata tree in OnPageLoaded, so it comes back
                // only when metadata was loaded.
                WmpBitmapDecoder decoder = new WmpBitmapDecoder(file.FB, 
                                                          BitmapCreateOptions.PreservePixelFormat |  BitmapCreateOptions.IgnoreColorProfile, 
                                                          BitmapCacheOption.Default);
                // Metadata is skipped unless requested. An out-of-range pageIndex makes the Frames
                // indexer throw, which is not an ImGearException and so passes straight through
                // the catch below.
                if ((loadMetadata) && (decoder.Frames != null) && (decoder.Frames[pageIndex] != null))
                {
                    pageInfo.AL = new ImageGear.Core.ImGearMetadataTree(ImageGear.Formats.ImGearMetadataFormats.WMP, (int)ImageGear.Formats.ImGearFormats.WMP);
                    BitmapMetadata metadata = (BitmapMetadata)(decoder.Frames[pageIndex].Metadata);
                    // A frame without metadata gets an empty BitmapMetadata, so ReadMetadata
                    // always receives a non-null object.
                    if (metadata == null)
                        metadata = new BitmapMetadata(KLE.B(0x1B62));
                    ReadMetadata(pageInfo.AL, metadata);
                }
                // When metadata is not loaded, pageIndex is stored without any range check, and an
                // invalid index only fails later in GetFrame.
                pageInfo.FrameIndex = pageIndex;
                pageInfo.Decoder = decoder;
                pageInfo.CL = null;
            }
            catch (ImageGear.Core.ImGearException ex)
            {
                // Rethrows as a new library error carrying the same code and message; other
                // exception types are not caught.
                ImageGear.Core.ImGearException.ThrowError(ex.ErrorCode, ex.Message);
            }
            return pageInfo;
        }

        /// <summary>
        /// Reads the sub-block selected by the query string into tree. The cast assumes GetQuery
        /// returns a BitmapMetadata, and a null result is passed on unchanged.
        /// </summary>
        void ReadMetadata(ImageGear.Core.ImGearMetadataTree tree, BitmapMetadata metadata)
        {
            ImageGear.Core.ImGearMetadataTree target;
            target = tree;
            CreateMetadataConverter().ReadMetadata((BitmapMetadata)metadata.GetQuery(KLE.B(0x1B71)), (target));
        }

        /// <summary>
        /// Built fresh on each call; its definitions are the six HD Photo tag lists added below,
        /// used both by ReadMetadata on load and by CreateMetadata on save.
        /// </summary>
        static MetadataConverter CreateMetadataConverter()
        {
            MetadataConverter RetVal = new MetadataConverter();

            RetVal.Definitions.AddRange(HDPhotoMetadataTags.BaseTags);
            RetVal.Definitions.AddRange(HDPhotoMetadataTags.ExifTags);
            RetVal.Definitions.AddRange(HDPhotoMetadataTags.InteropTags);
            RetVal.Definitions.AddRange(HDPhotoMetadataTags.GpsTags);
            RetVal.Definitions.AddRange(HDPhotoMetadataTags.IptcTags);
            RetVal.Definitions.AddRange(HDPhotoMetadataTags.PhotoshopTags);

            return RetVal;
        }

        /// <summary>
        /// Each call returns a new converter whose pixel format map is WmpPixelFormats.
        /// </summary>
        ImageGear.WPF.BitmapSourceConversion.ImGearBitmapSourceConverter CreateConverter()
        {
            return new WmpBitmapSourceConverter();
        }

        /// <summary>
        /// Materialises the pixels for a header produced by RP and attaches the metadata tree that
        /// RP stored in AL.
        /// </summary>
        public override ImageGear.Core.ImGearRasterPage UP(IY header)
        {
            WmpPageInfo info = (WmpPageInfo)header;
            ImageGear.Core.ImGearRasterPage Page;

            BitmapSource bm = GetFrame(header);
            Page = (ImageGear.Core.ImGearRasterPage)CreateConverter().CreatePage(bm);
            
            ((ImageGear.Core.ImGearPage)Page).Metadata.Child = info.AL;
            return (Page);
        }

        /// <summary>
        /// Takes the same frame path as UP, but writes into an existing page instead of creating
        /// one.
        /// </summary>
        public override void TP(ImageGear.Core.ImGearRasterPage page, VDB file, IY header)
        {
            BitmapSource source = GetFrame(header);
            CreateConverter().FillPage(source, page);
        }

        /// <summary>
        /// Runs after loading. When the page carries a metadata tree with an ICC profile tag, that
        /// tag's bytes become the page's color profile, standing in for the embedded profile the
        /// decoder was told to ignore.
        /// </summary>
        public override void OnPageLoaded(ImageGear.Core.ImGearRasterPage page, App.Core.ImageDataBase header)
        {
            // Skips pages that have no metadata tree attached.
            if (((ImageGear.Core.ImGearPage)page).Metadata != null && ((ImageGear.Core.ImGearPage)page).Metadata.Child != null)
            {
                Byte[] profileData = null;
                ImageGear.Core.ImGearMetadataNode node = ((ImageGear.Core.ImGearMetadataTree)((ImageGear.Core.ImGearPage)page).Metadata.Child).Children.LookUp(ImageGear.Formats.ImGearTIFTagIDs.ICCProfile);
                if (node != null)
                {
                    // The leaf data is cast to Byte[], so the tag must hold the raw profile bytes.
                    profileData = (Byte[])((ImageGear.Core.ImGearMetadataLeaf)node).Data;
                    page.ColorProfile = new ImageGear.Core.ImGearColorProfile(profileData);
                }
            }
        }

        /// <summary>
        /// Looks up the stored frame in the decoder and passes it through the converter's
        /// ConvertToSupportedFormat before it reaches CreatePage or FillPage.
        /// </summary>
        BitmapSource GetFrame(IY header)
        {
            BitmapSource RetVal;

            WmpPageInfo info = (WmpPageInfo)header;
            RetVal = (BitmapSource)info.Decoder.Frames[info.FrameIndex];

            RetVal = CreateConverter().ConvertToSupportedFormat(RetVal);
            return RetVal;
        }

        /// <summary>
        /// Matches the page's pixel format against the WMP format list; the options and strict flag
        /// are passed through unchanged to the matcher.
        /// </summary>
        public override XY GQ(ImageGear.Core.ImGearRasterPage page, BY parameters, ImageGear.Formats.ImGearCompressions compression, ImageGear.Formats.ImGearSaveOptions options, bool strict)
        {
            XY RetVal;

            WmpPixelFormats pixelFormats = new WmpPixelFormats();
            ArrayList Formats = pixelFormats.GetSupportedFormats();
            RetVal = (XY)App.Core.ConversionMatcher.PrepareSave(page, Formats, options, strict);

            return (RetVal);
        }

        public override void EQ(ImageGear.Core.ImGearRasterPage page, VDB file, int pageIndex, ImageGear.Formats.ImGearCompressions compression, ImageGear.Formats.ImGearSavingModes mode, ImageGear.Formats.ImGearSaveOptions options, BY parameters)
        {
            XY saveOptions;
            // Save options come from the base class; SavePage rejects a null result with
            // UnsupportedSavingOptions.
            saveOptions = base.GQ(page, parameters, compression, options);
            SavePage(page, file, pageIndex, compression, mode, options, parameters, saveOptions);
        }

        /// <summary>
        /// Rebuilds the whole file. The old frames (unless the mode is OVERWRITE) and the new frame
        /// are placed in the encoder's list, and that list is written to the stream at the end.
        /// </summary>
        public void SavePage(ImageGear.Core.ImGearRasterPage page, VDB file, int pageIndex, ImageGear.Formats.ImGearCompressions compression, ImageGear.Formats.ImGearSavingModes mode, ImageGear.Formats.ImGearSaveOptions options, BY parameters, XY saveOptions)
        {
            if (saveOptions == null)
            {
                ImageGear.Core.ImGearException.ThrowError(ImageGear.Core.ImGearErrorCodes.UnsupportedSavingOptions, KLE.B(0x1B7A), (int)ImageGear.Formats.ImGearFormats.WMP, (int)compression);
            }

            // A null parameters argument leaves the encoder at its WPF defaults; otherwise the
            // argument must be a WmpFormatParameters, as built by PP.
            WmpFormatParameters Params = (WmpFormatParameters)parameters;
            WmpPageInfo RetVal = new WmpPageInfo();
            WmpBitmapEncoder encoder = new WmpBitmapEncoder();
            
            BitmapSource source = CreateConverter().BitmapSourceFromImGearPage(page);

            if (parameters != null)
                Params.ApplyTo(encoder);

            System.Collections.ObjectModel.ReadOnlyCollection<System.Windows.Media.ColorContext> Profiles = null;
            System.Windows.Media.ColorContext ProfileObj;

           
            // With no page profile, Profiles stays null and the frame is created without color
            // contexts.
            if (page.ColorProfile != null)
            {
                Byte[] ColorProfileData = page.ColorProfile.ProfileData;
                ProfileObj = CreateColorContext(ColorProfileData);
                Profiles = new System.Collections.ObjectModel.ReadOnlyCollection<System.Windows.Media.ColorContext>(new System.Collections.Generic.List<System.Windows.Media.ColorContext> { ProfileObj });
            }

            // CreateMetadata returns null on any failure, so a page whose metadata cannot be
            // written is still saved, just without metadata.
            BitmapFrame NewBmp = BitmapFrame.Create(source, null, CreateMetadata(page), Profiles);

            long Length = file.OB(0, RDB.Begin);
            int PageCount = 0;

            // Every mode except OVERWRITE first copies all existing frames into the encoder,
            // because the encoder writes the whole file from its frame list. They are decoded
            // in full at load, since the encoder overwrites the same stream from its start.
            if (mode != ImageGear.Formats.ImGearSavingModes.OVERWRITE)
            {
                // If the existing stream cannot be decoded, PageCount stays 0 and the encoder
                // holds no old frames. REPLACE then fails for every index, and INSERT or APPEND
                // writes only the new frame.
                try
                {
                    WmpBitmapDecoder OldImage = new WmpBitmapDecoder(file.FB, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.OnLoad);
                    PageCount = OldImage.Frames.Count;

                    for (int i = 0; i < PageCount; i++)
                    {
                        encoder.Frames.Add(OldImage.Frames[i]);
                    }
                }
                catch 
                {                
                }                
            }

            int Page = pageIndex;
            
            if (mode == ImGearSavingModes.REPLACE)
            { 
                // REPLACE needs an existing frame: with 3 old frames, indexes 0 to 2 are replaced,
                // while index 3 or -1 raises InvalidPageNumber.
                if (Page >= PageCount || Page < 0)
                {
				    ImageGear.Core.ImGearException.ThrowError(ImGearErrorCodes.InvalidPageNumber);
			    }
                encoder.Frames[Page]= NewBmp;
            }
            else if ((mode == ImGearSavingModes.APPEND) || (mode == ImGearSavingModes.OVERWRITE))
            {
                // For APPEND the new frame follows the copied ones; for OVERWRITE the list was
                // never filled, so the file ends up holding only this frame.
                encoder.Frames.Add(NewBmp);
                Page = encoder.Frames.Count;
            }
            else if (mode == ImGearSavingModes.INSERT)
            {
				// INSERT clamps instead of failing: with 4 frames, index -2 becomes 0 (insert at
				// the front) and index 9 becomes 4 (add at the end).
				if (Page < 0) 
					Page = 0;
				if (Page > encoder.Frames.Count) 
					Page = encoder.Frames.Count;
                encoder.Frames.Insert(Page, NewBmp);
            }                        
            long NewLength = file.OB(0, RDB.Begin);

            encoder.Save(file.FB);
        }

        /// <summary>
        /// Wraps raw ICC bytes in a ColorContext, which WPF builds from a URI rather than from a
        /// byte array. The bytes are written into a part of a temporary in-memory package
        /// registered in PackageStore, so the pack URI built from the package URI and the part URI
        /// can be resolved while the constructor reads it.
        /// </summary>
        System.Windows.Media.ColorContext CreateColorContext(Byte[] profileData)
        {
            System.Windows.Media.ColorContext RetVal;

            System.IO.Packaging.Package P = System.IO.Packaging.Package.Open(new System.IO.MemoryStream(), System.IO.FileMode.Create, System.IO.FileAccess.ReadWrite);

            Uri UriResolver = new Uri(KLE.B(0x1C04));
            System.IO.Packaging.PackageStore.AddPackage(UriResolver, P);

            Uri UriColorProfile = new Uri(KLE.B(0x1C15), UriKind.Relative);
            System.IO.Packaging.PackagePart Part = P.CreatePart(UriColorProfile, KLE.B(0x1C2E));
            Part.GetStream().Write(profileData, 0, profileData.Length);

            RetVal = new System.Windows.Media.ColorContext(System.IO.Packaging.PackUriHelper.Create(UriResolver, Part.Uri));
            
            // Unregistered once the ColorContext has been constructed; leaving it registered would
            // make the next call's AddPackage fail, since it registers the same URI again.
            System.IO.Packaging.PackageStore.RemovePackage(UriResolver);

            return (RetVal);
        }

        /// <summary>
        /// Builds the frame metadata written by SavePage: a fresh block, one query set to a fixed
        /// value, then the page's metadata tree written through the HD Photo tag converter. Any
        /// exception, including one from a null page.Metadata, ends in a null return.
        /// </summary>
        BitmapMetadata CreateMetadata(ImageGear.Core.ImGearRasterPage page)
        {
            try
            {
                BitmapMetadata RetVal = new BitmapMetadata(KLE.B(0x1B62));
                RetVal.SetQuery(KLE.B(0x1C51), 0x00001000u);
                CreateMetadataConverter().WriteMetadata(RetVal, KLE.B(0x1B71), KLE.B(0x8B0), (ImageGear.Core.ImGearMetadataTree)page.Metadata.Child);
                return RetVal;
            }
            catch (Exception ex)
            {
                String message = ex.Message;
            }
            return null;
        }

        /// <summary>
        /// Pixel format table for WMP. Each FormatPair links a WPF pixel format with a library
        /// format. BlackWhite is listed twice, for Indexed1 and Gray1, and Rgb24 is reached from
        /// both Bgr24 and Rgb24. Each ConversionPair names a WPF format absent from the pair list
        /// and a WPF format that is in it, e.g. Bgr32 to Rgb24 or Gray32Float to Gray16.
        /// </summary>
        internal class WmpPixelFormats : PixelFormatTable
        {
            public WmpPixelFormats()
            {
                formatPairs = new FormatPair[] { 
                                new FormatPair(System.Windows.Media.PixelFormats.BlackWhite, StandardPixelFormats.Indexed1),
                                new FormatPair(System.Windows.Media.PixelFormats.BlackWhite, StandardPixelFormats.Gray1),
                                new FormatPair(System.Windows.Media.PixelFormats.Gray8, StandardPixelFormats.Gray8),
                                new FormatPair(System.Windows.Media.PixelFormats.Gray16, StandardPixelFormats.Gray16),
                                new FormatPair(System.Windows.Media.PixelFormats.Bgr24, StandardPixelFormats.Rgb24),
                                new FormatPair(System.Windows.Media.PixelFormats.Rgb24, StandardPixelFormats.Rgb24),
                                new FormatPair(System.Windows.Media.PixelFormats.Bgra32, StandardPixelFormats.Rgba32),
                                new FormatPair(System.Windows.Media.PixelFormats.Pbgra32, StandardPixelFormats.PremultipliedRgba32),
                                new FormatPair(System.Windows.Media.PixelFormats.Rgb48, StandardPixelFormats.Rgb48),
                                new FormatPair(System.Windows.Media.PixelFormats.Rgba64, StandardPixelFormats.Rgba64),
                                new FormatPair(System.Windows.Media.PixelFormats.Prgba64, StandardPixelFormats.PremultipliedRgba64),
                                new FormatPair(System.Windows.Media.PixelFormats.Cmyk32, StandardPixelFormats.Cmyk32)};

                conversionPairs = new ConversionPair[] {
                                new ConversionPair(System.Windows.Media.PixelFormats.Indexed1, System.Windows.Media.PixelFormats.Rgb24),
                                new ConversionPair(System.Windows.Media.PixelFormats.Indexed2, System.Windows.Media.PixelFormats.Rgb24),
                                new ConversionPair(System.Windows.Media.PixelFormats.Indexed4, System.Windows.Media.PixelFormats.Rgb24),
                                new ConversionPair(System.Windows.Media.PixelFormats.Indexed8, System.Windows.Media.PixelFormats.Rgb24),
                                new ConversionPair(System.Windows.Media.PixelFormats.Gray2, System.Windows.Media.PixelFormats.Gray8),
                                new ConversionPair(System.Windows.Media.PixelFormats.Gray4, System.Windows.Media.PixelFormats.Gray8),
                                new ConversionPair(System.Windows.Media.PixelFormats.Bgr555, System.Windows.Media.PixelFormats.Rgb24),
                                new ConversionPair(System.Windows.Media.PixelFormats.Bgr565, System.Windows.Media.PixelFormats.Rgb24),
                                new ConversionPair(System.Windows.Media.PixelFormats.Bgr32, System.Windows.Media.PixelFormats.Rgb24),
                                new ConversionPair(System.Windows.Media.PixelFormats.Bgr101010, System.Windows.Media.PixelFormats.Rgb48),
                                new ConversionPair(System.Windows.Media.PixelFormats.Rgb128Float, System.Windows.Media.PixelFormats.Rgb48),
                                new ConversionPair(System.Windows.Media.PixelFormats.Gray32Float, System.Windows.Media.PixelFormats.Gray16),
                                new ConversionPair(System.Windows.Media.PixelFormats.Rgba128Float, System.Windows.Media.PixelFormats.Rgba64),
                                new ConversionPair(System.Windows.Media.PixelFormats.Prgba128Float, System.Windows.Media.PixelFormats.Prgba64)};
            }
        }

        /// <summary>
        /// Converter whose only change is the format map, used by CreateConverter for both load and
        /// save conversions.
        /// </summary>
        internal class WmpBitmapSourceConverter : ImageGear.WPF.BitmapSourceConversion.ImGearBitmapSourceConverter
        {
            internal WmpBitmapSourceConverter()
            {
                this.m_FormatMap = new WmpPixelFormats();
            }
        }

        /// <summary>
        /// Typed copy of the encoder options, with one field per parameter registered in
        /// InitializeParameters, each of the matching type.
        /// </summary>
        internal class WmpFormatParameters : BY
        {
            #region Properties
            public Boolean Lossless;
            public Single ImageQualityLevel;
            public Boolean UseCodecOptions;
            public Byte QualityLevel;
            public Byte OverlapLevel;
            public Byte SubsamplingLevel;
            public Int16 HorizontalTileSlices;
            public Int16 VerticalTileSlices;
            public Boolean FrequencyOrder;
            public Boolean InterleavedAlpha;
            public Byte AlphaQualityLevel;
            public Boolean CompressedDomainTranscode;
            public Byte ImageDataDiscardLevel;
            public Byte AlphaDataDiscardLevel;
            public Boolean IgnoreOverlap;
            #endregion

            /// <summary>
            /// Reads each value by the name used in InitializeParameters. The unboxing casts need
            /// the stored value to have exactly that type, so an Int32 stored for QualityLevel, for
            /// example, throws InvalidCastException.
            /// </summary>
            internal static WmpFormatParameters FromParameters(ImageGear.Formats.ImGearFormatParameters source)
            {
                WmpFormatParameters result = new WmpFormatParameters();

                result.Lossless = (Boolean)source.GetByName(KLE.B(0x18CB)).Value;
                result.ImageQualityLevel = (Single)source.GetByName(KLE.B(0x18DC)).Value;
                result.UseCodecOptions = (Boolean)source.GetByName(KLE.B(0x18F5)).Value;
                result.QualityLevel = (Byte)source.GetByName(KLE.B(0x1920)).Value;
                result.OverlapLevel = (Byte)source.GetByName(KLE.B(0x1941)).Value;
                result.SubsamplingLevel = (Byte)source.GetByName(KLE.B(0x1962)).Value;
                result.HorizontalTileSlices = (Int16)source.GetByName(KLE.B(0x198B)).Value;
                result.VerticalTileSlices = (Int16)source.GetByName(KLE.B(0x19C6)).Value;
                result.FrequencyOrder = (Boolean)source.GetByName(KLE.B(0x19FD)).Value;
                result.InterleavedAlpha = (Boolean)source.GetByName(KLE.B(0x1A2C)).Value;
                result.AlphaQualityLevel = (Byte)source.GetByName(KLE.B(0x1A5F)).Value;
                result.CompressedDomainTranscode = (Boolean)source.GetByName(KLE.B(0x1A8A)).Value;
                result.ImageDataDiscardLevel = (Byte)source.GetByName(KLE.B(0x1ACF)).Value;
                result.AlphaDataDiscardLevel = (Byte)source.GetByName(KLE.B(0x1B02)).Value;
                result.IgnoreOverlap = (Boolean)source.GetByName(KLE.B(0x1B35)).Value;

                return result;
            }

            /// <summary>
            /// Copies every field onto the encoder; a value the WPF encoder rejects throws from the
            /// corresponding setter.
            /// </summary>
            public void ApplyTo(WmpBitmapEncoder encoder)
            {
                encoder.Lossless = Lossless;
                encoder.ImageQualityLevel = ImageQualityLevel;
                encoder.UseCodecOptions = UseCodecOptions;
                encoder.QualityLevel = QualityLevel;
                encoder.OverlapLevel = OverlapLevel;
                encoder.SubsamplingLevel = SubsamplingLevel;
                encoder.HorizontalTileSlices = HorizontalTileSlices;
                encoder.VerticalTileSlices = VerticalTileSlices;
                encoder.FrequencyOrder = FrequencyOrder;
                encoder.InterleavedAlpha = InterleavedAlpha;
                encoder.AlphaQualityLevel = AlphaQualityLevel;
                encoder.CompressedDomainTranscode = CompressedDomainTranscode;
                encoder.ImageDataDiscardLevel = ImageDataDiscardLevel;
                encoder.AlphaDataDiscardLevel = AlphaDataDiscardLevel;
                encoder.IgnoreOverlap = IgnoreOverlap;
            }
        }

        /// <summary>
        /// Header passed from RP to UP, TP and GetFrame. It keeps the open decoder and the index of
        /// the frame to take from it.
        /// </summary>
        internal class WmpPageInfo : IY
        {
            public WmpBitmapDecoder Decoder
            {
                get {return decoder;}
                set { decoder = value;}
            }            
            public int FrameIndex 
            {
                get {return Index;}
                set {Index = value;}
            }

            public void Prepare(ImageGear.Core.ImGearRasterPage page, WmpFormatParameters parameters, VDB file, XY options)
            {
            }

            /// <summary>
            /// Reports DEFLATE (the lossless PNG compression) as the compression of WMP pages.
            /// </summary>
            public override ImageGear.Formats.ImGearCompressions ZK
            {
                get {return ImGearCompressions.DEFLATE;}
            }

            WmpBitmapDecoder decoder;
            /// <summary>
            /// Public backing field of FrameIndex; both the field and the property read and write
            /// the same value.
            /// </summary>
            public int Index;            
        }         
    }
}
