using System;
using ImageGear.Core;
using ImageGear.Formats;
using ImageGear.Formats.DICOM;

namespace A
{
    internal partial class FGC : LY
    {

        internal partial class CGC
        {
            /// <summary>
            /// Appends value to the Data of the tree's last child leaf and reports whether the
            /// merge happened. The merged array keeps the existing values first, then the added
            /// ones. For example, existing {1, 2} plus added {3} becomes {1, 2, 3}. A scalar value
            /// is first wrapped by Q and handled by the recursive call at the end. An empty tree or
            /// a null value returns false and changes nothing.
            /// </summary>
            private bool P(ImGearMetadataTree tree, object value, ImGearDICOMValueRepresentations valueRepresentation) {
                if (tree.Children.Count == 0 || value == null)
                {
                    return false;
                }

                // Only arrays are merged directly. Scalars take the path at the bottom of the
                // method.
                if (value is Array)
                {
                    Array added = value as Array;
                    // An empty added array counts as success and leaves the leaf untouched.
                    if (added.Length == 0)
                    {
                        return true;
                    }

                    ImGearMetadataLeaf leaf = tree.Children[tree.Children.Count - 1] as ImGearMetadataLeaf;
                    if (leaf == null)
                    {
                        return false;
                    }

                    // A leaf with no data, with scalar data that Q cannot wrap, or with an empty
                    // array is removed from the tree. In each of these cases false is returned, so
                    // the caller sees the merge as failed.
                    if (leaf.Data == null)
                    {
                        tree.Children.RemoveAt(tree.Children.Count - 1);
                        return false;
                    }

                    // Existing scalar data is wrapped into a one-element array and written back,
                    // so the leaf holds an array from here on.
                    Array existing = leaf.Data as Array;
                    if (existing == null)
                    {
                        existing = Q(leaf.Data, valueRepresentation);
                        if (existing == null)
                        {
                            tree.Children.RemoveAt(tree.Children.Count - 1);
                            return false;
                        }

                        leaf.Data = existing;
                    }

                    if (existing.Length == 0)
                    {
                        tree.Children.RemoveAt(tree.Children.Count - 1);
                        return false;
                    }

                    // The type of the merged array follows the existing data, with
                    // valueRepresentation choosing between signed and unsigned for 16- and 32-bit
                    // integers. Any other element type returns false without changing the leaf.
                    Array merged;

                    if (existing is Byte[])
                    {
                        merged = new Byte[added.Length + existing.Length];
                    }
                    else if (existing is Int16[])
                    {
                        if (valueRepresentation == ImGearDICOMValueRepresentations.SignedShort)
                        {
                            merged = new Int16[added.Length + existing.Length];
                        }
                        else
                        {
                            merged = new UInt16[added.Length + existing.Length];
                        }
                    }
                    else if (existing is Int32[])
                    {
                        if (valueRepresentation == ImGearDICOMValueRepresentations.SignedLong)
                        {
                            merged = new Int32[added.Length + existing.Length];
                        }
                        else
                        {
                            merged = new UInt32[added.Length + existing.Length];
                        }
                    }
                    else if (existing is Single[])
                    {
                        merged = new Single[added.Length + existing.Length];
                    }
                    else if (existing is Double[])
                    {
                        merged = new Double[added.Length + existing.Length];
                    }
                    else if (existing is String[])
                    {
                        merged = new String[added.Length + existing.Length];
                    }
                    else
                    {
                        return false;
                    }

                    // Existing values fill indexes 0 to existing.Length - 1, and the added values
                    // start right after them. For example, lengths 2 and 3 give a 5-element array
                    // with the added values at 2..4.
                    Array.Copy(existing, 0, merged, 0, existing.Length);
                    Array.Copy(added, 0, merged, existing.Length, added.Length);

                    leaf.Data = merged;

                    return true;
                }

                // A scalar value is wrapped by Q and retried as an array. If Q returns null, the
                // retry returns false at the null check at the top.
                return P(tree, Q(value, valueRepresentation), valueRepresentation);
            }

            /// <summary>
            /// Wraps a boxed scalar into a one-element array of the matching type. Types not listed
            /// here (for example Int64 or Boolean) return null, and P treats null as a failed
            /// merge.
            /// </summary>
            private Array Q(object value, ImGearDICOMValueRepresentations valueRepresentation)
            {
                if (value is Byte)
                {
                    return new Byte[] { (Byte)value };
                }

                if (value is Int16)
                {
                    // The VR, not the boxed type, decides signedness. Int16 only becomes Int16[]
                    // for SignedShort; any other VR gives a UInt16[]. The same rule holds for
                    // Int32 and SignedLong below.
                    if (valueRepresentation == ImGearDICOMValueRepresentations.SignedShort)
                    {
                        return new Int16[] { (Int16)value };
                    }

                    return new UInt16[] { (UInt16)value };
                }

                if (value is Int32)
                {
                    if (valueRepresentation == ImGearDICOMValueRepresentations.SignedLong)
                    {
                        return new Int32[] { (Int32)value };
                    }

                    return new UInt32[] { (UInt32)value };
                }

                if (value is Single)
                {
                    return new Single[] { (Single)value };
                }

                if (value is Double)
                {
                    return new Double[] { (Double)value };
                }

                if (value is String)
                {
                    return new String[] { (String)value };
                }

                return null;
            }

