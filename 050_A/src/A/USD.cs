/*
 * A protocol buffers message with eight optional fields numbered 1 to 8: six 32-bit integers, one
 * string and one bool. Presence of the integers and the bool is tracked by bits in _hasBits0, and
 * presence of the string is whether wb_ is null. Each value property returns its default when the
 * field is absent, the paired bool property reports presence, and the paired method clears it.
 * WriteTo, CalculateSize and both MergeFrom overloads all key off these presence checks, so a
 * field is serialized only after it has been set or parsed. Unrecognized wire fields are kept in
 * _unknownFields and written out again.
 */
using System;
using Google.Protobuf;
using Google.Protobuf.Collections;

namespace A {
internal sealed class USD : Google.Protobuf.IMessage<USD>, Google.Protobuf.IMessage, System.IEquatable<USD>, Google.Protobuf.IDeepCloneable<USD> {
        /// <summary>
        /// Field numbers on the wire. Each tag below is the field number shifted left three bits
        /// plus the wire type; for example, field 7 with length-delimited type 2 gives 7*8+2 = 58.
        /// </summary>
        public const int D = 1;
        public const int G = 2;
        public const int J = 3;
        public const int M = 4;
        public const int P = 5;
        public const int S = 6;
        public const int V = 7;
        public const int Y = 8;
        private Google.Protobuf.UnknownFieldSet _unknownFields;
        /// <summary>
        /// Bits 1, 2, 4, 8, 16, 32 and 64 mark fields 1–6 and 8 as present. No bit is assigned to
        /// field 7, whose presence is tracked by wb_ instead.
        /// </summary>
        private int _hasBits0;
        private int eb_;
        private int hb_;
        private int kb_;
        private int nb_;
        private int qb_;
        private int tb_;
        private string wb_;
        private bool zb_;

        [System.Diagnostics.DebuggerNonUserCode]
        public USD() {
        }

        [System.Diagnostics.DebuggerNonUserCode]
        public USD(USD other) : this() {
            // Copies the presence bits together with the raw values, so the copy reports the same
            // fields as set. The string reference can be shared because strings are immutable.
            _hasBits0 = other._hasBits0;
            eb_ = other.eb_;
            hb_ = other.hb_;
            kb_ = other.kb_;
            nb_ = other.nb_;
            qb_ = other.qb_;
            tb_ = other.tb_;
            wb_ = other.wb_;
            zb_ = other.zb_;
            _unknownFields = Google.Protobuf.UnknownFieldSet.Clone(other._unknownFields);
        }

        /// <summary>
        /// Each parse through this parser starts from a fresh, empty USD and merges the input into
        /// it.
        /// </summary>
        private static readonly Google.Protobuf.MessageParser<USD> _parser = new Google.Protobuf.MessageParser<USD>(() => new USD());

        /// <summary>
        /// The getters return these defaults while the matching presence bit is clear.
        /// </summary>
        private static readonly int EBDefaultValue = 0;

        private static readonly int HBDefaultValue = 0;

        private static readonly int KBDefaultValue = 0;

        private static readonly int NBDefaultValue = 0;

        private static readonly int QBDefaultValue = 0;

        private static readonly int TBDefaultValue = 0;

        private static readonly string WBDefaultValue = "";

        private static readonly bool ZBDefaultValue = false;

        [System.Diagnostics.DebuggerNonUserCode]
        public static Google.Protobuf.MessageParser<USD> Parser {
            get {
                return _parser;
            }
        }

        [System.Diagnostics.DebuggerNonUserCode]
        public static Google.Protobuf.Reflection.MessageDescriptor Descriptor {
            get {
                // Index 8 must match this message's position in CBResultReflection.Descriptor's message list, or
                // reflection and JSON output use the wrong schema.
                return CBResultReflection.Descriptor.MessageTypes[8];
            }
        }

