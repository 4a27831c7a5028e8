/*
 * Base ICloneable type whose virtual GetDisplayName and Clone both return null unless a derived
 * type overrides them.
 */
namespace Annotations.Attributes {
    using System;

    internal class CloneableRecord : ICloneable {
        public virtual string GetDisplayName() {
            return (string) null;
        }

        public virtual object Clone() {
            return (object) null;
        }

        public CloneableRecord() {
        }
    }
}
