/*
 * Writes DICOM data elements and their pixel data to an output stream. RFC.GB picks a pixel writer
 * from the compression and bit depth. Uncompressed 8, 16, 32 and 24-bit rows are copied, with the
 * 8 and 24-bit paths padded to an even byte count. JPEG, JPEG 2000 and RLE frames go out as
 * encapsulated items whose lengths and offsets are patched once encoding has finished. SFC holds
 * one element (group, element, VR, length and a pre-encoded value) built by its constructors, and
 * Z or AB write tag, VR, length and value in that order. When PB() holds and options.GD is off,
 * the value comes from an RFC instead of the pre-encoded object.
 */
using ImageGear.Core;
using ImageGear.Formats;
using ImageGear.Formats.DICOM;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
namespace A
{
    internal partial class FGC : LY
    {
        internal partial class RFC
        {
            /// <summary>
            /// Copies 8-bit rows unchanged, Width bytes per row, taken from each row reference's
            /// Content starting at its Offset.
            /// </summary>
            private void O()
            {
                for (int row = 0; row < N.DIB.Height; row++)
                {
                    ImGearArrayRef rowRef = L.K(N.DIB, row, L);
                    J.IB((byte[])rowRef.Content, rowRef.Offset, N.DIB.Width);
                }
                // `*` binds tighter than `&`, so this tests whether Height*Width is odd. For
                // example, 3 rows of 5 pixels give 15 bytes, so one zero byte is added to keep the
                // value length even, as DICOM requires.
                if ((N.DIB.Height * N.DIB.Width & 1) > 0)
                {
                    J.IB((byte)0);
                }
            }

            /// <summary>
            /// Splits a 32-bit tag into its high 16 bits (group) and low 16 bits (element) and
            /// writes them in that order.
            /// </summary>
            private void P(ImGearDICOMTagsIDs tagId)
            {
                ushort group = (ushort)((int)tagId >> 16);
                ushort element = (ushort)((int)tagId & 65535);
                A.IB(group);
                A.IB(element);
            }

            /// <summary>
            /// Writes an Item tag with zero length, the empty first item that opens encapsulated
            /// pixel data. GB emits it once per element, before the first fragment.
            /// </summary>
            private void Q()
            {
                P(ImGearDICOMTagsIDs.Item);
                uint length = 0u;
                A.IB(length);
                // Repositions the stream by the zero length in mode 1.
                A.OB((long)length, (UDB)1);
            }

            /// <summary>
            /// Picks one channel out of an interleaved byte row into target. With 3 channels and
            /// channel 1, pixel x=2 is read from offset+7. The column count comes from E.DIB while
            /// the buffer S passes is sized from N.DIB.
            /// </summary>
            private void R(byte[] source, int offset, byte[] target, int channel)
            {
                int channelCount = C.C.Length;
                for (int x = 0; x < E.DIB.Width; x++)
                {
                    target[x] = source[offset + x * channelCount + channel];
                }
            }

            /// <summary>
            /// Splits 16-bit samples into byte planes: channel 0 takes the high byte and any other
            /// channel the low byte, so 0x1234 gives 0x12 then 0x34. This matches RLE, where the
            /// most significant byte segment comes first.
            /// </summary>
            private void R(short[] source, int offset, byte[] target, int channel)
            {
                if (channel == 0)
                {
                    for (int x = 0; x < E.DIB.Width; x++)
                    {
                        target[x] = (byte)(source[offset + x] >> 8);
                    }
                    return;
                }
                for (int x = 0; x < E.DIB.Width; x++)
                {
                    target[x] = (byte)(source[offset + x] & 255);
                }
            }

            /// <summary>
            /// Encodes one RLE segment, row by row, with a fresh SZ encoder. Single-channel byte
            /// rows are encoded in place. Multi-channel byte rows and short rows are first reduced
            /// into line by R. Rows of any other array type add nothing to the segment.
            /// </summary>
            private void S(int channel)
            {
                WZ encoder = new SZ();
                byte[] line = new byte[N.DIB.Width];
                for (int row = 0; row < E.DIB.Height; row++)
                {
                    ImGearArrayRef rowRef = L.K(N.DIB, row, L);
                    if (rowRef.Content is byte[])
                    {
                        byte[] bytes = rowRef.Content as byte[];
                        if (C.C.Length == 1)
                        {
                            encoder.P(A, bytes, rowRef.Offset, line.Length);
                        }
                        else
                        {
                            R(bytes, rowRef.Offset, line, channel);
                            encoder.P(A, line, 0, line.Length);
                        }
                    }
                    else if (rowRef.Content is short[])
                    {
                        R(rowRef.Content as short[], rowRef.Offset, line, channel);
                        encoder.P(A, line, 0, line.Length);
                    }
                }
            }

