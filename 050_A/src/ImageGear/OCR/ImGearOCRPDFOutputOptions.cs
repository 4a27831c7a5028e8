namespace ImageGear.OCR
{
    using System;

#region Using Directives

using A;
using ImageGear.Core;
using ImageGear.Formats;
using ImageGear.Formats.PDF;
using ImageGear.Processing;
using ImageGear.Processing.ImageClean;

#endregion

    /// <summary>
    /// ImGearOCRPDFOutputOptions class represents options for exporting to PDF output options in OCR namespace.
    /// </summary>
    public sealed class ImGearOCRPDFOutputOptions
    {
        /// <summary>
        /// Font fields start null and nothing in this class assigns them, so an unset font reaches
        /// the PDF export as null.
        /// </summary>
        ImGearPDEFont mCourier;
        ImGearPDEFont mSans;
        ImGearPDEFont mSerif;
        /// <summary>
        /// Field starts false, which matches the documented default of ForceProportional.
        /// </summary>
        Boolean mForceProportional;
        /// <summary>
        /// Starts at the default value of the enum, because the constructor sets nothing.
        /// </summary>
        ImGearCompressions mImageCompression;
        bool mOptimizeForPdfa;
        /// <summary>
        /// All four flags start false; VisibleText being false matches its documented default.
        /// </summary>
        bool mUseUnicodeText;
        bool mVisibleImage;
        bool mVisibleText;

        /// <summary>
        /// Initializes a new instance of the <see cref="ImGearOCRPDFOutputOptions"/> class.
        /// </summary>
        public ImGearOCRPDFOutputOptions()
        {
        }

        /// <summary>
        /// Specifies what PdfFont will be used for Courier font.
        /// </summary>
        public ImGearPDEFont FontCourier
        {
            get            { return (mCourier); }
            set            { mCourier = value; }
        }

        /// <summary>
        /// Specifies what PdfFont will be used for Sans Serif font.
        /// </summary>
        public ImGearPDEFont FontSans
        {
            get            { return (mSans); }
            set            { mSans = value; }
        }

        /// <summary>
        /// Specifies what PdfFont will be used for Serif font.
        /// </summary>
        public ImGearPDEFont FontSerif
        {
            get            { return (mSerif); }
            set            { mSerif = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the exported text should be forced to Proportional
        /// instead of using the text found in the image.
        /// Default is <c>false</c>
        /// </summary>
        public Boolean ForceProportional
        {
            get            { return (mForceProportional); }
            set            { mForceProportional = value; }
        }

        /// <summary>
        /// Gets or sets the ImageCompression for the exported PDF document.
        /// </summary>
        public ImGearCompressions ImageCompression
        {
            get            { return (mImageCompression); }
            set            { mImageCompression = value; }
        }

        /// <summary>
        /// For specialized applications.
        /// </summary>
        public bool OptimizeForPdfa
        {
            get            { return (mOptimizeForPdfa); }
            set            { mOptimizeForPdfa = value; }
        }

        /// <summary>
        /// For specialized applications.
        /// </summary>
        public bool UseUnicodeText
        {
            get            { return (mUseUnicodeText); }
            set            { mUseUnicodeText = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the image should be made visible.
        /// </summary>
        public bool VisibleImage
        {
            get            { return (mVisibleImage); }
            set            { mVisibleImage = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the text should be made visible.
        /// Default is <c>false</c>
        /// </summary>
        public bool VisibleText
        {
            get            { return (mVisibleText); }
            set            { mVisibleText = value; }
        }
    }
}
