/*
 * Adapts a DICOM codec to the host format interface: it registers DICOM control parameters, packs
 * their current values into a DicomParameters object, and routes page counting, loading, saving,
 * format detection and metadata reading or replacing to the DicomCodec held in m_directoryDecoder.
 * When a loaded page has no raster bits but its data set holds a waveform sequence, loading is
 * handed to a DicomWaveformFormat instead. The constructor registers the control parameters before
 * anything else, because PP reads them back by name and every save and metadata path calls PP.
 */
using MY = App.Core.PageMode;
using System;
using System.IO;
using ImageGear.Core;
using ImageGear.Formats.Common;

namespace A
{
    class DicomFormat : HY
    {
        /// <summary>
        /// Waveform loader, used only by KP once a page turns out to carry waveform data instead of
        /// pixels; it is primed with the raster-less page through NPB before its LoadPage runs.
        /// </summary>
        private HY m_loadingSequence;
        /// <summary>
        /// Declared as LY, but EP and IP cast it to DicomCodec, so it must keep holding a
        /// DicomCodec.
        /// </summary>
        private LY m_directoryDecoder;
        protected const int VN = 128;
        protected const int WN = 4;

        /// <summary>
        /// Control parameters are registered first so that PP, called from later save and metadata
        /// paths, finds every name it looks up.
        /// </summary>
        internal DicomFormat()
        {
            InitializeControlParameters();
            InitializeFormatInfo();
            m_loadingSequence = new DicomWaveformFormat();
            m_directoryDecoder = new DicomCodec();
        }

        /// <summary>
        /// Factory that returns a freshly constructed instance behind the public format interface.
        /// </summary>
        internal static ImageGear.Formats.IImGearFormat KOB()
        {
            return (new DicomFormat());
        }

        /// <summary>
        /// Each name registered here is read back by PP with a cast to the matching type, so
        /// changing a default's type here breaks that cast at run time. The first and fourth values
        /// are transfer syntaxes, the seventh is a planar configuration, and the rest are booleans.
        /// </summary>
        private void InitializeControlParameters()
        {
            G.B(new ImageGear.Formats.ImGearControlParameter(QHC.B(195081), ImageGear.Formats.DICOM.ImGearDICOMTransferSyntaxes.AUTODETECT));
            G.B(new ImageGear.Formats.ImGearControlParameter(QHC.B(195102), false));
            G.B(new ImageGear.Formats.ImGearControlParameter(QHC.B(195141), false));
            G.B(new ImageGear.Formats.ImGearControlParameter(QHC.B(195192), ImageGear.Formats.DICOM.ImGearDICOMTransferSyntaxes.DEFAULT));
            G.B(new ImageGear.Formats.ImGearControlParameter(QHC.B(195213), true));
            G.B(new ImageGear.Formats.ImGearControlParameter(QHC.B(195244), true));
            G.B(new ImageGear.Formats.ImGearControlParameter(QHC.B(195269), ImageGear.Formats.DICOM.ImGearDICOMPlanarConfigurations.PIXEL_BY_PIXEL));
            G.B(new ImageGear.Formats.ImGearControlParameter(QHC.B(195302), true));
            G.B(new ImageGear.Formats.ImGearControlParameter(QHC.B(195341), false));
            G.B(new ImageGear.Formats.ImGearControlParameter(QHC.B(195378), false));
        }

        /// <summary>
        /// Overridable header reader used by LP; here it returns null, so LP reports
        /// INCORRECT_ATTRIBUTE unless a derived class supplies a header.
        /// </summary>
        public virtual JY ZP(VDB stream, int pageIndex, bool metadataOnly, BY parameters)
        {
            return null;
        }

        /// <summary>
        /// Overridable pixel reader that LP calls after the palette is set and the image buffer is
        /// allocated; it does nothing here.
        /// </summary>
        public virtual void AQ(ImageGear.Core.ImGearRasterPage page, VDB stream, JY header)
        {
        }

        /// <summary>
        /// Overridable factory for the empty raster page that LP fills; it returns null here.
        /// </summary>
        public virtual ImGearRasterPage BQ(JY header)
        {
            return null;
        }