            /// <summary>
            /// Whether the tag is recognised is left entirely to CHC.B.
            /// </summary>
            private bool R(ImGearDICOMTagsIDs tagId)
            {
                return CHC.B(tagId);
            }

            /// <summary>
            /// Reads the contents of one Item element into a new tree tagged with the item's own
            /// tag and appends it to parent. Nested sequences, nested items and plain elements go
            /// to T, S and O. Returns the reader's status after the item so callers can see whether
            /// reading can continue.
            /// </summary>
            private NGC S(ImGearMetadataTree parent, BGC element)
            {
                Boolean explicitVr = C.J;

                ImGearMetadataTree item = new ImGearMetadataTree(ImGearMetadataFormats.ImGearFormatDICOM, (Int32)element.SC);
                // EB raises the reader's nesting counter for the whole item and FB at the end
                // lowers it again. Every return path must pass FB, or GB stays too deep for later
                // elements.
                element.EB();

                // When RC equals CO, the item has no byte count to rely on, so the loop runs until
                // an ItemDelimitationItem tag is seen or MC leaves NGC.B.
                if (element.RC == CO)
                {
                    // SC is tested before the next CD. The element that carries the delimitation
                    // tag therefore goes through the dispatch below (unless its status is NGC.C or
                    // 0) before the loop ends.
                    while (element.SC != ImGearDICOMTagsIDs.ItemDelimitationItem && element.MC == NGC.B)
                    {
                        element.CD(explicitVr);
                        // Elements whose read set MC to NGC.C or 0 are skipped. The loop condition
                        // then stops on any status other than NGC.B.
                        if (element.MC != NGC.C && element.MC != 0)
                        {
                            if (element.PC == ImGearDICOMValueRepresentations.SequenceOfItems)
                            {
                                T(item, element);
                            }
                            else if (element.SC == ImGearDICOMTagsIDs.Item)
                            {
                                S(item, element);
                            }
                            else
                            {
                                O(item, element);
                            }
                        }
                    }
                }
                else
                {
                    // With a byte count, start records B.GB right after the item header. The loop
                    // keeps going while B.GB has moved forward by less than RC. For example, RC =
                    // 100 and start = 200 means reading continues while B.GB < 300.
                    UInt32 start = (UInt32)B.GB;
                    // In this branch an Item tag is not sent to S and falls through to O, unlike
                    // the delimited branch above and both branches of T.
                    for (UInt32 length = element.RC; length > B.GB - start && element.MC == NGC.B; )
                    {
                        element.CD(explicitVr);
                        if (element.MC != NGC.C && element.MC != 0)
                        {
                            if (element.PC == ImGearDICOMValueRepresentations.SequenceOfItems)
                            {
                                T(item, element);
                            }
                            else
                            {
                                O(item, element);
                            }
                        }
                    }
                }

                // The item is attached only after its contents are read. Children of a nested item
                // are therefore complete before it appears in parent.
                parent.Children.Add(item);
                element.FB();

                return element.MC;
            }

            /// <summary>
            /// Reads one SequenceOfItems element into a new tree tagged with the sequence's tag and
            /// appends it to parent. It mirrors S, but stops at SequenceDelimitationItem and sends
            /// Item tags to S in both branches. Each Item found inside becomes its own child tree.
            /// </summary>
            private NGC T(ImGearMetadataTree parent, BGC element)
            {
                Boolean explicitVr = C.J;

                ImGearMetadataTree sequence = new ImGearMetadataTree(ImGearMetadataFormats.ImGearFormatDICOM, (Int32)element.SC);
                element.EB();

                // When RC equals CO, the loop ends once a SequenceDelimitationItem tag has been
                // read or MC leaves NGC.B. Otherwise it is bounded by RC bytes from start, as in
                // S.
                if (element.RC == CO)
                {
                    while (element.SC != ImGearDICOMTagsIDs.SequenceDelimitationItem && element.MC == NGC.B)
                    {
                        element.CD(explicitVr);
                        if (element.MC != NGC.C && element.MC != 0)
                        {
                            if (element.PC == ImGearDICOMValueRepresentations.SequenceOfItems)
                            {
                                T(sequence, element);
                            }
                            else if (element.SC == ImGearDICOMTagsIDs.Item)
                            {
                                S(sequence, element);
                            }
                            else
                            {
                                O(sequence, element);
                            }
                        }
                    }
                }
                else
                {
                    // start is taken after EB and the sequence header. RC is therefore measured
                    // from the first byte of the sequence's contents.
                    UInt32 start = (UInt32)B.GB;

                    for (UInt32 length = element.RC; length > B.GB - start && element.MC == NGC.B; )
                    {
                        element.CD(explicitVr);
                        if (element.MC != NGC.C && element.MC != 0)
                        {
                            if (element.PC == ImGearDICOMValueRepresentations.SequenceOfItems)
                            {
                                T(sequence, element);
                            }
                            else if (element.SC == ImGearDICOMTagsIDs.Item)
                            {
                                S(sequence, element);
                            }
                            else
                            {
                                O(sequence, element);
                            }
                        }
                    }
                }

                // Like S, the sequence is added to parent only after all of its items are read,
                // and FB balances the EB above.
                parent.Children.Add(sequence);
                element.FB();

                return element.MC;
            }

