/*
 * Reads and patches TIFF-style image file directories through a VDB stream. ICC is one 12-byte
 * directory entry that can fetch or overwrite one of its values, restoring the stream position
 * afterwards. JCC loads a whole directory with M and turns it into an ImGearMetadataTree with S; T
 * decodes each value and R follows sub-directory offsets recursively. Static helpers skip a
 * directory or patch one entry in place. JCC adds its base F to entry offsets before seeking, and
 * a shared offset set stops any directory from being read twice.
 */
using System;
using System.Collections.Generic;
using ImageGear.Core;
using ImageGear.Formats;

namespace A
{
    internal partial class SCC
    {
        /// <summary>
        /// One directory entry: B is the tag, C the raw field type, D the value count, and E either
        /// the value itself or its offset. A is the entry's byte size, 2 + 2 + 4 + 4.
        /// </summary>
        public struct ICC
        {
            public const int A = 12;
            public UInt16 B;
            public Int16 C;
            public Int32 D;
            public Int32 E;

            public ImGearNativeDataTypes F
            {
                get
                {
                    // C is read as unsigned before conversion, so a negative Int16 maps to its
                    // 16-bit form before YLB picks the native type.
                    return YLB((XBC)(UInt16)C);
                }
            }

            public XBC G
            {
                get
                {
                    return (XBC)(UInt16)C;
                }
            }

            public ImGearTIFTagIDs H
            {
                get
                {
                    return (ImGearTIFTagIDs)B;
                }
            }

            public ImGearNativeDataTypes I
            {
                get
                {
                    // Falls back to CHAR when WLB has no entry for the field type.
                    ImGearNativeDataTypes a = ImGearNativeDataTypes.ImGNDT_CHAR;
                    UBC b = WLB(G);
                    if (b != null)
                    {
                        a = b.B;
                    }

                    return a;
                }
            }

            public Int32 J
            {
                get
                {
                    // Total value size in bytes; for example, a two-byte type with D = 3 gives 6.
                    // T compares this with 4 to choose between the inline value and an offset.
                    return ImGearNativeDataTypeHelper.GetValueSize(F) * D;
                }
            }

            /// <summary>
            /// Reads value number C of this entry. For XBC.A with D at most 4, C = 1..4 selects
            /// successive bytes of E from the low end: E = 0x11223344 with C = 2 gives 0x33. For
            /// XBC.C with D at most 2, C = 1 is the low half and C = 2 the high half, and XBC.D
            /// with one value returns E for any C. Other cases seek to E + B + C times the element
            /// size and read there. The entry position is restored, and unknown types throw.
            /// </summary>
            public UInt32 K(VDB A, Int64 B, Int32 C)
            {
                Int64 a = A.GB;
                UInt32 b;

                switch (this.G)
                {
                    case XBC.A:
                        if (this.D <= 4)
                        {
                            switch (C)
                            {
                                case 1:
                                    b = (UInt32)(this.E & 0xFF);
                                    break;
                                case 2:
                                    b = (UInt32)((this.E & 0xFFFF) >> 8);
                                    break;
                                case 3:
                                    b = (UInt32)((this.E & 0xFFFFFF) >> 16);
                                    break;
                                case 4:
                                    b = (UInt32)this.E >> 24;
                                    break;
                                default:
                                    throw new ArgumentOutOfRangeException(GFC.B(35884),
                                        GFC.B(35895));
                            }
                        }
                        else
                        {
                            Int64 c = A.OB(this.E + B + C, RDB.ImGSeekSet);
                            b = A.LB();
                        }
                        break;
                    case XBC.C:
                        if (this.D <= 2)
                        {
                            switch (C)
                            {
                                case 1:
                                    b = (UInt32)(this.E & 0x0FFFF);
                                    break;
                                case 2:
                                    b = (UInt32)this.E >> 16;
                                    break;
                                default:
                                    throw new ArgumentOutOfRangeException(GFC.B(35884),
                                        GFC.B(35895));
                            }
                        }
                        else
                        {
                            Int64 d = A.OB(this.E + B + C * 2, RDB.ImGSeekSet);
                            b = (UInt32)A.DC();
                        }
                        break;
                    case XBC.D:
                        if (this.D == 1)
                        {
                            b = (UInt32)this.E;
                        }
                        else
                        {
                            Int64 e = A.OB(this.E + B + C * 4, RDB.ImGSeekSet);
                            b = (UInt32)A.FC();
                        }
                        break;
                    default:
                        throw new System.Exception(GFC.B(36031));
                }

                Int64 f = A.OB(a, RDB.ImGSeekSet);
                return b;
            }

