/*
 * Defines protocol-buffer message classes and the reflection holder that describes them. The
 * holder's static constructor builds one file descriptor from Base64 data and registers eleven CLR
 * message types, and each message's static Descriptor property reads its own entry back from that
 * file by index. The three message classes shown follow one pattern. Scalar presence is tracked in
 * a bit mask, or by null for bytes and sub-messages, and only present fields are written by
 * WriteTo or counted by CalculateSize. MergeFrom(CodedInputStream) reads them back tag by tag, and
 * any tag it does not recognise is kept and written out again. CharacterBox nests a BoundingBox
 * and a repeated list of SymbolCandidate, so copying, equality, sizing and merging all recurse
 * into those types.
 */
using A;
using Google.Protobuf;
using Google.Protobuf.Reflection;
using Google.Protobuf.Collections;
using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using System;
using System.Diagnostics;
namespace A {
    /// <summary>Holder for reflection information</summary>
    internal static class CBResultReflection {
        #region Descriptor
        /// <summary>
        /// Assigned once by the static constructor, so every read after type initialisation sees
        /// the same instance.
        /// </summary>
        private static pbr::FileDescriptor descriptor;

        /// <summary>
        /// Reading this property, directly or through any message's Descriptor, runs the static
        /// constructor first.
        /// </summary>
        public static pbr::FileDescriptor Descriptor {
            get { return descriptor; }
        }

        /// <summary>
        /// The CLR runs this once, before the first access to any static member of the class.
        /// </summary>
        static CBResultReflection() {
            // The concatenated pieces are Base64-decoded into the serialized file descriptor. The
            // empty array means it declares no dependency files. The type entries are listed in
            // the order the Descriptor properties index MessageTypes: SymbolCandidate is 0,
            // BoundingBox is 1, CharacterBox is 2.
            descriptor = pbr::FileDescriptor.FromGeneratedCode(
        global::System.Convert.FromBase64String(BVD.B(1) + BVD.B(122) + BVD.B(243) + BVD.B(364) +
      BVD.B(485) + BVD.B(606) + BVD.B(727) + BVD.B(848) +
      BVD.B(969) + BVD.B(1090) + BVD.B(1211) + BVD.B(1332) +
      BVD.B(1453) + BVD.B(1574) + BVD.B(1695) + BVD.B(1816) +
      BVD.B(1937)),
        new pbr::FileDescriptor[] { },
        new pbr::GeneratedClrTypeInfo(null, null, new pbr::GeneratedClrTypeInfo[] {
          new pbr::GeneratedClrTypeInfo(typeof(global::A.SymbolCandidate), global::A.SymbolCandidate.Parser, new[]{ BVD.B(2034), BVD.B(2055) }, null, null, null, null),
          new pbr::GeneratedClrTypeInfo(typeof(global::A.BoundingBox), global::A.BoundingBox.Parser, new[]{ BVD.B(2074), BVD.B(2083), BVD.B(2090), BVD.B(2101) }, null, null, null, null),
          new pbr::GeneratedClrTypeInfo(typeof(global::A.CharacterBox), global::A.CharacterBox.Parser, new[]{ BVD.B(2114), BVD.B(2121), BVD.B(2034), BVD.B(2130) }, null, null, null, null),
          new pbr::GeneratedClrTypeInfo(typeof(global::A.CharacterRun), global::A.CharacterRun.W, new[]{ BVD.B(2155), BVD.B(2164), BVD.B(2175), BVD.B(2196), BVD.B(2213), BVD.B(2240) }, null, null, null, null),
          new pbr::GeneratedClrTypeInfo(typeof(global::A.RecognizedLine), global::A.RecognizedLine.G, new[]{ BVD.B(2155) }, null, null, null, null),
          new pbr::GeneratedClrTypeInfo(typeof(global::A.RecognizedParagraph), global::A.RecognizedParagraph.G, new[]{ BVD.B(2155) }, null, null, null, null),
          new pbr::GeneratedClrTypeInfo(typeof(global::A.RecognizedRegion), global::A.RecognizedRegion.G, new[]{ BVD.B(2155) }, null, null, null, null),
          new pbr::GeneratedClrTypeInfo(typeof(global::A.RecognitionResult), global::A.RecognitionResult.N, new[]{ BVD.B(2155), BVD.B(2261), BVD.B(2278) }, null, null, null, null),
          new pbr::GeneratedClrTypeInfo(typeof(global::A.USD), global::A.USD.Parser, new[]{ BVD.B(2301), BVD.B(2312), BVD.B(2325), BVD.B(2338), BVD.B(2345), BVD.B(2368), BVD.B(2391), BVD.B(2414) }, null, null, null, null),
          new pbr::GeneratedClrTypeInfo(typeof(global::A.VSD), global::A.VSD.Parser, new[]{ BVD.B(2437) }, null, null, null, null),
          new pbr::GeneratedClrTypeInfo(typeof(global::A.WSD), global::A.WSD.Parser, new[]{ BVD.B(2444) }, null, null, null, null)
        }));
        }
        #endregion

    }
    #region Messages
    /// <summary>
    /// A message with an optional float at field 1 and optional bytes at field 2.
    /// </summary>
    internal sealed class SymbolCandidate : pb::IMessage<SymbolCandidate> {
        /// <summary>
        /// Stays null until parsing meets an unrecognised tag or a merge brings unknown fields in,
        /// which is why every use is null-guarded.
        /// </summary>
        private pb::UnknownFieldSet _unknownFields;
        /// <summary>
        /// Bit 1 records whether Score was set. RtUtf8 needs no bit because its presence is a
        /// non-null reference.
        /// </summary>
        private int _hasBits0;