            /// <summary>
            /// Reads the top-level data set into a tree with id 7, using one BGC for the whole
            /// pass. Options GD and YC are passed on as BGC's two flags.
            /// </summary>
            private ImGearMetadataTree U(NFC.MFC options)
            {
                Boolean explicitVr = C.J;

                // B.BC is set from C.I before any element is read, because the integer helpers
                // pass B.BC to FBB when decoding multi-value data.
                B.BC = C.I;

                ImGearMetadataTree commandGroup = new ImGearMetadataTree(ImGearMetadataFormats.ImGearFormatDICOM, 7);
                BGC element = new BGC(B, D, options.GD, options.YC);

                while (element.MC == NGC.B)
                {
                    element.CD(explicitVr);

                    // At the top level, elements are dispatched when MC is NGC.B or NGC.D. The
                    // loop itself continues only while MC is NGC.B, so a status of NGC.D is
                    // handled once and then ends the loop.
                    if (element.MC == NGC.B || element.MC == NGC.D)
                    {
                        if (element.PC == ImGearDICOMValueRepresentations.SequenceOfItems)
                        {
                            T(commandGroup, element);
                        }
                        else if (element.SC == ImGearDICOMTagsIDs.Item)
                        {
                            S(commandGroup, element);
                        }
                        else
                        {
                            O(commandGroup, element);
                        }
                    }
                }

                return commandGroup;
            }

            /// <summary>
            /// Fills A with the parsed stream. A transfer syntax is fixed first, either forced from
            /// options.WC when options.HD is set, or detected by SOB otherwise. Then an optional
            /// Part 10 prefix and meta group are added, and the data set is added last. If neither
            /// forcing nor detection succeeds, nothing is read and A is left as it was.
            /// </summary>
            public void V(NFC.MFC options)
            {
                ImGearDICOMTransferSyntaxes syntax = options.WC;
                Boolean keepSyntax = options.HD;

                Boolean forced = false;
                Boolean detected = false;

                // Forcing only takes effect for a concrete syntax. If HD is set but WC is
                // AUTODETECT, PART_10 or UNKNOWN, no detection is tried either, so nothing is
                // read.
                if (keepSyntax)
                {
                    if (syntax != ImGearDICOMTransferSyntaxes.AUTODETECT && syntax != ImGearDICOMTransferSyntaxes.PART_10 && syntax != ImGearDICOMTransferSyntaxes.UNKNOWN)
                    {
                        forced = true;
                        this.C = new FGC.TFC(syntax);
                    }
                }
                else
                {
                    detected = FGC.SOB(this.B, this.C, options);
                }

                // For both paths, B.OB(0, UDB.A) is called and A is replaced by a new tree with id
                // 48 before anything is read.
                if (forced || detected)
                {
                    this.B.OB(0, UDB.A);

                    this.A = new ImGearMetadataTree(ImGearMetadataFormats.ImGearFormatDICOM, 48);

                    if (detected)
                    {
                        // When detection reports PART_10, a leaf with id 5 holding VN zero bytes
                        // is added first. The meta group read by L follows. The 128 and 4 passed
                        // to OB match the DICOM Part 10 layout of a 128-byte preamble followed by
                        // a 4-byte prefix. B.BC is switched to DBB.A before L reads.
                        if (this.C.D == ImGearDICOMTransferSyntaxes.PART_10)
                        {
                            Array prefix = Array.CreateInstance(typeof(Byte), VN);
                            this.A.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.ImGearFormatDICOM, 5, prefix, VN, true));

                            this.B.OB(128, UDB.A);
                            this.B.OB(4, UDB.B);
                            this.B.BC = DBB.A;

                            ImGearMetadataTree metaGroup = this.L();
                            this.A.Children.Add(metaGroup);
                        }
                        else if (syntax != ImGearDICOMTransferSyntaxes.AUTODETECT)
                        {
                            if (this.C.F(syntax))
                            {
                                this.C.C = syntax;
                            }
                            else
                            {
                                ImGearException.ThrowError(ImGearErrorCodes.IDS_ERR_DICOM_UNSUPPORTED_TRANSFER_SYNTAX, THC.B(247298));
                            }
                        }
                    }

