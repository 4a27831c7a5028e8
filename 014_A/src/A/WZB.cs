/*
 * Implements the JPEG/Exif JPEG format handler: it detects files by their leading marker, reads
 * pages through a TZB reader that decodes the header once and keeps the decoder state, and writes
 * pages by copying the UZB options into MBC encoder options. Reading runs RP to create the reader,
 * UP to build an empty page from the decoded header, then TP to fill the pixels. The page gets its
 * resolution from Exif or APP0 data and an ICC profile joined from APP2 metadata chunks. Option
 * defaults live in the G control collection, and PP turns them into a UZB.
 */
using System;

using ImageGear.Core;
using ImageGear.Formats;
using ImageGear.Formats.JPG;


namespace A
{
    internal class WZB : LY
    {
        /// <summary>
        /// Tag of the leaf under each APP2 metadata tree that holds that chunk's payload bytes;
        /// ReadColorProfile and HasDuplicateChunks both look it up.
        /// </summary>
        private const int DataBitsTag = 393;

        public WZB()
        {
            this.InitializeFormatInfo();
            this.InitializeControls();
        }
        /// <summary>
        /// Returns the object used to save the page with the stored JPEG options.
        /// </summary>
        /// <param name="page">
        ///		ImGearRasterPage object, which is saved.
        ///	</param>
        /// <param name="optionsData">
        ///		BY object where the JPEG specific options are stored.
        ///	</param>
        /// <param name="compression">
        ///		An ImGearCompressions value that specifies the image compression.
        ///	</param>
        /// <param name="options">
        ///		An ImGearSaveOptions that specifies the save options for image compression.
        ///	</param>
        /// <param name="flag">
        ///		Passed on to the encoder.
        /// </param> 
        public override XY GQ(ImGearRasterPage page, BY optionsData, ImGearCompressions compression, ImGearSaveOptions options, bool flag)
        {
            // The cast assumes optionsData came from PP or is another UZB; any other BY type
            // throws InvalidCastException. The ten assignments pair fields across the two option
            // types, so a field added to UZB must also be mapped here and in EQ.
            UZB jpegOptions = (UZB)optionsData;
            MBC.YZB encoderOptions = new MBC.YZB();

            encoderOptions.A = jpegOptions.KB;
            encoderOptions.D = jpegOptions.LB;
            encoderOptions.E = jpegOptions.MB;
            encoderOptions.F = jpegOptions.NB;
            encoderOptions.B = jpegOptions.OB;
            encoderOptions.C = jpegOptions.PB;
            encoderOptions.G = jpegOptions.QB;
            encoderOptions.H = jpegOptions.RB;
            encoderOptions.I = jpegOptions.SB;
            encoderOptions.J = jpegOptions.TB;

            return MBC.KD(page, encoderOptions, flag, options);
        }
        #region Constants
        private void InitializeFormatInfo()
        {
            this.A = ImGearFormats.ExifJpeg;

            this.B = GFC.B(4498);
            this.C = GFC.B(5332);
            this.D = GFC.B(5389);
            this.F = GFC.B(5414);
        }
        #endregion Constants

        #region Controls original
        private void InitializeControls()
        {
            // The names and value types registered here must match the casts in PP, which reads
            // them back by the same names. For example, changing the default 70 to 70.0 would box
            // a double and make PP's (int) unboxing throw.
            this.G.B(new ImGearControlParameter(GFC.B(4093), /* default value */70));
            this.G.B(new ImGearControlParameter(GFC.B(4108), /* default value */ImGearDecimationTypes.Decimate44));
            this.G.B(new ImGearControlParameter(GFC.B(4137), /* default value */false));
            this.G.B(new ImGearControlParameter(GFC.B(4170), /* default value */true));
            this.G.B(new ImGearControlParameter(GFC.B(4219), /* default value */0));
            this.G.B(new ImGearControlParameter(GFC.B(4236), /* default value */1));
            this.G.B(new ImGearControlParameter(GFC.B(4255), /* default value */true));
            this.G.B(new ImGearControlParameter(GFC.B(4286), /* default value */false));
            this.G.B(new ImGearControlParameter(GFC.B(4317), /* default value */true));
            this.G.B(new ImGearControlParameter(GFC.B(3861), /* default value */ImGearQuadComponentColorSpace.YCCK));
        }
        #endregion Controls original

