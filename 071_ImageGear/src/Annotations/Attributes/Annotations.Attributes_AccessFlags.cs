/*
 * Immutable bit-set of access rights, with shared singletons for Read (1), View (2), Copy (4),
 * Edit (8), Layout (16), Style (32) and Admin (64). The bitwise operators build new instances and
 * return null when either side is null. Equality compares the bits, so a combined value such as
 * ReadAccess() | EditAccess() has bits 9 and equals any other instance with bits 9.
 */
namespace Annotations.Attributes {
    using System;

    internal class AccessFlags {
        /// <summary>
        /// These instances are shared by every caller; no member shown changes bits after
        /// construction.
        /// </summary>
        private static readonly AccessFlags read = new AccessFlags(1);
        private static readonly AccessFlags view = new AccessFlags(2);
        private static readonly AccessFlags copy = new AccessFlags(4);
        private static readonly AccessFlags edit = new AccessFlags(8);
        private static readonly AccessFlags layout = new AccessFlags(16);
        private static readonly AccessFlags style = new AccessFlags(32);
        private static readonly AccessFlags admin = new AccessFlags(64);
        private long bits;

        /// <summary>
        /// To test whether a right is present, mask and compare: (ReadAccess() | EditAccess())
        /// &amp; EditAccess() gives bits 8, which equals EditAccess().
        /// </summary>
        public static AccessFlags operator |(AccessFlags left, AccessFlags right) {
            if (left == (AccessFlags) null || right == (AccessFlags) null) {
                return null;
            }
            return new AccessFlags(left.GetBits() | right.GetBits());
        }

        public static AccessFlags operator &(AccessFlags left, AccessFlags right) {
            if (left == (AccessFlags) null || right == (AccessFlags) null) {
                return null;
            }
            return new AccessFlags(left.GetBits() & right.GetBits());
        }

        public static AccessFlags operator ^(AccessFlags left, AccessFlags right) {
            if (left == (AccessFlags) null || right == (AccessFlags) null) {
                return null;
            }
            return new AccessFlags(left.GetBits() ^ right.GetBits());
        }

        /// <summary>
        /// Both sides are cast to object before the null checks, because writing left == null here
        /// would call this operator again and recurse. Two nulls are equal; one null is unequal.
        /// </summary>
        public static bool operator ==(AccessFlags left, AccessFlags right) {
            object first = left;
            object second = right;
            if (first == null && second == null) {
                return true;
            }
            if (first == null || second == null) {
                return false;
            }
            return left.GetBits() == right.GetBits();
        }

        public static bool operator !=(AccessFlags left, AccessFlags right) {
            return !(left == right);
        }

        [System.Runtime.CompilerServices.SpecialName]
        public static AccessFlags ReadAccess() {
            return read;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public static AccessFlags ViewAccess() {
            return view;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public static AccessFlags CopyAccess() {
            return copy;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public static AccessFlags EditAccess() {
            return edit;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public static AccessFlags LayoutAccess() {
            return layout;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public static AccessFlags StyleAccess() {
            return style;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public static AccessFlags AdminAccess() {
            return admin;
        }

        public AccessFlags() {
            this.bits = 0;
        }

        public AccessFlags(long value) {
            this.bits = value;
        }

        /// <summary>
        /// An argument that is not AccessFlags falls back to base reference Equals.
        /// </summary>
        public override bool Equals(object obj) {
            AccessFlags other = obj as AccessFlags;
            if (other != (AccessFlags) null) {
                return other.GetBits() == this.GetBits();
            }
            return base.Equals(obj);
        }

        /// <summary>
        /// The hash code comes from the bits, so instances that are equal under Equals hash the
        /// same.
        /// </summary>
        public override int GetHashCode() {
            return this.GetBits().GetHashCode();
        }

        [System.Runtime.CompilerServices.SpecialName]
        public long GetBits() {
            return this.bits;
        }
    }
}
