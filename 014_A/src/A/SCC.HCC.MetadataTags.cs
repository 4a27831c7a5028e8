/*
 * Prepares metadata for TIFF output from an image's metadata tree. VP rebuilds a Photoshop
 * resource block with display info, alpha names, IPTC and resolution, serializes it, and hands it
 * to RP as a single TIFF PHOTOSHOP leaf. WP walks TIFF, PS or JPEG metadata and passes each leaf
 * that XP accepts to RP, turning IPTC subtrees into byte leaves and adding EXIF and GPS pointer
 * tags. YP rebases strip or tile offsets held in XG and copies them, and DJ, into the matching
 * leaves. AQ emits JPEG table tags sized by ZP, and ZK maps the stored TIFF compression code onto
 * ImGear's compression enum.
 */
using System;
using ImageGear.Core;
using ImageGear.Formats;
using ImageGear.Formats.TIF;

namespace A
{
    internal partial class SCC : LY
    {
        public partial class HCC : IY
        {
            /// <summary>
            /// Builds a Photoshop resource tree b from the source tree A. It first looks for a TIFF
            /// PHOTOSHOP child of A, and failing that for the APP1_EXIF_APP0_PS child of a JPEG
            /// APP13 child. If neither exists, b starts as an empty TIFF-format tree with the
            /// PHOTOSHOP tag; otherwise b is c.Clone(), so every edit below is made on b. Nothing
            /// reaches RP when A is null or when the serialized tree is empty.
            /// </summary>
            public void VP(ImGearMetadataTree A)
            {
                ImGearMetadataLeaf a = null;

                if (A == null)
                {
                    return;
                }

                ImGearMetadataTree b = null;
                ImGearMetadataTree c = (A.Children.LookUp(ImGearTIFTagIDs.ImGTIFTAG_PHOTOSHOP) as ImGearMetadataTree);

                if (c == null)
                {
                    ImGearMetadataTree i = (A.Children.LookUp(ImGearJPEGTagIDs.ImGJMSTAG_APP13) as ImGearMetadataTree);
                    if (i != null)
                    {
                        c = (i.Children.LookUp(ImGearJPEGTagIDs.ImGJMSTAG_APP1_EXIF_APP0_PS)
                            as ImGearMetadataTree);
                    }
                }

                if (c == null)
                {
                    b = new ImGearMetadataTree(ImGearMetadataFormats.ImGMDF_TIFF,
                        (int)ImGearTIFTagIDs.ImGTIFTAG_PHOTOSHOP);
                }
                else
                {
                    b = (ImGearMetadataTree)c.Clone();
                }

                // An existing display-info resource is taken out of b before a new one is built,
                // so b ends up with only the freshly built one. L is called on the removed tree
                // with c, which is non-null here because d can only be found in a clone of c.
                ImGearMetadataTree d = (ImGearMetadataTree)b.Children.LookUp(ImGearPHOTOSHOPTagIDs.ImGPSHTAG_DISPLAYINFO);
                if (d != null)
                {
                    b.Children.Remove(d);
                    d.L(c);
                }

                // The new display-info resource holds two leaves: a USHORT leaf whose data is
                // PJ.Length, and a CID leaf with tag 4 holding PJ itself. The length therefore
                // always matches the payload stored beside it.
                d = new ImGearMetadataTree(ImGearMetadataFormats.ImGMDF_PHOTOSHOP,
                    (int)ImGearPHOTOSHOPTagIDs.ImGPSHTAG_DISPLAYINFO, GFC.B(35544));
                d.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.ImGMDF_PHOTOSHOP,
                    (int)ImGearPHOTOSHOPTagIDs.ImGPSHTAG_DISPLAYINFO, PJ.Length,
                    ImGearNativeDataTypes.ImGNDT_USHORT, false, GFC.B(28159)));
                d.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.ImGMDF_PHOTOSHOP,
                    4, PJ, ImGearNativeDataTypes.ImGNDT_CID, false));
                int ae = b.Children.Add(d);

                ImGearMetadataTree e;
                // The same remove-then-rebuild step as for display info, keyed here on tag 1006.
                e = (ImGearMetadataTree)b.Children.LookUp(1006);
                if (e != null)
                {
                    b.Children.Remove(e);
                    e.L(c);
                }

                e = new ImGearMetadataTree(ImGearMetadataFormats.ImGMDF_PHOTOSHOP,
                    (int)ImGearPHOTOSHOPTagIDs.ImGPSHTAG_ALPHANAMES, GFC.B(28327));
                // Alpha-channel names come from MP(QJ) as bytes; f.Length goes into the USHORT
                // leaf ahead of the CID leaf that carries f.
                byte[] f = MP(QJ);
                e.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.ImGMDF_PHOTOSHOP,
                    (int)ImGearPHOTOSHOPTagIDs.ImGPSHTAG_ALPHANAMES, f.Length, ImGearNativeDataTypes.ImGNDT_USHORT,
                    false, GFC.B(28159)));
                e.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.ImGMDF_PHOTOSHOP,
                    4, f, ImGearNativeDataTypes.ImGNDT_CID,
                    false));
                int aj = b.Children.Add(e);

                // IPTC data is looked for directly under a TIFF source, and under TAGSIMAGE for a
                // PS source. Any other format skips the IPTC step.
                ImGearMetadataTree g = (A.Format == ImGearMetadataFormats.ImGMDF_TIFF) ? A.Children.M(ImGearTIFTagIDs.ImGTIFTAG_IPTC) :
                    (A.Format == ImGearMetadataFormats.ImGMDF_PS) ? A.Children.M(ImGearTIFTagIDs.ImGTIFTAG_TAGSIMAGE, ImGearTIFTagIDs.ImGTIFTAG_IPTC) : null;

                if (g != null)
                {
                    // Any IPTC_NAA resource already in b, for instance from the cloned source
                    // block, is removed first. A new ordered IPTC_NAA node is then added, and a
                    // clone of the source IPTC tree, retagged as Photoshop IPTC_NAA, becomes its
                    // only child.
                    b.Children.Remove((int)ImGearPHOTOSHOPTagIDs.ImGPSHTAG_IPTC_NAA);
                    ImGearMetadataTree j = new ImGearMetadataTree(ImGearMetadataFormats.ImGMDF_PHOTOSHOP, (int)ImGearPHOTOSHOPTagIDs.ImGPSHTAG_IPTC_NAA);
                    int ao = b.Children.AddOrdered(j);
                    ImGearMetadataTree k = (ImGearMetadataTree)g.Clone();
                    k.Format = ImGearMetadataFormats.ImGMDF_PHOTOSHOP;
                    k.Tag = (int)ImGearPHOTOSHOPTagIDs.ImGPSHTAG_IPTC_NAA;
                    j.Children.Add(k);
                }

                // Resolution info is refreshed from OD only after all other resources are in
                // place, and then the whole tree is serialized. Non-empty bytes become a TIFF
                // PHOTOSHOP leaf of type STRING; empty output leaves a null.
                App.Core.PhotoshopResourceCodec.UpdateResolutionInfo(b, OD);
                byte[] h = App.Core.PhotoshopResourceCodec.SerializeResourceTree(b);
                if (h.Length != 0)
                {
                    a = new ImGearMetadataLeaf(ImGearMetadataFormats.ImGMDF_TIFF,
                        (int)ImGearTIFTagIDs.ImGTIFTAG_PHOTOSHOP, h, ImGearNativeDataTypes.ImGNDT_STRING, false);
                }

                if (a != null)
                {
                    // XP accepts this leaf because byte[] data fits the STRING native type.
                    if (XP(a))
                    {
                        RP(a);
                    }
                }
            }

            /// <summary>
            /// Collects leaves from the metadata head A for output, driven by the NB and MB flags
            /// of B. For a TIFF root the root itself is scanned, and for a PS root its TIFF child.
            /// A JPEG root contributes the APP1 image tags (only when NB is set) and any nested
            /// Photoshop IPTC block. Returns at once when A has no child tree.
            /// </summary>
            public void WP(ImGearMetadataHead A, KCC B)
            {
                ImGearMetadataTree a = (ImGearMetadataTree)A.Child;
                ImGearMetadataLeaf b = null;

                if (a == null)
                {
                    return;
                }

                if (a.Format == ImGearMetadataFormats.ImGMDF_TIFF || a.Format == ImGearMetadataFormats.ImGMDF_PS)
                {
                    ImGearMetadataTree d = (a.Format == ImGearMetadataFormats.ImGMDF_TIFF) ? a : (a.Format == ImGearMetadataFormats.ImGMDF_PS) ? a.Children.M(ImGearMetadataFormats.ImGMDF_TIFF) as ImGearMetadataTree : null;

                    if (d != null)
                    {
                        // b carries over between iterations, but each branch either sets it, nulls
                        // it or continues. As a result, a leaf taken from an earlier child is
                        // never passed on twice.
                        for (int e = 0; e < d.Children.Count; e++)
                        {
                            ImGearMetadataNode f = d.Children[e];
                            if (f is ImGearMetadataLeaf)
                            {
                                b = (ImGearMetadataLeaf)f;
                            }
                            else
                            {
                                switch (f.Tag)
                                {
                                    // Nested PHOTOSHOP trees are skipped here; VP builds that tag
                                    // separately.
                                    case (int)ImGearTIFTagIDs.ImGTIFTAG_PHOTOSHOP:
                                        {
                                            continue;
                                        }

                                    case (int)ImGearTIFTagIDs.ImGTIFTAG_IPTC:
                                        {
                                            // An IPTC subtree is flattened to bytes by
                                            // IptcSerializer and replaced by one TIFF IPTC leaf of
                                            // type BYTE, which XP accepts because its data is
                                            // byte[]. f.M() is called only while f still has a
                                            // parent.
                                            byte[] g = App.Core.IptcSerializer.GetBytes((ImGearMetadataTree)f);
                                            if (f.Parent != null)
                                            {
                                                f.M();
                                            }

                                            b = new ImGearMetadataLeaf(ImGearMetadataFormats.ImGMDF_TIFF,
                                                (int)ImGearTIFTagIDs.ImGTIFTAG_IPTC, g, ImGearNativeDataTypes.ImGNDT_BYTE, false);
                                            break;
                                        }

                                    default:
                                        {
                                            b = null;
                                            break;
                                        }
                                }
                            }

                            if (b != null)
                            {
                                // Tile layout tags are never forwarded from the source. Every
                                // other leaf must also pass XP, so a leaf whose Data type does not
                                // fit its NativeType is dropped.
                                if (XP(b) && b.Tag != (int)ImGearTIFTagIDs.ImGTIFTAG_TILEWIDTH && b.Tag != (int)ImGearTIFTagIDs.ImGTIFTAG_TILELENGTH && b.Tag != (int)ImGearTIFTagIDs.ImGTIFTAG_TILEBYTECOUNTS &&
                                   b.Tag != (int)ImGearTIFTagIDs.ImGTIFTAG_TILEOFFSETS)
                                {
                                    RP(b);
                                }
                            }
                        }
                    }
                }
                else if (a.Format == ImGearMetadataFormats.ImGMDF_JPEG)
                {
                    if (B.NB)
                    {
                        // With NB set, each leaf directly under APP1_APP0 / TAGSIMAGE is forwarded
                        // after passing XP; subtrees there are ignored.
                        ImGearMetadataTree i = a.Children.M(ImGearJPEGTagIDs.ImGJMSTAG_APP1_APP0, ImGearTIFTagIDs.ImGTIFTAG_TAGSIMAGE);
                        if (i != null)
                        {
                            for (int j = 0; j < i.Children.Count; j++)
                            {
                                ImGearMetadataNode k = i.Children[j];
                                if (k is ImGearMetadataLeaf)
                                {
                                    b = (ImGearMetadataLeaf)k;
                                    if (b != null && XP(b))
                                    {
                                        RP(b);
                                    }
                                }
                            }
                        }
                    }

                    // The path given to M runs through APP13, the Photoshop segment and two
                    // IPTC_NAA levels. Only a non-null result is serialized into a TIFF IPTC byte
                    // leaf.
                    ImGearMetadataTree h = a.Children.M(ImGearJPEGTagIDs.ImGJMSTAG_APP13,
                        ImGearJPEGTagIDs.ImGJMSTAG_APP1_EXIF_APP0_PS,
                        ImGearPHOTOSHOPTagIDs.ImGPSHTAG_IPTC_NAA, ImGearPHOTOSHOPTagIDs.ImGPSHTAG_IPTC_NAA);
                    if (h != null)
                    {
                        byte[] l = App.Core.IptcSerializer.GetBytes(h);
                        b = new ImGearMetadataLeaf(ImGearMetadataFormats.ImGMDF_TIFF, (int)ImGearTIFTagIDs.ImGTIFTAG_IPTC,
                            l, ImGearNativeDataTypes.ImGNDT_BYTE, false);
                        if (XP(b))
                        {
                            RP(b);
                        }
                    }
                }

                // The EXIF IFD pointer tag is added with value 0 when MB is set, or when NB is set
                // and A has an EXIF folder. The GPS IFD pointer is added only under NB, and only
                // if the EXIF tree has a GPS child.
                if (B.MB || (B.NB && ExifReaderWriter.HasExifFolder(A)))
                {
                    RP(ImGearTIFTagIDs.ImGTIFTAG_EXIFIFD, 0, ImGearNativeDataTypes.ImGNDT_ULONG);
                    if (B.NB)
                    {
                        ImGearMetadataTree m = ExifReaderWriter.GetExifTree(A);
                        if (m != null)
                        {
                            if (m.Children.M(ImGearMetadataFormats.ImGMDF_GPS) != null)
                            {
                                RP(ImGearTIFTagIDs.ImGTIFTAG_GPSIFD, 0, ImGearNativeDataTypes.ImGNDT_LONG);
                            }
                        }
                    }
                }
            }

            /// <summary>
            /// Tells whether a leaf's Data has a CLR type that fits its NativeType. Byte-sized
            /// types need byte, sbyte or their arrays; SHORT/USHORT need short or ushort values or
            /// arrays; LONG/ULONG need int or uint; the 64-bit types need long or ulong; rationals
            /// need ImGearRationalInt; ASCII_1_8 needs a string; FLOAT and DOUBLE accept only a
            /// scalar. Example: a USHORT leaf holding ushort[] passes, while one holding an int
            /// fails. A NativeType from another enum, or an unlisted native type, gives false.
            /// </summary>
            public static bool XP(ImGearMetadataLeaf A)
            {
                if (!(A.NativeType is ImGearNativeDataTypes))
                {
                    return false;
                }

                bool a = false;
                switch ((ImGearNativeDataTypes)A.NativeType)
                {
                    case ImGearNativeDataTypes.ImGNDT_CHAR:
                    case ImGearNativeDataTypes.ImGNDT_BYTE:
                    case ImGearNativeDataTypes.ImGNDT_STRING:
                    case ImGearNativeDataTypes.ImGNDT_CID:
                        if (A.Data is byte || A.Data is sbyte || A.Data is byte[] ||
                            A.Data is sbyte[])
                        {
                            a = true;
                        }
                        break;

                    case ImGearNativeDataTypes.ImGNDT_SHORT:
                    case ImGearNativeDataTypes.ImGNDT_USHORT:
                        if (A.Data is short || A.Data is ushort || A.Data is short[] ||
                            A.Data is ushort[])
                        {
                            a = true;
                        }
                        break;

                    case ImGearNativeDataTypes.ImGNDT_LONG:
                    case ImGearNativeDataTypes.ImGNDT_ULONG:
                        if (A.Data is int || A.Data is UInt32 || A.Data is int[] ||
                            A.Data is UInt32[])
                        {
                            a = true;
                        }
                        break;

                    case ImGearNativeDataTypes.ImGNDT_LONG64:
                    case ImGearNativeDataTypes.ImGNDT_ULONG64:
                        if (A.Data is Int64 || A.Data is UInt64 || A.Data is Int64[] ||
                            A.Data is UInt64[])
                        {
                            a = true;
                        }
                        break;

                    case ImGearNativeDataTypes.ImGNDT_RATIONAL:
                    case ImGearNativeDataTypes.ImGNDT_SRATIONAL:
                        if (A.Data is ImGearRationalInt || A.Data is ImGearRationalInt[])
                        {
                            a = true;
                        }
                        break;

                    case ImGearNativeDataTypes.ImGNDT_ASCII_1_8:
                        if (A.Data is string)
                        {
                            a = true;
                        }
                        break;

                    case ImGearNativeDataTypes.ImGNDT_FLOAT:
                        if (A.Data is float)
                        {
                            a = true;
                        }
                        break;

                    case ImGearNativeDataTypes.ImGNDT_DOUBLE:
                        if (A.Data is double)
                        {
                            a = true;
                        }
                        break;
                }

                return a;
            }

            /// <summary>
            /// Shifts every offset in XG down by A and writes them, together with byte counts from
            /// DJ, into the current leaves. HJ picks the layout: with strips the tile offset and
            /// byte-count tags go to QP, and with tiles the strip offset, byte-count and
            /// rows-per-strip tags do. Example: XG {1000, 5000} and A = 200 give {800, 4800}. XG is
            /// changed in place, so a second call subtracts A again.
            /// </summary>
            public void YP(int A)
            {
                ImGearMetadataLeaf a;
                ImGearTIFTagIDs b;

                for (int c = 0; c < XG.Length; c++)
                {
                    XG[c] -= A;
                }

                if (!HJ)
                {
                    b = ImGearTIFTagIDs.ImGTIFTAG_STRIPOFFSETS;
                }
                else
                {
                    b = ImGearTIFTagIDs.ImGTIFTAG_TILEOFFSETS;
                }

                if (!HJ)
                {
                    QP(ImGearTIFTagIDs.ImGTIFTAG_TILEOFFSETS);
                    QP(ImGearTIFTagIDs.ImGTIFTAG_TILEBYTECOUNTS);
                }
                else
                {
                    QP(ImGearTIFTagIDs.ImGTIFTAG_STRIPOFFSETS);
                    QP(ImGearTIFTagIDs.ImGTIFTAG_STRIPBYTECOUNTS);
                    QP(ImGearTIFTagIDs.ImGTIFTAG_ROWSPERSTRIP);
                }

                // The arrays are copied only into leaves whose data is already int[]. CopyTo
                // writes from index 0 and throws if that array is shorter than XG, or shorter than
                // DJ in the byte-count step.
                a = SO(b);
                if (a != null && a.Data is int[])
                {
                    int[] d = (int[])a.Data;
                    XG.CopyTo(d, 0);
                }

                if (!HJ)
                {
                    b = ImGearTIFTagIDs.ImGTIFTAG_STRIPBYTECOUNTS;
                }
                else
                {
                    b = ImGearTIFTagIDs.ImGTIFTAG_TILEBYTECOUNTS;
                }

                a = SO(b);
                if (a != null && a.Data is int[])
                {
                    int[] e = (int[])a.Data;
                    DJ.CopyTo(e, 0);
                }
            }

            /// <summary>
            /// Returns A with exactly B entries. A shorter array grows one slot at a time, and each
            /// new slot copies the one before it, so the last entry repeats: {7, 9} with B = 4
            /// gives {7, 9, 9, 9}. A longer array is cut to its first B entries, and one already of
            /// length B comes back as the same array. Null or empty input is reported through
            /// ThrowError as corrupt data.
            /// </summary>
            private uint[] ZP(uint[] A, int B)
            {
                uint[] a = A;
                if (A == null || A.Length == 0)
                {
                    ImGearException.ThrowError(ImGearErrorCodes.ImGErrorDataCorrupt,
                        GFC.B(35567));
                }

                if (A.Length < B)
                {
                    for (int b = A.Length; b < B; b++)
                    {
                        a = (uint[])RAB.K(a, a.Length + 1);
                        a[a.Length - 1] = a[a.Length - 2];
                    }
                }
                else if (A.Length > B)
                {
                    a = (uint[])RAB.K(a, B);
                }

                return a;
            }

            /// <summary>
            /// Writes the JPEG-in-TIFF tags for one encoded image. The quantization, DC and AC
            /// table arrays are each brought to AJ entries by ZP. The two subsampling factors from
            /// A.A are stored as shorts. The interchange offset B and length C are narrowed from
            /// long to int before being stored.
            /// </summary>
            public void AQ(MBC.EBC A, long B, long C)
            {
                RP(ImGearTIFTagIDs.ImGTIFTAG_JPEGQTABLES, ZP(A.B.S, AJ),
                    ImGearNativeDataTypes.ImGNDT_ULONG);
                RP(ImGearTIFTagIDs.ImGTIFTAG_JPEGDCTABLES, ZP(A.C.P, AJ), ImGearNativeDataTypes.ImGNDT_ULONG);
                RP(ImGearTIFTagIDs.ImGTIFTAG_JPEGACTABLES, ZP(A.C.O, AJ), ImGearNativeDataTypes.ImGNDT_ULONG);
                short[] a = new short[2];
                a[0] = (short)A.A.J; a[1] = (short)A.A.K;
                RP(ImGearTIFTagIDs.ImGTIFTAG_YCBCRSUBSAMPLING, a, ImGearNativeDataTypes.ImGNDT_SHORT);
                RP(ImGearTIFTagIDs.ImGTIFTAG_JPEGIFOFFSET, (int)B, ImGearNativeDataTypes.ImGNDT_ULONG);
                RP(ImGearTIFTagIDs.ImGTIFTAG_JPEGIFBYTECOUNT, (int)C, ImGearNativeDataTypes.ImGNDT_ULONG);
            }

            /// <summary>
            /// Maps the file's TIFF compression code RG to ImGearCompressions. GROUP_3 splits on
            /// NJ: CCC.D or CCC.E give CCITT_GROUP_E, and anything else gives CCITT_GROUP_3. Both
            /// JPEG codes map to JPEG, both Deflate codes to ZIP, Thunderscan to PACK_BITS, and any
            /// unlisted code to USER_DEFINED, so every path overwrites the initial NONE.
            /// </summary>
            public override ImGearCompressions ZK
            {
                get
                {
                    ImGearCompressions a = ImGearCompressions.ImGCF_NONE;
                    switch (this.RG)
                    {
                        case ImGearTIFFCompression.Uncompressed:
                            a = ImGearCompressions.ImGCF_NONE;
                            break;
                        case ImGearTIFFCompression.CCITT_1D:
                            a = ImGearCompressions.ImGCF_HUFFMAN;
                            break;
                        case ImGearTIFFCompression.GROUP_3:
                            if (this.NJ == CCC.D || this.NJ == CCC.E)
                            {
                                a = ImGearCompressions.ImGCF_CCITT_GROUP_E;
                            }
                            else
                            {
                                a = ImGearCompressions.ImGCF_CCITT_GROUP_3;
                            }
                            break;
                        case ImGearTIFFCompression.GROUP_4:
                            a = ImGearCompressions.ImGCF_CCITT_GROUP_4;
                            break;
                        case ImGearTIFFCompression.LZW:
                            a = ImGearCompressions.ImGCF_LZW;
                            break;
                        case ImGearTIFFCompression.JPEG:
                        case ImGearTIFFCompression.JPEG_2:
                            a = ImGearCompressions.ImGCF_JPEG;
                            break;
                        case ImGearTIFFCompression.Packbits:
                            a = ImGearCompressions.ImGCF_PACK_BITS;
                            break;
                        case ImGearTIFFCompression.ABIC_BW:
                            a = ImGearCompressions.ImGCF_ABIC_BW;
                            break;
                        case ImGearTIFFCompression.ABIC_GRAY:
                            a = ImGearCompressions.ImGCF_ABIC_GRAY;
                            break;
                        case ImGearTIFFCompression.ABIC_IOCA:
                            a = ImGearCompressions.ImGCF_ABIC_IOCA;
                            break;
                        case ImGearTIFFCompression.Thunderscan:
                            a = ImGearCompressions.ImGCF_PACK_BITS;
                            break;
                        case ImGearTIFFCompression.JBIG:
                            a = ImGearCompressions.ImGCF_JBIG;
                            break;
                        case ImGearTIFFCompression.DeflateObsolete:
                        case ImGearTIFFCompression.Deflate:
                            a = ImGearCompressions.ImGCF_ZIP;
                            break;
                        default:
                            a = ImGearCompressions.ImGCF_USER_DEFINED;
                            break;
                    }

                    return a;
                }
            }

            /// <summary>
            /// Mutable running total: B adds its argument to A.
            /// </summary>
            private sealed class GCC
            {
                public int A;

                public GCC()
                {
                }

                internal void B(int A)
                {
                    this.A += A;
                }
            }
        }

    }
}