            /// <summary>
            /// Dispatches compressed pixel output on the transfer syntax in M.A. Syntaxes other
            /// than the listed JPEG, JPEG 2000 and RLE ones raise an error.
            /// </summary>
            private void T()
            {
                switch (M.A)
                {
                    case ImGearDICOMTransferSyntaxes.JPEG_BASELINE_PR_1:
                    case ImGearDICOMTransferSyntaxes.JPEG_EXTENDED_PR_2_4:
                    case ImGearDICOMTransferSyntaxes.JPEG_LOSSLESS_NONH_PR_14:
                    case ImGearDICOMTransferSyntaxes.JPEG_LOSSLESS_NONH_FIRSTORDER_PR_14:
                    case ImGearDICOMTransferSyntaxes.JPEG_LOSSY:
                    case ImGearDICOMTransferSyntaxes.JPEG_LOSSLESS:
                        V();
                        // After a JPEG or JPEG 2000 codestream, the writer's BC is reset to 0. BC
                        // is the value SFC later passes to UAB.A when turning numeric arrays into
                        // bytes.
                        A.BC = (DBB)0;
                        break;
                    case ImGearDICOMTransferSyntaxes.JPEG_2K_LOSSLESS_ONLY:
                    case ImGearDICOMTransferSyntaxes.JPEG_2K:
                        U();
                        A.BC = (DBB)0;
                        break;
                    case ImGearDICOMTransferSyntaxes.RLE:
                        W();
                        break;
                    default:
                        ImGearException.ThrowError((ImGearErrorCodes)FO, THC.B(244680));
                        break;
                }
            }

            /// <summary>
            /// Encodes the frame as JPEG 2000 by handing it to the JP2 format filter. The filter
            /// writes straight into stream A, with settings derived from F.ZC.
            /// </summary>
            private void U()
            {
                ImGearSaveOptions options = new ImGearSaveOptions();
                LY filter = (LY)ImGearFileFormats.Filters.Get(ImGearFormats.JP2);
                BY settings = FGC.OOB(F.ZC);
                filter.EQ(E, A, 0, ImGearCompressions.JPEG2000, ImGearSavingModes.OVERWRITE, options, settings, C);
            }

            /// <summary>
            /// Encodes the frame as JPEG through PBC.JD. F.ZC chooses the settings: the three lossy
            /// syntaxes get CR mode 0 and the remaining JPEG syntaxes get mode 1.
            /// </summary>
            private void V()
            {
                ImGearSaveOptions options = new ImGearSaveOptions();
                PBC.BAC settings;
                if (F.ZC == ImGearDICOMTransferSyntaxes.JPEG_LOSSY || F.ZC == ImGearDICOMTransferSyntaxes.JPEG_BASELINE_PR_1 || F.ZC == ImGearDICOMTransferSyntaxes.JPEG_EXTENDED_PR_2_4)
                {
                    settings = FGC.CR((PBC.CAC)0);
                }
                else
                {
                    settings = FGC.CR((PBC.CAC)1);
                }
                PBC.JD(E, A, options, settings, C);
            }

            /// <summary>
            /// Writes an RLE frame: a header holding the segment count and FO offsets, then the
            /// segments. The header is written first with zero offsets and rewritten once every
            /// segment's start is known.
            /// </summary>
            private void W()
            {
                // One segment per byte of a sample. 8-bit RGB gives 3*8/8 = 3, and 16-bit grey
                // gives 1*16/8 = 2.
                int segmentCount = C.C.Length * E.DIB.BitsPerChannel / 8;
                if (C.A.Color == ImGearColorSpaceIDs.RGB)
                {
                    // For RGB whose first channel is 8 bits deep but BitsPerChannel is larger, the
                    // count is scaled back. For example, 16 bits gives 3*16/8 = 6, divided by 2 =
                    // 3 segments, so S extracts three byte planes.
                    if (E.DIB.BitsPerChannel > 8 && C.C.Length == 3 && C.C[0] == 8)
                    {
                        segmentCount /= E.DIB.BitsPerChannel / 8;
                    }
                }
                // Offsets are measured from the start of the header, so the first segment's offset
                // equals the header size.
                uint start = (uint)A.GB;
                A.IB(segmentCount);
                // offsets has FO slots and is indexed by segment, so segmentCount must not exceed
                // FO.
                uint[] offsets = new uint[FO];
                UAB.O(offsets, 0u);
                for (int i = 0; i < FO; i++)
                {
                    A.IB(offsets[i]);
                }
                for (int segment = 0; segment < segmentCount; segment++)
                {
                    uint position = (uint)A.GB;
                    offsets[segment] = position - start;
                    S(segment);
                }
                long end = A.GB;
                // Seeks back to just past the 4-byte count, overwrites the placeholder offsets
                // with the real ones, then returns to the end of the data so writing can continue.
                A.OB((long)(start + 4u), (UDB)0);
                for (int i = 0; i < FO; i++)
                {
                    A.IB(offsets[i]);
                }
                A.OB(end, (UDB)0);
            }

