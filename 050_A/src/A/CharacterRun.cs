using System;
using Google.Protobuf;
using Google.Protobuf.Collections;

namespace A {
    /// <summary>
    /// A run of recognised characters sharing one font, as the engine's result message holds it (message 3
    /// of CBResultReflection): the characters (field 1), the font style bits (2), the font type (3), the
    /// font size (4), the capital height (5) and the baseline offset (6). Only the fields the code reads
    /// are written out; any other field read from the engine is kept as an unknown field.
    /// </summary>
    internal sealed class CharacterRun : Google.Protobuf.IMessage<CharacterRun>, Google.Protobuf.IMessage, System.IEquatable<CharacterRun>, Google.Protobuf.IDeepCloneable<CharacterRun> {
        private Google.Protobuf.UnknownFieldSet _unknownFields;
        private int _hasBits0;
        private static readonly Google.Protobuf.FieldCodec<CharacterBox> _repeated_y_codec = Google.Protobuf.FieldCodec.ForMessage(10, A.CharacterBox.Parser);
        private readonly Google.Protobuf.Collections.RepeatedField<CharacterBox> y_ = new Google.Protobuf.Collections.RepeatedField<CharacterBox>();
        private int z_;
        private int cb_;
        private int fb_;
        private int ib_;
        private int lb_;

        [System.Diagnostics.DebuggerNonUserCode]
        public CharacterRun() {
        }

        [System.Diagnostics.DebuggerNonUserCode]
        public CharacterRun(CharacterRun other) : this() {
            _hasBits0 = other._hasBits0;
            y_ = other.y_.Clone();
            z_ = other.z_;
            cb_ = other.cb_;
            fb_ = other.fb_;
            ib_ = other.ib_;
            lb_ = other.lb_;
            _unknownFields = Google.Protobuf.UnknownFieldSet.Clone(other._unknownFields);
        }

        private static readonly Google.Protobuf.MessageParser<CharacterRun> _parser = new Google.Protobuf.MessageParser<CharacterRun>(() => new CharacterRun());

        [System.Diagnostics.DebuggerNonUserCode]
        public static Google.Protobuf.MessageParser<CharacterRun> W {
            get {
                return _parser;
            }
        }

        [System.Diagnostics.DebuggerNonUserCode]
        public static Google.Protobuf.Reflection.MessageDescriptor Descriptor {
            get {
                return CBResultReflection.Descriptor.MessageTypes[3];
            }
        }

        [System.Diagnostics.DebuggerNonUserCode]
        Google.Protobuf.Reflection.MessageDescriptor Google.Protobuf.IMessage.Descriptor {
            get {
                return Descriptor;
            }
        }

        [System.Diagnostics.DebuggerNonUserCode]
        public CharacterRun Clone() {
            return new CharacterRun(this);
        }

        [System.Diagnostics.DebuggerNonUserCode]
        public Google.Protobuf.Collections.RepeatedField<CharacterBox> Y {
            get {
                return y_;
            }
        }

        [System.Diagnostics.DebuggerNonUserCode]
        public int Z {
            get {
                return (_hasBits0 & 1) != 0 ? z_ : 0;
            }
            set {
                _hasBits0 |= 1;
                z_ = value;
            }
        }

        [System.Diagnostics.DebuggerNonUserCode]
        public int CB {
            get {
                return (_hasBits0 & 2) != 0 ? cb_ : 0;
            }
            set {
                _hasBits0 |= 2;
                cb_ = value;
            }
        }

        [System.Diagnostics.DebuggerNonUserCode]
        public int FB {
            get {
                return (_hasBits0 & 4) != 0 ? fb_ : 0;
            }
            set {
                _hasBits0 |= 4;
                fb_ = value;
            }
        }

        [System.Diagnostics.DebuggerNonUserCode]
        public int IB {
            get {
                return (_hasBits0 & 8) != 0 ? ib_ : 0;
            }
            set {
                _hasBits0 |= 8;
                ib_ = value;
            }
        }

        [System.Diagnostics.DebuggerNonUserCode]
        public int LB {
            get {
                return (_hasBits0 & 16) != 0 ? lb_ : 0;
            }
            set {
                _hasBits0 |= 16;
                lb_ = value;
            }
        }

        [System.Diagnostics.DebuggerNonUserCode]
        public override bool Equals(object other) {
            return Equals(other as CharacterRun);
        }

        [System.Diagnostics.DebuggerNonUserCode]
        public bool Equals(CharacterRun other) {
            if (other == null) {
                return false;
            }
            if (object.ReferenceEquals(other, this)) {
                return true;
            }
            if (!y_.Equals(other.y_)) {
                return false;
            }
            if (Z != other.Z) {
                return false;
            }
            if (CB != other.CB) {
                return false;
            }
            if (FB != other.FB) {
                return false;
            }
            if (IB != other.IB) {
                return false;
            }
            if (LB != other.LB) {
                return false;
            }
            return object.Equals(_unknownFields, other._unknownFields);
        }

