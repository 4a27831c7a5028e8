/*
 * Converts values passed as objects into the typed arrays and byte counts that each DICOM value
 * representation needs, and derives transfer-syntax and image-description settings from an image
 * page. In PFC, NB resets G and size, records the value count in H and dispatches on F to one
 * converter; each converter returns an array and reports its byte size through an out parameter,
 * or returns null with size 0. TB marks the element through K and calls QB, which sets an even,
 * padded length in G and flags the padding in L. QFC reads ordering and explicit-VR settings from
 * TransferSyntaxEncodingTable. RFC and SFC compute byte counts, photometric interpretation,
 * resolution and palette tables, and UFC's part here only declares fields.
 */
using ImageGear.Core;
using ImageGear.Formats;
using ImageGear.Formats.DICOM;
using ImageGear.Processing;

using System;

namespace A
{
internal partial class DicomCodec : LY
{
    internal partial class PFC
    {
        /// <summary>
        /// Collects integers from one value or an array: strings are parsed with Convert.ToInt32,
        /// values accepted by GB are converted directly, and anything else is dropped. The
        /// surviving numbers are then packed according to F: IntegerString becomes encoded bytes
        /// from B.Encode, the long VRs become an int[] at 4 bytes each, and the short VRs become a
        /// short[] at 2 bytes each. If no number survives, or F matches none of these cases, the
        /// result is null and size is 0.
        /// </summary>
        private object IB(object value, out int size)
        {
            object result = null;
            size = 0;

            System.Collections.ArrayList values = new System.Collections.ArrayList();
            if (value is Array)
            {
                foreach (object element in (Array)value)
                {
                    if (element is string)
                    {
                        try
                        {
                            values.Add(Convert.ToInt32(element));
                        }
                        catch (Exception ex)
                        {
                            // Only parse failures are swallowed. An OverflowException, for example
                            // from "3000000000", is rethrown to the caller.
                            if (ex is FormatException || ex is InvalidCastException)
                            {
                                // Values that are not valid integers are skipped.
                            }
                            else
                            {
                                throw;
                            }
                        }
                    }
                    else if (GB(element))
                    {
                        // A uint is cast rather than passed to Convert.ToInt32, which would throw
                        // for values above int.MaxValue. In an unchecked context the cast keeps
                        // the bits, so 4294967295 becomes -1.
                        if (element is uint)
                            values.Add((int)(uint)element);
                        else
                            values.Add(Convert.ToInt32(element));
                    }
                }
            }
            else if (value is string)
            {
                try
                {
                    values.Add(Convert.ToInt32(value as string));
                }
                catch (Exception ex)
                {
                    if (ex is FormatException || ex is InvalidCastException)
                    {
                        // Values that are not valid integers are skipped.
                    }
                    else
                    {
                        throw;
                    }
                }
            }
            else if (GB(value))
            {
                if (value is uint)
                    values.Add((int)(uint)value);
                else
                    values.Add(Convert.ToInt32(value));
            }