        public override void IP(VDB source, VDB destination, ImGearMetadataHead metadata, int pageNumber)
        {
            // Only page 0 is accepted, so a JPEG is handled as a single-page image.
            if (pageNumber > 0)
                ImGearException.ThrowError(ImGearErrorCodes.InvalidPageNumber);

            if (metadata.Format != ImGearMetadataFormats.ExifJpeg)
                ImGearException.ThrowError(ImGearErrorCodes.InvalidParameter, GFC.B(27530));

            if (metadata.Child == null || !(metadata.Child is ImGearMetadataTree))
                ImGearException.ThrowError(ImGearErrorCodes.InvalidParameter, GFC.B(27621));

            // The child tree must itself be Exif JPEG metadata with tag 46; the first and third
            // checks report the same message string.
            if (metadata.Child.Format != ImGearMetadataFormats.ExifJpeg || metadata.Child.Tag != 46)
                ImGearException.ThrowError(ImGearErrorCodes.InvalidParameter, GFC.B(27530));

            // MBC.U moves both streams while it copies the data with the new metadata. Saving and
            // restoring GB leaves the callers' positions unchanged afterwards.
            long sourcePosition = source.GB;
            long destinationPosition = destination.GB;

            MBC.U(source, destination, metadata);

            source.GB = sourcePosition;
            destination.GB = destinationPosition;
        }
        public override ImGearRasterPage UP(IY reader)
        {
            TZB dudObj = (TZB) reader;
            ImGearRasterPage dp = null;
            ImGearColorSpace cs;
            int[] bps = null;

            MBC.EBC ijg = dudObj.YI;
            MBC.EAC codec = ijg.A;
            if (codec == null)
                ImGearException.ThrowError(ImGearErrorCodes.InternalError, GFC.B(27690));

            // XC is run on the codec before its fields are read, and the page is sized from
            // codec.F and codec.E after it.
            codec.XC (ijg);
            cs = codec.YC;

            // Each of the codec.G channels gets the same depth codec.D. For example, G = 3 and D =
            // 8 gives bps = {8, 8, 8}.
            bps = new int[codec.G];
            for (int i = 0; i < codec.G; i++)
            {
                bps[i] = codec.D;
            }
            dp = new ImGearRasterPage((int)codec.F, (int)codec.E, cs, bps, false);

            if (dudObj.AL!= null)
            {
                dp.Metadata.Child = dudObj.AL;
            }

            // Starts from an empty 0/1 resolution with unspecified units, so the page always has a
            // resolution even when the file has no Exif or APP0 data.
            dp.DIB.ImageResolution = new ImGearResolution(0, 1, 0, 1, ImGearResolutionUnits.NotSpecified);

            if (ijg.G != null)
            {
                // The resolution from the Exif block (ijg.G) replaces the default when that block
                // is present.
                dp.DIB.ImageResolution = SCC.GNB(ijg.G.FC.A, ImGearResolutionUnits.NotSpecified);
            }

            //if there any empty resolution - try to take it from APP0
            if (dp.DIB.ImageResolution.XNumerator == 0 && dp.DIB.ImageResolution.YNumerator == 0)
            {
                // APP0 is used only if the resolution so far has both numerators 0 and unspecified
                // units, so a usable Exif resolution is kept.
                if (dp.DIB.ImageResolution.Units == ImGearResolutionUnits.NotSpecified)
                {
                    if (ijg.F != null)
                    {
                        // An APP0 unit code of 1 maps to AspectRatio, 2 maps to PointsPerInch, and
                        // any other code maps to NotSpecified.
                        ImGearResolutionUnits units = (ImGearResolutionUnits)((ijg.F.JB == 1) ? ImGearResolutionUnits.AspectRatio : (ijg.F.JB == 2) ? 
                            ImGearResolutionUnits.PointsPerInch : ImGearResolutionUnits.NotSpecified);

                        // A zero or negative APP0 density on either axis resets the resolution to
                        // the empty default. For example, KB = 72 and LB = 0 gives 0/1, 0/1.
                        if ((ijg.F.KB <= 0) || (ijg.F.LB <= 0))
                        {
                            dp.DIB.ImageResolution = new ImGearResolution(0, 1, 0, 1, ImGearResolutionUnits.NotSpecified);
                        }
                        else
                        {
                            dp.DIB.ImageResolution = new ImGearResolution((int)ijg.F.KB, 1, (int)ijg.F.LB, 1, units);
                        }
                    }
                }
            }

            byte[] profile = (dudObj.AL != null) ? ReadColorProfile(dudObj.AL) : null;
            if (profile != null)
            {
                try
                {
                    // A profile the library rejects does not fail the load. It becomes a warning,
                    // and the page keeps no color profile.
                    dp.ColorProfile = new ImGearColorProfile(profile);
                }
                catch (Exception icmEx)
                {
                    ImGearWarning.D(ImGearErrorCodes.InvalidColorProfile, icmEx.Message);
                }
            }
            
            return dp;
        }
        /// <summary>
        /// Returns the child index of the first entry not yet taken and marks that entry as taken
        /// by setting its A to -1. Because mrkVal starts at int.MaxValue, the first unused entry
        /// always passes the test and the loop stops there. Successive calls therefore return the
        /// indices in the order AddChunk stored them, and -1 once every entry is taken.
        /// </summary>
        private int TakeNextChunk(ref WZB.VZB[] chunks)
        {
            int pos = -1;
            int mrkVal = int.MaxValue;

            for (int i = 0; i < chunks.Length; i++)
            {
                if ((chunks[i].A > -1) && (mrkVal >= chunks[i].B))
                {
                    mrkVal = chunks[i].B;
                    pos = chunks[i].A;
                    chunks[i].A = -1;
                    break;
                }
            }

            return pos;
        }
        /// <summary>
        /// Reports true only when at least two chunks exist and the first 20 payload bytes of the
        /// first two chunks are identical. A single chunk, a missing payload or a payload shorter
        /// than 20 bytes gives false.
        /// </summary>
        private bool HasDuplicateChunks(ImGearMetadataTree tree, int[] indices)
        {
            bool retVal = false;
            int startOfData = 20;

            if (indices.Length > 1)
            {
                byte[] d11 = (byte[])((ImGearMetadataTree)tree.Children[indices[0]]).Children.LookUpLeaf(DataBitsTag).Data;
                byte[] d22 = (byte[])((ImGearMetadataTree)tree.Children[indices[1]]).Children.LookUpLeaf(DataBitsTag).Data;
                if (d11 == null || d22 == null || d11.Length < startOfData || d22.Length < startOfData)
                {
                    return false;
                }
                retVal = true;
                for (int i = 0; i < startOfData; i++)
                {
                    if (d11[i] != d22[i])
                    {
                        retVal = false;
                        break;
                    }
                }
            }

            return retVal;
        }
        private byte[] ReadColorProfile(ImGearMetadataTree tree)
        {
            WZB.VZB[] arr1 = null;
            byte[] retVal = null;

            // Only tree nodes are examined. For each APP2 node, its MarkerID leaf is stored as the
            // sequence byte together with the node's position in tree.Children, so that the
            // payload can be found again by index.
            foreach (ImGearMetadataNode node in tree.Children)
            {
                if (node is ImGearMetadataTree)
                    switch (node.Tag)
                    {
                        /* APP2 marker */
                        case 65506:
                            {
                                byte b2 = (byte)((ImGearMetadataTree)node).Children.L(ImGearJPEGTagIDs.MarkerID).Data;
                                this.AddChunk(ref arr1, b2, tree.Children.IndexOf(node));
                                break;
                            }
                    }
            }

            if (arr1 != null)
            {
                // ii receives one child index per collected chunk, in the order TakeNextChunk
                // hands them out.
                int[] ii = new int[arr1.Length];
                for (int i = 0; i < ii.Length; i++)
                {
                    ii[i] = TakeNextChunk(ref arr1);
                }

                // If the first two chunks start with the same 20 bytes, no profile is built; a
                // warning is issued and null is returned.
                if (!HasDuplicateChunks(tree, ii))
                {
                    for (int i = 0; i < ii.Length; i++)
                    {
                        byte[] curData = (byte[])((ImGearMetadataTree)tree.Children[ii[i]]).Children.LookUpLeaf(DataBitsTag).Data;
                        // Each pass makes room for the next payload and copies it into the last
                        // count bytes. For example, payloads of 100 and 50 bytes give a 150-byte
                        // array with the second payload starting at offset 100.
                        int count = curData.Length;

                        if (retVal != null)
                        {
                            retVal = (byte[])RAB.K(retVal, (retVal.Length + count));
                        }
                        else
                        {
                            retVal = new byte[count];
                        }

                        Array.Copy(curData, 0, retVal, (retVal.Length - count), count);
                    }
                }
                else
                {
                    ImGearWarning.D(ImGearErrorCodes.InvalidColorProfile, GFC.B(27743));
                }
            }

            return retVal;
        }
        /// <summary>
        /// Grows the array by one entry, keeping all earlier entries and appending (index,
        /// sequence) at the end. A null array becomes a one-entry array, so the first call needs no
        /// preallocation.
        /// </summary>
        private void AddChunk(ref WZB.VZB[] chunks, byte sequence, int index)
        {
            if(chunks == null)
            {
                chunks = new WZB.VZB[1];
                chunks[0].B = sequence;
                chunks[0].A = index;
                return;
            }

            VZB[] destinationArray = new VZB[chunks.Length + 1];
            for (int i = 0; i < chunks.Length; i++)
            {
                destinationArray[i].A = chunks[i].A;
                destinationArray[i].B = chunks[i].B;
            }

            chunks = (VZB[])destinationArray.Clone();
            chunks[chunks.Length - 1].B = sequence;
            chunks[chunks.Length - 1].A = index;
        }
        public override bool JP(VDB stream)
        {
            // Fewer than two available bytes (as KB reports them) means the stream cannot start
            // with the two-byte JPEG start-of-image marker.
            if (!stream.KB(2L))
            {
                return false;
            }
            // The byte order is set to ABB.B before the marker is read, so the two bytes are
            // combined in the order the comparison below expects.
            stream.BC = ABB.B;
            ushort look = (ushort)stream.DC();
            if (look == /*0xffd8*/65496) return true;
            return false;
        }
        public override IY RP(VDB stream, int pageNumber, bool infoOnly, BY options)
        {
            TZB dudObj = new TZB();
            dudObj.EL(stream, (UZB) options);
            return dudObj;
        }
        /// <summary>
        /// Works like RP but always uses a fresh UZB with its field defaults instead of caller
        /// options. pageNumber is not used.
        /// </summary>
        public IY VLB(VDB stream, int pageNumber)
        {
            TZB dudObj = new TZB();
            BY options = new UZB();
            dudObj.EL(stream, (UZB) options);
            return dudObj;
        }
        public override BY PP()
        {
            UZB dudObj = new UZB();

            dudObj.KB = (int)G.GetByName(GFC.B(4093)).Value;
            dudObj.LB = (ImGearDecimationTypes)G.GetByName(GFC.B(4108)).Value;
            dudObj.MB = (bool)G.GetByName(GFC.B(4137)).Value;
            dudObj.NB = (bool)G.GetByName(GFC.B(4170)).Value;
            dudObj.OB = (int)G.GetByName(GFC.B(4219)).Value;
            dudObj.PB = (int)G.GetByName(GFC.B(4236)).Value;
            dudObj.QB = (bool)G.GetByName(GFC.B(4255)).Value;
            dudObj.RB = (bool)G.GetByName(GFC.B(4286)).Value;
            dudObj.SB = (bool)G.GetByName(GFC.B(4317)).Value;
            dudObj.TB = (ImGearQuadComponentColorSpace)G.GetByName(GFC.B(3861)).Value;

            return dudObj;
        }
        public override int WO(VDB stream, BY options)
        {
            // Reports 1 for any stream and options, without reading the stream.
            return 1;
        }
        public override void EQ(ImGearRasterPage page, VDB stream, int pageNumber, ImGearCompressions compression, ImGearSavingModes savingMode,
            ImGearSaveOptions saveOptions, BY options)
        {
            UZB jpegOptions = (UZB)options;
            MBC.YZB encoderOptions = new MBC.YZB();

            encoderOptions.A = jpegOptions.KB;
            encoderOptions.D = jpegOptions.LB;
            encoderOptions.E = jpegOptions.MB;
            encoderOptions.F = jpegOptions.NB;
            encoderOptions.B = jpegOptions.OB;
            encoderOptions.C = jpegOptions.PB;
            encoderOptions.G = jpegOptions.QB;
            encoderOptions.H = jpegOptions.RB;
            encoderOptions.I = jpegOptions.SB;
            encoderOptions.J = jpegOptions.TB;

            MBC.JD(page, stream, saveOptions, encoderOptions);
        }

