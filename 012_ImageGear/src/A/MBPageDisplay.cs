using System.Drawing;
using ImageGear.Core;
using ImageGear.ART;
using ImageGear.ART.XML;

namespace A
{
    /// <summary>
    /// The page display as a mark sees it while it is drawn (MB.PageDisplay): the drawing context's
    /// converter (MB.Context) under the names the marks call. DpiConversion is the same object, for
    /// the marks that reach the document-to-control conversions through it.
    /// </summary>
    internal class MBPageDisplay
    {
        private readonly MB mArgs;

        public MBPageDisplay(MB args)
        {
            this.mArgs = args;
        }

        public ImGearOrientationModes Orientation
        {
            get { return this.mArgs.Context.AB; }
        }

        public MBPageDisplay DpiConversion
        {
            get { return this; }
        }

        public Rectangle ConvertFromImage(IImGearRectangle imageRect)
        {
            return this.mArgs.Context.R(imageRect);
        }

        /// <summary>Default scaling is the converter's own font scaling for the destination.</summary>
        public Font ConvertFromImage(ImGearARTXMLfont font, ImGearARTFontScaleMode scaleMode)
        {
            return this.mArgs.Context.O(font);
        }

        public ImGearPoint ConvertToImage(IImGearPoint viewPoint)
        {
            return this.mArgs.Context.ViewToImage(viewPoint);
        }

        public int ConvertDocLengthToVisualControl(int length)
        {
            return this.mArgs.Context.V(length);
        }

        public Point ConvertDocPointToVisualControl(IImGearPoint point)
        {
            return this.mArgs.Context.T(point);
        }
    }
}