        /// <summary>
        /// The wire tag is (field number &lt;&lt; 3) | wire type. Score is field 1 with fixed32
        /// type 5, so its tag is 8 + 5 = 13. RtUtf8 is field 2 with length-delimited type 2, so its
        /// tag is 16 + 2 = 18.
        /// </summary>
        public const int ScoreFieldNumber = 1;
        private float score_;
        public const int RtUtf8FieldNumber = 2;
        private pb::ByteString rtUtf8_;

        /// <summary>
        /// The factory gives the parser a fresh empty instance to merge input into.
        /// </summary>
        private static readonly pb::MessageParser<SymbolCandidate> _parser = new pb::MessageParser<SymbolCandidate>(() => new SymbolCandidate());

        [DebuggerNonUserCode]
        public SymbolCandidate() {
        }

        [DebuggerNonUserCode]
        public SymbolCandidate(SymbolCandidate other) : this() {
            // The presence bits are copied together with the raw values, so the copy reports the
            // same set or unset fields as the original.
            _hasBits0 = other._hasBits0;
            score_ = other.score_;
            // ByteString is immutable, so sharing the reference between copies is enough.
            rtUtf8_ = other.rtUtf8_;
            // Unknown fields are cloned so that later merges into either message do not affect the
            // other.
            _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
        }

        [DebuggerNonUserCode]
        public static pb::MessageParser<SymbolCandidate> Parser { get { return _parser; } }
        /// <summary>
        /// The values getters return when a field is absent.
        /// </summary>
        private static readonly float ScoreDefaultValue = 0F;
        private static readonly pb::ByteString RtUtf8DefaultValue = pb::ByteString.Empty;

        [DebuggerNonUserCode]
        public static pbr::MessageDescriptor Descriptor { get { return CBResultReflection.Descriptor.MessageTypes[0]; } }

        [DebuggerNonUserCode]
        pbr::MessageDescriptor pb::IMessage.Descriptor { get { return Descriptor; } }

        [DebuggerNonUserCode]
        public SymbolCandidate Clone() {
            return new SymbolCandidate(this);
        }