        /// <summary>
        /// <para>Reads specified page from the image file.</para> 
        /// </summary>
        /// <param name="stream">
        ///		Input binary stream.
        ///	</param>
        /// <param name="pageNumber">
        ///		Number of page to read.
        ///	</param>
        /// <param name="flags">
        ///		Specifies whether the image data and the metadata are loaded.
        ///	</param>
        /// <param name="options">
        ///		A reference to a BY class derivative that stores the JPEG options.
        ///	</param>
        public override ImGearPage KP(VDB stream, int pageNumber, MY flags, BY options)
        {
            IY fmtRW = null;
            ImGearRasterPage dp;

            // With LoadImage set, the full reader is created and the pixels are decoded. Otherwise
            // only the header is read (infoOnly true) and the page is returned with its pixels not
            // allocated.
            if ((flags & MY.LoadImage) != 0)
            {
                fmtRW = RP(stream, pageNumber, false, options);
                dp = UP (fmtRW);
                // The palette and the pixel allocation must be set up before TP decodes into
                // dp.DIB.
                dp.DIB.Palette = fmtRW.CL;
                dp.DIB.AllocateImage();
                TP(dp, stream, fmtRW);

                if ((flags & MY.LoadMetadata) != 0)
                {
                    // The metadata is assigned after TP because TP replaces fmtRW.AL with the
                    // metadata from the completed decode.
                    if (dp.Metadata != null)
                        dp.Metadata.Child = fmtRW.AL;
                }
            }
            else
            {
                fmtRW = RP(stream, pageNumber, true, options);
                dp = UP(fmtRW);
            }

            return dp;
        }

