/*
 * Lays OCR output onto a PDF page, converting pixel coordinates to points. Calls must come in
 * order: set the properties, then call U, then W and V as needed, then X. U builds the font
 * provider, computes the pixel-to-point scales and the page size, creates or adopts the page,
 * opens its content and, for PDF/A, builds the structure dictionaries. W stretches the raster
 * image over the whole page, and V places each text string from its pixel bounds. X commits the
 * content, disposes a page created here, and saves the fonts that were collected. Y and Z reach
 * the provider created in U, so they work only after U.
 */
using ImageGear.Core;
using ImageGear.Formats;
using ImageGear.Formats.PDF;
using ImageGear.OCR;
using System;
using System.Collections.Generic;

namespace A
{
    internal class OcrPdfPageWriter : IOcrPdfPageWriter
    {
        /// <summary>
        /// Position values passed to AddElement. The first appends after the existing elements; the
        /// second, chosen when insertFirst is set, puts the element before them.
        /// </summary>
        private const Int32 AfterLastElement = Int32.MaxValue - 1;
        private const Int32 BeforeFirstElement = -1;

        private ImGearPDFPage page;
        private ImGearPDEContent content;
        /// <summary>
        /// Each font used by V is collected here once, and only when FontCreateFlags is not the
        /// default. X saves them into the document and then clears the list.
        /// </summary>
        private List<ImGearPDEFont> usedFonts = new List<ImGearPDEFont>();
        private ImGearPDFDocument document;
        /// <summary>
        /// Root, parent and leaf structure dictionaries, built in U only when OptimizeForPDFA is
        /// set; W uses the root and the leaf.
        /// </summary>
        private ImGearPDFBasDict pdfaDictionary;
        private ImGearPDFBasDict pdfaSubDictionary;
        private ImGearPDFBasDict pdfaLeafDictionary;
        private OcrPdfFontProvider fontProvider;
        /// <summary>
        /// Points per pixel, 72 divided by the resolution, and rescaled in U when an existing page
        /// is given.
        /// </summary>
        private double scaleX;
        private double scaleY;
        private int pageWidthPoints;
        private int pageHeightPoints;
        /// <summary>
        /// True when the constructor received no page, so U creates one and X disposes it.
        /// </summary>
        private bool ownsPage;
        private bool unicodeText;
        private int pageHeight;
        private int pageWidth;
        private int resolutionY;
        private int resolutionX;
        private bool optimizeForPdfa;
        private ImGearPDEFontCreateFlags fontCreateFlags;
        /// <summary>
        /// The getters are private, so callers can only set these values, and they must do so
        /// before U, which reads them along with V and X.
        /// </summary>
        public bool UnicodeText { private get { return unicodeText; } set { unicodeText = value; } }
        public int PageHeight { private get { return pageHeight; } set { pageHeight = value; } }
        public int PageWidth { private get { return pageWidth; } set { pageWidth = value; } }
        public int ResolutionY { private get { return resolutionY; } set { resolutionY = value; } }
        public int ResolutionX { private get { return resolutionX; } set { resolutionX = value; } }
        public bool OptimizeForPDFA { private get { return optimizeForPdfa; } set { optimizeForPdfa = value; } }
        public ImGearPDEFontCreateFlags FontCreateFlags { private get { return fontCreateFlags; } set { fontCreateFlags = value; } }

        /// <summary>
        /// A document is required, and a given page must belong to that same document.
        /// </summary>
        public OcrPdfPageWriter(ImGearPDFDocument document, ImGearPDFPage page)
        {
            if (document == null) throw new ArgumentNullException(BVD.B(21648), BVD.B(21677));
            this.document = document;
            if (page != null && page.Document != document) throw new ArgumentException(BVD.B(21778));
            this.ownsPage = (page == null);
            this.page = page;
        }

        /// <summary>
        /// The content built since U is set on the page before the content object is disposed and
        /// the page content released.
        /// </summary>
        public void X()
        {
            this.page.SetContent();
            this.content.Dispose();
            this.page.ReleaseContent();

            // A page created here is released once its content has been written
            if (ownsPage)
            {
                this.page.Dispose();
            }

            // Fonts are saved with the same create flags the factory used, and the list is cleared
            // so a second X cannot save them again.
            foreach (var font in this.usedFonts)
            {
                OcrPdfHelper.SaveFont(font, this.document, this.FontCreateFlags);
            }
            this.usedFonts.Clear();
        }