        /// <summary>
        /// Builds a DicomParameters snapshot from the registered control values, so later edits to
        /// the control parameters do not change a snapshot already taken. DD and ED have no control
        /// parameter and are always false.
        /// </summary>
        public override BY PP()
        {
            return (new DicomParameters()
            {
                WC = (ImageGear.Formats.DICOM.ImGearDICOMTransferSyntaxes)G.GetByName(QHC.B(195081)).Value,
                XC = (bool)G.GetByName(QHC.B(195102)).Value,
                YC = (bool)G.GetByName(QHC.B(195141)).Value,
                ZC = (ImageGear.Formats.DICOM.ImGearDICOMTransferSyntaxes)G.GetByName(QHC.B(195192)).Value,
                AD = (bool)G.GetByName(QHC.B(195213)).Value,
                BD = (bool)G.GetByName(QHC.B(195244)).Value,
                CD = (ImageGear.Formats.DICOM.ImGearDICOMPlanarConfigurations)G.GetByName(QHC.B(195269)).Value,
                DD = false,
                ED = false,
                FD = (bool)G.GetByName(QHC.B(195302)).Value,
                GD = (bool)G.GetByName(QHC.B(195341)).Value,
                HD = (bool)G.GetByName(QHC.B(195378)).Value,
            });
        }


        /// <summary>
        /// Counts pages by first loading page 0 for metadata only. If DataSet/WaveformSequence
        /// exists, each child of that sequence counts as one page, so a sequence with 3 items gives
        /// 3. Otherwise the codec's own count is returned.
        /// </summary>
        public override int WO(VDB stream, BY parameters)
        {
            ImGearMetadataNode metadataRoot = m_directoryDecoder.LoadPage(new VDBStream(stream), 0, MY.LoadMetadata, parameters).Metadata.Child;
            ImGearMetadataNode metadataNode = (metadataRoot as ImGearMetadataTree).Children.LookUp(new Enum[] { ImageGear.Formats.DICOM.ImGearDICOMTagsIDs.DataSet, ImageGear.Formats.DICOM.ImGearDICOMTagsIDs.WaveformSequence });
            if (metadataNode == null)
            {
                return m_directoryDecoder.WO(stream, parameters);
            }
            else
            {
                return (metadataNode as ImGearMetadataTree).Children.Count;
            }
        }

        /// <summary>
        /// Loads through the codec first. A nonzero bit depth means real pixel data, so the page is
        /// returned as it is.
        /// </summary>
        public override ImGearPage KP(VDB stream, int pageIndex, MY flags, BY parameters)
        {
            ImGearPage page = m_directoryDecoder.LoadPage(new VDBStream(stream), pageIndex, flags, parameters);

            if (page.DIB.BitDepth != 0)
            {
                return page;
            }

            // have to check to see if we do not have raster data - so it must be waveform data
            ImGearMetadataNode metadataNode = (page.Metadata.Child as ImGearMetadataTree).Children.LookUp(new Enum[] { ImageGear.Formats.DICOM.ImGearDICOMTagsIDs.DataSet, ImageGear.Formats.DICOM.ImGearDICOMTagsIDs.WaveformSequence });
            // No pixels and no waveform sequence: the codec's page is returned unchanged.
            if (metadataNode == null)
            {
                return page;
            }
            //if we do have waveform data - set appropriate loading sequence
            (m_loadingSequence as DicomWaveformFormat).NPB(page);
            // The waveform load gets a new CY and null instead of the caller's parameters.
            try
            {
                return m_loadingSequence.LoadPage(new VDBStream(stream), pageIndex, flags, new CY(), null);
            }
            catch (FileNotFoundException e)
            {
                // A missing resource file only raises a warning, and the raster-less page from the
                // codec is still returned.
                ImGearWarning.D(ImGearErrorCodes.NO_RESOURCE_FILE, QHC.B(195419) + e.FileName + QHC.B(195534));
                return page;
            }
            catch (DllNotFoundException e)
            {
                // A missing native library is reported through ThrowError with the loader's own
                // message.
                ImGearException.ThrowError(ImGearErrorCodes.NO_RESOURCE_FILE, e.Message);
            }

            return page;
        }