        [System.Diagnostics.DebuggerNonUserCode]
        Google.Protobuf.Reflection.MessageDescriptor Google.Protobuf.IMessage.Descriptor {
            get {
                return Descriptor;
            }
        }

        [System.Diagnostics.DebuggerNonUserCode]
        public USD Clone() {
            return new USD(this);
        }

        [System.Diagnostics.DebuggerNonUserCode]
        public int EB {
            // Reads eb_ only while bit 1 is set, so a value left behind after GB() is hidden and 0
            // is returned.
            get {
                if ((_hasBits0 & 1) != 0) {
                    return eb_;
                } else {
                    return EBDefaultValue;
                }
            }
            // Setting any value, including 0, marks the field present, so WriteTo will emit it.
            set {
                _hasBits0 |= 1;
                eb_ = value;
            }
        }

        [System.Diagnostics.DebuggerNonUserCode]
        public bool FB {
            get {
                return (_hasBits0 & 1) != 0;
            }
        }

        /// <summary>
        /// Clears only the presence bit. eb_ keeps its old value, but that value is no longer read
        /// or serialized.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode]
        public void GB() {
            _hasBits0 &= ~1;
        }

        /// <summary>
        /// Same pattern as EB, using bit 2. IB reports the bit and JB clears it.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode]
        public int HB {
            get {
                if ((_hasBits0 & 2) != 0) {
                    return hb_;
                } else {
                    return HBDefaultValue;
                }
            }
            set {
                _hasBits0 |= 2;
                hb_ = value;
            }
        }

        [System.Diagnostics.DebuggerNonUserCode]
        public bool IB {
            get {
                return (_hasBits0 & 2) != 0;
            }
        }

        [System.Diagnostics.DebuggerNonUserCode]
        public void JB() {
            _hasBits0 &= ~2;
        }

        /// <summary>
        /// Same pattern using bit 4, with LB and MB.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode]
        public int KB {
            get {
                if ((_hasBits0 & 4) != 0) {
                    return kb_;
                } else {
                    return KBDefaultValue;
                }
            }
            set {
                _hasBits0 |= 4;
                kb_ = value;
            }
        }

        [System.Diagnostics.DebuggerNonUserCode]
        public bool LB {
            get {
                return (_hasBits0 & 4) != 0;
            }
        }

        [System.Diagnostics.DebuggerNonUserCode]
        public void MB() {
            _hasBits0 &= ~4;
        }

        /// <summary>
        /// Same pattern using bit 8, with OB and PB.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode]
        public int NB {
            get {
                if ((_hasBits0 & 8) != 0) {
                    return nb_;
                } else {
                    return NBDefaultValue;
                }
            }
            set {
                _hasBits0 |= 8;
                nb_ = value;
            }
        }

        [System.Diagnostics.DebuggerNonUserCode]
        public bool OB {
            get {
                return (_hasBits0 & 8) != 0;
            }
        }

        [System.Diagnostics.DebuggerNonUserCode]
        public void PB() {
            _hasBits0 &= ~8;
        }

        /// <summary>
        /// Same pattern using bit 16, with RB and SB.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode]
        public int QB {
            get {
                if ((_hasBits0 & 16) != 0) {
                    return qb_;
                } else {
                    return QBDefaultValue;
                }
            }
            set {
                _hasBits0 |= 16;
                qb_ = value;
            }
        }

        [System.Diagnostics.DebuggerNonUserCode]
        public bool RB {
            get {
                return (_hasBits0 & 16) != 0;
            }
        }

        [System.Diagnostics.DebuggerNonUserCode]
        public void SB() {
            _hasBits0 &= ~16;
        }

        /// <summary>
        /// Same pattern using bit 32, with UB and VB.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode]
        public int TB {
            get {
                if ((_hasBits0 & 32) != 0) {
                    return tb_;
                } else {
                    return TBDefaultValue;
                }
            }
            set {
                _hasBits0 |= 32;
                tb_ = value;
            }
        }

