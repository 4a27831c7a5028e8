using System;
using System.IO;

using ImageGear.Core;
using ImageGear.Formats;
using ImageGear.Formats.PDF;

namespace SavePDFtoImageGUI
{
    public partial class MainForm
    {
        #region SaveToJpeg

        // Low and high resolution of the Settings dialog ("72 X 72 DPI", "300 X 300 DPI").
        private const int lowResolution  = 72;
        private const int highResolution = 300;
        // The longer side of a page saved as a thumbnail, in pixels.
        private const int thumbnailSize  = 128;

        /// <summary>
        /// Rasterizes the current PDF page with the Settings dialog's choices (original size at 72
        /// or 300 DPI, or a thumbnail) and saves it as a JPEG image with the chosen luminance and
        /// chrominance factors.
        /// </summary>
        private void SavePdfPageAsJpegImage(string fileName)
        {
            ImGearPDFPage pdfPage = (ImGearPDFPage)igDocument.Pages[currentPageIndex];

            int resolution = isHighResolution ? highResolution : lowResolution;
            if (isThumbnail)
            {
                // The media box is measured in points (72 per inch).
                ImGearRectangle mediaRect = pdfPage.MediaRect;
                resolution = Math.Max(1, lowResolution * thumbnailSize / Math.Max(1, Math.Max(mediaRect.Width, mediaRect.Height)));
            }
            ImGearRasterPage rasterPage = pdfPage.Rasterize(rasterizationBitDepth, resolution, resolution);

            // The quantization factors go to the JPEG filter's Luminance and Chrominance parameters.
            foreach (ImGearControlParameter parameter in ImGearFileFormats.Filters.Get(ImGearFormats.JPG).Parameters)
            {
                if (parameter.Name == "Luminance")
                    parameter.Value = (int)luminance;
                else if (parameter.Name == "Chrominance")
                    parameter.Value = (int)chrominance;
            }

            using (Stream streamOut = new FileStream(fileName, FileMode.Create, FileAccess.Write))
            {
                ImGearFileFormats.SavePage(rasterPage, streamOut, 0, ImGearSavingModes.OVERWRITE, ImGearSavingFormats.JPG);
            }
        }

        #endregion
    }
}
