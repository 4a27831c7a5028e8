using System;

namespace App.Pdf
{
    using ImageGear.Core;
    using ImageGear.Formats;
    using ImageGear.Formats.PDF;

    /// <summary>
    /// What the PDF filter and the SVG export call on the native document besides PdfDocument.cs: a page made
    /// from an image, the JPEG sampling factors of the JPEG filter parameters.
    /// </summary>
    internal partial class PdfDocument
    {
        /// <summary>Largest page side the engine takes, in points (200 inches).</summary>
        private const int MaxPageSide = 14400;

        /// <summary>
        /// Inserts a page at <paramref name="destPageNum"/> that shows <paramref name="image"/> over its whole
        /// area, compressed with <paramref name="compression"/> and written with <paramref name="encoding"/>.
        /// With <paramref name="useSize"/> and a positive width and height the page has that size in points;
        /// else the image's resolution decides it (pixels when it has none), the longer side capped at 14400.
        /// </summary>
        internal void InsertImagePage(int destPageNum, ImGearPage image, ImGearCompressions compression, ImGearPDFTextEncoding encoding,
            bool useSize, int width, int height, ImGearColorSpaceIDs colorSpace)
        {
            int pageWidth;
            int pageHeight;
            if (useSize && width > 0 && height > 0)
            {
                pageWidth = width;
                pageHeight = height;
            }
            else
            {
                IImGearResolution resolution = image.DIB.ImageResolution;
                double dpiX = resolution.XDenominator > 0 ? (double)resolution.XNumerator / resolution.XDenominator : 0;
                double dpiY = resolution.YDenominator > 0 ? (double)resolution.YNumerator / resolution.YDenominator : 0;
                pageWidth = dpiX <= 0 ? image.DIB.Width : (int)(image.DIB.Width * ImGearPDF.PointsPerInch / dpiX);
                pageHeight = dpiY <= 0 ? image.DIB.Height : (int)(image.DIB.Height * ImGearPDF.PointsPerInch / dpiY);
                if (Math.Max(pageWidth, pageHeight) > MaxPageSide)
                {
                    double scale = (double)MaxPageSide / Math.Max(pageWidth, pageHeight);
                    pageWidth = (int)(scale * pageWidth);
                    pageHeight = (int)(scale * pageHeight);
                }
            }

            byte[] data;
            byte[] mask;
            ImGearPDFPage.SplitImageData(image, 1.0, out data, out mask);
            using (AnnotationFlags page = CreatePage(destPageNum, new ImGearRectangle(pageWidth, pageHeight)))
            using (ImGearPDEContent content = page.GetContent())
            using (ImGearPDEColorSpace space = ImGearPDFPage.CreateColorSpace(image))
            using (ImGearPDEFilterArray filters = new ImGearPDEFilterArray())
            {
                if (encoding != ImGearPDFTextEncoding.NONE)
                {
                    ImGearPDEFilterSpec encodingSpec = new ImGearPDEFilterSpec();
                    SetTextFilter(ref encodingSpec, encoding);
                    filters.AddSpec(encodingSpec);
                }
                ImGearPDFBasDict parameters = null;
                if (compression != ImGearCompressions.RAW)
                {
                    ImGearPDEFilterSpec compressionSpec = new ImGearPDEFilterSpec();
                    parameters = SetImageFilter(ref compressionSpec, compression, image.DIB, space.ColorComponents);
                    filters.AddSpec(compressionSpec);
                }
                // The unit square of the image is stretched over the whole page.
                ImGearPDFFixedMatrix matrix = new ImGearPDFFixedMatrix
                {
                    A = ImGearPDF.IntToFixed(pageWidth),
                    D = ImGearPDF.IntToFixed(pageHeight)
                };
                using (ImGearPDEImage pdeImage = new ImGearPDEImage(ImGearPDFPage.CreateImageAttrs(image), matrix,
                    ImGearPDEImageDataFlags.DECODED, space, null, filters, null, data))
                {
                    content.AddElement(int.MaxValue - 1, pdeImage);
                    page.IsDirty();
                }
                if (parameters != null)
                    parameters.Dispose();
                page.Commit();
            }
        }

