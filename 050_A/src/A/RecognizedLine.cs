using System;
using Google.Protobuf;
using Google.Protobuf.Collections;

namespace A {
    /// <summary>
    /// A line of the engine's result message (message 4 of CBResultReflection): its runs, field 1.
    /// </summary>
    internal sealed class RecognizedLine : Google.Protobuf.IMessage<RecognizedLine>, Google.Protobuf.IMessage, System.IEquatable<RecognizedLine>, Google.Protobuf.IDeepCloneable<RecognizedLine> {
        private Google.Protobuf.UnknownFieldSet _unknownFields;
        private static readonly Google.Protobuf.FieldCodec<CharacterRun> _repeated_i_codec = Google.Protobuf.FieldCodec.ForMessage(10, A.CharacterRun.W);
        private readonly Google.Protobuf.Collections.RepeatedField<CharacterRun> i_ = new Google.Protobuf.Collections.RepeatedField<CharacterRun>();

        [System.Diagnostics.DebuggerNonUserCode]
        public RecognizedLine() {
        }

        [System.Diagnostics.DebuggerNonUserCode]
        public RecognizedLine(RecognizedLine other) : this() {
            i_ = other.i_.Clone();
            _unknownFields = Google.Protobuf.UnknownFieldSet.Clone(other._unknownFields);
        }

        private static readonly Google.Protobuf.MessageParser<RecognizedLine> _parser = new Google.Protobuf.MessageParser<RecognizedLine>(() => new RecognizedLine());

        [System.Diagnostics.DebuggerNonUserCode]
        public static Google.Protobuf.MessageParser<RecognizedLine> G {
            get {
                return _parser;
            }
        }

        [System.Diagnostics.DebuggerNonUserCode]
        public static Google.Protobuf.Reflection.MessageDescriptor Descriptor {
            get {
                return CBResultReflection.Descriptor.MessageTypes[4];
            }
        }

        [System.Diagnostics.DebuggerNonUserCode]
        Google.Protobuf.Reflection.MessageDescriptor Google.Protobuf.IMessage.Descriptor {
            get {
                return Descriptor;
            }
        }

        [System.Diagnostics.DebuggerNonUserCode]
        public RecognizedLine Clone() {
            return new RecognizedLine(this);
        }

        [System.Diagnostics.DebuggerNonUserCode]
        public Google.Protobuf.Collections.RepeatedField<CharacterRun> I {
            get {
                return i_;
            }
        }

        [System.Diagnostics.DebuggerNonUserCode]
        public override bool Equals(object other) {
            return Equals(other as RecognizedLine);
        }

        [System.Diagnostics.DebuggerNonUserCode]
        public bool Equals(RecognizedLine other) {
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
        public void MergeFrom(RecognizedLine other) {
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