                    // The data set is always the last child. For Part 10 input A ends up as prefix
                    // leaf, meta group, data set; otherwise it holds only the data set.
                    ImGearMetadataTree dataSet = U(options);
                    this.A.Children.Add(dataSet);
                }
            }

            internal partial class BGC
            {
                /// <summary>
                /// Both constructors go through XC. This one passes false for both flags.
                /// </summary>
                public BGC(YDB stream, FGC.UFC context)
                {
                    XC(stream, context, false, false);
                }

                public BGC(YDB stream, FGC.UFC context, Boolean firstFlag, Boolean secondFlag)
                {
                    XC(stream, context, firstFlag, secondFlag);
                }

                public long Y
                {
                    get
                    {
                        return R;
                    }
                }

                public UInt32 Z
                {
                    get
                    {
                        return O;
                    }
                }
                /// <summary>
                /// Returns CO instead of P whenever Q is set.
                /// </summary>
                public UInt32 AB
                {
                    get
                    {
                        if (Q)
                        {
                            return CO;
                        }

                        return P;
                    }
                }
                public UInt32 BB
                {
                    get
                    {
                        return P;
                    }
                }
                /// <summary>
                /// Exposes the second flag passed to XC; U supplies it from options.YC.
                /// </summary>
                public Boolean CB
                {
                    get
                    {
                        return T;
                    }
                }

                /// <summary>
                /// Returns the first element when H is an array, otherwise converts H itself.
                /// Convert.ToUInt16 throws if the value does not fit, for example a negative Int16.
                /// </summary>
                public UInt16 DB()
                {
                    if (H is Array)
                    {
                        return Convert.ToUInt16(((Array)H).GetValue(0));
                    }

                    return Convert.ToUInt16(H);
                }

                /// <summary>
                /// EB and FB adjust the nesting counter M that GB reports. S and T call them in
                /// pairs around each item or sequence.
                /// </summary>
                public void EB()
                {
                    ++M;
                }

                public void FB()
                {
                    --M;
                }

                public int GB
                {
                    get
                    {
                        return M;
                    }
                }

                public Boolean HB
                {
                    get
                    {
                        return N;
                    }
                    set
                    {
                        N = value;
                    }
                }
                private ImGearDICOMTagsIDs A;
                private YDB B;
                private UInt16 C;
                private UInt16 D;
                private ImGearDICOMMetadataDictRecord E;
                private XGC F;
                private UInt32 G;
                private Object H;
                private Int32 I;
                private AGC J;
                private NGC K;
                private UFC L;
                /// <summary>
                /// Nesting depth. XC resets it to 0, EB increments it and FB decrements it.
                /// </summary>
                private Int32 M;
                private Boolean N;
                private UInt32 O;
                private UInt32 P;
                private Boolean Q;
                private Int64 R;
                private Boolean S;
                private Boolean T;

                private ImGearDICOMTagsIDs U;
                private ImGearDICOMValueRepresentations V;

                private ZFC X;
                private NHC W = NHC.I;