            /// <summary>
            /// Wraps one compressed frame in an Item. A zero length is written first, the frame is
            /// encoded by T, and the length is then patched in place. Last comes a Sequence
            /// Delimitation Item with zero length.
            /// </summary>
            private void X()
            {
                P(ImGearDICOMTagsIDs.Item);
                long lengthPosition = A.GB;
                uint length = 0u;
                A.IB(length);
                uint start = (uint)A.GB;
                T();
                uint end = (uint)A.GB;
                uint size = end - start;
                // Item lengths must be even, so an odd frame gets one zero byte. A 1001-byte
                // codestream becomes 1002, and end moves with it so the final seek lands after the
                // pad.
                if ((size & 1u) > 0u)
                {
                    A.IB((byte)0);
                    size++;
                    end++;
                }
                A.OB(lengthPosition, (UDB)0);
                A.IB(size);
                A.OB((long)end, (UDB)0);
                P(ImGearDICOMTagsIDs.SequenceDelimitationItem);
                length = 0u;
                A.IB(length);
            }

            /// <summary>
            /// Copies 16-bit rows as Width shorts each. The byte total is always even, so no pad is
            /// needed.
            /// </summary>
            private void Y()
            {
                for (int row = 0; row < N.DIB.Height; row++)
                {
                    ImGearArrayRef rowRef = L.K(N.DIB, row, L);
                    J.IB((short[])rowRef.Content, rowRef.Offset, N.DIB.Width);
                }
            }

            /// <summary>
            /// Copies 32-bit rows as Width ints each.
            /// </summary>
            private void Z()
            {
                for (int row = 0; row < N.DIB.Height; row++)
                {
                    ImGearArrayRef rowRef = L.K(N.DIB, row, L);
                    J.IB((int[])rowRef.Content, rowRef.Offset, N.DIB.Width);
                }
            }

            /// <summary>
            /// Returns a new zero-filled buffer of size bytes.
            /// </summary>
            private byte[] AB(ImGearArrayRef rowRef, int size)
            {
                return new byte[size];
            }

            /// <summary>
            /// Writes count bytes, one at a time, starting at channel and stepping by stride. With
            /// stride 3 and channel 2 it reads offset+2, offset+5, offset+8 and so on, which pulls
            /// one plane out of interleaved data.
            /// </summary>
            private void BB(byte[] source, int offset, int channel, int stride, int count)
            {
                for (int i = 0; i < count; i++)
                {
                    J.IB(source[offset + i * stride + channel]);
                }
            }

            /// <summary>
            /// Writes 24-bit data as separate planes: every row's channel 0, then every row's
            /// channel 1, and so on. The pad test uses Width*channels*Height.
            /// </summary>
            private void CB()
            {
                int lineSize = N.DIB.Width * L.C.Length;
                // The 4:2:2 photometric interpretations are relabelled YBR_FULL in K.B, which
                // changes the value every later reader of K.B sees.
                if (K.B == ImGearDICOMPhotoInterpretations.YBR_FULL_422 || K.B == ImGearDICOMPhotoInterpretations.YBR_PARTIAL_422)
                {
                    K.B = ImGearDICOMPhotoInterpretations.YBR_FULL;
                }
                for (int channel = 0; channel < L.C.Length; channel++)
                {
                    for (int row = 0; row < N.DIB.Height; row++)
                    {
                        ImGearArrayRef rowRef = L.K(N.DIB, row, L);
                        BB((byte[])rowRef.Content, rowRef.Offset, channel, L.C.Length, N.DIB.Width);
                    }
                }
                if ((lineSize * N.DIB.Height & 1) > 0)
                {
                    J.IB((byte)0);
                }
            }

            /// <summary>
            /// Writes interleaved 24-bit rows of Width*3 bytes. As in CB, the 4:2:2 interpretations
            /// are first changed to YBR_FULL in K.B.
            /// </summary>
            private void DB()
            {
                int lineSize = N.DIB.Width * 3;
                if (K.B == ImGearDICOMPhotoInterpretations.YBR_FULL_422 || K.B == ImGearDICOMPhotoInterpretations.YBR_PARTIAL_422)
                {
                    K.B = ImGearDICOMPhotoInterpretations.YBR_FULL;
                }
                for (int row = 0; row < N.DIB.Height; row++)
                {
                    ImGearArrayRef rowRef = L.K(N.DIB, row, L);
                    // Rows labelled YBR_FULL at this point are written from AB's new buffer
                    // instead of from the row content.
                    if (K.B == ImGearDICOMPhotoInterpretations.YBR_FULL)
                    {
                        J.IB(AB(rowRef, lineSize));
                    }
                    else
                    {
                        J.IB((byte[])rowRef.Content, rowRef.Offset, lineSize);
                    }
                }
                // Width 5 and Height 3 give 45 bytes, so one zero byte is appended.
                if ((lineSize * N.DIB.Height & 1) > 0)
                {
                    J.IB((byte)0);
                }
            }