            // An empty list, for example from an array of non-numeric strings, leaves result null
            // and size 0.
            if (values.Count > 0)
            {
                switch (F)
                {
                case ImGearDICOMValueRepresentations.IntegerString:
                    System.Collections.Generic.List<string> IntStrList = new System.Collections.Generic.List<string>(values.Count);
                    foreach (int number in values)
                    {
                        IntStrList.Add(number.ToString());
                    }
                    // Size comes from the encoded byte length rather than from the value count,
                    // because the text width of each number varies.
                    byte[] IntStrBytes = this.B.Encode(IntStrList, F);
                    size = IntStrBytes.Length;
                    result = IntStrBytes;
                    break;

                case ImGearDICOMValueRepresentations.SignedLong:
                case ImGearDICOMValueRepresentations.UnsignedLong:
                    // Convert the ArrayList into an integer array
                    result = values.ToArray(typeof(Int32));
                    // Size is number of 32-bit integers * 4 (32-bit integer is 4 bytes).
                    size = values.Count * 4;
                    break;

                case ImGearDICOMValueRepresentations.SignedShort:
                case ImGearDICOMValueRepresentations.UnsignedShort:
                    // Convert the ArrayList into an array of shorts (16-bit integers)
                    short[] Shorts = new Int16[values.Count];
                    int i = 0;
                    foreach (int Value in values)
                    {
                        // Only the low 16 bits are kept, so 70000 (0x11170) becomes 0x1170, which
                        // is 4464.
                        Shorts[i++] = (Int16)(Value & 0xFFFF);
                    }
                    result = (System.Array)Shorts;
                    // Size is number of 16-bit integers * 2 (16-bit integer is 2 bytes).
                    size = Shorts.Length * 2;
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// Produces a byte[] with size equal to its length. A byte[] input is cloned, other arrays
        /// contribute only their byte elements, and a single byte is wrapped in a one-element
        /// array. Any other input returns null with size 0.
        /// </summary>
        private object JB(object value, out int size)
        {
            object result = null;
            size = 0;
            if (value is Array)
            {
                Array array = (Array)value;
                byte[] byteArray = null;

                if (array is byte[])
                {
                    // Cloning keeps later changes to the caller's array out of the result.
                    byteArray = array.Clone() as byte[];
                }
                else
                {
                    System.Collections.ArrayList List = new System.Collections.ArrayList();
                    foreach (object element in array)
                    {
                        // Only boxed byte elements are kept, so an int[] such as {1, 2} yields an
                        // empty array with size 0.
                        if (element is byte)
                            List.Add((byte)element);
                    }
                    byteArray = new byte[List.Count];
                    List.CopyTo(byteArray);
                }

                result = byteArray;
                if (byteArray != null)
                {
                    size = byteArray.Length;
                }
            }
            else if (value is byte)
            {
                result = new byte[1] { (byte)value };
                size = 1;
            }
            return result;
        }

        /// <summary>
        /// Splits each uint into two ushorts, high half first, giving 4 bytes per uint. For
        /// example, 0x00100020 becomes {0x0010, 0x0020}. Non-uint elements are skipped, and a
        /// non-array, non-uint input returns null with size 0.
        /// </summary>
        private object KB(object value, out int size)
        {
            object result = null;
            size = 0;
            if (value is Array)
            {
                Array array = (Array)value;
                // The buffer is sized for the case where every element is a uint; Index counts
                // only the elements actually written.
                ushort[] Shorts = new UInt16[array.Length * 2];
                int Index = 0;

                foreach (object element in array)
                {
                    if (element is uint)
                    {
                        uint UIntValue = (uint)element;
                        Shorts[Index * 2] = (ushort)(UIntValue >> 16);
                        Shorts[Index * 2 + 1] = (ushort)(UIntValue & 0xFFFF);
                        ++Index;
                        continue;
                    }
                }
                int NumberOfShorts = Index * 2;
                // Trims the buffer when elements were skipped. For 3 elements with one string, 6
                // slots are allocated, 4 are kept and size is 8.
                if (NumberOfShorts != Shorts.Length)
                {
                    UInt16[] NewShorts = new UInt16[NumberOfShorts];
                    Array.Copy(Shorts, NewShorts, NumberOfShorts);
                    Shorts = NewShorts;
                }
                result = Shorts;
                size = Shorts.Length * 2;  // 16-bit integer is 2 bytes
            }
            else if (value is uint)
            {
                UInt32 UInt32Value = (UInt32)value;
                result = new ushort[2] { (ushort)(UInt32Value >> 16), (ushort)(UInt32Value & 0xFFFF) };
                size = 4;  // 32-bit integer is 4 bytes
            }
            return result;
        }

        /// <summary>
        /// Produces a ushort[] at 2 bytes per value. A ushort[] input is cloned, other arrays keep
        /// only their ushort elements, and a single ushort is wrapped. Any other input returns null
        /// with size 0.
        /// </summary>
        private object LB(object value, out int size)
        {
            object result = null;
            size = 0;
            if (value is Array)
            {
                Array array = (Array)value;
                UInt16[] WordShorts = null;
                if (array is ushort[])
                {
                    WordShorts = array.Clone() as UInt16[];
                }
                else
                {
                    System.Collections.ArrayList List = new System.Collections.ArrayList();
                    foreach (object element in array)
                    {
                        // Elements of any other type, for example ints, are dropped, not
                        // converted.
                        if (element is ushort)
                            List.Add((UInt16)element);
                    }
                    WordShorts = new UInt16[List.Count];
                    List.CopyTo(WordShorts);
                }
                size = WordShorts != null ? WordShorts.Length * 2 : 0;  // 16-bit integer is 2 bytes
                result = WordShorts;
            }
            else if (value is ushort)
            {
                result = new ushort[1] { (ushort)value };
                size = 2;  // 16-bit integer is 2 bytes
            }
            return result;
        }

        /// <summary>
        /// Produces a float[] at 4 bytes per value. A float[] input is cloned; other arrays keep
        /// their float and double elements converted to float. A lone float or double is wrapped,
        /// and any other input returns null with size 0.
        /// </summary>
        private object MB(object value, out int size)
        {
            object result = null;
            size = 0;
            if (value is Array)
            {
                Array array = (Array)value;
                float[] FloatValues = null;
                if (array is float[])
                {
                    FloatValues = array.Clone() as float[];
                }
                else
                {
                    System.Collections.ArrayList List = new System.Collections.ArrayList();
                    foreach (object element in array)
                    {
                        // Doubles are narrowed to float, so the result is always a float array at
                        // 4 bytes per value.
                        if (element is float || element is double)
                            List.Add(Convert.ToSingle(element));
                    }
                    FloatValues = new float[List.Count];
                    List.CopyTo(FloatValues);
                }
                size = FloatValues != null ? FloatValues.Length * 4 : 0;   // 32-bit floating point is 4 bytes
                result = FloatValues;
            }
            else if (value is float || value is double)
            {
                result = new float[1] { Convert.ToSingle(value) };
                size = 4;  // 32-bit floating point is 4 bytes
            }
            return result;
        }

        /// <summary>
        /// Entry point for value conversion. It resets G and size, records how many values were
        /// supplied in H, and picks the converter that matches F.
        /// </summary>
        private object NB(object value, out int size)
        {
            object result = null;
            G = 0;
            size = 0;
            // When PB holds and P is false, nothing is converted and null is returned. In that
            // same state, QB takes G from O.I instead of the given length.
            if (PB() && P == false)
            {
                return result;
            }

            if (value is Array)
            {
                Array array = (Array)value;
                // H counts every array element, including ones a converter later drops, so it can
                // exceed the number of values in the result.
                H = array.Length;
            }
            else
            {
                H = 1;
            }

            // F equal to 0 is routed to EB together with the text-like VRs.
            if (F == 0 || F == ImGearDICOMValueRepresentations.AgeString || F == ImGearDICOMValueRepresentations.CodeString || F == ImGearDICOMValueRepresentations.Date || F == ImGearDICOMValueRepresentations.DateTime || F == ImGearDICOMValueRepresentations.LongString || F == ImGearDICOMValueRepresentations.LongText || F == ImGearDICOMValueRepresentations.PersonName || F == ImGearDICOMValueRepresentations.ShortString || F == ImGearDICOMValueRepresentations.ShortText || F == ImGearDICOMValueRepresentations.Time || F == ImGearDICOMValueRepresentations.UniqueIdentifier || F == ImGearDICOMValueRepresentations.UnlimitedText)
            {
                result = EB(value, out size);
            }
            else if (F == ImGearDICOMValueRepresentations.AttributeTag)
            {
                result = KB(value, out size);
            }
            else if (F == ImGearDICOMValueRepresentations.DecimalString || F == ImGearDICOMValueRepresentations.FloatingPointSingle || F == ImGearDICOMValueRepresentations.FloatingPointDouble)
            {
                result = FB(value, out size);
            }
            else if (F == ImGearDICOMValueRepresentations.IntegerString)
            {
                result = HB(value, out size);
            }
            else if (F == ImGearDICOMValueRepresentations.SignedLong || F == ImGearDICOMValueRepresentations.SignedShort || F == ImGearDICOMValueRepresentations.UnsignedLong || F == ImGearDICOMValueRepresentations.UnsignedShort)
            {
                result = IB(value, out size);
            }
            else if (F == ImGearDICOMValueRepresentations.OtherByteString || F == ImGearDICOMValueRepresentations.Unknown)
            {
                result = JB(value, out size);
            }
            else if (F == ImGearDICOMValueRepresentations.OtherWordString)
            {
                result = LB(value, out size);
            }
            else if (F == ImGearDICOMValueRepresentations.OtherFloatString)
            {
                // Any F not listed in this chain falls through, leaving result null and size 0.
                result = MB(value, out size);
            }
            return result;
        }

        /// <summary>
        /// Looks up the tag in the DICOM metadata dictionary. It returns the record's value
        /// representation, or None when the record's Tag is 0 or its representation is Unknown.
        /// </summary>
        private ImGearDICOMValueRepresentations OB(int tag)
        {
            ImGearDICOMValueRepresentations result = ImGearDICOMValueRepresentations.None;
            IImGearMetadataDictRecord IImgRecord = ImageGear.Core.ImGearMetadataDictionary.LookUp(ImGearMetadataFormats.DICOM, tag);
            if (IImgRecord.Tag != 0)
            {
                ImGearDICOMMetadataDictRecord DictionaryRecord = (ImGearDICOMMetadataDictRecord)IImgRecord;
                if (DictionaryRecord.ValueRepresentation != ImGearDICOMValueRepresentations.Unknown)
                {
                    result = DictionaryRecord.ValueRepresentation;
                }
            }
            return result;
        }

        /// <summary>
        /// True only when RB equals one fixed tag value and S is 0. NB, QB and TB each branch on
        /// this.
        /// </summary>
        private bool PB()
        {
            return (RB == 2145386512) && (S == 0);
        }

        /// <summary>
        /// Sets G from O.I when PB holds and P is false, and from length otherwise. It then rounds
        /// an odd G up to even and records in L whether a pad was added.
        /// </summary>
        private void QB(int length)
        {
            if ((PB() == true) && (P == false))
                G = (int)O.I;
            else
                G = length;

            // The value -1 is left unchanged and is not padded. A length of 7 becomes 8 with L
            // true, while 8 stays 8 with L false.
            if (G != -1 && ((G & 1) > 0))
            {
                ++G;
                L = true;
            }
            else
                L = false;
        }

        /// <summary>
        /// Reassembles the tag that UB split into D and E. For example, D = 0x0010 and E = 0x0020
        /// give 0x00100020.
        /// </summary>
        private int RB
        {
            get
            {
                return (D << 16) + E;
            }
        }

        /// <summary>
        /// Gives 0x20, the ASCII space, for the listed text-like VRs. It gives 0 for every other
        /// VR, including UniqueIdentifier, Date and Time.
        /// </summary>
        private byte SB
        {
            get
            {
                byte padding = 0;
                if (F == ImGearDICOMValueRepresentations.CodeString ||
                    F == ImGearDICOMValueRepresentations.DecimalString ||
                    F == ImGearDICOMValueRepresentations.IntegerString ||
                    F == ImGearDICOMValueRepresentations.LongString ||
                    F == ImGearDICOMValueRepresentations.LongText ||
                    F == ImGearDICOMValueRepresentations.PersonName ||
                    F == ImGearDICOMValueRepresentations.ShortString ||
                    F == ImGearDICOMValueRepresentations.ShortText ||
                    F == ImGearDICOMValueRepresentations.UnlimitedText)
                {
                    padding = 0x20;
                }
                return padding;
            }
        }

        private void TB(int length)
        {
            // With no value and PB false, nothing is marked; a message is logged when DicomCodec.EO is
            // set, and the method returns.
            if (I == null && PB() == false)
            {
                if (DicomCodec.EO)
                    DicomCodec.MOB(Convert.ToString(RB, 16), QHC.B(245083));
                return;
            }
            // K is set when a value exists, or when PB holds even without a value. QB then
            // computes the padded length.
            K = true;
            QB(length);
        }

        /// <summary>
        /// Splits a 32-bit tag into its high half (D) and low half (E). For example, 0x00100020
        /// gives D = 0x0010 and E = 0x0020. It also stores the container, flag and index.
        /// </summary>
        private void UB(VDB container, int tag, bool flag, int index)
        {
            this.D = (UInt16)(tag >> 16);
            this.E = (UInt16)(tag & 0xffff);
            this.C = container;
            J = flag;
            M = index;
        }
    }

    public class QFC
    {
        public SourceKind A;
        public OrderKind B;
        public ImGearDICOMTransferSyntaxes C;
        public ImGearDICOMTransferSyntaxes D;
        public bool E;
        public QFC(ImGearDICOMTransferSyntaxes syntax)
        {
            // C is stored before the lookup, but the UNKNOWN branch below resets it to UNKNOWN
            // through G.
            C = syntax;
            TransferSyntaxEncoding info = TransferSyntaxEncodingTable.GetEncoding(syntax);
            // A syntax that TransferSyntaxEncodingTable cannot resolve resets every field to its defaults, just as the
            // parameterless constructor does.
            if (info.Syntax == ImGearDICOMTransferSyntaxes.UNKNOWN)
            {
                G();
                return;
            }

            // ABB 1 maps to OrderKind.Third and ABB 0 to OrderKind.Second; any other value falls back to OrderKind.First.
            B = info.Order == (ABB)1 ? OrderKind.Third : (info.Order == (ABB)0 ? OrderKind.Second : OrderKind.First);
            // An explicit-VR encoding maps to SourceKind.First and any other to SourceKind.Second.
            // SourceKind.Third is set only by G.
            this.A = info.ExplicitVR ? SourceKind.First : SourceKind.Second;
            // The syntax constructor leaves D as UNKNOWN and E as false, whereas H sets them to
            // PART_10 and true.
            D = ImGearDICOMTransferSyntaxes.UNKNOWN;
            E = false;
        }
        public QFC()
        {
            G();
        }
        public bool F(ImGearDICOMTransferSyntaxes syntax)
        {
            TransferSyntaxEncoding info = TransferSyntaxEncodingTable.GetEncoding(syntax);
            // Two syntaxes match when their TransferSyntaxEncodingTable entries share the same ABB value and the same
            // flag; the UIDs themselves are not compared.
            return I == info.Order && J == info.ExplicitVR;
        }
        /// <summary>
        /// Restores the defaults shared by the parameterless constructor and by the UNKNOWN
        /// branches of the syntax constructor and H.
        /// </summary>
        private void G()
        {
            B = OrderKind.First;
            A = SourceKind.Third;
            C = ImGearDICOMTransferSyntaxes.UNKNOWN;
            D = ImGearDICOMTransferSyntaxes.UNKNOWN;
            E = false;
        }

        /// <summary>
        /// Configures the object from a UID string. Unlike the syntax constructor, it sets C to the
        /// syntax resolved by the table and marks D as PART_10 with E true.
        /// </summary>
        public void H(string uid)
        {
            TransferSyntaxEncoding info = TransferSyntaxEncodingTable.GetEncoding(uid);
            if (info.Syntax == ImGearDICOMTransferSyntaxes.UNKNOWN)
            {
                G();
                return;
            }

            B = info.Order == (ABB)1 ? OrderKind.Third : (info.Order == (ABB)0 ? OrderKind.Second : OrderKind.First);
            this.A = info.ExplicitVR ? SourceKind.First : SourceKind.Second;
            C = info.Syntax;
            D = ImGearDICOMTransferSyntaxes.PART_10;
            E = true;
        }

        /// <summary>
        /// I, J and K look up C again on every read, so they follow whatever C was last set to by a
        /// constructor, H or G.
        /// </summary>
        public ABB I
        {
            get
            {
                return TransferSyntaxEncodingTable.GetEncoding(C).Order;
            }
        }

        public bool J
        {
            get
            {
                return TransferSyntaxEncodingTable.GetEncoding(C).ExplicitVR;
            }
        }

        public ImGearCompressions K
        {
            get
            {
                return TransferSyntaxEncodingTable.GetEncoding(C).Compression;
            }
        }
    }

    internal class RFC
    {
        public int A, B, C;
        public RFC()
        {
            A = 0;
            B = 0;
            C = 0;
        }

        public uint D
        {
            get
            {
                // Rounds the product B*C up to a multiple of 8, divides by 8 and multiplies by A.
                // For B = 10, C = 3 and A = 4: 30 + 7 = 37, masked to 32, divided to 4, giving 16.
                return (uint)(A  * ((B * C + 7 & ~7) / 8));
            }
        }
    }

    internal class SFC
    {
        public int A;
        public ImGearDICOMPhotoInterpretations B;
        public int C;
        public int D;
        public int E;
        public int F;
        public int G;
        public ImGearDICOMPixelRepresenations H;
        public int I;
        public uint J;
        public uint K;
        public uint L;
        public long M;
        private bool N;
        public double O;
        public double P;
        public ImGearResolutionUnits Q;
        public ImGearDICOMPlanarConfigurations R;
        public int S;
        public PaletteLookupTable T;
        public PaletteLookupTable U;
        public PaletteLookupTable V;
        public ImGearChannelStatistics W;
        /// <summary>
        /// Leaves the unassigned fields (C, D, K, M, N, S, the tables and W) at their zero or null
        /// defaults.
        /// </summary>
        public SFC()
        {
            B = ImGearDICOMPhotoInterpretations.UNKNOWN;
            H = ImGearDICOMPixelRepresenations.UNKNOWN;
            A = 0;
            G = 0;
            E = F = I = 0;
            J = L = 0;
            R = ImGearDICOMPlanarConfigurations.PIXEL_BY_PIXEL;
            O = P = 0;
            Q = 0;
        }

        /// <summary>
        /// Derives the fields from a palette, an encoding parameter set and an image page. Depth
        /// sets A, E, F and G; the colour space and A select B, with the transfer syntax in ZC
        /// possibly overriding it. The signedness of H, the resolution in O and P, and optional
        /// channel statistics in W are set last.
        /// </summary>
        public SFC(XY _palette, DicomFormat.DicomParameters _newPalette, ImGearRasterPage _image)
        {
            R = ImGearDICOMPlanarConfigurations.PIXEL_BY_PIXEL;
            C = _image.DIB.Height;
            D = _image.DIB.Width;
            // Each supported depth sets E (storage width), F, G (F minus 1) and A. A 24-bit depth
            // is the only one that gives A = 3 and takes R from _newPalette.CD.
            int depth = AW(_palette.C);
            switch (depth)
            {
            case 1:
                E = 1;
                F = 1;
                G = 0;
                A = 1;
                break;
            case 8:
                E = 8;
                F = 8;
                G = 7;
                A = 1;
                break;
            case 9:
            case 10:
            case 11:
            case 12:
            case 13:
            case 14:
            case 15:
            // For depths 9 to 16, E is fixed at 16 while F follows the depth. For example, depth
            // 12 gives E = 16, F = 12 and G = 11.
            case 16:
                E = 16;
                F = depth;
                G = depth - 1;
                A = 1;
                break;
            case 24:
                E = 8;
                F = 8;
                G = 7;
                A = 3;
                R = _newPalette.CD;
                break;
            case 32:
                E = 32;
                F = 32;
                G = 31;
                A = 1;
                break;
            default:
                // An unsupported depth zeroes these fields and reports GeneralFileIOError. If
                // ThrowError returns, A is 0 and the switch on A below reaches its default branch.
                E = F = G = A = 0;
                ImGearException.ThrowError(ImGearErrorCodes.GeneralFileIOError, QHC.B(245185));
                break;
            }

            J = 0;
            L = 1;
            B = ImGearDICOMPhotoInterpretations.UNKNOWN;
            // GrayScale starts as MONOCHROME2, RGB maps to RGB and YCrCb maps to YBR_FULL. Every
            // other colour space keeps UNKNOWN until the switch on A below.
            switch (_palette.A.Value)
            {
            case ImGearColorSpaceIDs.GrayScale:
                B = ImGearDICOMPhotoInterpretations.MONOCHROME2;
                // CB replaces MONOCHROME2 with PALETTE_COLOR when the palette has entries and the
                // colour space is not Bitonal.
                CB(_image, _palette);
                break;
            case ImGearColorSpaceIDs.RGB:
                B = ImGearDICOMPhotoInterpretations.RGB;
                break;
            case ImGearColorSpaceIDs.YCrCb:
                B = ImGearDICOMPhotoInterpretations.YBR_FULL;
                break;
            default:
                break;
            }

            switch (A)
            {
            case 1:
                if ((B != ImGearDICOMPhotoInterpretations.MONOCHROME1) && (B != ImGearDICOMPhotoInterpretations.MONOCHROME2) && (B != ImGearDICOMPhotoInterpretations.PALETTE_COLOR))
                {
                    // For example, an RGB colour space with a single sample ends up as
                    // MONOCHROME2.
                    B = ImGearDICOMPhotoInterpretations.MONOCHROME2;
                }
                break;
            case 3:
                if ((B == ImGearDICOMPhotoInterpretations.RGB) ||
                    (B == ImGearDICOMPhotoInterpretations.HSV) ||
                    (B == ImGearDICOMPhotoInterpretations.YBR_FULL) || (B == ImGearDICOMPhotoInterpretations.YBR_FULL_422) ||
                    (B == ImGearDICOMPhotoInterpretations.YBR_PARTIAL_422) || (B == ImGearDICOMPhotoInterpretations.YBR_ICT) || (B == ImGearDICOMPhotoInterpretations.YBR_RCT))
                {
                    // For a colour interpretation, the transfer syntax decides. The first three
                    // JPEG syntaxes give YBR_FULL_422, and the other JPEG and JPEG 2000 syntaxes
                    // give RGB. For all of these, PLANE_BY_PLANE planar configuration reports
                    // ColorSpaceNotSupported.
                    switch (_newPalette.ZC)
                    {
                    case ImGearDICOMTransferSyntaxes.JPEG_BASELINE_PR_1:
                    case ImGearDICOMTransferSyntaxes.JPEG_EXTENDED_PR_2_4:
                    case ImGearDICOMTransferSyntaxes.JPEG_LOSSY:
                        if (R == ImGearDICOMPlanarConfigurations.PLANE_BY_PLANE)
                        {
                            ImGearException.ThrowError(ImGearErrorCodes.ColorSpaceNotSupported, QHC.B(245250));
                        }
                        B = ImGearDICOMPhotoInterpretations.YBR_FULL_422;
                        break;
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
                    case ImGearDICOMTransferSyntaxes.JPEG_LOSSLESS:
                        if (R == ImGearDICOMPlanarConfigurations.PLANE_BY_PLANE)
                        {
                            ImGearException.ThrowError(ImGearErrorCodes.ColorSpaceNotSupported, QHC.B(245250));
                        }
                        B = ImGearDICOMPhotoInterpretations.RGB;
                        break;
                    case ImGearDICOMTransferSyntaxes.JPEG_2K_LOSSLESS_ONLY:
                    case ImGearDICOMTransferSyntaxes.JPEG_2K:
                        if (R == ImGearDICOMPlanarConfigurations.PLANE_BY_PLANE)
                        {
                            ImGearException.ThrowError(ImGearErrorCodes.ColorSpaceNotSupported, QHC.B(245335));
                        }
                        B = ImGearDICOMPhotoInterpretations.RGB;
                        break;
                    // Transfer syntaxes not listed keep the colour interpretation chosen above.
                    default:
                        break;
                    }
                    // This break skips the RGB fallback below, so a colour interpretation is kept
                    // as adjusted.
                    break;
                }

                // A non-colour interpretation with three samples becomes RGB. Examples are
                // MONOCHROME2 from a grayscale colour space or UNKNOWN from an unmatched one.
                B = ImGearDICOMPhotoInterpretations.RGB;
                break;
            default:
                B = ImGearDICOMPhotoInterpretations.UNKNOWN;
                ImGearException.ThrowError(ImGearErrorCodes.GeneralFileIOError, QHC.B(245185));
                break;
            }


            // H is two's complement when _palette.IsFinalized is true and unsigned otherwise.
            if (_palette.IsFinalized)
                H = ImGearDICOMPixelRepresenations.COMPLEMENT_2S;
            else
                H = ImGearDICOMPixelRepresenations.UNSIGNED;

            ImGearResolution _imageResolution = (ImGearResolution)_image.DIB.ImageResolution;
            Q = _imageResolution.Units;
            // O and P stay 0 unless both numerators are positive. BB later treats that as "no
            // resolution".
            if (_imageResolution.XNumerator > 0 && _imageResolution.YNumerator > 0)
            {
                switch (Q)
                {
                case ImGearResolutionUnits.METERS:
                    // The METERS and INCHES branches both compute 1000 × denominator / numerator.
                    // For example, 300/1 gives 3.333….
                    O = (_imageResolution.XDenominator / (_imageResolution.XNumerator / 1000.0));
                    P = (_imageResolution.YDenominator / (_imageResolution.YNumerator / 1000.0));
                    break;

                case ImGearResolutionUnits.INCHES:
                    O = (_imageResolution.XDenominator * (1000.0 / _imageResolution.XNumerator));
                    P = (_imageResolution.YDenominator * (1000.0 / _imageResolution.YNumerator));
                    break;

                default:
                    // Other units are converted to inches on a copy, and Q changes to INCHES so
                    // that BB later reports the converted units.
                    ImGearResolution newResolution = new ImGearResolution(_imageResolution.XNumerator, _imageResolution.XDenominator, _imageResolution.YNumerator, _imageResolution.YDenominator, Q);
                    Q = ImGearResolutionUnits.INCHES;
                    newResolution.ConvertUnits(Q);
                    O = (newResolution.XDenominator * (1000.0 / newResolution.XNumerator));
                    P = (newResolution.YDenominator * (1000.0 / newResolution.YNumerator));
                    break;
                }
            }

            // Statistics are computed only when DD or ED is set and there is exactly one entry in
            // _palette.C. W is kept only when exactly one channel result comes back.
            if ((_newPalette.DD || _newPalette.ED) && _palette.C.Length == 1)
            {
                ImGearChannelStatistics[] ResultArray = ImGearRasterProcessing.CalculateStatistics(_image);

                if (ResultArray.Length == 1)
                {
                    W = ResultArray[0];
                }
            }
        }

        public bool X
        {
            get
            {
                return N;
            }
        }

        /// <summary>
        /// True when other is non-null and matches A, E, F, C, D, G, B and H. R, the resolution
        /// fields, the palette tables and W are not compared.
        /// </summary>
        public bool Y(DicomCodec.SFC other)
        {
            bool same = false;
            if (other != null && other.A == A && other.E == E && other.F == F && (other.C == C && other.D == D) && (other.G == G && other.B == B && other.H == H))
            {
                same = true;
            }
            return same;
        }

        public int Z
        {
            get
            {
                // Multiplies D by E/8 (via the shift) and by A. For D = 512, E = 16 and A = 1 the
                // result is 1024. When E is 1 the shift gives 0, so Z is 0.
                return D * (E >> 3) * A;
            }
        }

        public int AB
        {
            get
            {
                // Multiplies C by Z. For example, C = 512 with Z = 1024 gives 524288.
                return C * Z;
            }
        }

        /// <summary>
        /// Rebuilds an ImGearResolution from O and P. The numerator is fixed at 100000000 and the
        /// denominator is 100000 × O, so denominator/numerator returns to the ratio that produced
        /// O.
        /// </summary>
        public ImGearResolution BB()
        {
            ImGearResolution resolution;
            resolution = default(ImGearResolution);
            if (O != 0 && P != 0)
            {
                resolution.Units = Q;
                if (Q == ImGearResolutionUnits.INCHES)
                {
                    // Both branches are identical. For O = 3.333…, XDenominator is (int)333333.3 =
                    // 333333, giving 333333/100000000, which is about 1/300.
                    resolution.XNumerator = 100000000;
                    resolution.XDenominator = (int)(100000.0 * O);
                    resolution.YNumerator = 100000000;
                    resolution.YDenominator = (int)(100000.0 * P);
                }
                else
                {
                    resolution.XNumerator = 100000000;
                    resolution.XDenominator = (int)(100000.0 * O);
                    resolution.YNumerator = 100000000;
                    resolution.YDenominator = (int)(100000.0 * P);
                }
                // When O or P is below 0.00001, the truncation yields 0, so the denominator is
                // forced to 1 instead.
                if (resolution.XDenominator == 0)
                {
                    resolution.XDenominator = 1;
                }
                if (resolution.YDenominator == 0)
                {
                    resolution.YDenominator = 1;
                }
            }
            else
            {
                // When O or P is zero, as happens when the constructor saw non-positive
                // numerators, the result is METERS with 0/1 in both directions.
                resolution.Units = ImGearResolutionUnits.METERS;
                resolution.XNumerator = resolution.YNumerator = 0;
                resolution.XDenominator = resolution.YDenominator = 1;
            }
            return resolution;
        }

        /// <summary>
        /// Builds three lookup tables of the same length as the palette and marks B as
        /// PALETTE_COLOR. It does nothing when there are no entries or the colour space is Bitonal.
        /// </summary>
        private void CB(ImGearRasterPage image, XY palette)
        {
            ImGearRGBQuad[] entries = palette.B.B;
            if (entries != null && palette.A.Value != ImGearColorSpaceIDs.Bitonal)
            {
                int num = entries.Length;
                this.B = ImGearDICOMPhotoInterpretations.PALETTE_COLOR;
                T = new PaletteLookupTable(num);
                U = new PaletteLookupTable(num);
                V = new PaletteLookupTable(num);
                for (int i = 0; i < num; i++)
                {
                    // Palettes of 256 entries or fewer shift each component into the high byte, so
                    // 0xAB becomes 0xAB00. Larger palettes copy components unchanged.
                    T.D[i] = ((num <= 256) ? ((ushort)(entries[i].Red << 8)) : entries[i].Red);
                    U.D[i] = (ushort)((num <= 256) ? (entries[i].Green << 8) : entries[i].Green);
                    V.D[i] = (ushort)((num <= 256) ? (entries[i].Blue << 8) : entries[i].Blue);
                }
            }
        }
    }

    public partial class UFC : IY
    {
        private const int WJ = 16;
        public QFC XJ;
        public ZFC YJ;
        /// <summary>
        /// ZJ and AK hold private instances of the RFC and SFC classes above, whose D, Z and AB
        /// properties derive byte counts from their fields.
        /// </summary>
        private RFC ZJ;
        private SFC AK;
        public UFC.TFC VD;
        public VDB EH;
        public IY BK;
        public PngCodec.JpegFormat.JpegFrameReader CK;
        public DicomFormat.DicomParameters DK;
    }
}

}