                private void IB(ImGearDICOMValueRepresentations valueRepresentation)
                {
                    J.C = I = (Int32)(G / 1);
                    B.MB(J.D, 0, I);

                    H = W.M(J.D, 0, I, valueRepresentation);
                }
                private void JB()
                {
                    I = (Int32)(G / 1);
                    H = B.LC(I);
                }
                private void KB()
                {
                    I = 1;

                    if (SC != ImGearDICOMTagsIDs.Item && RC != CO)
                    {
                        this.IB(ImGearDICOMValueRepresentations.None);
                    }
                }
                private void LB()
                {
                    this.IB(ImGearDICOMValueRepresentations.ApplicationEntity);
                }
                private void MB()
                {
                    this.IB(ImGearDICOMValueRepresentations.AgeString);
                }
                private void NB()
                {
                    this.JC();

                    I = (Int32)G / 4;
                    if (H != null)
                    {
                        if (H is Array)
                        {
                            UInt16[] words = (UInt16[])H;
                            // An odd number of words drops the last one, since words.Length / 2
                            // rounds down.
                            UInt32[] tags = new UInt32[words.Length / 2];
                            for (Int32 index = 0; index < tags.Length; ++index)
                            {
                                tags[index] = ((UInt32)words[index * 2] << 16) | words[(index * 2) + 1];
                            }

                            // A single tag is stored as a scalar, not as a one-element array.
                            if (tags.Length == 1)
                            {
                                H = tags[0];
                            }
                            else
                            {
                                H = tags;
                            }
                        }
                        else
                        {
                            H = (UInt32)H;
                        }
                    }
                }
                private void OB()
                {
                    this.IB(ImGearDICOMValueRepresentations.CodeString);
                }
                private void PB()
                {
                    this.IB(ImGearDICOMValueRepresentations.Date);
                }
                /// <summary>
                /// Decodes the text with IB, then replaces H with numbers parsed using the
                /// invariant culture and NumberStyles.Any. Empty or unparsable entries become 0,
                /// because TryParse writes 0 to its out argument on failure. For example, {"1.5",
                /// "", "x"} becomes {1.5, 0, 0}.
                /// </summary>
                private void QB()
                {
                    this.IB(ImGearDICOMValueRepresentations.DecimalString);

                    Double number = 0;

                    if (H is Array)
                    {
                        String[] texts = (String[])H;

                        Double[] numbers = new Double[texts.Length];

                        for (Int32 index = 0; index < texts.Length; ++index)
                        {
                            if (!String.IsNullOrEmpty(texts[index]))
                            {
                                Double.TryParse(texts[index], System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out numbers[index]);
                            }
                        }

                        H = numbers;
                    }
                    else
                    {
                        String text = (String)H;
                        if (!String.IsNullOrEmpty(text))
                        {
                            Double.TryParse(text, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out number);
                        }

                        H = number;
                    }
                }
                private void RB()
                {
                    this.IB(ImGearDICOMValueRepresentations.DateTime);
                }
                /// <summary>
                /// Count is G / 4. Exactly one value is read with B.JC. Any other count, including
                /// 0 when G &lt; 4, becomes a Single[] built from a bulk read into J.D and decoded
                /// by FBB.M at 4-byte steps.
                /// </summary>
                private void SB()
                {
                    I = (Int32)(G / 4);

                    if (I == 1)
                    {
                        H = (Single)B.JC();
                    }
                    else
                    {
                        H = Array.CreateInstance(typeof(Single), I);
                        J.C = I * 4;
                        B.MB(J.D, 0, J.C);
                        Single[] values = (Single[])H;
                        for (Int32 index = 0; index < I; ++index)
                        {
                            values[index] = FBB.M(J.D, index * 4);
                        }
                    }
                }
                /// <summary>
                /// A single value is read with KC and stored as Double, as two or more are
                /// stored as a Double array.
                /// </summary>
                private void TB()
                {
                    // G / 8 gives the count. For example, G = 24 yields three doubles from offsets
                    // 0, 8 and 16 of J.D. G < 8 gives an empty array.
                    I = (Int32)(G / 8);

                    if (I == 1)
                    {
                        H = (Double)B.KC();
                    }
                    else
                    {
                        H = Array.CreateInstance(typeof(Double), I);
                        J.C = I * 8;
                        B.MB(J.D, 0, J.C);
                        Double[] values = (Double[])H;
                        for (Int32 index = 0; index < I; ++index)
                        {
                            values[index] = FBB.N(J.D, index * 8);
                        }
                    }
                }
                /// <summary>
                /// Decodes the text with IB, then converts it to Int64 with Convert.ToInt64. A null
                /// string converts to 0.
                /// </summary>
                private void UB()
                {
                    this.IB(ImGearDICOMValueRepresentations.IntegerString);

                    Int64 number = 0;

                    if (H is Array)
                    {
                        String[] texts = (String[])H;
                        Int64[] numbers = new Int64[texts.Length];

                        try
                        {
                            for (Int32 index = 0; index < texts.Length; ++index)
                            {
                                numbers[index] = Convert.ToInt64(texts[index]);
                            }
                        }
                        catch (SystemException error)
                        {
                            // If any entry fails with a format or cast error, the whole result
                            // becomes a single 0, not a partial array. Other SystemExceptions such
                            // as overflow are rethrown.
                            numbers = new Int64[1];

                            if (!(error is FormatException) && !(error is InvalidCastException))
                            {
                                throw;
                            }
                        }

                        H = numbers;
                    }
                    else
                    {
                        try
                        {
                            number = Convert.ToInt64((String)H);
                        }
                        catch (SystemException error)
                        {
                            // For a single value, a format or cast error leaves number at 0.
                            // Overflow still propagates.
                            if (!(error is FormatException) && !(error is InvalidCastException))
                            {
                                throw;
                            }
                        }
                        H = number;
                    }
                }
                private void VB()
                {
                    this.IB(ImGearDICOMValueRepresentations.LongString);
                }
                private void WB()
                {
                    this.IB(ImGearDICOMValueRepresentations.LongText);
                }
                private void XB()
                {
                    if (RC != CO)
                    {
                        JB();
                    }
                    I = 1;
                }
                private void YB()
                {
                    if (RC != CO)
                    {
                        SB();
                    }
                    I = 1;
                }
                private void ZB()
                {
                    if (RC != CO)
                    {
                        JC();
                    }
                    I = 1;
                }
                private void AC()
                {
                    this.IB(ImGearDICOMValueRepresentations.PersonName);
                }
                private void BC()
                {
                    this.IB(ImGearDICOMValueRepresentations.ShortString);
                }
                /// <summary>
                /// Signed 32-bit values, G / 4 of them. One value is read with B.FC; otherwise they
                /// are bulk-read and decoded by FBB.G, which is given B.BC.
                /// </summary>
                private void CC()
                {
                    I = (Int32)(G / 4);

                    if (I == 1)
                    {
                        H = B.FC();
                    }
                    else
                    {
                        H = Array.CreateInstance(typeof(Int32), I);
                        J.C = I * 4;
                        B.MB(J.D, 0, J.C);
                        Int32[] values = (Int32[])H;
                        for (Int32 index = 0; index < I; ++index)
                        {
                            values[index] = FBB.G(J.D, index * 4, B.BC);
                        }
                    }
                }
                /// <summary>
                /// Only sets the count to 1. Nothing is read and H is not changed.
                /// </summary>
                private void DC()
                {
                    I = 1;
                }
                /// <summary>
                /// Signed 16-bit values, G / 2 of them. One value uses B.DC; any other count,
                /// including 0, goes through a bulk read and FBB.C with B.BC.
                /// </summary>
                private void EC()
                {
                    I = (Int32)(G / 2);

                    if (I == 1)
                    {
                        H = B.DC();
                    }
                    else
                    {
                        H = Array.CreateInstance(typeof(Int16), I);
                        J.C = I * 2;
                        B.MB(J.D, 0, J.C);
                        Int16[] values = (Int16[])H;
                        for (Int32 index = 0; index < I; ++index)
                        {
                            values[index] = FBB.C(J.D, index * 2, B.BC);
                        }
                    }
                }
                private void FC()
                {
                    this.IB(ImGearDICOMValueRepresentations.ShortText);
                }
                private void GC()
                {
                    this.IB(ImGearDICOMValueRepresentations.Time);
                }
                private void HC()
                {
                    this.IB(ImGearDICOMValueRepresentations.UniqueIdentifier);
                }
                /// <summary>
                /// Same reading path as CC, but the values are stored as UInt32.
                /// </summary>
                private void IC()
                {
                    I = (Int32)(G / 4);

                    if (I == 1)
                    {
                        H = (UInt32)B.FC();
                    }
                    else
                    {
                        H = Array.CreateInstance(typeof(UInt32), I);
                        J.C = I * 4;
                        B.MB(J.D, 0, J.C);
                        UInt32[] values = (UInt32[])H;
                        for (Int32 index = 0; index < I; ++index)
                        {
                            values[index] = (UInt32)FBB.G(J.D, index * 4, B.BC);
                        }
                    }
                }
                /// <summary>
                /// Same reading path as EC, but the values are stored as UInt16. NB and ZB depend
                /// on this layout.
                /// </summary>
                private void JC()
                {
                    I = (Int32)(G / 2);

                    if (I == 1)
                    {
                        H = (UInt16)B.DC();
                    }
                    else
                    {
                        H = Array.CreateInstance(typeof(UInt16), I);
                        J.C = I * 2;
                        B.MB(J.D, 0, J.C);
                        UInt16[] values = (UInt16[])H;
                        for (Int32 index = 0; index < I; ++index)
                        {
                            values[index] = (UInt16)FBB.C(J.D, index * 2, B.BC);
                        }
                    }
                }
                private void KC()
                {
                    if (RC != CO)
                    {
                        JB();
                    }
                    I = 1;
                }
                private void LC()
                {
                    if (RC != CO)
                    {
                        this.IB(ImGearDICOMValueRepresentations.UnlimitedText);
                    }
                }
                /// <summary>
                /// Reader status. XC sets it to NGC.B; ZC sets NGC.A when no tag bytes remain; AD
                /// and BD set NGC.C when the stream is too short or a length does not fit.
                /// </summary>
                public NGC MC
                {
                    get
                    {
                        return K;
                    }
                }
                /// <summary>
                /// NC reports the dictionary VR from E, while PC reports the VR in F, which AD may
                /// replace with the one read from the stream.
                /// </summary>
                public ImGearDICOMValueRepresentations NC
                {
                    get
                    {
                        return E.ValueRepresentation;
                    }
                }

