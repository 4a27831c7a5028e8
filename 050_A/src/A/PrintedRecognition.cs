/*
 * Estimates and corrects page skew and reads the page orientation. C measures skew on a cleaned
 * 1-bit copy and, for angles beyond 65 degrees either way, turns that copy a quarter turn and
 * measures again. E clones the page, straightens the clone with C and F, and maps the T value of
 * the engine's H result to an ImGearOCROrientationMode. RecognitionOptions only carries a zone and
 * two flags.
 */
using ImageGear.Core;
using ImageGear.Formats;
using ImageGear.OCR;
using ImageGear.Processing;

namespace A
{
    class PageOrientationDetector
    {
        private readonly KUD engine;
        private readonly PageCleanupProcessor cleanupProcessor;

        public PageOrientationDetector(PageCleanupProcessor cleanupProcessor, KUD engine)
        {
            this.engine = engine;
            this.cleanupProcessor = cleanupProcessor;
        }

        private KUD Engine
        {
            get { return this.engine; }
        }

        private PageCleanupProcessor CleanupProcessor
        {
            get { return this.cleanupProcessor; }
        }

        /// <summary>
        /// The caller's page is not changed here; all rotation happens on the prepared copy. A
        /// second measurement replaces the first only if it lies within ±65 degrees; otherwise the
        /// first angle is returned.
        /// </summary>
        public double C(ImGearRasterPage page)
        {
            ImGearRasterPage copy = this.PrepareCopy(page);
            double angle = this.MeasureSkew(copy);
            if (angle > 65.0)
            {
                ImGearProcessing.Rotate(copy, ImGearRotationValues.VALUE_90);
                double rotatedAngle = this.MeasureSkew(copy);

                if (rotatedAngle >= -65.0 && rotatedAngle <= 65.0)
                {
                    angle = rotatedAngle;
                }
            }
            else if (angle < -65.0)
            {
                ImGearProcessing.Rotate(copy, ImGearRotationValues.VALUE_270);
                double rotatedAngle = this.MeasureSkew(copy);

                if (rotatedAngle >= -65.0 && rotatedAngle <= 65.0)
                {
                    angle = rotatedAngle;
                }
            }

            return angle;
        }

        private double MeasureSkew(ImGearRasterPage page)
        {
            return Imaging.SkewDetector.DetectSkewAngle(((ImGearPage)page).DIB, true);
        }

        public ImGearOCROrientationMode E(ImGearRasterPage page)
        {
            // NO is returned when the result's T is 0.
            ImGearOCROrientationMode orientation = ImGearOCROrientationMode.NO;
            // Working on a clone leaves the caller's page unrotated.
            ImGearRasterPage copy = (ImGearRasterPage)((ImGearPage)page).Clone();
            double d = this.C(copy);
            this.F(copy, d);
            RecognitionResult result = Engine.H(copy, true);

            if (result.T != 0)
                orientation = OcrOrientationHelper.A(result.T);

            return orientation;
        }

        /// <summary>
        /// Rotates in place by angle with clipping and bilinear interpolation, filling uncovered
        /// areas with the pixel from CreateFillPixel.
        /// </summary>
        public void F(ImGearRasterPage page, double angle)
        {
            ImGearProcessing.Rotate(page, angle, ImGearRotationModes.CLIP, this.CreateFillPixel(page), ImGearInterpolations.BILINEAR);
        }

        /// <summary>
        /// The pixel at (0, 0) is copied only to get a pixel with the page's channel layout; every
        /// channel is then set to -1.
        /// </summary>
        private ImGearPixel CreateFillPixel(ImGearRasterPage page)
        {
            ImGearPixel pixel = ((ImGearPage)page).DIB.GetPixelCopy(0, 0);
            int index = 0;

            while (index < pixel.ChannelCount)
            {
                pixel[index] = -1;
                ++index;
            }

            return pixel;
        }

        private ImGearRasterPage PrepareCopy(ImGearRasterPage page)
        {
            ImGearRasterPage copy = (ImGearRasterPage)((ImGearPage)page).Clone();
            CleanupProcessor.R(copy);
            return copy;
        }
    }

    class RecognitionOptions
    {
        public ImGearOCRZone Zone
        {
            get { return this.zone; }
            set { this.zone = value; }
        }
        private ImGearOCRZone zone;

        /// <summary>
        /// Settable only within the assembly.
        /// </summary>
        public bool AutoOrient
        {
            get { return this.autoOrient; }
            internal set { this.autoOrient = value; }
        }
        private bool autoOrient;

        public bool UseIcr
        {
            get { return this.useIcr; }
            set { this.useIcr = value; }
        }
        private bool useIcr;

        public RecognitionOptions()
        {
        }
    }
}