        [DebuggerNonUserCode]
        public float Score {
            // When bit 1 is clear the getter returns 0 even if score_ still holds an older value.
            get { return ((_hasBits0 & 1) != 0) ? score_ : ScoreDefaultValue; }
            set {
                _hasBits0 |= 1;
                score_ = value;
            }
        }

        [DebuggerNonUserCode]
        public bool HasScore {
            get { return (_hasBits0 & 1) != 0; }
        }

        [DebuggerNonUserCode]
        public void ClearScore() {
            // Only the presence bit is cleared; score_ keeps its stale value, which the getter
            // then hides.
            _hasBits0 &= ~1;
        }

        [DebuggerNonUserCode]
        public pb::ByteString RtUtf8 {
            // An absent field reads as the empty ByteString rather than null.
            get { return rtUtf8_ ?? RtUtf8DefaultValue; }
            set {
                // A null argument throws, so ClearRtUtf8 is the only way to mark the field absent.
                rtUtf8_ = pb::ProtoPreconditions.CheckNotNull(value, BVD.B(2459));
            }
        }

        [DebuggerNonUserCode]
        public bool HasRtUtf8 {
            get { return rtUtf8_ != null; }
        }
        /// <summary>Clears the value of the "RtUtf8" field</summary>
        [DebuggerNonUserCode]
        public void ClearRtUtf8() {
            rtUtf8_ = null;
        }

        [DebuggerNonUserCode]
        public override bool Equals(object other) {
            return Equals(other as SymbolCandidate);
        }

        [DebuggerNonUserCode]
        public bool Equals(SymbolCandidate other) {
            // Null never compares equal, and identical references short-cut to true.
            if (ReferenceEquals(other, null)) {
                return false;
            }
            if (ReferenceEquals(other, this)) {
                return true;
            }
            // The comparison works on the bit pattern, so NaN equals a NaN with the same bits,
            // while 0.0 and -0.0 differ.
            if (!pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.Equals(Score, other.Score)) return false;
            // ByteString's operator compares contents, not references.
            if (RtUtf8 != other.RtUtf8) return false;
            // Two null unknown-field sets compare equal through object.Equals.
            return Equals(_unknownFields, other._unknownFields);
        }

        [DebuggerNonUserCode]
        public override int GetHashCode() {
            // XOR makes the result independent of field order. Only present fields contribute.
            int hash = 1;
            if (HasScore) hash ^= pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.GetHashCode(Score);
            if (HasRtUtf8) hash ^= RtUtf8.GetHashCode();
            if (_unknownFields != null) {
                hash ^= _unknownFields.GetHashCode();
            }
            return hash;
        }

        [DebuggerNonUserCode]
        public override string ToString() {
            // Renders the message as JSON for diagnostics.
            return pb::JsonFormatter.ToDiagnosticString(this);
        }

        [DebuggerNonUserCode]
        public void WriteTo(pb::CodedOutputStream output) {
            if (HasScore) {
                // The tag comes before each value, and a field is written only when its presence
                // is set.
                output.WriteRawTag(13);
                output.WriteFloat(Score);
            }
            if (HasRtUtf8) {
                output.WriteRawTag(18);
                output.WriteBytes(RtUtf8);
            }
            if (_unknownFields != null) {
                // Unknown fields are written after the known ones, so round-tripping keeps data
                // this class cannot interpret.
                _unknownFields.WriteTo(output);
            }
        }

        [DebuggerNonUserCode]
        public int CalculateSize() {
            int size = 0;
            if (HasScore) {
                // One tag byte plus a fixed four-byte float.
                size += 1 + 4;
            }
            if (HasRtUtf8) {
                // The computed size includes the length prefix. For example, three bytes of data
                // give 1 + (1 + 3) = 5.
                size += 1 + pb::CodedOutputStream.ComputeBytesSize(RtUtf8);
            }
            if (_unknownFields != null) {
                size += _unknownFields.CalculateSize();
            }
            return size;
        }

