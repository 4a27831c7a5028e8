/*
 * Pairs a zone rectangle with the recognition result obtained for it; both are fixed when the
 * object is constructed.
 */
using ImageGear.Core;

namespace A
{
    internal class WUD
    {
        private readonly ImGearRectangle zoneRect;
        private readonly RecognitionResult doc;

        public WUD(ImGearRectangle zoneRect, RecognitionResult doc)
        {
            this.doc = doc;
            this.zoneRect = zoneRect;
        }

        public ImGearRectangle ZoneRect { get { return zoneRect; } }
        public RecognitionResult Doc { get { return doc; } }
    }
}