            /// <summary>
            /// Overwrites value C of an XBC.D entry with D. A single value lives in E, so only C =
            /// 0 is allowed and E of this struct value changes. Otherwise C must lie in 0..count-1,
            /// IB writes at E + B + C * 4, and the stream position is restored afterwards. Other
            /// field types throw.
            /// </summary>
            public void L(VDB A, Int64 B, Int32 C, UInt32 D)
            {
                if (G == XBC.D)
                {
                    if (this.D == 1)
                    {
                        if (C != 0)
                        {
                            throw new ArgumentOutOfRangeException(GFC.B(35884),
                                GFC.B(36199));
                        }

                        this.E = (Int32)D;
                    }
                    else
                    {
                        if (C < 0 || C >= this.D)
                        {
                            throw new ArgumentOutOfRangeException(GFC.B(35884),
                                GFC.B(36199));
                        }
                        Int64 a = A.GB;
                        Int64 e = A.OB(this.E + B + C * 4, RDB.ImGSeekSet);

                        A.IB(D);
                        Int64 f = A.OB(a, RDB.ImGSeekSet);
                    }
                }
                else
                {
                    throw new System.Exception(GFC.B(36316));
                }
            }
        }

        public partial class JCC
        {
            /// <summary>
            /// Upper bound on the entry count; a larger count read from the file is treated as 0.
            /// </summary>
            public const int A = 1000;
            public ICC[] B;
            /// <summary>
            /// Stream position after the directory was read, raised by S to the furthest position
            /// its value reads reached.
            /// </summary>
            public Int32 C;
            private UInt16 D;
            /// <summary>
            /// Offset of the next directory, or 0 when it could not be read.
            /// </summary>
            private UInt32 E;
            /// <summary>
            /// Base added to every entry offset before seeking.
            /// </summary>
            private Int32 F;
            private ImGearMetadataFormats G;
            /// <summary>
            /// Relative offsets of directories already read. R shares one set across nested
            /// readers, so a repeated or cyclic offset is read only once.
            /// </summary>
            private HashSet<Int64> readOffsets;

            public JCC()
            {
                this.F = 0;
                this.G = ImGearMetadataFormats.ImGMDF_TIFF;
            }

            public JCC(Int32 A)
            {
                this.F = A;
                this.G = ImGearMetadataFormats.ImGMDF_TIFF;
            }

            public JCC(Int32 A, ImGearMetadataFormats B)
            {
                this.F = A;
                this.G = B;
            }

            public Int64 H
            {
                get
                {
                    return F;
                }
            }

            public UInt32 I
            {
                get
                {
                    return E;
                }
            }

            public int J
            {
                get
                {
                    return D;
                }
            }

