/*
 * Value type pairing a start and an end ViewportBounds. Initialize zeroes the four edges of each
 * with Extended direction, and Bind copies both from another Placement.
 */
namespace Annotations.Model {
    using App.ByteConversion;

    struct Placement : IRenderTarget {

        public ViewportBounds start;
        public ViewportBounds end;

        public void Initialize() {
            start.Left = start.Top = start.Bottom = start.Right = 0;
            start.Direction = DisplayFlags.Extended;
            end.Left = end.Top = end.Bottom = end.Right = 0;
            end.Direction = DisplayFlags.Extended;
        }

        public void Bind (IRenderTarget source) {
            var x = ((Placement) source);
            // The reset values are then fully replaced by the source's start and end.
            Initialize();
            start = x.start;
            end = x.end;
        }

    }
}
