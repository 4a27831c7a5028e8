/*
 * Declares the operations an OCR-ready image provides. These cover region clearing and inversion,
 * despeckling, preprocessing, skew and blank-page detection, deskewing and orientation, reduction
 * to bitonal, and export back to a raster page. It also exposes read-only geometry and resolution
 * values.
 */
namespace ImageGear.OCR
{
    using ImageGear.Core;

    public abstract class ImGearOCRImage
    {
        protected ImGearOCRImage()
        {
        }

        public abstract void Clear(ImGearRectangle rect);
        public abstract void Deskew(int slope);
        public abstract bool DetectBlankPage();
        public abstract bool DetectBlankPage(int maximumNoiseObjectSize, bool ignoreHolePunches);
        public abstract void Despeckle();
        /// <summary>
        /// Returns both results through out parameters, whose types match the arguments of Deskew
        /// and Orient.
        /// </summary>
        public abstract void DetectSkew(out int slope, out ImGearOCROrientationMode orientation);
        public abstract ImGearRasterPage Export();
        public abstract void Invert(ImGearRectangle rect);
        public abstract void Invert();
        public abstract void Orient(ImGearOCROrientationMode orientation);
        public abstract void Preprocess();
        public abstract void ReduceToBitonal(ImGearOCRReductionMode reductionMode, int brightness, int threshold);

        public abstract int BitsPerPixel { get; }

        public abstract int BytesPerLine { get; }

        public abstract int Height { get; }

        public abstract int Width { get; }

        public abstract int XRes { get; }

        public abstract int YRes { get; }
    }
}