            /// <summary>
            /// Moves to sub-directory number B (1-based) named by the SUBIFDS entry that V returns,
            /// and loads it into this object with M, replacing the current entries. With several
            /// sub-directories the offset is read from the array at E + F, so B = 2 reads the
            /// second 32-bit slot; with one, E is the offset itself. B of 0 or less changes
            /// nothing, and an index past the entry count goes to ThrowError.
            /// </summary>
            public void K(VDB A, Int32 B)
            {
                ICC a = V((Int32)ImGearTIFTagIDs.ImGTIFTAG_SUBIFDS);
                if (a.B == (Int32)ImGearTIFTagIDs.ImGTIFTAG_SUBIFDS && B > 0)
                {
                    B--;
                    if (a.D > B)
                    {
                        UInt32 b = 0;
                        if (a.D > 1)
                        {
                            if (A.KB((Int64)(UInt32)(a.E + this.F + a.J)))
                            {
                                Int64 g = A.OB((Int64)(a.E + this.F + B * 4), RDB.ImGSeekSet);
                                b = (UInt32)A.FC();
                            }
                        }
                        else
                        {
                            b = (UInt32)a.E;
                        }

                        Int64 h = A.OB(b + this.F, RDB.ImGSeekSet);
                        M(A);
                    }
                    else
                    {
                        ImGearException.ThrowError(ImGearErrorCodes.ImGErrorDataCorrupt,
                            GFC.B(36464));
                    }
                }
            }

            /// <summary>
            /// Drops entry A by copying the others into a new array one shorter. Only indexes 1 to
            /// D - 1 act; index 0 and out-of-range values leave the list unchanged. Example: D = 5
            /// and A = 2 keep entries 0, 1, 3 and 4.
            /// </summary>
            public void L(Int32 A)
            {
                if (A > 0)
                {
                    if (A < this.D)
                    {
                        ICC[] a = new ICC[this.D - 1];
                        Int32 b = 0;
                        for (Int32 c = 0; c < this.D; c++)
                        {
                            if (A != c)
                            {
                                a[b].B = this.B[c].B;
                                a[b].C = this.B[c].C;
                                a[b].D = this.B[c].D;
                                a[b].E = this.B[c].E;
                                b++;
                            }
                        }
                        this.B = a;
                        this.D--;
                    }
                }
            }

            /// <summary>
            /// Reads a directory at the current stream position. It reads the entry count, then
            /// each 12-byte entry, then the next-directory offset into E (0 when A.KB(GB + 4) is
            /// false), and finally stores the end position in C. A count over 1000 makes the
            /// directory empty.
            /// </summary>
            public void M(VDB A)
            {
                this.D = (UInt16)A.DC();
                if (this.D > JCC.A)
                {
                    this.D = 0;
                }

                this.B = new ICC[D];
                for (Int32 a = 0; a < this.D; a++)
                {
                    this.B[a].B = (UInt16)A.DC();
                    this.B[a].C = A.DC();
                    this.B[a].D = A.FC();
                    this.B[a].E = A.FC();
                    // IPTC entries are recast as type 1 with a count equal to their byte size. The
                    // count must be set first, because J is computed from the type read from the
                    // file.
                    if (this.B[a].B == (Int32)ImGearTIFTagIDs.ImGTIFTAG_IPTC)
                    {
                        this.B[a].D = this.B[a].J;
                        this.B[a].C = 1;
                    }

                    // LEAFDATA entries with more than 16383 values are likewise read as type 1.
                    if (this.B[a].B == (Int32)ImGearTIFTagIDs.ImGTIFTAG_LEAFDATA && this.B[a].D > 16383)
                    {
                        this.B[a].C = 1;
                    }

                    // An entry with a field type above 12 and more than 65535 values is cut to one
                    // value, and a warning reports its start, which is A.GB - 12 right after its
                    // 12 bytes were read.
                    if (this.B[a].C > 12 && this.B[a].D > 65535)
                    {
                        this.B[a].D = 1;
                        ImGearWarning.D(ImGearErrorCodes.ImGErrorIgnoredTiffIfd,
                            String.Format(GFC.B(36549), (A.GB - 12)));
                    }
                }

                if (A.KB(A.GB + 4))
                {
                    this.E = (UInt32)A.FC();
                }
                else
                {
                    this.E = 0;
                }

                this.C = (Int32)A.GB;
            }

            /// <summary>
            /// Skips the directory at the current position and returns its next-directory offset. A
            /// count over 1000 skips nothing, so the four bytes right after the count are returned.
            /// </summary>
            public static Int32 N(VDB A)
            {
                Int32 a = A.DC();
                if (a > JCC.A)
                {
                    a = 0;
                }

                Int32 b = a * 12;

                Int64 d = A.OB(b, RDB.ImGSeekCur);
                return A.FC();
            }