        public override ImGearRasterPage LP(VDB stream, int pageIndex, MY flags, BY parameters)
        {            
            // The metadata-only argument is true exactly when the LoadMetadata bit is set in
            // flags.
            JY header = ZP(stream, pageIndex, ((int)(flags) & (int)(MY.LoadMetadata)) != 0, parameters);
            if ( header == null)
            {
                ImageGear.Core.ImGearException.ThrowError(ImGearErrorCodes.INCORRECT_ATTRIBUTE);
            }
            ImGearRasterPage page = BQ(header);
            // Without the LoadImage bit only the header-shaped page comes back, with no palette,
            // buffer or pixels. With it, the palette must be set before AllocateImage, and AQ then
            // fills the buffer.
            if (((int)(flags) & (int)(MY.LoadImage)) != 0)
            {
                page.DIB.Palette = header.GetPalette();
                page.DIB.AllocateImage();
                AQ(page, stream, header);
                
            }
            return page;
        }
        
        /// <summary>
        /// Whole-document loads skip the waveform check and go straight to the codec.
        /// </summary>
        public override ImGearDocument MP(VDB stream, int firstPage, int pageCount, MY flags, BY parameters)
        {
            return m_directoryDecoder.LoadDocument(new VDBStream(stream), firstPage, pageCount, flags, parameters);
        }

        /// <summary>
        /// Tests whether a page can be saved by encoding it with the current control values and
        /// checking that the encoder returned something. The encoded result is disposed at once.
        /// Non-raster pages always give false.
        /// </summary>
        public override bool CP(ImGearPage page, ImageGear.Formats.ImGearCompressions compression, ImageGear.Formats.ImGearSaveOptions options)
        {
            bool result = false;
            if (page is ImGearRasterPage)
            {
                BY parameters = PP();
                using (XY encoded = m_directoryDecoder.GQ((ImGearRasterPage)page, parameters, compression, options, false))
                {
                    result = (encoded != null);
                }
            }
            return result;
        }

        /// <summary>
        /// Warns about pixel depths too deep for the JPEG baseline transfer syntax and returns true
        /// when it does. Example: a 48-bit RGB page exceeds 24 and a 16-bit grayscale page exceeds
        /// 8, so each gives a warning and true. Any other transfer syntax, a missing DIB, or
        /// another color space gives false.
        /// </summary>
        private bool CheckJpegBaselineBitDepth(ImGearPage page, BY parameters)
        {
            bool unsupported = false;

            DicomParameters dicomParameters = parameters as DicomParameters;
            if (dicomParameters != null && dicomParameters.ZC == ImageGear.Formats.DICOM.ImGearDICOMTransferSyntaxes.JPEG_BASELINE_PR_1)
            {
                if (page.DIB != null)
                {
                    ImageGear.Core.ImGearDIB dib = page.DIB;
                    if (dib.ColorSpace.Value == ImageGear.Core.ImGearColorSpaceIDs.RGB)
                    {
                        if (dib.BitDepth > 24)
                        {
                            ImGearWarning.D(ImGearErrorCodes.TYPE_UNSUPPORTED, QHC.B(195615) + dib.BitDepth + QHC.B(195694));
                            unsupported = true;
                        }
                    }
                    else if (dib.ColorSpace.Value == ImageGear.Core.ImGearColorSpaceIDs.Grayscale)
                    {
                        if (dib.BitDepth > 8)
                        {
                            ImGearWarning.D(ImGearErrorCodes.TYPE_UNSUPPORTED, QHC.B(195775) + dib.BitDepth + QHC.B(195852));
                            unsupported = true;
                        }
                    }
                }
            }

            return unsupported;
        }