        [DebuggerNonUserCode]
        public void MergeFrom(SymbolCandidate other) {
            // Merging from null leaves this message unchanged.
            if (other == null) {
                return;
            }
            // Only fields set in the source overwrite; unset ones leave this message's values
            // alone.
            if (other.HasScore) {
                Score = other.Score;
            }
            if (other.HasRtUtf8) {
                RtUtf8 = other.RtUtf8;
            }
            _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
        }

        [DebuggerNonUserCode]
        public void MergeFrom(pb::CodedInputStream input) {
            uint tag;
            // ReadTag returns 0 at the end of input, which ends the loop. A repeated tag simply
            // overwrites the earlier value.
            while ((tag = input.ReadTag()) != 0) {
                switch (tag) {
                    default:
                        // The whole field is read and kept, so the stream stays aligned at the
                        // next tag.
                        _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
                        break;
                    case 13: {
                            Score = input.ReadFloat();
                            break;
                        }
                    case 18: {
                            RtUtf8 = input.ReadBytes();
                            break;
                        }
                }
            }
        }
    }

    /// <summary>
    /// A message holding four optional int32 coordinates at fields 1 to 4.
    /// </summary>
    internal sealed class BoundingBox : pb::IMessage<BoundingBox> {
        private pb::UnknownFieldSet _unknownFields;
        /// <summary>
        /// Bit 1 is Ltx, 2 is Lty, 4 is Rbx and 8 is Rby. For example, setting only Lty and Rby
        /// leaves the mask at 10.
        /// </summary>
        private int _hasBits0;

        public const int LtxFieldNumber = 1;
        private int ltx_;
        public const int LtyFieldNumber = 2;
        private int lty_;
        public const int RbxFieldNumber = 3;
        private int rbx_;
        public const int RbyFieldNumber = 4;
        private int rby_;

        private static readonly pb::MessageParser<BoundingBox> _parser = new pb::MessageParser<BoundingBox>(() => new BoundingBox());

        [DebuggerNonUserCode]
        public BoundingBox() {
        }

        [DebuggerNonUserCode]
        public BoundingBox(BoundingBox other) : this() {
            _hasBits0 = other._hasBits0;
            ltx_ = other.ltx_;
            lty_ = other.lty_;
            rbx_ = other.rbx_;
            rby_ = other.rby_;
            _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
        }

        [DebuggerNonUserCode]
        public static pb::MessageParser<BoundingBox> Parser { get { return _parser; } }

        /// <summary>
        /// Each absent coordinate reads as 0.
        /// </summary>
        private static readonly int LtxDefaultValue = 0;
        private static readonly int LtyDefaultValue = 0;
        private static readonly int RbxDefaultValue = 0;
        private static readonly int RbyDefaultValue = 0;

        [DebuggerNonUserCode]
        public static pbr::MessageDescriptor Descriptor { get { return CBResultReflection.Descriptor.MessageTypes[1]; } }

        [DebuggerNonUserCode]
        pbr::MessageDescriptor pb::IMessage.Descriptor { get { return Descriptor; } }

        [DebuggerNonUserCode]
        public BoundingBox Clone() {
            return new BoundingBox(this);
        }

        [DebuggerNonUserCode]
        public int Ltx {
            // An unset coordinate reads as 0, so HasLtx is the only way to tell an unset value
            // from a stored 0.
            get { return ((_hasBits0 & 1) != 0) ? ltx_ : LtxDefaultValue; }
            set {
                _hasBits0 |= 1;
                ltx_ = value;
            }
        }

        [DebuggerNonUserCode]
        public bool HasLtx {
            get { return (_hasBits0 & 1) != 0; }
        }
        [DebuggerNonUserCode]
        public void ClearLtx() {
            // The stored value is kept, but the getter reports 0 until Ltx is set again.
            _hasBits0 &= ~1;
        }

