using System;
using Google.Protobuf;
using Google.Protobuf.Collections;

namespace A {
    /// <summary>
    /// The engine's result for one recognised image (message 7 of CBResultReflection): its regions (field 1),
    /// the languages found as a string of ';' and '|' separated names (2) and the rotation the engine
    /// detected (3). An empty message is a page with nothing recognised.
    /// </summary>
    internal sealed class RecognitionResult : Google.Protobuf.IMessage<RecognitionResult>, Google.Protobuf.IMessage, System.IEquatable<RecognitionResult>, Google.Protobuf.IDeepCloneable<RecognitionResult> {
        private Google.Protobuf.UnknownFieldSet _unknownFields;
        private int _hasBits0;
        private static readonly Google.Protobuf.FieldCodec<RecognizedRegion> _repeated_p_codec = Google.Protobuf.FieldCodec.ForMessage(10, A.RecognizedRegion.G);
        private readonly Google.Protobuf.Collections.RepeatedField<RecognizedRegion> p_ = new Google.Protobuf.Collections.RepeatedField<RecognizedRegion>();
        private string q_;
        private int t_;

        [System.Diagnostics.DebuggerNonUserCode]
        public RecognitionResult() {
        }

        [System.Diagnostics.DebuggerNonUserCode]
        public RecognitionResult(RecognitionResult other) : this() {
            _hasBits0 = other._hasBits0;
            p_ = other.p_.Clone();
            q_ = other.q_;
            t_ = other.t_;
            _unknownFields = Google.Protobuf.UnknownFieldSet.Clone(other._unknownFields);
        }

        private static readonly Google.Protobuf.MessageParser<RecognitionResult> _parser = new Google.Protobuf.MessageParser<RecognitionResult>(() => new RecognitionResult());

        [System.Diagnostics.DebuggerNonUserCode]
        public static Google.Protobuf.MessageParser<RecognitionResult> N {
            get {
                return _parser;
            }
        }

        [System.Diagnostics.DebuggerNonUserCode]
        public static Google.Protobuf.Reflection.MessageDescriptor Descriptor {
            get {
                return CBResultReflection.Descriptor.MessageTypes[7];
            }
        }

        [System.Diagnostics.DebuggerNonUserCode]
        Google.Protobuf.Reflection.MessageDescriptor Google.Protobuf.IMessage.Descriptor {
            get {
                return Descriptor;
            }
        }

        [System.Diagnostics.DebuggerNonUserCode]
        public RecognitionResult Clone() {
            return new RecognitionResult(this);
        }

        [System.Diagnostics.DebuggerNonUserCode]
        public Google.Protobuf.Collections.RepeatedField<RecognizedRegion> P {
            get {
                return p_;
            }
        }

        [System.Diagnostics.DebuggerNonUserCode]
        public string Q {
            get {
                return q_ ?? "";
            }
            set {
                q_ = Google.Protobuf.ProtoPreconditions.CheckNotNull(value, BVD.B(2459));
            }
        }

        [System.Diagnostics.DebuggerNonUserCode]
        public int T {
            get {
                return (_hasBits0 & 1) != 0 ? t_ : 0;
            }
            set {
                _hasBits0 |= 1;
                t_ = value;
            }
        }

        [System.Diagnostics.DebuggerNonUserCode]
        public override bool Equals(object other) {
            return Equals(other as RecognitionResult);
        }

        [System.Diagnostics.DebuggerNonUserCode]
        public bool Equals(RecognitionResult other) {
            if (other == null) {
                return false;
            }
            if (object.ReferenceEquals(other, this)) {
                return true;
            }
            if (!p_.Equals(other.p_)) {
                return false;
            }
            if (Q != other.Q) {
                return false;
            }
            if (T != other.T) {
                return false;
            }
            return object.Equals(_unknownFields, other._unknownFields);
        }

        [System.Diagnostics.DebuggerNonUserCode]
        public override int GetHashCode() {
            int hash = 1;
            hash ^= p_.GetHashCode();
            if (q_ != null) {
                hash ^= Q.GetHashCode();
            }
            if ((_hasBits0 & 1) != 0) {
                hash ^= T.GetHashCode();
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
            p_.WriteTo(output, _repeated_p_codec);
            if (q_ != null) {
                output.WriteRawTag(18);
                output.WriteString(Q);
            }
            if ((_hasBits0 & 1) != 0) {
                output.WriteRawTag(24);
                output.WriteInt32(T);
            }
            if (_unknownFields != null) {
                _unknownFields.WriteTo(output);
            }
        }

        [System.Diagnostics.DebuggerNonUserCode]
        public int CalculateSize() {
            int size = 0;
            size += p_.CalculateSize(_repeated_p_codec);
            if (q_ != null) {
                size += 1 + Google.Protobuf.CodedOutputStream.ComputeStringSize(Q);
            }
            if ((_hasBits0 & 1) != 0) {
                size += 1 + Google.Protobuf.CodedOutputStream.ComputeInt32Size(T);
            }
            if (_unknownFields != null) {
                size += _unknownFields.CalculateSize();
            }
            return size;
        }

        [System.Diagnostics.DebuggerNonUserCode]
        public void MergeFrom(RecognitionResult other) {
            if (other == null) {
                return;
            }
            p_.Add(other.p_);
            if (other.q_ != null) {
                Q = other.Q;
            }
            if ((other._hasBits0 & 1) != 0) {
                T = other.T;
            }
            _unknownFields = Google.Protobuf.UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
        }

        [System.Diagnostics.DebuggerNonUserCode]
        public void MergeFrom(Google.Protobuf.CodedInputStream input) {
            uint tag;
            while ((tag = input.ReadTag()) != 0) {
                switch (tag) {
                case 10: {
                        p_.AddEntriesFrom(input, _repeated_p_codec);
                        break;
                    }
                case 18: {
                        Q = input.ReadString();
                        break;
                    }
                case 24: {
                        T = input.ReadInt32();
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