        public override void NP(ImageGear.Core.ImGearPage page, VDB stream, int pageIndex, ImageGear.Formats.ImGearCompressions compression, ImageGear.Formats.ImGearSavingModes savingMode, ImageGear.Formats.ImGearSaveOptions options, BY parameters)
        {
            // The check runs only for uncompressed saves. Its result is not used here, so the save
            // goes ahead after any warning.
            if (compression == ImageGear.Formats.ImGearCompressions.NONE)
            {
                CheckJpegBaselineBitDepth(page, parameters);
            }

            m_directoryDecoder.SavePage(page, new VDBStream(stream), pageIndex, compression, savingMode, options, parameters);
        }

        public override void OP(ImageGear.Core.ImGearDocument document, VDB stream, int pageIndex, ImageGear.Formats.ImGearCompressions compression, ImageGear.Formats.ImGearSavingModes savingMode, ImageGear.Formats.ImGearSaveOptions options, BY parameters)
        {
            if (compression == ImageGear.Formats.ImGearCompressions.NONE)
            {
                // Scans pages in order and stops at the first one that warns, so a document gives
                // at most one warning.
                for (int i = 0; i < document.Pages.Count; i++)
                {
                    if (CheckJpegBaselineBitDepth(document.Pages[i], parameters))
                    {
                        break;
                    }
                }
            }

            m_directoryDecoder.SaveDocument(document, new VDBStream(stream), pageIndex, compression, savingMode, options, parameters);
        }

        /// <summary>
        /// Format identity; B and C are given the same string.
        /// </summary>
        private void InitializeFormatInfo()
        {
            A = ImageGear.Formats.ImGearFormats.DICOM;
            B = QHC.B(4465);
            C = QHC.B(4465);
            D = QHC.B(195929);
        }
        /// <summary>
        /// Detection without the info and parameter arguments is not supported and always reports
        /// INVALID_IMG_FILE.
        /// </summary>
        public override bool JP(VDB stream)
        {
            ImGearException.ThrowError(ImGearErrorCodes.INVALID_IMG_FILE);
            return false;
        }

        public override bool JP(VDB stream, ref CY info, BY parameters, ImageGear.Formats.ImGearLoadOptions options)
        {
            bool result = false;

            // 132 equals VN + WN. SOB runs only when KB accepts that length; otherwise detection
            // answers false.
            if (stream.KB(132L))
            {
                // The byte order is saved and restored around SOB, so later readers see the stream
                // in the state the caller left it in.
                ABB savedByteOrder = stream.BC;
                result = DicomCodec.SOB(stream, new DicomCodec.QFC(), parameters as DicomParameters);
                stream.BC = savedByteOrder;
            }

            return (result);
        }

        public override void EP(VDB source, VDB destination, ImGearMetadataHead metadata)
        {
            // Rewinds the source and reads page 0's header with the current control values. TOB
            // writes source to destination with the new metadata only when both CR.J and CR.K are
            // nonzero; otherwise INVALID_PARAMETER is reported.
            source.OB(0, RDB.RDB_BEGIN);
            DicomParameters parameters = (DicomParameters)PP();
            DicomCodec.UFC info = (DicomCodec.UFC)m_directoryDecoder.RP(source, 0, false, parameters);

            {
                if (info.CR.J != 0)
                {
                    if (info.CR.K != 0)
                    {
                        ((DicomCodec)m_directoryDecoder).TOB(source, destination, metadata, info);
                        return;
                    }
                }
            }

            ImGearException.ThrowError(ImGearErrorCodes.INVALID_PARAMETER, QHC.B(195970));
        }

        /// <summary>
        /// Single-page metadata replacement is the page 0 case of IP.
        /// </summary>
        public override void HP(VDB source, VDB destination, ImGearMetadataHead metadata)
        {
            IP(source, destination, metadata, 0);
        }

