/*
 * Picks the property-grid wrapper for an annotation mark by testing the mark's runtime type
 * against a fixed chain of mark types, then builds the matching wrapper from the mark and the
 * resolution. The first test that matches decides the result, so the order of the checks settles
 * the outcome for any mark that would pass more than one. Rich text marks, marks of no listed type
 * and a null mark all yield null, so callers must handle a missing wrapper.
 */
using ImageGear.ART;
using ImageGear.Core;

namespace ImageGear.Windows.Controls.MarkPropertyGrid
{
    internal class ArtMarkPropertyWrapperFactory
    {
        internal static ImageGear.Windows.Controls.MarkPropertyGrid.ArtMarkPropertyWrapper GetWrapper(ImGearARTMark mark, IImGearResolution res)
        {
            if (mark is IImGearARTRectangle)
                return (ArtMarkPropertyWrapper)new PropertyWrapperRectangle(mark, res);
            if (mark is IImGearARTEllipse)
                return (ArtMarkPropertyWrapper)new PropertyWrapperEllipse(mark, res);
            if (mark is IImGearARTPolygon)
                return (ArtMarkPropertyWrapper)new PropertyWrapperPolygon(mark, res);
            if (mark is IImGearARTPolyline)
                return (ArtMarkPropertyWrapper)new PropertyWrapperPolyline(mark, res);
            if (mark is IImGearARTLine)
                return (ArtMarkPropertyWrapper)new PropertyWrapperLine(mark, res);
            if (mark is ImGearARTImage)
                return (ArtMarkPropertyWrapper)new PropertyWrapperImage(mark, res);
            if (mark is IImGearARTText)
                return (ArtMarkPropertyWrapper)new PropertyWrapperText(mark, res);
            if (mark is IImGearARTRuler)
                return (ArtMarkPropertyWrapper)new PropertyWrapperRuler(mark, res);
            if (mark is IImGearARTPolyRuler)
                return (ArtMarkPropertyWrapper)new PropertyWrapperPolyRuler(mark, res);
            if (mark is IImGearARTProtractor)
                return (ArtMarkPropertyWrapper)new PropertyWrapperProtractor(mark, res);
            if (mark is IImGearARTCurve)
                return (ArtMarkPropertyWrapper)new PropertyWrapperCurve(mark, res);
            if (mark is IImGearARTPoint)
                return (ArtMarkPropertyWrapper)new PropertyWrapperPoint(mark, res);
            // Rich text is tested before popup text, so a mark that passes both tests gets null
            // rather than a popup-text wrapper.
            if (mark is ImGearARTRichText)
                return (ArtMarkPropertyWrapper)null;
            if (mark is IImGearARTPopupText)
                return (ArtMarkPropertyWrapper)new PropertyWrapperPopupText(mark, res);
            return (ArtMarkPropertyWrapper)null;
        }
    }
}