            /// <summary>
            /// Default writer in GB. It raises NOT_IMPLEMENTED_YET for compressions GB does not
            /// handle.
            /// </summary>
            private void EB()
            {
                ImGearException.ThrowError(ImGearErrorCodes.NOT_IMPLEMENTED_YET, THC.B(244739));
            }

            /// <summary>
            /// Streams G.H bytes in blocks of at most G.G, refilling G.F through G.I before each
            /// block. G.G must be positive because it is used as a divisor.
            /// </summary>
            public void FB(bool appendingInMultipage)
            {
                // Ceiling division: H=10 and G=4 give 2+1 = 3 chunks of 4, 4 and 2 bytes.
                int chunkCount = G.H / G.G + (G.H % G.G > 0 ? 1 : 0);
                for (int chunk = 0; chunk < chunkCount; chunk++)
                {
                    int size = Math.Min(G.G, G.H - chunk * G.G);
                    G.I(size);
                    A.IB(G.F, 0, size);
                }
            }

            /// <summary>
            /// Chooses a pixel writer from the compression in M.D and then runs it once. Any
            /// compression not listed keeps EB and so fails.
            /// </summary>
            public void GB(bool appendingInMultipage)
            {
                PFC writer = new PFC(EB);
                switch (M.D)
                {
                    case ImGearCompressions.NONE:
                        // AW gives the bit count of the channel layout. The cases 9 to 16 all take
                        // the short path, so 12-bit data is written as 16-bit shorts.
                        switch (FGC.AW(L.C))
                        {
                            case 8:
                                writer = new PFC(O);
                                break;
                            case 9:
                            case 10:
                            case 11:
                            case 12:
                            case 13:
                            case 14:
                            case 15:
                            case 16:
                                writer = new PFC(Y);
                                break;
                            case 32:
                                writer = new PFC(Z);
                                break;
                            case 24:
                                // F.CD equal to 0 selects interleaved output (DB); any other value
                                // selects planar output (CB).
                                if ((int)F.CD == 0)
                                {
                                    writer = new PFC(DB);
                                }
                                else
                                {
                                    writer = new PFC(CB);
                                }
                                break;
                            default:
                                ImGearException.ThrowError(ImGearErrorCodes.INVALID_BITCOUNT_FOR_FORMAT, THC.B(244856));
                                break;
                        }
                        break;
                    case ImGearCompressions.JPEG:
                    case ImGearCompressions.RLE:
                    case ImGearCompressions.JPEG2000:
                        // The empty offset-table item is written only when not appending to a
                        // multipage element. Appended frames go straight to X.
                        if (!appendingInMultipage)
                        {
                            Q();
                        }
                        writer = new PFC(X);
                        break;
                }
                writer();
            }

            /// <summary>
            /// Parameterless pixel writer that GB chooses and then invokes.
            /// </summary>
            private delegate void PFC();

            /// <summary>
            /// Pixel-writing callback that receives the append-in-multipage flag.
            /// </summary>
            public delegate void QFC(bool AppendingInMultipage);
        }

        internal partial class SFC
        {
            private const byte A = 32;
            /// <summary>
            /// Output writer that every write in this class goes through.
            /// </summary>
            private YDB C;
            /// <summary>
            /// Tag group (high 16 bits), exposed as Q.
            /// </summary>
            private ushort D;
            /// <summary>
            /// Tag element (low 16 bits). A value of 0 leaves the value unencoded in the leaf
            /// constructors.
            /// </summary>
            private ushort E;
            /// <summary>
            /// Value length written by U. U may overwrite it with -1 or 0 for sequences and the
            /// special item tags.
            /// </summary>
            private int G;
            private int H;
            /// <summary>
            /// Pre-encoded value: a byte array, numeric array or scalar that Y writes.
            /// </summary>
            private object I;
            /// <summary>
            /// True for explicit VR, which adds the VR field and changes the length layout in U.
            /// </summary>
            private bool J;
            private bool K;
            /// <summary>
            /// When set, Z appends SB after the value.
            /// </summary>
            private bool L;
            private int M;
            /// <summary>
            /// Pixel source that the first leaf constructor passes to its RFC.
            /// </summary>
            private FGC.DGC N;
            /// <summary>
            /// Pixel writer used by Y for the pixel element when P is off.
            /// </summary>
            private FGC.RFC O;
            private bool P;
            private readonly NHC B = NHC.I;
            /// <summary>
            /// VR that drives encoding and the length layout. None means no value is encoded.
            /// </summary>
            private ImGearDICOMValueRepresentations F = ImGearDICOMValueRepresentations.None;

            /// <summary>
            /// Builds an element from an explicit tag, VR and value. CB splits the tag and encodes
            /// the value immediately.
            /// </summary>
            public SFC(YDB writer, int tag, ImGearDICOMValueRepresentations valueRepresentation, object value, bool explicitVr)
            {
                C = writer;
                J = explicitVr;
                CB(tag, valueRepresentation, value);
            }