                public Object OC {
                    get
                    {
                        return H;
                    }
                }
                public ImGearDICOMValueRepresentations PC
                {
                    get
                    {
                        return F.F;
                    }
                    set
                    {
                        F.F = value;
                    }
                }
                public ImGearDICOMValueRepresentations QC
                {
                    get
                    {
                        return V;
                    }
                }
                public UInt32 RC
                {
                    get
                    {
                        return G;
                    }
                }
                public ImGearDICOMTagsIDs SC
                {
                    get
                    {
                        return A;
                    }
                }
                public ImGearDICOMTagsIDs TC
                {
                    get
                    {
                        return U;
                    }
                }
                /// <summary>
                /// Rebuilds the 32-bit tag from its halves. For example, C = 0x0028 and D = 0x0010
                /// give 0x00280010.
                /// </summary>
                public UInt32 UC
                {
                    get
                    {
                        return ((UInt32)C << 16) | D;
                    }
                }
                public UInt16 VC
                {
                    get
                    {
                        return C;
                    }
                }
                public UInt16 WC
                {
                    get
                    {
                        return D;
                    }
                }

                /// <summary>
                /// Resets the reader for a new stream: tag halves, length and depth go to 0, status
                /// to NGC.B, a new scratch buffer is created, and the two flags are stored. A and H
                /// keep whatever they held before.
                /// </summary>
                internal void XC(YDB stream, FGC.UFC context, Boolean firstFlag, Boolean secondFlag)
                {
                    this.B = stream;
                    this.C = this.D = 0;
                    this.G = 0;
                    this.K = NGC.B;
                    this.L = context;
                    this.M = 0;
                    this.O = 0;
                    this.J = new AGC();
                    this.S = firstFlag;
                    this.T = secondFlag;
                }

