/*
 * Exception raised with the ART_ACCESS_DENIED error code, carrying the access flags involved, a
 * PageCollection target and an arbitrary value. The setters are private, so these three values are
 * fixed once the constructor has run.
 */
namespace Annotations {
    using Annotations.Attributes;
    using ImageGear.Core;

    internal class AccessDeniedException : ImGearException {
        private AccessFlags access;
        private PageCollection target;
        private object value;

        /// <summary>
        /// The parameter named operation is stored as the target, which GetTarget returns.
        /// </summary>
        internal AccessDeniedException(AccessFlags access, PageCollection operation, object o) : base(ImGearErrorCodes.ART_ACCESS_DENIED) {
            this.SetAccess(access);
            this.SetTarget(operation);
            this.SetValue(o);
        }

        [System.Runtime.CompilerServices.SpecialName]
        public AccessFlags GetAccess() {
            return access;
        }

        [System.Runtime.CompilerServices.SpecialName]
        private void SetAccess(AccessFlags value) {
            access = value;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public PageCollection GetTarget() {
            return target;
        }

        [System.Runtime.CompilerServices.SpecialName]
        private void SetTarget(PageCollection value) {
            target = value;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public object GetValue() {
            return this.value;
        }

        [System.Runtime.CompilerServices.SpecialName]
        private void SetValue(object value) {
            this.value = value;
        }
    }
}