            /// <summary>
            /// Builds an element from a metadata leaf whose pixel data comes from pixelSource. A
            /// null source is an internal error. O is created right after UB and receives the
            /// writer field C.
            /// </summary>
            public SFC(YDB writer, ImGearMetadataLeaf leaf, bool explicitVr, YGC syntax, FGC.DGC pixelSource, FGC.VFC imageInfo, NFC.MFC options, int index, NHC encoder)
            {
                B = encoder;
                if (pixelSource == null)
                {
                    ImGearException.ThrowError(ImGearErrorCodes.INTERNAL_FAILURE, THC.B(245118));
                }
                N = pixelSource;
                UB(writer, leaf.Tag, explicitVr, index);
                P = options.GD;
                O = new FGC.RFC(C, pixelSource, imageInfo);
                // Only leaves of format 48 get a VR, length and value here. The VR comes from the
                // leaf's NativeType when it is a VR, otherwise from the lookup OB.
                if (leaf.Format == (ImGearMetadataFormats)48)
                {
                    if (leaf.NativeType is ImGearDICOMValueRepresentations)
                    {
                        F = (ImGearDICOMValueRepresentations)leaf.NativeType;
                    }
                    else
                    {
                        F = OB(leaf.Tag);
                    }
                    int length = 0;
                    // Tag 2145386512 gets no encoded value. Its length stays 0, or becomes -1 for
                    // the first frame (index 0) when P is set and QOB accepts the syntax. Written
                    // as 32 bits, -1 is the undefined-length value 0xFFFFFFFF.
                    if (leaf.Tag != 2145386512)
                    {
                        BB(leaf.Tag);
                        if (E != 0 && F != ImGearDICOMValueRepresentations.None)
                        {
                            I = NB(leaf.Data, out length);
                        }
                    }
                    else if (P && index == 0 && FGC.QOB(syntax))
                    {
                        length = -1;
                    }
                    TB(length);
                }
            }

            /// <summary>
            /// Builds an element from a metadata leaf plus a raster page. When PB() holds and P is
            /// off, the pixels are written through a page-based RFC.
            /// </summary>
            public SFC(YDB writer, ImGearMetadataLeaf leaf, bool explicitVr, ImGearRasterPage page, XY pixelFormat, YGC syntax, FGC.VFC imageInfo, NFC.MFC options, int index, NHC encoder)
            {
                B = encoder;
                UB(writer, leaf.Tag, explicitVr, index);
                P = options.GD;
                bool isPixelData = false;
                if (PB())
                {
                    isPixelData = true;
                    if (!P)
                    {
                        O = new FGC.RFC(C, page, pixelFormat, syntax, imageInfo, options);
                    }
                }
                if (leaf.Format == (ImGearMetadataFormats)48)
                {
                    if (leaf.NativeType is ImGearDICOMValueRepresentations)
                    {
                        F = (ImGearDICOMValueRepresentations)leaf.NativeType;
                    }
                    else
                    {
                        F = OB(leaf.Tag);
                    }
                    int length = 0;
                    BB(leaf.Tag);
                    if (E != 0 && F != ImGearDICOMValueRepresentations.None)
                    {
                        I = NB(leaf.Data, out length);
                    }
                    // With P set, the pixel element is forced to undefined length (-1) whenever
                    // QOB accepts the syntax, replacing the encoded length.
                    if (P && isPixelData)
                    {
                        if (FGC.QOB(syntax))
                        {
                            length = -1;
                        }
                    }
                    TB(length);
                }
            }

            public ushort Q
            {
                get
                {
                    return D;
                }
            }

            public bool R
            {
                get
                {
                    return K;
                }
            }

            public int S
            {
                get
                {
                    return M;
                }
            }

            /// <summary>
            /// Writes the tag as group then element.
            /// </summary>
            private void T()
            {
                C.IB(D);
                C.IB(E);
            }

            /// <summary>
            /// Writes the length field. Its width depends on J and F, and for some cases G is
            /// overridden first.
            /// </summary>
            private void U()
            {
                int tag = RB;
                if (J)
                {
                    // Tags -73728, -73715 and -73507 never get a VR field: the first always has
                    // length -1 and the other two length 0, each written as a 4-byte int.
                    if (-73728 == tag)
                    {
                        G = -1;
                        C.IB(G);
                        return;
                    }
                    if (-73715 == tag || -73507 == tag)
                    {
                        G = 0;
                        C.IB(G);
                        return;
                    }
                    // These VRs take two zero reserved bytes followed by a 4-byte length. SQ
                    // always uses -1.
                    if (F == ImGearDICOMValueRepresentations.OtherByteString || F == ImGearDICOMValueRepresentations.OtherFloatString || F == ImGearDICOMValueRepresentations.OtherWordString || F == ImGearDICOMValueRepresentations.SequenceOfItems || F == ImGearDICOMValueRepresentations.UnlimitedText || F == ImGearDICOMValueRepresentations.Unknown)
                    {
                        byte[] reserved = new byte[2];
                        C.IB(reserved);
                        if (F == ImGearDICOMValueRepresentations.SequenceOfItems)
                        {
                            G = -1;
                        }
                        C.IB(G);
                        return;
                    }
                    // Every other explicit VR has a 2-byte length. The cast keeps only the low 16
                    // bits, so G must lie in 0..65535.
                    ushort shortLength = (ushort)G;
                    C.IB(shortLength);
                    return;
                }
                // In implicit VR every length is 4 bytes, with the same -1/0 overrides for
                // sequences and the three special tags.
                if (F == ImGearDICOMValueRepresentations.SequenceOfItems)
                {
                    G = -1;
                }
                else if (-73728 == tag)
                {
                    G = -1;
                }
                else if (-73715 == tag || -73507 == tag)
                {
                    G = 0;
                }
                C.IB(G);
            }