        [DebuggerNonUserCode]
        public int Lty {
            get { return ((_hasBits0 & 2) != 0) ? lty_ : LtyDefaultValue; }
            set {
                _hasBits0 |= 2;
                lty_ = value;
            }
        }

        [DebuggerNonUserCode]
        public bool HasLty {
            get { return (_hasBits0 & 2) != 0; }
        }
        [DebuggerNonUserCode]
        public void ClearLty() {
            _hasBits0 &= ~2;
        }

        [DebuggerNonUserCode]
        public int Rbx {
            get { return ((_hasBits0 & 4) != 0) ? rbx_ : RbxDefaultValue; }
            set {
                _hasBits0 |= 4;
                rbx_ = value;
            }
        }

        [DebuggerNonUserCode]
        public bool HasRbx {
            get { return (_hasBits0 & 4) != 0; }
        }
        [DebuggerNonUserCode]
        public void ClearRbx() {
            _hasBits0 &= ~4;
        }

        [DebuggerNonUserCode]
        public int Rby {
            get { return ((_hasBits0 & 8) != 0) ? rby_ : RbyDefaultValue; }
            set {
                _hasBits0 |= 8;
                rby_ = value;
            }
        }

        [DebuggerNonUserCode]
        public bool HasRby {
            get { return (_hasBits0 & 8) != 0; }
        }
        [DebuggerNonUserCode]
        public void ClearRby() {
            _hasBits0 &= ~8;
        }

        [DebuggerNonUserCode]
        public override bool Equals(object other) {
            return Equals(other as BoundingBox);
        }

        [DebuggerNonUserCode]
        public bool Equals(BoundingBox other) {
            if (ReferenceEquals(other, null)) {
                return false;
            }
            if (ReferenceEquals(other, this)) {
                return true;
            }
            // The comparison goes through the getters, so each value is compared as the getters
            // return it.
            if (Ltx != other.Ltx) return false;
            if (Lty != other.Lty) return false;
            if (Rbx != other.Rbx) return false;
            if (Rby != other.Rby) return false;
            return Equals(_unknownFields, other._unknownFields);
        }

        [DebuggerNonUserCode]
        public override int GetHashCode() {
            int hash = 1;
            // Only coordinates whose presence bit is set are folded into the hash.
            if (HasLtx) hash ^= Ltx.GetHashCode();
            if (HasLty) hash ^= Lty.GetHashCode();
            if (HasRbx) hash ^= Rbx.GetHashCode();
            if (HasRby) hash ^= Rby.GetHashCode();
            if (_unknownFields != null) {
                hash ^= _unknownFields.GetHashCode();
            }
            return hash;
        }

        [DebuggerNonUserCode]
        public override string ToString() {
            return pb::JsonFormatter.ToDiagnosticString(this);
        }

        [DebuggerNonUserCode]
        public void WriteTo(pb::CodedOutputStream output) {
            if (HasLtx) {
                // Tag 8 is field 1 with varint type 0. The other coordinates follow as 16, 24 and
                // 32 for fields 2 to 4.
                output.WriteRawTag(8);
                output.WriteInt32(Ltx);
            }
            if (HasLty) {
                output.WriteRawTag(16);
                output.WriteInt32(Lty);
            }
            if (HasRbx) {
                output.WriteRawTag(24);
                output.WriteInt32(Rbx);
            }
            if (HasRby) {
                output.WriteRawTag(32);
                output.WriteInt32(Rby);
            }
            if (_unknownFields != null) {
                _unknownFields.WriteTo(output);
            }
        }

