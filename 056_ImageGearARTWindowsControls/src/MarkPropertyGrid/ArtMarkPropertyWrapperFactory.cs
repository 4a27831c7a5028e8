/*
 * Chooses the property-grid wrapper for an annotation mark by running the mark through a fixed
 * series of type checks and constructing the first matching wrapper with the mark and its page.
 * Order settles ties: a mark that passes more than one check gets the wrapper of the earliest one,
 * so rectangle wins over every check below it and polygon wins over polyline. A null mark fails
 * every is test. A null mark and any unlisted mark kind both come back as null, which callers must
 * handle.
 */
using ImageGear.ART.Windows.Controls.MarkPropertyGrid;
using ImageGear.Core;

namespace ImageGear.ART.Windows.Controls.MarkPropertyGrid
{
    class ArtMarkPropertyWrapperFactory
    {
        internal static ArtMarkPropertyWrapper GetWrapper(ImGearARTMark mark, ImGearPage page)
        {
            if (mark is IImGearARTRectangle)
            {
                return new PropertyWrapperRectangle(mark, page);
            }
            if (mark is IImGearARTEllipse)
            {
                return new PropertyWrapperEllipse(mark, page);
            }
            if (mark is IImGearARTPolygon)
            {
                return new PropertyWrapperPolygon(mark, page);
            }
            if (mark is IImGearARTPolyline)
            {
                return new PropertyWrapperPolyline(mark, page);
            }
            if (mark is IImGearARTLine)
            {
                return new PropertyWrapperLine(mark, page);
            }
            if (mark is ImGearARTImage)
            {
                return new PropertyWrapperImage(mark, page);
            }
            if (mark is IImGearARTText)
            {
                return new PropertyWrapperText(mark, page);
            }
            if (mark is IImGearARTRuler)
            {
                return new PropertyWrapperRuler(mark, page);
            }
            if (mark is IImGearARTPolyRuler)
            {
                return new PropertyWrapperPolyRuler(mark, page);
            }
            if (mark is IImGearARTProtractor)
            {
                return new PropertyWrapperProtractor(mark, page);
            }
            if (mark is IImGearARTCurve)
            {
                return new PropertyWrapperCurve(mark, page);
            }
            if (mark is IImGearARTPoint)
            {
                return new PropertyWrapperPoint(mark, page);
            }
            // Reached for a null mark and for any mark kind without a wrapper above.
            return null;
        }
    }
}