            /// <summary>
            /// Writes the VR field as the bytes LBB.A makes from the VR definition's A. When FGC.EO
            /// is set, the VR is also logged between two markers.
            /// </summary>
            private void V()
            {
                XGC definition = WGC.D(F);
                if (FGC.EO)
                {
                    FGC.NOB(THC.B(244927));
                    FGC.NOB(definition.A);
                    FGC.NOB(THC.B(244927));
                }
                C.IB(LBB.A(definition.A));
            }

            /// <summary>
            /// Writes a scalar according to its runtime type. Types outside the seven listed, and
            /// null, write nothing.
            /// </summary>
            private void W(object value)
            {
                if (value is byte)
                {
                    C.IB((byte)value);
                    return;
                }
                if (value is ushort)
                {
                    C.IB((ushort)value);
                    return;
                }
                if (value is short)
                {
                    C.IB((short)value);
                    return;
                }
                if (value is uint)
                {
                    C.IB((uint)value);
                    return;
                }
                if (value is int)
                {
                    C.IB((int)value);
                    return;
                }
                if (value is float)
                {
                    C.IB((float)value);
                    return;
                }
                if (value is double)
                {
                    C.IB((double)value);
                }
            }

            /// <summary>
            /// Writes a numeric array. An empty array writes nothing. Byte data goes out directly,
            /// and only when the array really is byte[].
            /// </summary>
            private void X(Array values)
            {
                if (values.Length < 1)
                {
                    return;
                }
                object first = values.GetValue(0);
                if (first is byte)
                {
                    byte[] bytes = values as byte[];
                    if (bytes != null)
                    {
                        C.IB(bytes);
                    }
                    return;
                }
                int offset = 0;
                // Other element types are converted in chunks of up to 262144 elements through
                // UAB.A with the writer's BC. For example, 600000 ushorts go out as 262144, 262144
                // and 75712 elements (524288, 524288 and 151424 bytes). Unlisted types produce no
                // chunk, but the loop still advances.
                while (offset < values.Length)
                {
                    int count = Math.Min(262144, values.Length - offset);
                    byte[] chunk = null;
                    if (first is ushort)
                    {
                        chunk = UAB.A(count * 2, values as ushort[], offset, C.BC);
                    }
                    else if (first is short)
                    {
                        chunk = UAB.A(count * 2, values as short[], offset, C.BC);
                    }
                    else if (first is uint)
                    {
                        chunk = UAB.A(count * 4, values as uint[], offset, C.BC);
                    }
                    else if (first is int)
                    {
                        chunk = UAB.A(count * 4, values as int[], offset, C.BC);
                    }
                    else if (first is float)
                    {
                        chunk = UAB.A(count * 4, values as float[], offset, C.BC);
                    }
                    else if (first is double)
                    {
                        chunk = UAB.A(count * 8, values as double[], offset, C.BC);
                    }
                    if (chunk != null)
                    {
                        C.IB(chunk);
                    }
                    offset += count;
                }
            }

            private void Y()
            {
                if (PB())
                {
                    if (!P)
                    {
                        O.H(false);
                        return;
                    }
                }
                if (I is Array)
                {
                    X((Array)I);
                    return;
                }
                W(I);
            }

            /// <summary>
            /// Writes a complete element: tag, VR (explicit only, and not for the three special
            /// tags), length, then the value unless the tag is special or the VR is SQ. The
            /// optional pad byte comes last.
            /// </summary>
            public void Z()
            {
                if (FGC.EO)
                {
                    FGC.NOB(THC.B(244930));
                    FGC.NOB(Convert.ToString(RB, 16));
                    FGC.NOB((object)Convert.ToString(C.GB), THC.B(244939));
                }
                int tag = RB;
                T();
                if (J)
                {
                    if (-73728 != tag && -73715 != tag && -73507 != tag)
                    {
                        V();
                    }
                }
                if (FGC.EO)
                {
                    // Logs G before U runs, so the logged length can differ from the one U writes.
                    FGC.MOB((object)Convert.ToString(G), THC.B(244950));
                }
                U();
                if (-73728 != tag && -73715 != tag && -73507 != tag && F != ImGearDICOMValueRepresentations.SequenceOfItems)
                {
                    Y();
                }
                if (L)
                {
                    C.IB(SB);
                }
            }