        public override void TP(ImGearRasterPage page, VDB stream, IY reader)
        {
            TZB dudObj = (TZB)reader;
            LBB dib = (LBB)page.DIB;

            // stream.OB is called with ZI, the offset EL recorded before the header was decoded,
            // so that MBC.AB works from the start of the JPEG data.
            long xx = stream.OB(dudObj.ZI, 0);
            MBC.AB(dib, stream, dudObj.YI);

            dudObj.AL = dudObj.YI.M;
        }

        /// <summary>
        /// Checks whether the JPEG image has to be read in several steps.
        /// If the image has an Exif tag, the Exif reader decides; otherwise an image
        /// with the required APP0 data is handed over to the JPEG reader.
        /// </summary>
        /// <param name="stream">
        ///		Input binary stream.
        ///	</param>
        /// <param name="pageNumber">
        ///		Current page.
        ///	</param>
        /// <param name="flag">
        ///		Not used.
        ///	</param>
        /// <param name="options">
        ///		A reference to a BY class derivative that stores the JPEG options.
        ///	</param>
        public override JY ZP(VDB stream, int pageNumber, bool flag, BY options)
        {
            JY retVal = null;

            /*
            * Create then read once.
            */
            TZB dudObj = new TZB();
            // Decoding the header once gives both the Exif and APP0 blocks that the tests below
            // inspect.
            dudObj.EL(stream, (UZB) options);
            if(dudObj.YI == null)
                ImGearException.ThrowError(ImGearErrorCodes.ReadError);

            /*Study if it has Exif tag.*/
            MBC.EBC ijg = dudObj.YI;
            if (ijg.G != null)
            {
                if (ijg.G.FC == null)
                    ImGearException.ThrowError(ImGearErrorCodes.ReadError);

                // An Exif block takes priority: if its reader returns a context, that context is
                // returned without checking APP0.
                retVal = ijg.G.FC.M(stream);
                if (retVal != null) return retVal;
            }
            // Without an Exif result, a PAC context that carries the decoder state is returned
            // only when the APP0 block has a nonzero NB. Otherwise null is returned.
            if (ijg.F != null && ijg.F.NB != 0 && ijg.F.NB != 0)
            {
                MBC.QAC.PAC qg = new MBC.QAC.PAC();

                qg.YI = dudObj.YI;

                return qg;
            }
            return null;
        }
        public override ImGearRasterPage BQ(JY context)
        {
            // BQ and AQ dispatch on the context type ZP returned: Exif thumbnail processors and
            // PAC contexts each go to their own loader or saver. Any other context yields null
            // from BQ and does nothing in AQ.
            if (context is ExifReaderWriter.ThumbnailProcessor) 
                return ExifReaderWriter.LoadThumbnail((ExifReaderWriter.ThumbnailProcessor) context);
            if (context is MBC.QAC.PAC)
                return MBC.QAC.ND((MBC.QAC.PAC) context);
            return null;
        }
        public override void AQ(ImGearRasterPage page, VDB stream, JY context)
        {
            if (context is ExifReaderWriter.ThumbnailProcessor)
            {
                ExifReaderWriter.SaveThumbnail(page, stream, (ExifReaderWriter.ThumbnailProcessor) context);
            }
            else if (context is MBC.QAC.PAC)
            {
                MBC.QAC.MD(page, stream, (MBC.QAC.PAC) context);
            }
        }