        [System.Diagnostics.DebuggerNonUserCode]
        public bool UB {
            get {
                return (_hasBits0 & 32) != 0;
            }
        }

        [System.Diagnostics.DebuggerNonUserCode]
        public void VB() {
            _hasBits0 &= ~32;
        }

        /// <summary>
        /// Presence is tracked by null rather than by a bit, so the getter substitutes "" while the
        /// field is unset.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode]
        public string WB {
            get {
                return wb_ ?? WBDefaultValue;
            }
            // Null is rejected with an exception. Even "" therefore counts as present, and only YB
            // returns the field to unset.
            set {
                wb_ = Google.Protobuf.ProtoPreconditions.CheckNotNull(value, BVD.B(2459));
            }
        }

        [System.Diagnostics.DebuggerNonUserCode]
        public bool XB {
            get {
                return wb_ != null;
            }
        }

        [System.Diagnostics.DebuggerNonUserCode]
        public void YB() {
            wb_ = null;
        }

        /// <summary>
        /// Same pattern as the integers, using bit 64, with AC and BC.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode]
        public bool ZB {
            get {
                if ((_hasBits0 & 64) != 0) {
                    return zb_;
                } else {
                    return ZBDefaultValue;
                }
            }
            set {
                _hasBits0 |= 64;
                zb_ = value;
            }
        }

        [System.Diagnostics.DebuggerNonUserCode]
        public bool AC {
            get {
                return (_hasBits0 & 64) != 0;
            }
        }

        [System.Diagnostics.DebuggerNonUserCode]
        public void BC() {
            _hasBits0 &= ~64;
        }

        [System.Diagnostics.DebuggerNonUserCode]
        public override bool Equals(object other) {
            return Equals(other as USD);
        }

        [System.Diagnostics.DebuggerNonUserCode]
        public bool Equals(USD other) {
            if (other == null) {
                return false;
            }
            if (object.ReferenceEquals(other, this)) {
                return true;
            }
            if (EB != other.EB) {
                return false;
            }
            if (HB != other.HB) {
                return false;
            }
            if (KB != other.KB) {
                return false;
            }
            if (NB != other.NB) {
                return false;
            }
            if (QB != other.QB) {
                return false;
            }
            if (TB != other.TB) {
                return false;
            }
            if (WB != other.WB) {
                return false;
            }
            if (ZB != other.ZB) {
                return false;
            }
            return object.Equals(_unknownFields, other._unknownFields);
        }

        [System.Diagnostics.DebuggerNonUserCode]
        public override int GetHashCode() {
            int hash = 1;
            if (FB) {
                hash ^= EB.GetHashCode();
            }
            if (IB) {
                hash ^= HB.GetHashCode();
            }
            if (LB) {
                hash ^= KB.GetHashCode();
            }
            if (OB) {
                hash ^= NB.GetHashCode();
            }
            if (RB) {
                hash ^= QB.GetHashCode();
            }
            if (UB) {
                hash ^= TB.GetHashCode();
            }
            if (XB) {
                hash ^= WB.GetHashCode();
            }
            if (AC) {
                hash ^= ZB.GetHashCode();
            }
            if (_unknownFields != null) {
                hash ^= _unknownFields.GetHashCode();
            }
            return hash;
        }

        [System.Diagnostics.DebuggerNonUserCode]
        public override string ToString() {
            // Formats through the descriptor, so the output depends on the index used in
            // Descriptor.
            return Google.Protobuf.JsonFormatter.ToDiagnosticString(this);
        }