        /// <summary>
        /// Fills the horizontal and vertical JPEG sampling factors of the three components, as the JPEG options'
        /// decimation gives them, and reports how many there are. Called with null arrays, it only reports the
        /// counts, so the arrays can be made to size.
        /// Decimation modes not listed leave the arrays unfilled.
        /// </summary>
        private void GetJpegTables(ImGearPDFBasArray hSamples, ref uint hCount, ImGearPDFBasArray vSamples, ref uint vCount)
        {
            hCount = 3;
            vCount = 3;
            if (hSamples == null || vSamples == null)
                return;

            int[] horizontal;
            int[] vertical;
            switch (ImGearCommonFormats.GetJpegOptions().DecimationType)
            {
                case ImageGear.Formats.JPG.ImGearDecimationTypes.Decim_1x1_1x1_1x1: horizontal = new int[] { 1, 1, 1 }; vertical = new int[] { 1, 1, 1 }; break;
                case ImageGear.Formats.JPG.ImGearDecimationTypes.Decim_2x1_1x1_1x1: horizontal = new int[] { 2, 1, 1 }; vertical = new int[] { 1, 1, 1 }; break;
                case ImageGear.Formats.JPG.ImGearDecimationTypes.Decim_1x2_1x1_1x1: horizontal = new int[] { 1, 1, 1 }; vertical = new int[] { 2, 1, 1 }; break;
                case ImageGear.Formats.JPG.ImGearDecimationTypes.Decim_2x2_1x1_1x1: horizontal = new int[] { 2, 1, 1 }; vertical = new int[] { 2, 1, 1 }; break;
                case ImageGear.Formats.JPG.ImGearDecimationTypes.Decim_2x2_2x1_2x1: horizontal = new int[] { 2, 2, 2 }; vertical = new int[] { 2, 1, 1 }; break;
                case ImageGear.Formats.JPG.ImGearDecimationTypes.Decim_4x2_1x1_1x1: horizontal = new int[] { 4, 1, 1 }; vertical = new int[] { 2, 1, 1 }; break;
                case ImageGear.Formats.JPG.ImGearDecimationTypes.Decim_2x4_1x1_1x1: horizontal = new int[] { 2, 1, 1 }; vertical = new int[] { 4, 1, 1 }; break;
                case ImageGear.Formats.JPG.ImGearDecimationTypes.Decim_4x1_1x1_1x1: horizontal = new int[] { 4, 1, 1 }; vertical = new int[] { 1, 1, 1 }; break;
                case ImageGear.Formats.JPG.ImGearDecimationTypes.Decim_1x4_1x1_1x1: horizontal = new int[] { 1, 1, 1 }; vertical = new int[] { 4, 1, 1 }; break;
                case ImageGear.Formats.JPG.ImGearDecimationTypes.Decim_4x1_2x1_2x1: horizontal = new int[] { 4, 2, 2 }; vertical = new int[] { 1, 1, 1 }; break;
                case ImageGear.Formats.JPG.ImGearDecimationTypes.Decim_1x4_1x2_1x2: horizontal = new int[] { 1, 1, 1 }; vertical = new int[] { 4, 2, 2 }; break;
                case ImageGear.Formats.JPG.ImGearDecimationTypes.Decim_4x4_2x2_2x2: horizontal = new int[] { 4, 2, 2 }; vertical = new int[] { 4, 2, 2 }; break;
                default: return; // other modes leave the arrays unfilled
            }
            for (int i = 0; i < 3; i++)
            {
                hSamples.PutInt(i, false, horizontal[i]);
                vSamples.PutInt(i, false, vertical[i]);
            }
        }
    }
}