        #region Unexported

        /// <summary>
        /// Reader state kept between RP/ZP and UP/TP: YI holds the decoded JPEG structures and ZI
        /// holds the stream offset where the JPEG data starts.
        /// </summary>
        public class TZB : IY
        {
            public MBC.EBC YI;
            public long ZI;

            public TZB()
            {
            }

            public void EL(VDB file, WZB.UZB loadOptions)
            {
                // GB is read before decoding, so ZI holds the position the stream had when EL was
                // called.
                this.ZI = file.GB; // start offset of JPEG data
                MBC decoder = new MBC();
                MBC.YZB options = new MBC.YZB(loadOptions);
                this.YI = decoder.V(file, options);
                // AL receives the metadata from the header decode, and TP later replaces it with
                // the metadata from the full decode.
                this.AL = this.YI.M;
            }
            public override ImGearCompressions ZK
            {
                get
                {
                    return ImGearCompressions.JPEG;
                }
            }
        }
        /// <summary>
        /// Holds the ten JPEG options in the same order as the controls registered in
        /// InitializeControls; PP fills them and GQ/EQ copy them into MBC.YZB.
        /// </summary>
        public class UZB : BY
        {
            public UZB()
            {
            }

            public int KB;
            public ImGearDecimationTypes LB;
            public bool MB;
            public bool NB;
            public int OB;
            public int PB;
            public bool QB;
            public bool RB;
            public bool SB;
            public ImGearQuadComponentColorSpace TB;
        }

        public enum SZB : int
        {
            A = 0,
            B = 1,
            C = 2,
        }
        /// <summary>
        /// Describes one APP2 chunk: A is its index in the metadata tree's children (set to -1 once
        /// TakeNextChunk takes it), and B is its sequence byte.
        /// </summary>
        public struct VZB
        {
            public int A;
            public int B;
        }
        #endregion Unexported
    }
}
