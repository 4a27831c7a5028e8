using System;
using Google.Protobuf;
using Google.Protobuf.Collections;

namespace A {
    /// <summary>
    /// A paragraph of the engine's result message (message 5 of CBResultReflection): its lines, field 1.
    /// </summary>
    internal sealed class RecognizedParagraph : Google.Protobuf.IMessage<RecognizedParagraph>, Google.Protobuf.IMessage, System.IEquatable<RecognizedParagraph>, Google.Protobuf.IDeepCloneable<RecognizedParagraph> {
        private Google.Protobuf.UnknownFieldSet _unknownFields;
        private static readonly Google.Protobuf.FieldCodec<RecognizedLine> _repeated_i_codec = Google.Protobuf.FieldCodec.ForMessage(10, A.RecognizedLine.G);
        private readonly Google.Protobuf.Collections.RepeatedField<RecognizedLine> i_ = new Google.Protobuf.Collections.RepeatedField<RecognizedLine>();

        [System.Diagnostics.DebuggerNonUserCode]
        public RecognizedParagraph() {
        }

        [System.Diagnostics.DebuggerNonUserCode]
        public RecognizedParagraph(RecognizedParagraph other) : this() {
            i_ = other.i_.Clone();
            _unknownFields = Google.Protobuf.UnknownFieldSet.Clone(other._unknownFields);
        }

        private static readonly Google.Protobuf.MessageParser<RecognizedParagraph> _parser = new Google.Protobuf.MessageParser<RecognizedParagraph>(() => new RecognizedParagraph());

        [System.Diagnostics.DebuggerNonUserCode]
        public static Google.Protobuf.MessageParser<RecognizedParagraph> G {
            get {
                return _parser;
            }
        }

        [System.Diagnostics.DebuggerNonUserCode]
        public static Google.Protobuf.Reflection.MessageDescriptor Descriptor {
            get {
                return CBResultReflection.Descriptor.MessageTypes[5];
            }
        }

        [System.Diagnostics.DebuggerNonUserCode]
        Google.Protobuf.Reflection.MessageDescriptor Google.Protobuf.IMessage.Descriptor {
            get {
                return Descriptor;
            }
        }

        [System.Diagnostics.DebuggerNonUserCode]
        public RecognizedParagraph Clone() {
            return new RecognizedParagraph(this);
        }

        [System.Diagnostics.DebuggerNonUserCode]
        public Google.Protobuf.Collections.RepeatedField<RecognizedLine> I {
            get {
                return i_;
            }
        }

        [System.Diagnostics.DebuggerNonUserCode]
        public override bool Equals(object other) {
            return Equals(other as RecognizedParagraph);
        }

        [System.Diagnostics.DebuggerNonUserCode]
        public bool Equals(RecognizedParagraph other) {
            if (other == null) {
                return false;
            }
            if (object.ReferenceEquals(other, this)) {
                return true;
            }
            if (!i_.Equals(other.i_)) {
                return false;
            }
            return object.Equals(_unknownFields, other._unknownFields);
        }

        [System.Diagnostics.DebuggerNonUserCode]
        public override int GetHashCode() {
            int hash = 1;
            hash ^= i_.GetHashCode();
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
            i_.WriteTo(output, _repeated_i_codec);
            if (_unknownFields != null) {
                _unknownFields.WriteTo(output);
            }
        }

        [System.Diagnostics.DebuggerNonUserCode]
        public int CalculateSize() {
            int size = 0;
            size += i_.CalculateSize(_repeated_i_codec);
            if (_unknownFields != null) {
                size += _unknownFields.CalculateSize();
            }
            return size;
        }

        [System.Diagnostics.DebuggerNonUserCode]
        public void MergeFrom(RecognizedParagraph other) {
            if (other == null) {
                return;
            }
            i_.Add(other.i_);
            _unknownFields = Google.Protobuf.UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
        }

        [System.Diagnostics.DebuggerNonUserCode]
        public void MergeFrom(Google.Protobuf.CodedInputStream input) {
            uint tag;
            while ((tag = input.ReadTag()) != 0) {
                switch (tag) {
                case 10: {
                        i_.AddEntriesFrom(input, _repeated_i_codec);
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