        [System.Diagnostics.DebuggerNonUserCode]
        public override int GetHashCode() {
            int hash = 1;
            hash ^= y_.GetHashCode();
            if ((_hasBits0 & 1) != 0) {
                hash ^= Z.GetHashCode();
            }
            if ((_hasBits0 & 2) != 0) {
                hash ^= CB.GetHashCode();
            }
            if ((_hasBits0 & 4) != 0) {
                hash ^= FB.GetHashCode();
            }
            if ((_hasBits0 & 8) != 0) {
                hash ^= IB.GetHashCode();
            }
            if ((_hasBits0 & 16) != 0) {
                hash ^= LB.GetHashCode();
            }
            if (_unknownFields != null) {
                hash ^= _unknownFields.GetHashCode();
            }
            return hash;
        }

        [System.Diagnostics.DebuggerNonUserCode]
        public override string ToString() {
            return Google.Protobuf.JsonFormatter.ToDiagnosticString(this);
        }

        [System.Diagnostics.DebuggerNonUserCode]
        public void WriteTo(Google.Protobuf.CodedOutputStream output) {
            y_.WriteTo(output, _repeated_y_codec);
            if ((_hasBits0 & 1) != 0) {
                output.WriteRawTag(16);
                output.WriteInt32(Z);
            }
            if ((_hasBits0 & 2) != 0) {
                output.WriteRawTag(24);
                output.WriteInt32(CB);
            }
            if ((_hasBits0 & 4) != 0) {
                output.WriteRawTag(32);
                output.WriteInt32(FB);
            }
            if ((_hasBits0 & 8) != 0) {
                output.WriteRawTag(40);
                output.WriteInt32(IB);
            }
            if ((_hasBits0 & 16) != 0) {
                output.WriteRawTag(48);
                output.WriteInt32(LB);
            }
            if (_unknownFields != null) {
                _unknownFields.WriteTo(output);
            }
        }

        [System.Diagnostics.DebuggerNonUserCode]
        public int CalculateSize() {
            int size = 0;
            size += y_.CalculateSize(_repeated_y_codec);
            if ((_hasBits0 & 1) != 0) {
                size += 1 + Google.Protobuf.CodedOutputStream.ComputeInt32Size(Z);
            }
            if ((_hasBits0 & 2) != 0) {
                size += 1 + Google.Protobuf.CodedOutputStream.ComputeInt32Size(CB);
            }
            if ((_hasBits0 & 4) != 0) {
                size += 1 + Google.Protobuf.CodedOutputStream.ComputeInt32Size(FB);
            }
            if ((_hasBits0 & 8) != 0) {
                size += 1 + Google.Protobuf.CodedOutputStream.ComputeInt32Size(IB);
            }
            if ((_hasBits0 & 16) != 0) {
                size += 1 + Google.Protobuf.CodedOutputStream.ComputeInt32Size(LB);
            }
            if (_unknownFields != null) {
                size += _unknownFields.CalculateSize();
            }
            return size;
        }

        [System.Diagnostics.DebuggerNonUserCode]
        public void MergeFrom(CharacterRun other) {
            if (other == null) {
                return;
            }
            y_.Add(other.y_);
            if ((other._hasBits0 & 1) != 0) {
                Z = other.Z;
            }
            if ((other._hasBits0 & 2) != 0) {
                CB = other.CB;
            }
            if ((other._hasBits0 & 4) != 0) {
                FB = other.FB;
            }
            if ((other._hasBits0 & 8) != 0) {
                IB = other.IB;
            }
            if ((other._hasBits0 & 16) != 0) {
                LB = other.LB;
            }
            _unknownFields = Google.Protobuf.UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
        }

        [System.Diagnostics.DebuggerNonUserCode]
        public void MergeFrom(Google.Protobuf.CodedInputStream input) {
            uint tag;
            while ((tag = input.ReadTag()) != 0) {
                switch (tag) {
                case 10: {
                        y_.AddEntriesFrom(input, _repeated_y_codec);
                        break;
                    }
                case 16: {
                        Z = input.ReadInt32();
                        break;
                    }
                case 24: {
                        CB = input.ReadInt32();
                        break;
                    }
                case 32: {
                        FB = input.ReadInt32();
                        break;
                    }
                case 40: {
                        IB = input.ReadInt32();
                        break;
                    }
                case 48: {
                        LB = input.ReadInt32();
                        break;
                    }
                default: {
                        _unknownFields = Google.Protobuf.UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
                        break;
                    }
                }
            }
        }
    }
}
