using System.Diagnostics.CodeAnalysis;

using ImageGear.Core;
using ImageGear.Formats;

using App.Pdf;

namespace ImageGear.Formats.PDF
{
    /// <summary>
    /// This class represents PDF save options.
    /// </summary>
    public class ImGearPDFSaveOptions : ImGearSaveOptions
    {
        /// <summary>
        /// Stays null until set, so PDF saving must cope with options that carry no color
        /// conversion settings.
        /// </summary>
        private PdfPreflightConversionOptions settings;

        /// <summary>
        /// Creates a new instance of the <see cref="ImGearPDFSaveOptions"/> class.
        /// </summary>
        public ImGearPDFSaveOptions() : base()
        { }

        /// <summary>
        /// Gets and sets the PDF-specific settings used when saving files in PDF format.
        /// </summary>
        [ExcludeFromCodeCoverage]
        internal PdfPreflightConversionOptions Settings
        {
            get { return settings; }
            set { settings = value; }
        }
    }
}
