/*
 * Reads PNG streams into ImageGear raster pages. JP compares the first bytes of a stream with the
 * eight-byte signature in DN. RP fills a DZB by letting ZEB walk the chunk list and hand each
 * chunk tag to a handler, which updates the shared reader parameters (SI), a 256-entry palette and
 * a metadata tree. UP then turns that DZB into an ImGearRasterPage with its color space, bits per
 * sample, resolution, transparency, metadata and ICC profile. The constructor registers five
 * control parameters in G, PP copies their values into an EZB options object, and RP takes its
 * alpha flag from that object. HFB rebuilds a physical-dimensions chunk from page metadata and REB
 * queues it, while SEB writes one chunk record to a stream.
 */
using System;
using System.Collections.Generic;
using System.IO;
using ImageGear.Core;
using ImageGear.Formats;

namespace ImageGear.Formats.Common
{
    /// <summary>
    /// Decoder/Encoder for the PNG file format.
    /// </summary>
    internal partial class GZB : LY
    {
        #region Private Constants

        /// <summary>
        /// Constants representing the PNG chunk tags
        /// </summary>

        private const string RL = "pHYs";
        private const string SL = "PLTE";
        private const string TL = "IDAT";
        private const string UL = "IEND";
        private const string VL = "IHDR";
        private const string WL = "tRNS";
        private const string XL = "gAMA";
        private const string YL = "cHRM";
        private const string ZL = "sRGB";
        private const string AM = "iCCP";
        private const string BM = "bKGD";
        private const string CM = "sBIT";
        private const string DM = "sPLT";
        private const string EM = "hIST";
        private const string FM = "tIME";
        private const string GM = "tEXt";
        private const string HM = "zTXt";
        private const string IM = "iTXt";
        private const string JM = "pCAL";
        private const string KM = "sCAL";
        private const string LM = "gIFx";
        private const string MM = "gIFg";
        private const string NM = "oFFs";
        private const string OM = "fRAc";
        private const string PM = "gIFt";

        private const int QM = 0x4F;

        /// <summary>
        /// Buffer size used for reading PNG files
        /// </summary>
        private const int FB = 32768;

        /// <summary>
        /// PNG encoder prefilter 'None'
        /// </summary>
        private const int RM = 0;

        /// <summary>
        /// PNG encoder prefilter 'Subtract'
        /// </summary>
        private const int SM = 1;

        private const int TM = 4;

        /// <summary>
        /// Size in bytes of the IHDR chunk.
        /// </summary>
        private const int UM = 13;

        private const byte VM = 235;

        /// <summary>
        /// Setting names. XQ and PP look up their control parameters by their own literal string
        /// keys, so these constants are not the keys used to search G anywhere in this class.
        /// </summary>
        private const string WM = "StripConfig";

        private const string XM = "BufferSize";

        private const string YM = "StripCount";

        private const string ZM = "CompLevel";

        private const string AN = "KeepAlpha";

        /// <summary>
        /// The name of the XMP chunk
        /// </summary>
        internal const string BN = "XML:com.adobe.xmp";
        
        private const int CN = -1;

        private const int EN = 0;

        private const int FN = 0;

        #endregion

        #region Default Constructor

        /// <summary>
        /// Constructor.
        /// </summary>
        public GZB()
        {
            // IQ sets the format identity (A) and the descriptive fields first. XQ then registers
            // the defaults that PP reads back, so any control parameter PP asks for must be
            // registered in XQ.
            IQ();
            XQ();
        }

        #endregion

        #region Public Members

        /// <summary>
        /// PNG file magic number.
        /// </summary>
        public static byte[] DN =
            { 137, 80, 78, 71, 13, 10, 26, 10 };

        #endregion

        #region Private Utility Functions

        /// <summary>
        /// Add a chunk to the list of chunks.
        /// </summary>
        /// <param name="chunkList">
        /// The list of chunks
        /// </param>
        /// <param name="chunkType">
        /// The chunk tag
        /// </param>
        /// <param name="chunkData">
        /// The data for the chunk
        /// </param>
        /// <param name="length">
        /// The length of the chunk
        /// </param>
        private static int REB(XYB chunkList, byte[] chunkType, byte[] chunkData, int length)
        {
            // Wraps the tag, data and length in a new WYB through E and appends it to chunkList.
            // The result is 0 whatever Add returns.
            WYB chunk;
            chunk = new WYB();
            chunk.E(chunkType, chunkData, length);
            int index;
            index = chunkList.Add(chunk);
            return 0;

        }

        /// <summary>
        /// Write a chunk to a stream.
        /// </summary>
        /// <param name="stream">
        /// The stream to write the chunk to.
        /// </param>
        /// <param name="chunkType">
        /// The chunk tag.
        /// </param>
        /// <param name="chunkData">
        /// The chunk data.
        /// </param>
        /// <param name="offset">
        /// The offset of the chunk data to write.
        /// </param>
        /// <param name="length">
        /// The length of the chunk for writing.
        /// </param>
        /// <param name="crc">
        /// The crc value of the chunk.
        /// </param>
        private static int SEB(YDB stream, byte[] chunkType, byte[] chunkData, int offset, int length, int crc)
        {
            // Fields are written in PNG chunk order: the four-byte length, the first four bytes of
            // chunkType, the data slice starting at offset with length bytes, then the crc. When
            // chunkData is null the data step is skipped, but the length argument is still written
            // as given.
            stream.IB(length);
            stream.IB(chunkType, 0, 4);
            if (chunkData != null)
                stream.IB(chunkData, offset, length);
            stream.IB(crc);
            return 0;
        }

        /// <summary>
        /// Returns the ones complement of the input.
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        private int TEB(int input)
        {
            // XOR with -1 flips all 32 bits. For example, 0x00000000 becomes 0xFFFFFFFF and
            // 0x12345678 becomes 0xEDCBA987. KFB applies this to the running CRC as the last step
            // of the CRC-32 convention, which starts the value at -1 and complements it at the
            // end.
            return input ^ -1;
        }

        #endregion

        #region Codec Methods

        /// <summary>
        /// Initialize class members
        /// </summary>
        private void IQ()
        {
            // A identifies this codec as PNG. B through F receive fixed strings that are stored as
            // given and are not parsed in this class.
            A = ImGearFormats.PNG;
            B = "/*5}L8Rv6gHi8e0aQ<p**/";
            C = "/*GWhtx5kL!T]ACaWDcJa4Zc1<_JLZ62YL*/";
            D = "/*,D_'*/";
            F = "/*X?['*/";
        }
      