        [DebuggerNonUserCode]
        public int CalculateSize() {
            int size = 0;
            if (HasLtx) {
                // An int32 varint takes one byte for 0 to 127, for example Ltx = 5 costs 1 + 1 = 2
                // bytes and 300 costs 1 + 2 = 3. Negative values take ten bytes.
                size += 1 + pb::CodedOutputStream.ComputeInt32Size(Ltx);
            }
            if (HasLty) {
                size += 1 + pb::CodedOutputStream.ComputeInt32Size(Lty);
            }
            if (HasRbx) {
                size += 1 + pb::CodedOutputStream.ComputeInt32Size(Rbx);
            }
            if (HasRby) {
                size += 1 + pb::CodedOutputStream.ComputeInt32Size(Rby);
            }
            if (_unknownFields != null) {
                size += _unknownFields.CalculateSize();
            }
            return size;
        }

        [DebuggerNonUserCode]
        public void MergeFrom(BoundingBox other) {
            if (other == null) {
                return;
            }
            // Each coordinate set in the source overwrites this message's value and sets its
            // presence bit.
            if (other.HasLtx) {
                Ltx = other.Ltx;
            }
            if (other.HasLty) {
                Lty = other.Lty;
            }
            if (other.HasRbx) {
                Rbx = other.Rbx;
            }
            if (other.HasRby) {
                Rby = other.Rby;
            }
            _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
        }

        [DebuggerNonUserCode]
        public void MergeFrom(pb::CodedInputStream input) {
            uint tag;
            // Reads tags until the input ends. A coordinate that appears twice keeps its last
            // value.
            while ((tag = input.ReadTag()) != 0) {
                switch (tag) {
                    default:
                        _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
                        break;
                    // These four cases match the varint tags that WriteTo emits.
                    case 8: {
                            Ltx = input.ReadInt32();
                            break;
                        }
                    case 16: {
                            Lty = input.ReadInt32();
                            break;
                        }
                    case 24: {
                            Rbx = input.ReadInt32();
                            break;
                        }
                    case 32: {
                            Rby = input.ReadInt32();
                            break;
                        }
                }
            }
        }
    }

    /// <summary>
    /// A message combining an embedded BoundingBox, optional bytes, an optional float and a
    /// repeated list of SymbolCandidate.
    /// </summary>
    internal sealed class CharacterBox : pb::IMessage<CharacterBox> {
        private pb::UnknownFieldSet _unknownFields;
        /// <summary>
        /// Only Score uses a presence bit (bit 1). CBBox and RtUtf8 use null for absence, and the
        /// list has no presence.
        /// </summary>
        private int _hasBits0;

        public const int CBBoxFieldNumber = 1;
        private BoundingBox cBBox_;
        public const int RtUtf8FieldNumber = 2;
        private pb::ByteString rtUtf8_;
        public const int ScoreFieldNumber = 3;
        private float score_;
        /// <summary>
        /// Field 4 is the repeated SymbolLattice, whose storage and codec are declared below.
        /// </summary>
        public const int SymbolLatticeFieldNumber = 4;

        private static readonly pb::MessageParser<CharacterBox> _parser = new pb::MessageParser<CharacterBox>(() => new CharacterBox());

        /// <summary>
        /// Readonly and created empty, so the list is never null; an empty list means the field is
        /// absent.
        /// </summary>
        private readonly pbc::RepeatedField<SymbolCandidate> symbollattice_ = new pbc::RepeatedField<SymbolCandidate>();
        /// <summary>
        /// 34 is field 4 with length-delimited type 2. The codec writes each element under that tag
        /// and parses it with SymbolCandidate.Parser.
        /// </summary>
        private static readonly pb::FieldCodec<SymbolCandidate> _repeated_symbollattice_codec = pb::FieldCodec.ForMessage(34, A.SymbolCandidate.Parser);

        [DebuggerNonUserCode]
        public CharacterBox() {
        }