        public void U()
        {
            // The provider takes the current FontCreateFlags and UnicodeText, so both must be set
            // before this call.
            this.fontProvider = new OcrPdfFontProvider(new OcrPdfFontFactory(FontCreateFlags, UnicodeText));
            // Resolution is needed to convert pixels to points
            this.scaleX = (((Double)72) / ResolutionX);
            // For example, at 300 dpi each scale is 0.24 points per pixel.
            this.scaleY = (((Double)72) / ResolutionY);

            // Page size in points, calculated from the OCR image size
            this.pageWidthPoints = (Int32)(PageWidth * scaleX + 0.5);
            // With rounding, 2550 x 3300 pixels at 300 dpi gives 612 x 792 points.
            this.pageHeightPoints = (Int32)(PageHeight * scaleY + 0.5);

            // Without a given page a new one is created at the end of the document
            if (this.page == null)
            {
                this.page = this.document.CreateNewPage(this.document.Pages.Count - 1, new ImGearPDFFixedRect(0, ImGearPDF.IntToFixed(this.pageHeightPoints), ImGearPDF.IntToFixed(this.pageWidthPoints), 0));
            }
            else
            {
                // Scale to the media box of the given page
                Int32 numToUse = (page.MediaRect.Right - page.MediaRect.Left) + 1;
                // Media box sides are counted inclusively: Left 0 and Right 611 give 612 points.
                Int32 denomToUseaPageHeight = (page.MediaRect.Top - page.MediaRect.Bottom) + 1;

                // On a page rotated by 90 or 270 degrees, the image's width runs along the page's
                // height, so the two extents swap.
                if (this.page.Rotation == ImGearRotationValues.VALUE_90 || this.page.Rotation == ImGearRotationValues.VALUE_270)
                {
                    Int32 helper = numToUse;
                    numToUse = denomToUseaPageHeight;
                    denomToUseaPageHeight = helper;
                }
                // The scale is multiplied by the ratio of the page size to the image-derived size.
                // If the image gives 612 points but the page is 1224 wide, scaleX goes from 0.24
                // to 0.48.
                this.scaleX *= ((Double)numToUse / (Double)pageWidthPoints);
                this.scaleY *= ((Double)denomToUseaPageHeight / (Double)pageHeightPoints);

                this.pageWidthPoints = numToUse;
                // From here on, the page's own size drives image placement in W and the vertical
                // flip in V.
                this.pageHeightPoints = denomToUseaPageHeight;
            }
            // This content object receives every element from W and V until X releases it.
            this.content = this.page.GetContent();
            // Prepare the dictionaries needed for PDF/A
            if (OptimizeForPDFA)
            {
                pdfaDictionary = OcrPdfHelper.StructRootDict(document);
                pdfaSubDictionary = OcrPdfHelper.AddRootStructParent(document, pdfaDictionary);
                // A chain of three dictionaries is built: the root, a parent added under it, and
                // an element under that parent.
                pdfaLeafDictionary = OcrPdfHelper.MakeStructElem(document, pdfaSubDictionary);
            }
        }

        public void W(ImGearRasterPage image, ImGearCompressions compression, Boolean insertFirst)
        {
            // The image is stretched to cover the whole page, from the origin to the page size in
            // points. If no image is created, nothing is added.
            using (ImGearPDEImage pdeImage = OcrPdfHelper.CreatePDEImage(document, image, compression, 0, 0, pageWidthPoints, pageHeightPoints))
            {
                if (pdeImage != null)
                {
                    Int32 position = AfterLastElement;
                    if (insertFirst)
                    {
                        position = BeforeFirstElement;
                    }
                    // In PDF/A mode the image is wrapped in its own content and attached through
                    // the structure dictionaries at the chosen position; otherwise it goes
                    // straight into the page content.
                    if (OptimizeForPDFA)
                    {
                        using (ImGearPDEContent imageContent = ImGearPDEContent.CreateEmptyContent())
                        {
                            imageContent.AddElement(-1, pdeImage);
                            OcrPdfHelper.AddKidToRoot(this.document, this.page, this.content, this.pdfaDictionary, this.pdfaLeafDictionary, imageContent, position);
                        }
                    }
                    else
                    {
                        this.content.AddElement(position, pdeImage);
                    }
                }
            }
        }

        public void V(String text, ImGearRectangle bounds, ImGearOCRFontFlags fontFlags, Boolean visibleText)
        {
            // The font size is the pixel height times 100 over the vertical resolution, rounded:
            // 30 pixels at 300 dpi gives 10.
            Int32 fontSize = (Int32)((bounds.Height * 100.0 / ResolutionY) + 0.5);
            Double left = bounds.Left * scaleX;
            // PDF measures y from the bottom, while pixel bounds measure from the top. With a page
            // height of 792, Top 100, Height 30 and scaleY 0.24, the result is 792 - 130 * 0.24 =
            // 760.8.
            Double bottom = ((pageHeightPoints - (bounds.Height + bounds.Top) * scaleY));
            Double width = bounds.Width * scaleX;
            ImGearPDEFont font = fontProvider.E(fontFlags);

            // This label only names the font kind in the warning below.
            String fontKind = OcrFontFlagsExtensions.C(fontFlags) ? BVD.B(20028) : BVD.B(21480);

            // Only in Unicode mode are characters the font cannot show reported as a warning; the
            // text is still written afterwards.
            if (UnicodeText && !font.IsTextRepresentable(text))
            {
                System.Collections.ObjectModel.ReadOnlyCollection<char> unrepresentableChars = font.FindUnrepresentableCharacters(text);
                String characterString = System.String.Empty;
                foreach (char character in unrepresentableChars)
                {
                    // The separator goes only between characters, never before the first.
                    if (characterString != System.String.Empty)
                    {
                        characterString += BVD.B(21491);
                    }
                    characterString += character.ToString();
                }
                ImGearWarning.D(ImGearErrorCodes.NO_REPRESENTATION_FOUND, String.Format(BVD.B(21494), fontKind, font.GetAttributes().Name.String, characterString));
            }
            using (ImGearPDEText pdeText = OcrPdfHelper.GetMyText(text, font, fontSize, UnicodeText, left, bottom, width, !visibleText))
            {
                // Text is always appended after the existing elements.
                this.content.AddElement(AfterLastElement, pdeText);
                if (this.FontCreateFlags != default(ImGearPDEFontCreateFlags) && !this.usedFonts.Contains(font))
                {
                    this.usedFonts.Add(font);
                }
            }
        }
        /// <summary>
        /// Both overrides change which fonts the provider returns and need the provider created in
        /// U.
        /// </summary>
        public void Y(ImGearPDEFont font) { this.fontProvider.ProportionalFontOverride = font; }
        public void Z(ImGearPDEFont font) { this.fontProvider.MonospaceFontOverride = font; }
    }
}