        /// <summary>
        /// Initialize control parameters for this codec
        /// </summary>
        private void XQ()
        {
            // Registers five parameters with defaults 0, 0, 0, 6 and true. PP reads them back by
            // the same literal keys and casts them in this order, so a key changed here must also
            // be changed there. Each default's boxed type must also stay compatible with PP's
            // cast: the first as ImGearPNGStrip, the next three as int and the last as bool.
            G.B(new ImGearControlParameter
                ("/*/b-+3Z!q*/", 0));
            G.B(new ImGearControlParameter
                ("/*$)(1hPw?)*/", 0));
            G.B(new ImGearControlParameter
                ("/*+m305WieU2*/", 0));
            G.B(new ImGearControlParameter
                ("/*k2Qis{6E/RT*/", 6));
            G.B(new ImGearControlParameter
                ("/*!E!B/Uk[?*/", true));
        }

        /// <summary>
        /// Create a options structure
        /// </summary>
        public override BY PP()
        {
            // Each call creates a new EZB whose JB fields A to E take a snapshot of the current
            // parameter values, so later changes to G do not alter an options object already
            // created. RP later reads JB.E as the alpha flag.
            EZB returnVal;
            returnVal = new EZB();
            ((EZB)returnVal).JB.A =
                (ImGearPNGStrip)
                 G.GetByName("/*/b-+3Z!q*/").Value;
            ((EZB)returnVal).JB.B =
                (int)G.GetByName("/*$)(1hPw?)*/").Value;
            ((EZB)returnVal).JB.C =
                (int)G.GetByName("/*+m305WieU2*/").Value;
            ((EZB)returnVal).JB.D =
                (int)G.GetByName("/*k2Qis{6E/RT*/").Value;
            ((EZB)returnVal).JB.E =
                (bool)G.GetByName("/*!E!B/Uk[?*/").
                Value;
            return returnVal;
        }