            /// <summary>
            /// Scans the directory at the current position for the first entry with tag B, type C
            /// and count D, and writes into its value field the 32 bits that CMB builds from E.
            /// Other entries are skipped. The stream ends after the directory, and the
            /// next-directory offset is returned.
            /// </summary>
            public static Int32 O(VDB A, ImGearTIFTagIDs B, XBC C, Int32 D, object E)
            {
                ICC a = new ICC();
                Int32 b = A.DC();
                if (b > JCC.A)
                {
                    b = 0;
                }

                Boolean c = false;
                Int32 d;
                for (d = 0; d < b && !c; d++)
                {
                    a.B = (UInt16)A.DC();
                    a.C = A.DC();
                    a.D = A.FC();
                    if (a.B == (UInt16)B && a.C == (Int16)C && a.D == D)
                    {
                        Int32 f = SCC.CMB(C, D, A.BC, E);
                        A.IB(f);
                        c = true;
                    }
                    else
                    {
                        Int64 l = A.OB(4, RDB.ImGSeekCur);
                    }
                }

                // d already counts the matched entry because the loop increments before testing c.
                // Example: 5 entries with a match at index 1 leave d = 2, so 36 bytes are skipped
                // to reach the next-directory field. With no match, d equals the count and nothing
                // is skipped.
                Int32 e = (b - d) * 12;

                Int64 m = A.OB(e, RDB.ImGSeekCur);
                return A.FC();
            }

            /// <summary>
            /// Handles a value that runs past the end of the stream. It sets C to the bytes
            /// available from E + F to the end. If the requested size a exceeds that, it returns a
            /// minus (overflow / element size + 1) whole elements and issues a warning. Example: a
            /// = 20, element size 4 and 14 bytes left give an overflow of 6, d = 8, result 12 and C
            /// = 14. Without overflow a is returned, and the position is always restored.
            /// </summary>
            private Int32 P(VDB A, ICC B, ref Int32 C)
            {
                Int32 a = C;
                Int32 b = ImGearNativeDataTypeHelper.GetValueSize(YLB((XBC)(UInt16)B.C));
                Int32 c = 0;
                Int32 d = 0;
                Int64 e = A.GB;
                Int32 f = C;
                Int64 h = A.OB(0, RDB.ImGSeekEnd);
                C = (Int32)(A.GB - (B.E + this.F));
                c = a - C;
                if (c > 0)
                {
                    d = (c / b + 1) * b;
                    f = a - d;
                    ImageGear.Core.ImGearWarning.D(ImGearErrorCodes.ImGErrorIgnoredTifAlignment,
                        GFC.B(36662));
                }

                Int64 i = A.OB(e, RDB.ImGSeekSet);

                return f;
            }

            /// <summary>
            /// Chooses the format for a sub-directory whose pointer tag is A. Only EXIF readers
            /// consult MakerNoteReader.SubIfdFormats, and a zero result falls back to G.
            /// </summary>
            private ImGearMetadataFormats Q(Int32 A)
            {
                ImGearMetadataFormats a = this.G;
                if (a == ImGearMetadataFormats.ImGMDF_EXIF)
                {
                    a = MakerNoteReader.SubIfdFormats.GetFormat(a, A);
                }

                if (a == 0)
                {
                    a = this.G;
                }

                return a;
            }

            /// <summary>
            /// Reads the nested directory at relative offset C as a tree. The offset is recorded in
            /// readOffsets first, and a repeat returns null, which ends cyclic recursion. The child
            /// JCC gets the same base F, the format from Q and the same set, and its tree takes
            /// that format.
            /// </summary>
            private ImGearMetadataTree R(VDB A, Int32 B, Int32 C)
            {
                ImGearMetadataTree a = null;

                if (this.readOffsets == null)
                {
                    this.readOffsets = new HashSet<Int64>();
                }

                if (!this.readOffsets.Add(C))
                {
                    return null;
                }

                Int64 d = A.OB(C + this.F, RDB.ImGSeekSet);
                ImGearMetadataFormats e = Q(B);
                JCC f = new JCC(this.F, e);
                f.readOffsets = this.readOffsets;
                f.M(A);
                a = f.S(A);
                if (a != null)
                {
                    if (e != 0)
                    {
                        a.Format = e;
                    }
                    else
                    {
                        a.Format = 0;
                    }
                }

                return a;
            }