        [DebuggerNonUserCode]
        public CharacterBox(CharacterBox other) : this() {
            _hasBits0 = other._hasBits0;
            // The nested box is deep-cloned, so editing the copy's box cannot change the
            // original's box.
            cBBox_ = other.HasCBBox ? other.cBBox_.Clone() : null;
            rtUtf8_ = other.rtUtf8_;
            score_ = other.score_;
            // The clone of the list clones its messages, so the copy's lattice is independent.
            symbollattice_ = other.symbollattice_.Clone();
            _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
        }

        [DebuggerNonUserCode]
        public static pb::MessageParser<CharacterBox> Parser { get { return _parser; } }

        private static readonly pb::ByteString RtUtf8DefaultValue = pb::ByteString.Empty;

        private static readonly float ScoreDefaultValue = 0F;

        /// <summary>
        /// Index 2 matches CharacterBox's position in the reflection holder's type list.
        /// </summary>
        [DebuggerNonUserCode]
        public static pbr::MessageDescriptor Descriptor { get { return CBResultReflection.Descriptor.MessageTypes[2]; } }

        [DebuggerNonUserCode]
        pbr::MessageDescriptor pb::IMessage.Descriptor { get { return Descriptor; } }

        [DebuggerNonUserCode]
        public CharacterBox Clone() {
            return new CharacterBox(this);
        }

        [DebuggerNonUserCode]
        public BoundingBox CBBox {
            // Returns null when absent; there is no default instance.
            get { return cBBox_; }
            set {
                // Null is accepted and has the same effect as ClearCBBox.
                cBBox_ = value;
            }
        }

        [DebuggerNonUserCode]
        public bool HasCBBox {
            get { return cBBox_ != null; }
        }
        [DebuggerNonUserCode]
        public void ClearCBBox() {
            cBBox_ = null;
        }

        [DebuggerNonUserCode]
        public pb::ByteString RtUtf8 {
            get { return rtUtf8_ ?? RtUtf8DefaultValue; }
            set {
                // A null argument throws; ClearRtUtf8 unsets the field.
                rtUtf8_ = pb::ProtoPreconditions.CheckNotNull(value, BVD.B(2459));
            }
        }

        [DebuggerNonUserCode]
        public bool HasRtUtf8 {
            get { return rtUtf8_ != null; }
        }
        [DebuggerNonUserCode]
        public void ClearRtUtf8() {
            rtUtf8_ = null;
        }

        [DebuggerNonUserCode]
        public float Score {
            // Returns 0 when bit 1 is clear, whatever score_ still holds.
            get { return ((_hasBits0 & 1) != 0) ? score_ : ScoreDefaultValue; }
            set {
                _hasBits0 |= 1;
                score_ = value;
            }
        }

        [DebuggerNonUserCode]
        public bool HasScore {
            get { return (_hasBits0 & 1) != 0; }
        }
        [DebuggerNonUserCode]
        public void ClearScore() {
            _hasBits0 &= ~1;
        }

        [DebuggerNonUserCode]
        public pbc::RepeatedField<SymbolCandidate> SymbolLattice {
            // There is no setter, so callers add, remove or clear items on this list in place.
            get { return symbollattice_; }
        }

        [DebuggerNonUserCode]
        public override bool Equals(object other) {
            return Equals(other as CharacterBox);
        }

        [DebuggerNonUserCode]
        public bool Equals(CharacterBox other) {
            if (ReferenceEquals(other, null)) {
                return false;
            }
            if (ReferenceEquals(other, this)) {
                return true;
            }
            // object.Equals copes with one or both boxes being null before it calls
            // BoundingBox.Equals.
            if (!object.Equals(CBBox, other.CBBox)) return false;
            if (RtUtf8 != other.RtUtf8) return false;
            if (!pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.Equals(Score, other.Score)) return false;
            // Lists are equal only when they have the same length and their elements are equal in
            // the same order.
            if(!symbollattice_.Equals(other.symbollattice_)) return false;
            return Equals(_unknownFields, other._unknownFields);
        }