                /// <summary>
                /// Clears the tag halves and length and sets A to CommandGroupLength before a new
                /// tag is read.
                /// </summary>
                public void YC()
                {
                    this.C = this.D = 0;
                    this.A = ImGearDICOMTagsIDs.CommandGroupLength;
                    this.G = 0;
                }

                /// <summary>
                /// Reads the next tag. It loads four bytes, takes the group from the first two and
                /// the element from the next two (both decoded with B.BC), then looks up the
                /// dictionary record. If fewer than four bytes remain, status becomes NGC.A and A
                /// keeps the value set by YC.
                /// </summary>
                public void ZC()
                {
                    this.YC();

                    if (B.KB(B.GB + 4))
                    {
                        if (FGC.EO)
                        {
                            FGC.NOB(Convert.ToString(B.GB, 10));
                            FGC.NOB(THC.B(244927));
                        }

                        B.MB(J.D, 0, 4);

                        C = (UInt16)FBB.C(J.D, 0, B.BC);
                        D = (UInt16)FBB.C(J.D, 2, B.BC);

                        // C is promoted to int before the shift, so a group at or above 0x8000
                        // gives a negative int before it is cast to the tag enum.
                        A = (ImGearDICOMTagsIDs)((C << 16) | D);
                        IImGearMetadataDictRecord record = ImGearMetadataDictionary.LookUp(ImGearMetadataFormats.ImGearFormatDICOM, (Int32)A);

                        // A known DICOM record provides both E and F. Any other lookup result gets
                        // a fresh record with Unknown VR and the fallback WGC.C.
                        if (record is ImGearDICOMMetadataDictRecord)
                        {
                            E = (ImGearDICOMMetadataDictRecord)record;
                            F = WGC.D(E.ValueRepresentation);
                        }
                        else
                        {
                            E = new ImGearDICOMMetadataDictRecord(8,
                                THC.B(1),
                                ImGearDICOMValueRepresentations.Unknown,
                                1);

                            F = WGC.C;
                        }

                        if (FGC.EO)
                        {
                            FGC.NOB(THC.B(244930));
                            FGC.NOB(Convert.ToString((Int32)A, 16));
                            FGC.NOB(THC.B(244927));
                            FGC.NOB(A.ToString());
                            FGC.NOB(THC.B(244927));
                        }
                    }
                    else
                    {
                        this.K = NGC.A;
                    }
                }