            /// <summary>
            /// Builds a tree of format G from the entries loaded by M, so M must run first. Entries
            /// of field type 13 are followed as sub-directory pointers through R. All others are
            /// decoded by T and added as leaves with native type F; a null from T or R adds
            /// nothing.
            /// </summary>
            public ImGearMetadataTree S(VDB A)
            {
                Object a = null;
                ImGearMetadataTree b = new ImGearMetadataTree(this.G, (Int32)this.G);
                for (Int32 c = 0; c < J; c++)
                {
                    if (this.B[c].C == 13)
                    {
                        ImGearMetadataTree d = R(A, this.B[c].B, this.B[c].E);
                        if (d != null)
                        {
                            b.Children.Add(d);
                        }
                    }
                    else
                    {
                        a = T(A, c);
                        if (a != null)
                        {
                            Boolean e = INB((ImGearTIFTagIDs)this.B[c].B);
                            b.Children.Add(new ImGearMetadataLeaf(this.G, (Int32)this.B[c].B, a, this.B[c].F, e));
                        }
                    }
                }

                if (this.C < A.GB)
                {
                    this.C = (Int32)A.GB;
                }

                return b;
            }

            /// <summary>
            /// Decodes value B into an object through BMB. Values of four bytes or fewer come from
            /// E itself. Larger ones are read at E + F: in full when A.KB holds for the value's
            /// end, not at all (null) when it fails one byte past the start, and otherwise partly,
            /// with P trimming the read to what is present.
            /// </summary>
            public Object T(VDB A, Int32 B)
            {
                Object a = null;
                Int32 b = this.B[B].J;
                Byte[] c = null;
                if (b > 4)
                {
                    if (A.KB((Int64)(UInt32)(this.B[B].E + F + b)))
                    {
                        Int64 f = A.OB(this.B[B].E + F, RDB.ImGSeekSet);
                        c = A.LC(b);
                        a = SCC.BMB((XBC)(UInt16)this.B[B].C, this.B[B].D, A.BC, c);
                    }
                    else if (!A.KB((Int64)(UInt32)(this.B[B].E + F + 1)))
                    {
                        a = null;
                    }
                    else
                    {
                        // For a partial read, b becomes the available byte count and e becomes P's
                        // trimmed length. The buffer is then taken to size d, and RAB.O is called
                        // with start e, length d - e and byte 0 before decoding.
                        Int32 d = b;
                        Int32 e = P(A, this.B[B], ref b);
                        Int64 g = A.OB(this.B[B].E + F, RDB.ImGSeekSet);
                        c = A.LC(b);
                        if (d - b > 0)
                        {
                            c = (Byte[])RAB.K(c, d);
                            RAB.O(c, e, d - e, (Byte)0);
                        }

                        a = SCC.BMB((XBC)(UInt16)this.B[B].C, this.B[B].D, A.BC, c);
                    }
                }
                else
                {
                    a = SCC.BMB((XBC)(UInt16)this.B[B].C, this.B[B].D, A.BC, this.B[B].E);
                }

                return a;
            }

            /// <summary>
            /// Runs an ExifReaderWriter over the stream from absolute position B, with no base F
            /// added, and then puts the stream back where it was.
            /// </summary>
            public void U(VDB A, UInt32 B)
            {
                Int32 a = (Int32)A.GB;
                Int64 d = A.OB(B, RDB.ImGSeekSet);
                ExifReaderWriter e = new ExifReaderWriter();
                e.Read(A);

                Int64 h = A.OB(a, RDB.ImGSeekSet);
            }
        }
    }
}
