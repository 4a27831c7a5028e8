/*
 * Holds a rectangle and a result document together, both fixed at construction and exposed
 * read-only; GetZoneLines reads the Doc of each one.
 */
using ImageGear.Core;

namespace A {
    internal class OcrZoneResult {
        private readonly ImGearRectangle zoneRect;
        private readonly RSD doc;

        public OcrZoneResult(ImGearRectangle zoneRect, RSD doc) {
            this.doc = doc;
            this.zoneRect = zoneRect;
        }

        public ImGearRectangle ZoneRect {
            get {
                return this.zoneRect;
            }
        }

        public RSD Doc {
            get {
                return this.doc;
            }
        }
    }
}