        [DebuggerNonUserCode]
        public override int GetHashCode() {
            int hash = 1;
            if (HasCBBox) hash ^= CBBox.GetHashCode();
            if (HasRtUtf8) hash ^= RtUtf8.GetHashCode();
            if (HasScore) hash ^= pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.GetHashCode(Score);
            // The list is always hashed, since an empty list is a valid state, not an absent one.
            hash ^= symbollattice_.GetHashCode();
            if (_unknownFields != null) {
                hash ^= _unknownFields.GetHashCode();
            }
            return hash;
        }

        [DebuggerNonUserCode]
        public override string ToString() {
            return pb::JsonFormatter.ToDiagnosticString(this);
        }

        [DebuggerNonUserCode]
        public void WriteTo(pb::CodedOutputStream output) {
            if (HasCBBox) {
                // Tag 10 is field 1, length-delimited. WriteMessage writes the box's size before
                // its bytes.
                output.WriteRawTag(10);
                output.WriteMessage(CBBox);
            }
            if (HasRtUtf8) {
                output.WriteRawTag(18);
                output.WriteBytes(RtUtf8);
            }
            if (HasScore) {
                // Tag 29 is field 3 with fixed32 type 5.
                output.WriteRawTag(29);
                output.WriteFloat(Score);
            }
            // Writes nothing for an empty list; otherwise each candidate is written as its own
            // tag-34 record.
            symbollattice_.WriteTo(output, _repeated_symbollattice_codec);
            if (_unknownFields != null) {
                _unknownFields.WriteTo(output);
            }
        }

        [DebuggerNonUserCode]
        public int CalculateSize() {
            int size = 0;
            if (HasCBBox) {
                // The computed size includes the nested message's length prefix, which agrees with
                // WriteMessage.
                size += 1 + pb::CodedOutputStream.ComputeMessageSize(CBBox);
            }
            if (HasRtUtf8) {
                size += 1 + pb::CodedOutputStream.ComputeBytesSize(RtUtf8);
            }
            if (HasScore) {
                size += 1 + 4;
            }
            // Sums the tag, length prefix and body for each candidate; an empty list adds 0.
            size += symbollattice_.CalculateSize(_repeated_symbollattice_codec);
            if (_unknownFields != null) {
                size += _unknownFields.CalculateSize();
            }
            return size;
        }

        [DebuggerNonUserCode]
        public void MergeFrom(CharacterBox other) {
            if (other == null) {
                return;
            }
            if (other.HasCBBox) {
                // A present source box is merged field by field into this box, creating an empty
                // one first if needed, rather than replacing it.
                if (!HasCBBox) {
                    CBBox = new BoundingBox();
                }
                CBBox.MergeFrom(other.CBBox);
            }
            if (other.HasRtUtf8) {
                RtUtf8 = other.RtUtf8;
            }
            if (other.HasScore) {
                Score = other.Score;
            }
            // Source candidates are appended after the existing ones, never replacing them.
            symbollattice_.Add(other.symbollattice_);
            _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
        }

        [DebuggerNonUserCode]
        public void MergeFrom(pb::CodedInputStream input) {
            uint tag;
            while ((tag = input.ReadTag()) != 0) {
                switch (tag) {
                    default:
                        _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
                        break;
                    case 10: {
                            // A box seen twice in the input is merged into the first box, as
                            // protobuf does for a repeated singular message.
                            if (!HasCBBox) {
                                CBBox = new BoundingBox();
                            }
                            input.ReadMessage(CBBox);
                            break;
                        }
                    case 18: {
                            RtUtf8 = input.ReadBytes();
                            break;
                        }
                    case 29: {
                            Score = input.ReadFloat();
                            break;
                        }
                    case 34: {
                            // Each tag-34 record appends one parsed candidate to the list.
                            symbollattice_.AddEntriesFrom(input, _repeated_symbollattice_codec);
                            break;
                        }
                }
            }
        }
    }

    #endregion
}