                /// <summary>
                /// Reads the two-byte VR field when explicitVr is set. Implicit-VR data is left
                /// with the dictionary VR from ZC. Item and delimiter tags carry no VR field, so
                /// nothing is read for them.
                /// </summary>
                private void AD(Boolean explicitVr)
                {
                    if (explicitVr)
                    {
                        if (A != ImGearDICOMTagsIDs.Item && A != ImGearDICOMTagsIDs.ItemDelimitationItem && A != ImGearDICOMTagsIDs.SequenceDelimitationItem)
                        {
                            if (B.KB(B.GB + 2))
                            {
                                B.MB(J.D, 0, 2);

                                // F is replaced from the stream only when both bytes are nonzero
                                // and not both 45. Otherwise the dictionary VR set by ZC stays.
                                if (J.D[0] != 0 && J.D[1] != 0 && (J.D[0] != 45 || J.D[1] != 45))
                                {
                                    F = WGC.D(LBB.E(2, J.D, 0));
                                }

                                if (FGC.EO)
                                {
                                    FGC.NOB(THC.B(244927));
                                    FGC.NOB(F.F.ToString());
                                    FGC.NOB(THC.B(244927));
                                    FGC.NOB(this.PC.ToString());
                                    FGC.NOB(THC.B(244927));
                                }
                            }
                            else
                            {
                                K = NGC.C;
                            }
                        }

                        // In explicit-VR DICOM, these VRs have two reserved bytes after the VR and
                        // before a four-byte length. B.OB(2, UDB.B) is called here, and BD reads a
                        // four-byte length for the same set of VRs.
                        if (F.F == ImGearDICOMValueRepresentations.OtherByteString || F.F == ImGearDICOMValueRepresentations.OtherFloatString || F.F == ImGearDICOMValueRepresentations.OtherWordString || F.F == ImGearDICOMValueRepresentations.SequenceOfItems || F.F == ImGearDICOMValueRepresentations.UnlimitedText || F.F == ImGearDICOMValueRepresentations.Unknown)
                        {
                            if (A != ImGearDICOMTagsIDs.Item && A != ImGearDICOMTagsIDs.ItemDelimitationItem && A != ImGearDICOMTagsIDs.SequenceDelimitationItem)
                            {
                                if (B.KB(B.GB + 2))
                                {
                                    B.OB(2, UDB.B);
                                }
                                else
                                {
                                    K = NGC.C;
                                }
                            }
                        }
                    }
                }

                /// <summary>
                /// Reads the value length into G. The length is 2 bytes for explicit VR, and 4
                /// bytes for implicit VR, for the long-form VRs that AD handles, and for Item and
                /// delimiter tags. This must run after AD, because the choice depends on F.F.
                /// </summary>
                private void BD(Boolean explicitVr)
                {
                    Int32 lengthSize = explicitVr ? 2 : 4;

                    if (explicitVr)
                    {
                        if (F.F == ImGearDICOMValueRepresentations.OtherByteString || F.F == ImGearDICOMValueRepresentations.OtherFloatString || F.F == ImGearDICOMValueRepresentations.OtherWordString || F.F == ImGearDICOMValueRepresentations.SequenceOfItems || F.F == ImGearDICOMValueRepresentations.UnlimitedText || F.F == ImGearDICOMValueRepresentations.Unknown)
                        {
                            lengthSize = 4;
                        }

                        if (A == ImGearDICOMTagsIDs.Item || A == ImGearDICOMTagsIDs.ItemDelimitationItem || A == ImGearDICOMTagsIDs.SequenceDelimitationItem)
                        {
                            lengthSize = 4;
                        }
                    }

                    if (B.KB(B.GB + lengthSize))
                    {
                        if (lengthSize == 2)
                        {
                            G = (UInt32)B.DC();
                        }
                        else
                        {
                            G = (UInt32)B.FC();
                        }

                        // Any length other than CO must fit in the stream. The Int32.MaxValue -
                        // B.GB test runs first so that B.GB + G cannot overflow int. For example,
                        // a G of 0xFFFFFF00 fails that test and sets NGC.C without calling KB.
                        if (G != CO && !(G <= Int32.MaxValue - B.GB && B.KB(B.GB + (Int32)G)))
                        {
                            K = NGC.C;
                            return;
                        }

                        // For a non-Item tag whose dictionary VR is None or Unknown, a length
                        // equal to CO marks the element as SequenceOfItems in both E and F. The
                        // dispatch in U, S and T then sends it to T.
                        if (A != ImGearDICOMTagsIDs.Item)
                        {
                            if (E.ValueRepresentation == ImGearDICOMValueRepresentations.None || E.ValueRepresentation == ImGearDICOMValueRepresentations.Unknown)
                            {
                                if (G == CO)
                                {
                                    E.ValueRepresentation = ImGearDICOMValueRepresentations.SequenceOfItems;
                                    this.PC = ImGearDICOMValueRepresentations.SequenceOfItems;
                                }
                            }
                        }

                        // Trace output runs only when FGC.EO is set and prints the length as a
                        // decimal string.
                        if (FGC.EO)
                        {
                            FGC.NOB(THC.B(244950));
                            FGC.NOB(Convert.ToString((Int32)RC, 10));
                        }
                    }
                    else
                    {
                        // Too few bytes for the length field leaves G unchanged and sets the
                        // status to NGC.C.
                        K = NGC.C;
                    }
                }
            }
        }
    }
}