            /// <summary>
            /// Writes tag, VR (whenever J is set, with no special-tag exception), length and value.
            /// Returns the stream position where the value begins, which lets the caller return to
            /// it.
            /// </summary>
            public long AB()
            {
                if (FGC.EO)
                {
                    FGC.NOB(THC.B(244959));
                    FGC.NOB(Convert.ToString(RB, 16));
                    FGC.NOB(THC.B(244980) + C.GB.ToString());
                    FGC.MOB(THC.B(244995) + G.ToString());
                }
                T();
                if (J)
                {
                    V();
                }
                U();
                long valuePosition = C.GB;
                Y();
                return valuePosition;
            }

            private void BB(int tag)
            {
                D = (ushort)(tag >> 16);
                E = (ushort)(tag & 65535);
            }

            /// <summary>
            /// Sets tag and VR and then encodes the value, so NB sees the VR assigned here.
            /// </summary>
            private void CB(int tag, ImGearDICOMValueRepresentations valueRepresentation, object value)
            {
                BB(tag);
                F = valueRepresentation;
                int length;
                I = NB(value, out length);
                TB(length);
            }

            /// <summary>
            /// Fits a string to the VR definition's B. Longer text is cut, so with B=4 "12345"
            /// becomes "1234". Shorter text triggers a warning when the definition's C is UGC.B.
            /// When C is 0 it is padded with spaces up to B, but only for tag 2621448. Otherwise it
            /// is returned as is.
            /// </summary>
            private string DB(string text, XGC definition)
            {
                if (definition.B < text.Length)
                {
                    text = text.Remove(definition.B, text.Length - definition.B);
                }
                else if (definition.B > text.Length)
                {
                    UGC padding = definition.C;
                    if ((int)padding != 0)
                    {
                        if (padding == UGC.B)
                        {
                            ImGearWarning.D(ImGearErrorCodes.PARAMETER_HAS_INVALID_VALUE, THC.B(244930) + Convert.ToString(RB) + THC.B(245008));
                        }
                    }
                    else if (RB == 2621448)
                    {
                        string spaces = new string(' ', definition.B - text.Length);
                        text += spaces;
                    }
                }
                return text;
            }

            /// <summary>
            /// Encodes string values through B.N for the current VR and reports the byte count.
            /// Length fitting via DB applies only when the definition's C is UGC.B or 0. Array
            /// items that are not strings, and a non-string scalar, are dropped, leaving an empty
            /// list.
            /// </summary>
            private byte[] EB(object value, out int length)
            {
                bool fitLength = false;
                XGC definition = WGC.D(F);
                if (definition.C == UGC.B || (int)definition.C == 0)
                {
                    fitLength = true;
                }
                List<string> strings;
                Array values = value as Array;
                if (values != null)
                {
                    strings = new List<string>(values.Length);
                    foreach (object item in values)
                    {
                        string text = item as string;
                        if (text != null)
                        {
                            if (fitLength)
                            {
                                text = DB(text, definition);
                            }
                            strings.Add(text);
                        }
                    }
                }
                else
                {
                    strings = new List<string>(1);
                    string text = value as string;
                    if (text != null)
                    {
                        if (fitLength)
                        {
                            text = DB(text, definition);
                        }
                        strings.Add(text);
                    }
                }
                byte[] bytes = B.N((IEnumerable)strings, F);
                length = bytes.Length;
                return bytes;
            }

            private object FB(object value, out int length)
            {
                object result = null;
                double[] numbers = null;
                length = 0;
                if (value is Array)
                {
                    Array values = (Array)value;
                    try
                    {
                        numbers = new double[values.Length];
                        UAB.O(numbers, 0d);
                        for (int i = 0; i < values.Length; i++)
                        {
                            numbers[i] = Convert.ToDouble(values.GetValue(i));
                        }
                    }
                    catch (FormatException)
                    {
                    }
                    catch (InvalidCastException)
                    {
                    }
                }
                else
                {
                    try
                    {
                        numbers = new double[1];
                        numbers[0] = Convert.ToDouble(value);
                    }
                    catch (FormatException)
                    {
                    }
                    catch (InvalidCastException)
                    {
                    }
                }
                if (numbers != null)
                {
                    switch (F)
                    {
                        // DS values are formatted with the invariant culture, so 1.5 is written as
                        // "1.5" whatever the current culture, and then go through HB and EB as
                        // text.
                        case ImGearDICOMValueRepresentations.DecimalString:
                            string[] strings = new string[numbers.Length];
                            for (int i = 0; i < numbers.Length; i++)
                            {
                                strings[i] = numbers[i].ToString(NumberFormatInfo.InvariantInfo);
                            }
                            result = HB(strings, out length);
                            break;
                        case ImGearDICOMValueRepresentations.FloatingPointSingle:
                            float[] floats = new float[numbers.Length];
                            for (int i = 0; i < numbers.Length; i++)
                            {
                                floats[i] = Convert.ToSingle(numbers[i]);
                            }
                            result = floats;
                            length = floats.Length * 4;
                            break;
                        // Any VR other than DS and FL keeps 8-byte doubles.
                        default:
                            result = numbers;
                            length = numbers.Length * 8;
                            break;
                    }
                }
                return result;
            }

