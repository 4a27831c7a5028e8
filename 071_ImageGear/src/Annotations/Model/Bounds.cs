/*
 * Value type holding two ViewState entries, each with a zoom and a visibility flag, which
 * BoundsConverter turns into text and back. Initialize sets zoom 1 and hidden for both entries,
 * and Bind copies all four values from another Bounds.
 */
namespace Annotations.Model {
    using System.ComponentModel;
    using App.ByteConversion;

    [TypeConverter(typeof(BoundsConverter))]
    struct Bounds : IRenderTarget {

        public ViewState first;
        public ViewState second;

        public Bounds (double firstZoom, double secondZoom, bool firstVisible, bool secondVisible) {
            this.first.Zoom = firstZoom;
            this.first.IsVisible = firstVisible;
            this.second.Zoom = secondZoom;
            this.second.IsVisible = secondVisible;
        }

        public void Initialize() {
            Update (1, 1, false, false);
        }

        /// <summary>
        /// The source must be a boxed Bounds or the unboxing cast throws. Update overwrites every
        /// field, so no reset is needed first.
        /// </summary>
        public void Bind (IRenderTarget source) {
            Bounds x = ((Bounds) source);
            Update (x.first.Zoom, x.second.Zoom, x.first.IsVisible, x.second.IsVisible);
        }

        private void Update (double firstZoom, double secondZoom, bool firstVisible, bool secondVisible) {
            this.first.Zoom = firstZoom;
            this.first.IsVisible = firstVisible;
            this.second.Zoom = secondZoom;
            this.second.IsVisible = secondVisible;
        }

    }
}