        /// <summary>
        /// Same check-and-copy sequence as EP, except that any failure inside TOB is reported as
        /// FILE_WRITE instead of passing the original exception on.
        /// </summary>
        public override void IP(VDB source, VDB destination, ImGearMetadataHead metadata, int pageIndex)
        {
            source.OB(0, RDB.RDB_BEGIN);
            DicomParameters parameters = (DicomParameters)PP();
            DicomCodec.UFC info = (DicomCodec.UFC)m_directoryDecoder.RP(source, 0, false, parameters);

            {
                if (info.CR.J != 0)
                {
                    if (info.CR.K != 0)
                    {
                        try
                        {
                            ((DicomCodec)m_directoryDecoder).TOB(source, destination, metadata, info);
                        }
                        catch (Exception)
                        {
                            ImGearException.ThrowError(ImGearErrorCodes.FILE_WRITE, QHC.B(196055));
                        }
                        return;
                    }
                }
            }
            ImGearException.ThrowError(ImGearErrorCodes.INVALID_PARAMETER, QHC.B(195970));

        }
  
        /// <summary>
        /// Metadata of the first page.
        /// </summary>
        public override ImGearMetadataHead FP(VDB stream, ImageGear.Formats.ImGearLoadOptions options)
        {
            return GP(stream, 0, options);
        }

        /// <summary>
        /// Reads only the header and metadata of the given page (third argument true) and wraps the
        /// metadata root in a head that takes the root node's format. When the header or its
        /// metadata is absent, a warning is raised and null is returned.
        /// </summary>
        public override ImGearMetadataHead GP(VDB stream, int pageIndex, ImageGear.Formats.ImGearLoadOptions options)
        {
            ImGearMetadataHead metadataHead = null;
            {
                IY info = m_directoryDecoder.RP(stream, pageIndex, true, PP());
                if (info != null)
                {
                    if (info.AL != null)
                    {
                        metadataHead = new ImGearMetadataHead(((ImGearMetadataNode)info.AL).Format);
                        metadataHead.Child = (ImGearMetadataNode)info.AL;
                    }
                    else
                    {
                        ImGearWarning.D(ImGearErrorCodes.ATTR_MISSING, QHC.B(196100));
                    }
                }
                else
                {
                    ImGearWarning.D(ImGearErrorCodes.ATTR_MISSING, QHC.B(196165));
                }
            }
            return metadataHead;
        }

        /// <summary>
        /// Value bag that PP fills and that CheckJpegBaselineBitDepth and the codec read. ZC is the
        /// transfer syntax the save check compares against, and WC is the one VF maps.
        /// </summary>
        public class DicomParameters : BY
        {
            public ImageGear.Formats.DICOM.ImGearDICOMTransferSyntaxes WC;
            public bool XC;
            public bool YC;
            public ImageGear.Formats.DICOM.ImGearDICOMTransferSyntaxes ZC;
            public bool AD;
            public bool BD;
            public ImageGear.Formats.DICOM.ImGearDICOMPlanarConfigurations CD;
            public bool DD;
            public bool ED;
            public bool FD;
            public bool GD;
            public bool HD;

            public DicomParameters()
            {
            }

            /// <summary>
            /// Maps WC to a StageKind. For example, EXPLICIT_VR_LE gives Fifth and PART_10 gives
            /// Third, while UNKNOWN, AUTODETECT and any value not listed all fall back to First.
            /// </summary>
            public StageKind VF
            {
                get
                {
                    StageKind syntax;
                    switch (this.WC)
                    {
                        case ImageGear.Formats.DICOM.ImGearDICOMTransferSyntaxes.UNKNOWN:
                        case ImageGear.Formats.DICOM.ImGearDICOMTransferSyntaxes.AUTODETECT:
                            syntax = StageKind.First;
                            break;
                        case ImageGear.Formats.DICOM.ImGearDICOMTransferSyntaxes.IMPLICIT_VR_LE:
                            syntax = StageKind.Second;
                            break;
                        case ImageGear.Formats.DICOM.ImGearDICOMTransferSyntaxes.EXPLICIT_VR_LE:
                            syntax = StageKind.Fifth;
                            break;
                        case ImageGear.Formats.DICOM.ImGearDICOMTransferSyntaxes.EXPLICIT_VR_BE:
                            syntax = StageKind.Fourth;
                            break;
                        case ImageGear.Formats.DICOM.ImGearDICOMTransferSyntaxes.PART_10:
                            syntax = StageKind.Third;
                            break;
                        default:
                            syntax = StageKind.First;
                            break;
                    }
                    return syntax;
                }
            }
        }
    }
}