            /// <summary>
            /// True only for a non-array value of one of the seven integer types. Floating-point
            /// numbers and arrays return false.
            /// </summary>
            private bool GB(object value)
            {
                bool isInteger = false;
                if (!(value is Array))
                {
                    if (value is byte || value is ushort || value is short || value is uint || value is int || value is ulong || value is long)
                    {
                        isInteger = true;
                    }
                }
                return isInteger;
            }

            /// <summary>
            /// Gathers strings and integer values (integers as text) and encodes them with EB.
            /// Other items are skipped. When nothing is gathered the result is null with length 0.
            /// </summary>
            private object HB(object value, out int length)
            {
                object result = null;
                length = 0;
                ArrayList strings = new ArrayList();
                if (value is Array)
                {
                    foreach (object item in (Array)value)
                    {
                        if (item is string)
                        {
                            strings.Add(item as string);
                        }
                        else if (GB(item))
                        {
                            try
                            {
                                strings.Add(Convert.ToString(item));
                            }
                            catch (FormatException)
                            {
                            }
                            catch (InvalidCastException)
                            {
                            }
                        }
                    }
                }
                else if (value is string)
                {
                    strings.Add(Convert.ToString(value as string));
                }
                else if (GB(value))
                {
                    try
                    {
                        strings.Add(Convert.ToString(value));
                    }
                    catch (FormatException)
                    {
                    }
                    catch (InvalidCastException)
                    {
                    }
                }
                if (strings.Count > 0)
                {
                    result = EB(strings.ToArray(), out length);
                }
                return result;
            }

            /// <summary>
            /// Encodes integer VRs. Strings are parsed with Convert.ToInt32 and skipped if
            /// unparsable. uint is reinterpreted as int, so 3000000000 becomes -1294967296. Other
            /// integer types go through Convert.ToInt32.
            /// </summary>
            private object IB(object value, out int length)
            {
                object result = null;
                length = 0;
                ArrayList numbers = new ArrayList();
                if (value is Array)
                {
                    foreach (object item in (Array)value)
                    {
                        if (item is string)
                        {
                            try
                            {
                                numbers.Add(Convert.ToInt32(item));
                            }
                            catch (FormatException)
                            {
                            }
                            catch (InvalidCastException)
                            {
                            }
                            continue;
                        }
                        if (GB(item))
                        {
                            if (item is uint)
                            {
                                numbers.Add((int)(uint)item);
                            }
                            else
                            {
                                numbers.Add(Convert.ToInt32(item));
                            }
                        }
                    }
                }
                else if (value is string)
                {
                    try
                    {
                        numbers.Add(Convert.ToInt32(value as string));
                    }
                    catch (FormatException)
                    {
                    }
                    catch (InvalidCastException)
                    {
                    }
                }
                else if (GB(value))
                {
                    if (value is uint)
                    {
                        numbers.Add((int)(uint)value);
                    }
                    else
                    {
                        numbers.Add(Convert.ToInt32(value));
                    }
                }
                if (numbers.Count > 0)
                {
                    // VRs other than these five leave the result null and length 0, even when
                    // numbers were collected.
                    switch (F)
                    {
                        case ImGearDICOMValueRepresentations.IntegerString:
                            List<string> strings = new List<string>(numbers.Count);
                            foreach (int number in numbers)
                            {
                                strings.Add(number.ToString());
                            }
                            byte[] bytes = B.N((IEnumerable)strings, F);
                            length = bytes.Length;
                            result = bytes;
                            break;
                        case ImGearDICOMValueRepresentations.SignedLong:
                        case ImGearDICOMValueRepresentations.UnsignedLong:
                            result = numbers.ToArray(typeof(int));
                            length = numbers.Count * 4;
                            break;
                        case ImGearDICOMValueRepresentations.SignedShort:
                        case ImGearDICOMValueRepresentations.UnsignedShort:
                            // Only the low 16 bits are kept, so 70000 becomes 4464 and 65535 is
                            // stored as short -1. Both SS and US use 2 bytes per value.
                            short[] shorts = new short[numbers.Count];
                            int index = 0;
                            foreach (int number in numbers)
                            {
                                shorts[index++] = (short)(number & 65535);
                            }
                            result = shorts;
                            length = shorts.Length * 2;
                            break;
                    }
                }
                return result;
            }
        }
    }
}