        /// <summary>
        /// Check to see if the stream is a PNG
        /// </summary>
        /// <param name="stream">
        /// The stream to check
        /// </param>
        public override bool JP(YDB stream)
        {
            // Reads up to DN.Length (8) bytes. A short read returns false; otherwise every byte
            // must equal the signature. For example, a stream starting 137 80 78 71 13 10 26 10
            // passes, while one whose fifth byte differs fails at i = 4.
            int length;
            length = DN.GetLength(0);
            byte[] buffer;
            buffer = new byte[length];
            if (stream.NB(buffer, 0, length) == length)
            {
                for (int i = 0; i < length; i++)
                {
                    if (buffer[i] != DN[i])
                        return false;
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Check the specified stream IO permissions and
        /// availability.
        /// </summary>
        /// <param name="stream">
        /// Stream to write to.
        /// </param>
        /// <param name="options">
        /// Options for writing.
        /// </param>
        public override int WO(YDB stream, BY options)
        {
            // Returns 1 for any stream and options without inspecting either.
            return 1;
        }

        #endregion

        #region Extensions

        /// <summary>
        /// Scales a sample from the range 0..2^bitDepth-1 to 0..255 with truncating division,
        /// computing sample * 255 / i_max. For bitDepth 4, sample 7 gives 1785 / 15 = 119 and
        /// sample 15 gives 255; for bitDepth 8 the value is unchanged. UP uses it to turn tRNS
        /// samples into 8-bit transparency colors.
        /// </summary>
        private static byte QEB(short sample, int bitDepth)
        {
            uint i_max = (uint)((1 << bitDepth) - 1);
            return (byte)(sample * 0xFF / i_max);
        }

        /// <summary>
        /// Inverse of QEB, scaling from 0..255 to 0..2^bitDepth-1, also with truncation. For
        /// bitDepth 4, 255 maps to 15 and 128 maps to 1920 / 255 = 7, so QEB(UEB(x)) need not
        /// return x.
        /// </summary>
        private static short UEB(byte sample, int bitDepth)
        {
            uint i_max = (uint)((1 << bitDepth) - 1);
            return (short)(sample * i_max / 0xFF);
        }

        /// <summary>
        /// Create a page from the decoded PNG data
        /// </summary>
        /// <param name="data">The data read from the PNG file</param>
        /// <returns>ImGearRasterPage that results from the decoded data</returns>
        public override ImGearRasterPage UP(IY data)
        {
            // The page layout depends on the color type byte (SI.A.D, which AFB takes from header
            // byte 9) and the bit depth (SI.A.C, header byte 8). Only a branch that sets
            // bitsPerSample leads to a page. An unmatched color type, or an unsupported depth in
            // the gray/palette branch, returns null. data must be a DZB such as RP produces, or
            // the cast throws.
            DZB pngData;
            pngData = (DZB)data;
            ImGearRasterPage returnVal;
            returnVal = null;
            int[] bitsPerSample;
            bitsPerSample = null;
            ImGearColorSpace colorSpace;
            // LAB is only a starting value. Every switch branch that fills bitsPerSample also
            // replaces colorSpace, so LAB never reaches a created page.
            colorSpace = new
            ImGearColorSpace(
                  ImGearColorSpaceIDs.LAB);
            int extraSampleCount;
            extraSampleCount = 0;
            int origBPS;
            origBPS = pngData.SI.A.C;
            bool alpha;
            // SI.H is the alpha option that RP copies from the read options. It decides whether
            // the E and D branches add an extra alpha sample.
            alpha = pngData.SI.H;
            int numSamples;
            numSamples = 0;
            ImGearColorSpaceIDs rgbColorSpaceType;
            rgbColorSpaceType = ImGearColorSpaceIDs.LAB;
            switch (pngData.SI.A.D)
            {
                // Three equal samples at the header depth in RGB; the alpha flag plays no part
                // here. For example, depth 8 gives {8, 8, 8}.
                case GZB.BZB.B:
                    bitsPerSample = new int[3];
                    bitsPerSample[0] = origBPS;
                    bitsPerSample[1] = origBPS;
                    bitsPerSample[2] = origBPS;
                    colorSpace =
                        new ImGearColorSpace(
                            ImGearColorSpaceIDs.RGB);
                    break;
                case GZB.BZB.E:
                    // With the alpha flag set, this branch produces four samples in ARGB, so depth
                    // 16 gives {16, 16, 16, 16}. Without the flag it produces three samples in
                    // RGB.
                    if (alpha)
                    {
                        numSamples = 4;
                        rgbColorSpaceType =
                            ImGearColorSpaceIDs.ARGB;
                    }
                    else
                    {
                        numSamples = 3;
                        rgbColorSpaceType =
                            ImGearColorSpaceIDs.RGB;
                    }
                    bitsPerSample = new int[numSamples];
                    for (int i = 0; i < numSamples;
                       i++)
                        bitsPerSample[i] = origBPS;

                    colorSpace =
                        new ImGearColorSpace(
                            rgbColorSpaceType);
                    break;
                case GZB.BZB.A:
                case GZB.BZB.C:
                    // Produces one sample whose size is normalized: depth 2 is widened to 4, 16
                    // stays 16, and 1, 4 and 8 pass through unchanged. The inner switch accepts
                    // only 1, 4, 8 and 16, so any other depth leaves bitsPerSample null and no
                    // page is built.
                    extraSampleCount = origBPS;

                    if (origBPS == 2)
                        extraSampleCount = 4;
                    else if (origBPS == 16)
                        extraSampleCount = 16;

                    switch (extraSampleCount)
                    {
                        case 0x01:
                            bitsPerSample =
                                new int[1];
                            bitsPerSample[0] =
                                extraSampleCount;
                            break;
                        case 0x04:
                            bitsPerSample =
                                new int[1];
                            bitsPerSample[0] =
                                extraSampleCount;
                            break;
                        case 0x08:
                            bitsPerSample =
                                new int[1];
                            bitsPerSample[0] =
                                extraSampleCount;
                            break;
                        case 0x10:
                            bitsPerSample =
                                new int[1];
                            bitsPerSample[0] =
                                extraSampleCount;
                            break;
                    }
                    // Both branches share the same sample layout but get different color spaces. A
                    // becomes GRAY, while C, the branch for which RP keeps a trimmed palette,
                    // becomes GRAYPLUS.
                    if (pngData.SI.A.D == GZB.BZB.A)
                    {
                        colorSpace =
                            new ImGearColorSpace(
                                ImGearColorSpaceIDs.GRAY);
                    }
                    else
                    {
                        colorSpace =
                            new ImGearColorSpace(
                                ImGearColorSpaceIDs.GRAYPLUS);
                    }
                    break;
                case GZB.BZB.D:
                    // With the alpha flag set, this branch produces two samples in AGRAY, so depth
                    // 8 gives {8, 8}. Without the flag it produces one sample in GRAY.
                    if (alpha)
                    {
                        numSamples = 2;
                        rgbColorSpaceType =
                            ImGearColorSpaceIDs.AGRAY;
                    }
                    else
                    {
                        numSamples = 1;
                        rgbColorSpaceType =
                            ImGearColorSpaceIDs.GRAY;
                    }
                    bitsPerSample = new int[numSamples];
                    for (int j = 0; j < numSamples;
                        j++)
                        bitsPerSample[j] = origBPS;

                    colorSpace =
                        new ImGearColorSpace(
                            rgbColorSpaceType);
                    break;
            }
            // Width and height come from header fields A and B. Resolution comes from SI.D, which
            // RP seeds with denominators of 1 and no units and which IFB overwrites when the
            // physical chunk is read.
            if (bitsPerSample != null)
            {
                returnVal =
                    new ImGearRasterPage(
                        pngData.SI.A.A,
                        pngData.SI.A.B,
                        colorSpace,
                        bitsPerSample, false);
                returnVal.DIB.ImageResolution =
                    pngData.SI.D;
                // For C, XEB picks an index from the tRNS leaf. If CL exists and the index lies in
                // 0..CL.Length-1, that palette entry's RGB becomes the transparent color. XEB
                // returns -1 for a missing leaf, which fails the range test, so no transparency is
                // set.
                if (pngData.SI.A.D == GZB.BZB.C)
                {
                    int bKGDColorIndex;
                    bKGDColorIndex = XEB(pngData.AL);
                    if ((pngData.CL != null) &&
                        (bKGDColorIndex >= 0) &&
                        (bKGDColorIndex < pngData.CL.Length))
                    {
                        returnVal.Transparency =
                            new ImGearTransparency(
                                pngData.CL[bKGDColorIndex].Red,
                                pngData.CL[bKGDColorIndex].Green,
                                pngData.CL[bKGDColorIndex].Blue);
                    }
                }
                else if (pngData.SI.A.D ==
                    GZB.BZB.A)
                {
                    // For A, the tRNS leaf must hold a single short. It is scaled to 8 bits using
                    // the page's sample size (for example, value 10 with a 4-bit sample gives 170)
                    // and used for all three channels. Any other data type leaves transparency
                    // unset.
                    ImGearMetadataLeaf bKGDChunk =
                        pngData.AL.Children.LookUp(
                        ImGearPNGTagIDs.
                        tRNS) as
                        ImGearMetadataLeaf;
                    if (bKGDChunk != null)
                    {
                        if (bKGDChunk.Data is short)
                        {
                            byte graySample =
                                QEB(
                                    (short)
                                    bKGDChunk.Data,
                                    bitsPerSample[0]);
                            returnVal.Transparency =
                                new ImGearTransparency(
                                    graySample,
                                    graySample,
                                    graySample);
                        }
                    }
                }
                else if (pngData.SI.A.D ==
                    GZB.BZB.B)
                {
                    // For B, the tRNS leaf must be an array of three shorts, and each is scaled
                    // with its own channel's sample size. For example, {255, 0, 128} at depth 8
                    // stays {255, 0, 128}.
                    ImGearMetadataLeaf bKGDChunk =
                        pngData.AL.Children.LookUp(
                        ImGearPNGTagIDs.
                        tRNS) as
                        ImGearMetadataLeaf;
                    if (bKGDChunk !=
                        null)
                    {
                        Array array =
                            bKGDChunk.Data as
                            Array;
                        if (array.Length == 3)
                        {
                            if (array.
                                GetValue(0).
                                GetType() ==
                                typeof(short))
                            {
                                byte red =
                                    QEB(
                                        (short)
                                        array.
                                        GetValue(0),
                                        bitsPerSample
                                        [0]);
                                byte green =
                                    QEB(
                                        (short)
                                        array.
                                        GetValue(1),
                                        bitsPerSample
                                        [1]);
                                byte blue =
                                    QEB(
                                        (short)
                                        array.
                                        GetValue(2),
                                        bitsPerSample
                                        [2]);
                                returnVal.Transparency =
                                    new ImGearTransparency
                                    (red, green,
                                    blue);
                            }
                        }
                    }
                }
                // The tree ZEB built (decoder.AL), including every subtree added by the chunk
                // handlers, is attached as the page's metadata child.
                returnVal.Metadata.Child =
                    pngData.AL;
                byte[] iccProfile;
                // VEB returns a clone of the iCCP profile bytes, or null. If the
                // ImGearColorProfile constructor rejects the profile, the failure is reported
                // through ImGearWarning.D with the exception message, and the page is still
                // returned without a color profile.
                iccProfile = VEB(pngData.AL);
                if (iccProfile != null)
                {
                    try
                    {
                        returnVal.ColorProfile
                            =
                            new
                            ImGearColorProfile(
                                iccProfile);
                    }
                    catch (Exception ibe)
                    {
                        ImGearWarning.D(
                            ImGearErrorCodes.
                            PNG_ERROR_READING_ICC_PROFILE,
                            ibe.Message);
                    }
                }
            }
            return returnVal;
        }

        /// <summary>
        /// Finds the iCCP subtree through M and then its profile leaf through L. Only array data is
        /// taken, and it is cloned so that the profile built from it does not share the array held
        /// in the metadata tree. Returns null when either node is missing or the data is not an
        /// array.
        /// </summary>
        private byte[] VEB(ImGearMetadataTree metadata)
        {
            byte[] returnVal
                = null;
            ImGearMetadataTree iccProfileMT;
            iccProfileMT = metadata.Children.M(
               ImGearPNGTagIDs.
               iCCP);
            if (iccProfileMT != null)
            {
                ImGearMetadataLeaf iccProfileProfileMD;
                iccProfileProfileMD =
                    iccProfileMT.Children.L(ImGearPNGTagIDs.iCCPProfile);
                if (iccProfileProfileMD != null)
                {
                    if (iccProfileProfileMD.Data is
                        Array)
                    {
                        returnVal =
                            (byte[])
                            ((byte[])
                              iccProfileProfileMD.
                              Data).Clone();
                    }
                }
            }
            return returnVal;
        }

        /// <summary>
        /// Unboxes a short or an int to int. Any other object, including null, yields 0.
        /// </summary>
        private static int WEB(Object obj)
        {
            if (obj is short)
                return (short)obj;
            else if (obj is int)
                return (int)obj;
            else
                return 0;
        }

        /// <summary>
        /// Returns -1 when there is no tRNS leaf. For an array of bytes it returns the index of the
        /// smallest value, taking the first one on ties because the comparison is strict; for
        /// example, {255, 0, 128, 0} returns 1. Arrays of other element types, and empty arrays,
        /// keep -1, while non-array data is converted by WEB.
        /// </summary>
        private int XEB(ImGearMetadataTree metadata)
        {
            int returnVal;
            returnVal = -1;
            var bkgdNode = metadata.Children.LookUp(ImGearPNGTagIDs.tRNS);
            if (bkgdNode is ImGearMetadataLeaf)
            {
                ImGearMetadataLeaf bkgdChunk = bkgdNode as ImGearMetadataLeaf;
                if (bkgdChunk.Data is Array)
                {
                    Array arrayBkgdData =
                        bkgdChunk.Data as Array;
                    Type elementType =
                        bkgdChunk.Data.GetType().GetElementType();
                    // 256 is larger than any byte value, so the first element always becomes the
                    // initial candidate.
                    short brightest = 256;
                    for (int i = 0; i < arrayBkgdData.Length; i++)
                    {
                        if (elementType ==
                            typeof(byte))
                        {
                            byte colorIndex;
                            colorIndex = (byte)arrayBkgdData.GetValue(i);
                            if (brightest >
                                colorIndex)
                            {
                                brightest =
                                    colorIndex;
                                returnVal =
                                    i;
                            }
                        }
                    }
                }

                else
                {
                    returnVal =
                        WEB(bkgdChunk.Data);
                }
            }

            return returnVal;
        }

        /// <summary>
        /// This method reads a page of a multi-page image, or the only page of a single page image
        /// and decodes it to its native internal reader representation.  The page is not yet decompressed
        /// as that is the responsibility of the user of the file reader.
        /// </summary>
        /// <param name="stream">
        /// Stream to read from.
        /// </param>
        /// <param name="pageIndex">
        /// Index of the page.
        /// </param>
        /// <param name="readMetadata">
        /// Whether metadata is collected.
        /// </param>
        /// <param name="readOptions">
        /// Options for reading.
        /// </param>
        /// <param name="context">
        /// Additional reading context.
        /// </param>
        /// <param name="loadOptions">
        /// Load options.
        /// </param>
        public override IY RP(YDB stream, int pageIndex, bool readMetadata, BY readOptions, CY context, ImGearLoadOptions loadOptions)
        {
            // A 256-entry scratch palette that ZEB's handlers fill: BFB zeroes it and may write a
            // gray ramp, and JFB loads it from a palette chunk. RP keeps a trimmed copy only for
            // color type C.
            ImGearRGBQuad[] sampleColors;
            sampleColors = new ImGearRGBQuad[256];

            EZB options;
            options = (EZB)readOptions;

            DZB returnVal;
            returnVal = new DZB();
            // Resolution defaults are set before parsing, so a file with no physical chunk still
            // ends up with denominators of 1 and no units.
            YEB(ref returnVal.SI);
            // readOptions must be an EZB, normally obtained from PP. Its JB.E decides whether UP
            // adds an alpha sample.
            returnVal.SI.H =
                options.JB.E;

            returnVal.SI.E =
                readMetadata;
            // XMP parsing stays on unless load options turn it off. The four-argument RP passes
            // null, so parsing is always on through that overload.
            if (loadOptions != null)
            {
                returnVal.SI.F =
                    loadOptions.ParseXMP;
            }
            else
            {
                returnVal.SI.F =
                    true;
            }
            ZEB(stream, ref returnVal,
                ref returnVal.SI,
                sampleColors);
            // For C, the palette is cut to 2^depth entries; depth 4 keeps the first 16 and depth 8
            // keeps all 256. UP's range check on CL therefore uses 2^depth.
            if (returnVal.SI.A.D ==
                GZB.BZB.C)
            {
                int sampleSize;
                sampleSize =
                    1 <<
                        returnVal.SI.A.C;
                ImGearRGBQuad[] trimmedPalette;
                trimmedPalette =
                    new ImGearRGBQuad[
                         sampleSize];
                Array.Copy(sampleColors, 0,
                    trimmedPalette, 0,
                         sampleSize);
                returnVal.CL =
                    trimmedPalette;
            }
            return returnVal;
        }
        
        /// <summary>
        /// This method reads a page of a multi-page image, or the only page of a single page image
        /// </summary>
        /// <param name="stream">
        /// Stream to read from.
        /// </param>
        /// <param name="pageIndex">
        /// Index of the page.
        /// </param>
        /// <param name="readMetadata">
        /// Whether metadata is collected.
        /// </param>
        /// <param name="readOptions">
        /// Options for reading.
        /// </param>
        public override IY RP(YDB stream, int pageIndex, bool readMetadata, BY readOptions)
        {
            return RP(stream, pageIndex, readMetadata, readOptions, null, null);
        }

        /// <summary>
        /// Initializes the resolution of the reader parameters.
        /// </summary>
        /// <param name="readParams">
        /// The reader parameters to initialize.
        /// </param>
        private void YEB(ref VYB readParams)
        {
            readParams.D.XDenominator = 1;
            readParams.D.YDenominator = 1;
            readParams.D.Units = ImGearResolutionUnits.None;
        }

        /// <summary>
        /// Set up variables for decode. 
        /// </summary>
        /// <param name="stream">
        /// A stream to decode the file from
        /// </param> 
        /// <param name="decoder">
        /// Variable to hold the decoder data.
        /// </param>
        /// <param name="readParams">
        /// Reader parameters which will be set by parsing the PNG
        /// file chunks.
        /// </param>
        /// <param name="palette">
        /// PNG color palette
        /// </param>
        private void ZEB(YDB stream, ref DZB decoder,
                          ref VYB readParams,
                          ImGearRGBQuad[] palette)
        {
            // PNG stores multi-byte integers big-endian, so the stream's byte order is switched
            // for FC and the chunk readers. It is restored from savedByteOrder once the loop ends,
            // either normally or at end of stream.
            DBB savedByteOrder;

            savedByteOrder = stream.BC;
            stream.BC = DBB.BE;
            long position;
            // Moves forward DN.Length (eight) bytes from the current position to skip the
            // signature, so the stream must be positioned at the signature when ZEB starts.
            position = stream.OB(8, UDB.THIS);

            // 0 means no offset has been recorded yet. It is later set to the start of the first
            // chunk whose tag matches the string JFC.B(6604) returns.
            readParams.C = 0;

            byte[] buffer;
            buffer = new byte[5];
            int length;
            int crc;
            bool mend;
            mend = false;
            byte[] chunkData;
            chunkData = null;
            long chStart;
            int tChunkData;
            tChunkData = 0;
            string chunkTag;
            chunkTag = "";
            // A single tree is shared: decoder.AL and readParams.I refer to it, so subtrees the
            // handlers add through readParams.I are the ones UP later attaches to the page.
            decoder.AL =
                new ImGearMetadataTree(
                   ImGearMetadataFormats.PNG, 14);
            readParams.I =
                decoder.AL;
            try
            {
                // Each pass handles one chunk: its length, tag, data and crc. The loop ends when
                // the chunk matching JFC.B(6613) appears, when a length fails the check below, or
                // when the stream ends, which the EndOfStreamException handler absorbs.
                do
                {
                    chStart =
                        stream.GB;
                    length =
                        stream.FC();
                    // FC yields a signed 32-bit value, so a length field of 2^31 or more arrives
                    // negative. The upper bound keeps length + 2 in the allocation below from
                    // overflowing; int.MaxValue - 1 + 2, for instance, would wrap negative. Either
                    // failure stops parsing and keeps what has been read so far.
                    if (length < 0 || length > int.MaxValue - 2)
                    {
                        break;
                    }
                    buffer =
                        stream.LC(4);
                    // Only a full four-byte tag is processed. Otherwise this pass does nothing
                    // more, and the next pass reads a new length.
                    if (buffer.GetLength(0)
                         == 4)
                    {
                        chunkTag =
                            LBB.E(4, buffer,
                               0);
                        // The data of chunks with this tag is not loaded: the stream skips length
                        // bytes and reads only the crc. chStart of the first such chunk is stored
                        // in readParams.C.
                        if (chunkTag ==
                            JFC.B(6604))
                        {
                            chunkData =
                                null;
                            long x;
                            x = stream.OB(length,
                                   UDB.THIS);

                            crc = stream.FC();
                            if (readParams.C == 0)
                            {
                                readParams.C = (int)chStart;
                            }
                        }
                        else if (chunkTag ==
                            JFC.B(6613))
                        {
                            // Setting mend ends the loop after this pass, and nothing more is read
                            // from this chunk.
                            mend = true;
                        }
                        else
                        {
                            try
                            {
                                // The buffer is two bytes longer than length, and those two bytes
                                // stay zero after the read. An allocation failure is rethrown as
                                // OutOfMemoryException, with the original kept as the inner
                                // exception.
                                chunkData =
                                    new byte[length
                                            + 2];
                            }
                            catch (
                                OutOfMemoryException
                                obe)
                            {
                                throw new
                                    OutOfMemoryException(
                                        JFC.B(6622) +
                                            buffer
                                            +
                                        JFC.B(6697), obe);
                            }
                            // Offset of the chunk's data, recorded before the data is read. It
                            // goes to SFB and CHB, the two handlers that also receive the stream.
                            tChunkData =
                                (int)stream.GB;
                            stream.MB(chunkData, 0, length);
                            crc = stream.FC();

                            // AFB must run before BFB and EFB, because both read the header fields
                            // it fills (bit depth and color type). The header subtree is added
                            // only when metadata is requested, which is the same flag AFB uses to
                            // decide whether to build the subtree.
                            if (chunkTag == JFC.B(6702))
                            {
                                ImGearMetadataTree headerTree;
                                headerTree = AFB(ref readParams.A,
                                    chunkData, length, readParams.E);
                                if (readParams.E)
                                {
                                    readParams.I.Children.Add(headerTree);
                                }
                                // BFB resets the whole palette, so any palette chunk read before
                                // the header would be cleared here.
                                BFB(ref readParams.A, ref palette);
                                EFB(ref readParams.A, ref readParams.G);
                            }
                            else if (chunkTag == JFC.B(6711))
                            {
                                // IFB always updates readParams.B and the resolution in
                                // readParams.D; only adding its subtree depends on readMetadata.
                                ImGearMetadataTree physTree;
                                physTree = IFB(stream, ref readParams.B,
                                    ref readParams.D, chunkData, length);
                                if (readParams.E)
                                {
                                    readParams.I.Children.Add(physTree);
                                }
                            }
                            else if (chunkTag == JFC.B(6720))
                            {
                                // The header bit depth and the chunk's crc are passed along, and
                                // KFB fills palette entries from the RGB triples in the data.
                                JFB(ref readParams.A, palette,
                                    chunkData, length, crc);
                            }
                            else if (chunkTag == JFC.B(6729))
                            {
                                // Each remaining known tag goes to its own handler with
                                // readParams, the data buffer and its length. chunkData is length
                                // + 2 bytes long, so handlers must rely on length rather than
                                // chunkData.Length.
                                NFB(readParams, chunkData, length);
                            }
                            else if (chunkTag == JFC.B(6738))
                            {
                                OFB(stream, ref readParams, chunkData, length);
                            }
                            else if (chunkTag == JFC.B(6747))
                            {
                                QFB(readParams, chunkData, length);
                            }
                            else if (chunkTag == JFC.B(6756))
                            {
                                RFB(readParams, chunkData, length);
                            }
                            else if (chunkTag == JFC.B(6765))
                            {
                                SFB(stream, tChunkData, ref readParams,
                                    chunkData, length);
                            }
                            else if (chunkTag == JFC.B(6774))
                            {
                                TFB(readParams, chunkData, length);
                            }
                            else if (chunkTag == JFC.B(6783))
                            {
                                VFB(readParams, chunkData, length);
                            }
                            else if (chunkTag == JFC.B(6792))
                            {
                                FGB(readParams, chunkData, length);
                            }
                            else if (chunkTag == JFC.B(6801))
                            {
                                GGB(readParams, chunkData, length);
                            }
                            else if (chunkTag == JFC.B(6810))
                            {
                                HGB(readParams, chunkData, length);
                            }
                            else if (chunkTag == JFC.B(6819))
                            {
                                IGB(readParams, chunkData, length);
                            }
                            else if (chunkTag == JFC.B(6828))
                            {
                                CHB(stream, tChunkData, ref readParams,
                                    chunkData, length);
                            }
                            else if (chunkTag == JFC.B(6837))
                            {
                                JHB(readParams, chunkData);
                            }
                            else if (chunkTag == JFC.B(6846))
                            {
                                OGB(readParams, chunkData, length);
                            }
                            else if (chunkTag == JFC.B(6855))
                            {
                                PGB(readParams, chunkData, length);
                            }
                            else if (chunkTag == JFC.B(6864))
                            {
                                TGB(readParams, chunkData, length);
                            }
                            else if (chunkTag == JFC.B(6873))
                            {
                                VGB(readParams, chunkData, length);
                            }
                            else if (chunkTag == JFC.B(6882))
                            {
                                WGB(readParams, chunkData, length);
                            }
                            else if (chunkTag == JFC.B(6891))
                            {
                                XGB(readParams, chunkData, length);
                            }
                            else if (chunkTag == JFC.B(6900))
                            {
                                AHB(readParams, chunkData, length);
                            }
                            else
                            {
                                // Tags that match none of the branches go to BHB together with the
                                // raw four tag bytes.
                                BHB(stream, ref readParams, buffer,
                                    chunkData, length);
                            }
                        }
                    }
                } while (!mend);
            }
            catch (EndOfStreamException)
            {
            }
            // Restoring the saved order here lets callers keep using the stream in the byte order
            // it had before ZEB ran.
            stream.BC = savedByteOrder;
        }

        /// <summary>
        /// Decodes the 13-byte header. A and B are four-byte big-endian values at offsets 0 and 4,
        /// which UP uses as width and height. Bytes 8 to 12 fill C to G, with byte 9 cast to BZB as
        /// it stands, so an unknown value simply matches no branch in UP. When addMetadata is false
        /// no tree is built and null is returned.
        /// </summary>
        private ImGearMetadataTree AFB(ref TYB header, byte[] data,
            int length, bool addMetadata)
        {
            ImGearMetadataTree returnVal;
            returnVal = null;
            header.A = FBB.G(data, 0,
                DBB.BE);
            header.B = FBB.G(data, 4,
                DBB.BE);
            header.C = data[8];
            header.D = (BZB)data[9];
            header.E = data[10];
            header.F = data[11];
            header.G = data[12];
            if (addMetadata)
            {
                // Width and height are stored as Long leaves and the five single-byte fields as
                // Byte leaves. Every leaf here gets true as its last argument, whereas IFB passes
                // false.
                returnVal = new
                    ImGearMetadataTree(
                    ImGearMetadataFormats.PNG,
                    (int)ImGearPNGTagIDs.
                    Image);
                int addCode1;
                addCode1 =
                    returnVal.Children.Add(
                    new ImGearMetadataLeaf
                    (ImGearMetadataFormats.
                    PNG,
                    (int)ImGearPNGTagIDs.
                    ImageWidth, header.A,
                    ImGearNativeDataTypes.Long,
                    true));
                int addCode2;
                addCode2 =
                    returnVal.Children.Add(
                    new ImGearMetadataLeaf
                    (ImGearMetadataFormats.
                   PNG,
                   (int)ImGearPNGTagIDs.
                   ImageHeight, header.B,
                   ImGearNativeDataTypes.Long,
                   true));
               returnVal.Children.Add(
                   new ImGearMetadataLeaf(
                   ImGearMetadataFormats.PNG,
                   (int)ImGearPNGTagIDs.
                   BitDepth, header.C,
                   ImGearNativeDataTypes.
                   Byte, true));
                int addCode3;
                addCode3 =
                    returnVal.Children.Add(
                    new ImGearMetadataLeaf
                    (ImGearMetadataFormats.
                   PNG,
                   (int)ImGearPNGTagIDs.
                   Colortype, (byte)header.D,
                   ImGearNativeDataTypes.
                   Byte, true));
               returnVal.Children.Add(
                   new ImGearMetadataLeaf(
                   ImGearMetadataFormats.PNG,
                   (int)ImGearPNGTagIDs.
                   Compression, header.E,
                   ImGearNativeDataTypes.
                   Byte, true));
               returnVal.Children.Add(
                   new ImGearMetadataLeaf(
                   ImGearMetadataFormats.PNG,
                   (int)ImGearPNGTagIDs.
                   FilterType, header.F,
                   ImGearNativeDataTypes.
                   Byte, true));
                int addCode4;
                addCode4 =
                    returnVal.Children.Add(
                    new ImGearMetadataLeaf
                    (ImGearMetadataFormats.
                   PNG,
                   (int)ImGearPNGTagIDs.
                   Interlace, header.G,
                   ImGearNativeDataTypes.
                   Byte, true));
            }
            return returnVal;
        }

        /// <summary>
        /// For palette setup, a 16-bit depth is treated as 8, because a ramp of 2^16 entries would
        /// not fit the 256-entry palette. After zeroing all entries, color types A and D get a gray
        /// ramp; depth 2, for example, gives entries 0, 85, 170 and 255. Other types keep an
        /// all-zero palette until a palette chunk is read.
        /// </summary>
        private void BFB(ref TYB header,
            ref ImGearRGBQuad[] palette)
        {
            int bitDepth;
            if (header.C == 16)
            {
                bitDepth = 8;
            }
            else
            {
                bitDepth = header.C;
            }
            CFB(palette);
            switch (header.D)
            {
                case BZB.A:
                case BZB.D:
                    DFB(ref palette, bitDepth);
                    break;
            }
        }

        /// <summary>
        /// Zeroes all four components of entries 0 to 255, so the array must hold at least 256
        /// entries.
        /// </summary>
        private void CFB(ImGearRGBQuad[] palette)
        {
            for (int i = 0; i <= 255; i++)
            {
                palette[i].Blue = 0;
                palette[i].Green = 0;
                palette[i].Red = 0;
                palette[i].Reserved = 0;
            }
        }

        /// <summary>
        /// Entry c gets the gray value 255 * c / (2^bitDepth - 1), truncated, in all three
        /// channels. Depth 1 gives 0 and 255, depth 4 steps by 17, and depth 8 gives the identity
        /// ramp. The ramp covers 2^bitDepth entries, so bitDepth must be at most 8 for the
        /// 256-entry palette, which is why BFB caps 16 at 8.
        /// </summary>
        private void DFB(ref ImGearRGBQuad[] palette,
            int bitDepth)
        {
            int numberSamples;
            numberSamples = 1;
            numberSamples <<= bitDepth;
            for (int currentColor = 0;
                currentColor <
                numberSamples;
                currentColor++)
            {
                byte scale;
                scale =
                    (byte)((255 *
                    currentColor) /
                    (numberSamples -
                    1));
                palette[currentColor].Blue =
                    scale;
                palette[currentColor].Green =
                    scale;
                palette[currentColor].Red =
                    scale;
                palette[currentColor].Reserved =
                    0;
            }
        }

        /// <summary>
        /// For 16-bit images, A, B and C default to 60160, which equals 235 × 256; other depths get
        /// 235. D is 235 in both cases, the same value as the constant VM.
        /// </summary>
        private void EFB(ref TYB header, ref UYB defaults)
        {
            if (header.C == 16)
            {
                defaults.A =
                    defaults.B = defaults.C = 60160;
            }
            else
            {
                defaults.A =
                    defaults.B = defaults.C = 235;
            }
            defaults.D = 235;
        }

        /// <summary>
        /// Always returns four bytes. When the leaf is typed Long and holds a uint, they are the
        /// big-endian encoding of that value; otherwise they are zeros, returned after a warning
        /// naming the field. Data boxed as another numeric type, such as int, takes the warning
        /// path, while the leaves IFB creates store uint and so pass.
        /// </summary>
        private byte[] FFB(ImGearMetadataLeaf leaf,
            string name)
        {
            byte[] returnVal;
            returnVal = new byte[4];
            if (
                leaf != null)
            {
                if (
                    leaf.NativeType
                    is
                    ImGearNativeDataTypes
                    &&
                    (ImGearNativeDataTypes)
                    leaf.NativeType ==
                    ImGearNativeDataTypes.
                    Long && leaf.Data !=
                    null)
                {
                    if (leaf.Data is uint)
                    {
                        FBB.O((uint)
                            leaf.Data,
                            returnVal,
                            0, DBB.BE);
                        return returnVal;
                    }
                }
                ImGearWarning.D(
                    ImGearErrorCodes.
                    PNG_BAD_pHYs_CHUNK,
                    ("/*$X4&j?H]2/~pS,D*/") +
                    name);
            }
            else
                ImGearWarning.D(
                    ImGearErrorCodes.
                    PNG_BAD_pHYs_CHUNK,
                    ("/*F[3]g?H]0~pd`*+~w ~~Z0~yBC~6:cbo_,D8B/<%~*/") + name +
                    ("/*dH0{}%~~2~x?`*/"));
            return returnVal;
        }

        /// <summary>
        /// Byte counterpart of FFB. It returns the leaf's data when the leaf is typed Byte and
        /// holds a byte; otherwise it returns 0 after a warning, so the caller always gets a value.
        /// </summary>
        private byte GFB(ImGearMetadataLeaf leaf,
            string name)
        {
            byte returnVal;
            returnVal = 0;
            if (
                leaf != null)
            {
                if (
                    leaf.NativeType
                    is
                    ImGearNativeDataTypes
                    &&
                    (ImGearNativeDataTypes)
                    leaf.NativeType ==
                    ImGearNativeDataTypes.
                    Byte &&
                    leaf.Data !=
                    null)
                {
                    if (leaf.Data
                        is byte)
                    {
                        return (byte)
                            leaf.Data;
                    }
                }
                ImGearWarning.D(
                    ImGearErrorCodes.
                    PNG_BAD_pHYs_CHUNK,
                    ("/*$X4&j?H]2/~pS,D*/") +
                    name);
            }
            else
                ImGearWarning.D(
                    ImGearErrorCodes.
                    PNG_BAD_pHYs_CHUNK,
                    ("/*F[3]g?H]0~pd`*+~w ~~Z0~yBC~6:cbo_,D8B/<%~*/") + name +
                    ("/*dH0{}%~~2~x?`*/"));
            return returnVal;
        }

        /// <summary>
        /// Does nothing unless the metadata head and its child tree are both in PNG format and the
        /// tree has a pHYs subtree. The payload is always 9 bytes, because the helpers substitute
        /// zeros for bad leaves. The chunk tag is built from the same JFC.B(6711) string that ZEB
        /// dispatches to IFB.
        /// </summary>
        private void HFB(XYB chunkList,
            ImGearMetadataHead metadata)
        {
            if (metadata != null)
            {
                if (metadata.Format ==
                    ImGearMetadataFormats
                    .PNG &&
                    metadata.Child != null &&
                    metadata.Child is
                    ImGearMetadataTree &&
                    metadata.Child.Format ==
                    ImGearMetadataFormats
                    .PNG)
                {
                    ImGearMetadataTree physNode;
                    physNode =
                        (metadata.Child as
                        ImGearMetadataTree).Children.M(
                        ImGearPNGTagIDs.
                        pHYs);
                    if (physNode != null)
                    {
                        List<byte> profileData;
                        profileData
                            = new
                            List<byte>();
                        // The order x, then y, then unit matches the layout IFB reads at offsets
                        // 0, 4 and 8, so a chunk written from metadata that IFB produced reads
                        // back to the same values.
                        profileData.
                            AddRange
                            (FFB(physNode.Children.L(ImGearPNGTagIDs.
                                   Chunkpx), ("/*FX4&j?H]0~pS,D*/")));
                        profileData.
                            AddRange
                            (FFB(physNode.Children.L(ImGearPNGTagIDs.
                                   Chunkpy), ("/*F[3]g?H]0~pS,D*/")));
                        profileData.
                            Add(
                            GFB(physNode.Children.L(ImGearPNGTagIDs.
                                   ChunkpUnit), ("/*$Xd)j?H]2/~pS,D*/")));
                        byte[] chunkTop;
                        chunkTop
                            =
                            LBB.A(JFC.B(6711));
                        int extent1;
                        extent1
                            = REB(chunkList,
                                chunkTop,
                                profileData.
                                ToArray(),
                                profileData.
                                Count);
                    }
                }
            }
        }

        /// <summary>
        /// Parses x and y as four-byte big-endian values at offsets 0 and 4, and the unit byte at
        /// offset 8. Unit 1 yields meters and any other value yields no units. For example, x = y =
        /// 2835 with unit 1 gives 2835 per meter on each axis, with denominators of 1.
        /// </summary>
        private ImGearMetadataTree IFB(YDB stream,
            ref SYB physical,
            ref ImGearResolution resolution,
            byte[] data, int length)
        {
            physical.A = FBB.G(data, 0,
                DBB.BE);
            physical.B = FBB.G(data, 4,
                DBB.BE);
            physical.C = data[8];
            resolution.XNumerator = physical.A;
            resolution.XDenominator = 1;
            resolution.YNumerator = physical.B;
            resolution.YDenominator = 1;
            resolution.Units =
                physical.C == 1 ?
                ImGearResolutionUnits
                .Meters
                : ImGearResolutionUnits
                .None;
            ImGearMetadataTree returnVal;
            returnVal = new
                ImGearMetadataTree(
                ImGearMetadataFormats.PNG,
                (int)ImGearPNGTagIDs.
                pHYs);
            int addCode1;
            addCode1 =
                returnVal.Children.Add(
                new ImGearMetadataLeaf
                (ImGearMetadataFormats.PNG,
                (int)ImGearPNGTagIDs.Chunkpx,
                (uint)physical.A,
                ImGearNativeDataTypes.
                Long,
                false));
            int addCode2;
            addCode2 =
                returnVal.Children.Add(
                new ImGearMetadataLeaf
                (ImGearMetadataFormats.PNG,
                (int)ImGearPNGTagIDs.Chunkpy,
                (uint)physical.B,
                ImGearNativeDataTypes.
                Long,
                false));
            returnVal.Children.Add(
                new ImGearMetadataLeaf(
                ImGearMetadataFormats.PNG,
                (int)ImGearPNGTagIDs.ChunkpUnit,
                physical.C,
                ImGearNativeDataTypes.
                Byte,
                false));
            return returnVal;
        }

        /// <summary>
        /// Clears the palette, then passes the data and the chunk's crc to KFB along with the
        /// header's bit depth.
        /// </summary>
        private void JFB(ref TYB header,
            ImGearRGBQuad[] palette, byte[] data,
            int length,
            int crc)
        {
            CFB(palette);
            KFB(palette, header.C, length, data, crc);
        }

        /// <summary>
        /// Builds a fresh CRC table and feeds two inputs through MFB, starting from -1: first four
        /// tag bytes from LBB.A, then the chunk data. The result is complemented with TEB. The
        /// method then loads length / 3 palette entries, at most 256, each from an R, G, B byte
        /// triple; Reserved stays 0 and leftover bytes are ignored. For example, length 10 loads 3
        /// entries and skips the last byte, and length 900 stops at 256.
        /// </summary>
        private void KFB(ImGearRGBQuad[] palette,
            int bitDepth, int length, byte[] data,
            int crc)
        {
            int m_CRC;
            int[] _crcTable =
                new int[256];
            LFB(_crcTable);
            m_CRC = MFB(-1,
                LBB.A(("/*87wdV.~].<`%~x~j89Q*/")), 4, _crcTable);
            m_CRC = MFB(m_CRC, data, length,
                _crcTable);
            int chunkCRC;
            chunkCRC = crc;
            int chunkCRC1;
            chunkCRC1 =
                TEB(m_CRC);
            CFB(palette);
            short maxColors,
                currPalIndex, dataIndex;
            maxColors =
                (short)(length / 3);
            currPalIndex
                = 0;
            dataIndex
                = 0;
            while (currPalIndex <
                maxColors &&
                currPalIndex <
                256)
            {
                palette[currPalIndex
                    ].Red = data[dataIndex++];
                palette[currPalIndex
                    ].Green = data[dataIndex++];
                palette[currPalIndex
                    ].Blue =
                    data[dataIndex++];
                currPalIndex
                    ++;
            }
        }

        /// <summary>
        /// Builds the table for a table-driven CRC-32. Entry i is i shifted right through eight
        /// steps, XORing in 3988292384 (0xEDB88320) whenever a 1 bit is shifted out. The long is
        /// cast to int, so entries of 2^31 and above are stored as negative ints.
        /// </summary>
        private void LFB(int[] table)
        {
            int i;
            for (i = 0; i < 256;
                i++)
            {
                long x;
                x = i;
                for (short j = 0;
                   j < 8; j++)
                    x = (x & 1) != 0 ? 3988292384L ^ (x >> 1) : x >> 1;
                table[i] = (int)x;
            }
        }

        /// <summary>
        /// For each byte, the table entry chosen by the low byte of (value XOR data byte) is XORed
        /// with value shifted right by 8. Only the first length bytes of data are read, which
        /// matters because chunk buffers are two bytes longer than their data.
        /// </summary>
        private int MFB(int crc,
            byte[] data, int length, int[] table)
        {
            long value;
            value = crc;
            for (int i = 0; i < length;
                i++)
            {
                value = table[(value ^ data[i]) & 255] ^ (value >> 8);
            }
            return (int)value;
        }

        #endregion
    }
}
