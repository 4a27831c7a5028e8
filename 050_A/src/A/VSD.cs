using System;
using Google.Protobuf;
using Google.Protobuf.Collections;

namespace A {
    internal sealed class VSD : Google.Protobuf.IMessage<VSD>, Google.Protobuf.IMessage, System.IEquatable<VSD>, Google.Protobuf.IDeepCloneable<VSD> {
        /// <summary>
        /// Field number 1. Its tag 10 is 1 shifted left three bits plus wire type 2, which marks
        /// length-delimited data.
        /// </summary>
        public const int C = 1;
        private Google.Protobuf.UnknownFieldSet _unknownFields;
        private string i_;

        [System.Diagnostics.DebuggerNonUserCode]
        public VSD() {
        }

        [System.Diagnostics.DebuggerNonUserCode]
        public VSD(VSD other) : this() {
            // The string reference is shared with other, which is harmless because strings are
            // immutable. Unknown fields are cloned.
            i_ = other.i_;
            _unknownFields = Google.Protobuf.UnknownFieldSet.Clone(other._unknownFields);
        }

        private static readonly Google.Protobuf.MessageParser<VSD> _parser = new Google.Protobuf.MessageParser<VSD>(() => new VSD());

        private static readonly string IDefaultValue = "";

        [System.Diagnostics.DebuggerNonUserCode]
        public static Google.Protobuf.MessageParser<VSD> Parser {
            get {
                return _parser;
            }
        }

        [System.Diagnostics.DebuggerNonUserCode]
        public static Google.Protobuf.Reflection.MessageDescriptor Descriptor {
            get {
                // Index 9 must match this message's position in CBResultReflection.Descriptor's message list.
                return CBResultReflection.Descriptor.MessageTypes[9];
            }
        }

        [System.Diagnostics.DebuggerNonUserCode]
        Google.Protobuf.Reflection.MessageDescriptor Google.Protobuf.IMessage.Descriptor {
            get {
                return Descriptor;
            }
        }

        [System.Diagnostics.DebuggerNonUserCode]
        public VSD Clone() {
            return new VSD(this);
        }

        [System.Diagnostics.DebuggerNonUserCode]
        public string I {
            get {
                return i_ ?? IDefaultValue;
            }
            // Null is rejected with an exception. An empty string therefore still counts as
            // present and is serialized, and only K returns the field to unset.
            set {
                i_ = Google.Protobuf.ProtoPreconditions.CheckNotNull(value, BVD.B(2459));
            }
        }

        [System.Diagnostics.DebuggerNonUserCode]
        public bool J {
            get {
                return i_ != null;
            }
        }

        [System.Diagnostics.DebuggerNonUserCode]
        public void K() {
            i_ = null;
        }

        [System.Diagnostics.DebuggerNonUserCode]
        public override bool Equals(object other) {
            return Equals(other as VSD);
        }

        [System.Diagnostics.DebuggerNonUserCode]
        public bool Equals(VSD other) {
            if (other == null) {
                return false;
            }
            if (object.ReferenceEquals(other, this)) {
                return true;
            }
            if (I != other.I) {
                return false;
            }
            return object.Equals(_unknownFields, other._unknownFields);
        }

        [System.Diagnostics.DebuggerNonUserCode]
        public override int GetHashCode() {
            int hash = 1;
            if (J) {
                hash ^= I.GetHashCode();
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
            if (J) {
                output.WriteRawTag(10);
                output.WriteString(I);
            }
            if (_unknownFields != null) {
                _unknownFields.WriteTo(output);
            }
        }

        [System.Diagnostics.DebuggerNonUserCode]
        public int CalculateSize() {
            int size = 0;
            // One tag byte plus ComputeStringSize, which covers the length prefix and the UTF-8
            // bytes. Example: "abc" gives 1 + 1 + 3 = 5.
            if (J) {
                size += 1 + Google.Protobuf.CodedOutputStream.ComputeStringSize(I);
            }
            if (_unknownFields != null) {
                size += _unknownFields.CalculateSize();
            }
            return size;
        }

        [System.Diagnostics.DebuggerNonUserCode]
        public void MergeFrom(VSD other) {
            if (other == null) {
                return;
            }
            if (other.J) {
                I = other.I;
            }
            _unknownFields = Google.Protobuf.UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
        }

        [System.Diagnostics.DebuggerNonUserCode]
        public void MergeFrom(Google.Protobuf.CodedInputStream input) {
            uint tag;
            while ((tag = input.ReadTag()) != 0) {
                switch (tag) {
                    case 10: {
                        I = input.ReadString();
                        break;
                    }
                    default: {
                        _unknownFields = Google.Protobuf.UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
                        break;
                    }
                }
            }
        }
    }}