        [System.Diagnostics.DebuggerNonUserCode]
        public void WriteTo(Google.Protobuf.CodedOutputStream output) {
            if (FB) {
                output.WriteRawTag(8);
                output.WriteInt32(EB);
            }
            if (IB) {
                output.WriteRawTag(16);
                output.WriteInt32(HB);
            }
            if (LB) {
                output.WriteRawTag(24);
                output.WriteInt32(KB);
            }
            if (OB) {
                output.WriteRawTag(32);
                output.WriteInt32(NB);
            }
            if (RB) {
                output.WriteRawTag(40);
                output.WriteInt32(QB);
            }
            if (UB) {
                output.WriteRawTag(48);
                output.WriteInt32(TB);
            }
            if (XB) {
                output.WriteRawTag(58);
                output.WriteString(WB);
            }
            if (AC) {
                output.WriteRawTag(64);
                output.WriteBool(ZB);
            }
            if (_unknownFields != null) {
                _unknownFields.WriteTo(output);
            }
        }

        [System.Diagnostics.DebuggerNonUserCode]
        public int CalculateSize() {
            // Each present field costs one tag byte plus its encoded value. Example: EB = 300 is a
            // 2-byte varint and adds 3, while a negative int32 takes 10 value bytes and adds 11.
            int size = 0;
            if (FB) {
                size += 1 + Google.Protobuf.CodedOutputStream.ComputeInt32Size(EB);
            }
            if (IB) {
                size += 1 + Google.Protobuf.CodedOutputStream.ComputeInt32Size(HB);
            }
            if (LB) {
                size += 1 + Google.Protobuf.CodedOutputStream.ComputeInt32Size(KB);
            }
            if (OB) {
                size += 1 + Google.Protobuf.CodedOutputStream.ComputeInt32Size(NB);
            }
            if (RB) {
                size += 1 + Google.Protobuf.CodedOutputStream.ComputeInt32Size(QB);
            }
            if (UB) {
                size += 1 + Google.Protobuf.CodedOutputStream.ComputeInt32Size(TB);
            }
            if (XB) {
                size += 1 + Google.Protobuf.CodedOutputStream.ComputeStringSize(WB);
            }
            if (AC) {
                // A bool costs a fixed 2 bytes: one for the tag and one for the value.
                size += 2;
            }
            if (_unknownFields != null) {
                size += _unknownFields.CalculateSize();
            }
            return size;
        }

        [System.Diagnostics.DebuggerNonUserCode]
        public void MergeFrom(USD other) {
            if (other == null) {
                return;
            }
            if (other.FB) {
                EB = other.EB;
            }
            if (other.IB) {
                HB = other.HB;
            }
            if (other.LB) {
                KB = other.KB;
            }
            if (other.OB) {
                NB = other.NB;
            }
            if (other.RB) {
                QB = other.QB;
            }
            if (other.UB) {
                TB = other.TB;
            }
            if (other.XB) {
                WB = other.WB;
            }
            if (other.AC) {
                ZB = other.ZB;
            }
            _unknownFields = Google.Protobuf.UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
        }

        [System.Diagnostics.DebuggerNonUserCode]
        public void MergeFrom(Google.Protobuf.CodedInputStream input) {
            uint tag;
            while ((tag = input.ReadTag()) != 0) {
                switch (tag) {
                case 8: {
                        EB = input.ReadInt32();
                        break;
                    }
                case 16: {
                        HB = input.ReadInt32();
                        break;
                    }
                case 24: {
                        KB = input.ReadInt32();
                        break;
                    }
                case 32: {
                        NB = input.ReadInt32();
                        break;
                    }
                case 40: {
                        QB = input.ReadInt32();
                        break;
                    }
                case 48: {
                        TB = input.ReadInt32();
                        break;
                    }
                case 58: {
                        WB = input.ReadString();
                        break;
                    }
                case 64: {
                        ZB = input.ReadBool();
                        break;
                    }
                default: {
                        // Unrecognized tags are stored so that WriteTo emits them again. This
                        // includes a known field number arriving with a different wire type, since
                        // the tag encodes both.
                        _unknownFields = Google.Protobuf.UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
                        break;
                    }
                }
            }
        }
    }
}
