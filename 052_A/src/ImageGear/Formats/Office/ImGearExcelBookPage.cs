/*
 * Represents one worksheet of an Excel book as a vector page backed by a multi-page PDF rendered
 * from that sheet. The constructor gets the PDF either from the caller or from InitializeSheetPdf,
 * which has the book's native layer write a temp PDF through LNC calls and then loads it. It then
 * sizes the page DIB as the PDF pages stacked top to bottom, with the shared margins and page
 * breaks overlapped at each seam, and reads the hidden flag. Rasterizing and drawing
 * (ApplyOptions) walk the PDF pages in order and trim those overlaps so the pieces join into one
 * continuous sheet. Loading, cloning, saving, rasterizing and disposing of the sheet PDF all go
 * through m_pManager.J. m_Index also marks whether the page is still live: once it is -1,
 * Dispose_Check rejects further use.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using System.IO;
using A;
using ImageGear.Core;
using ImageGear.Processing;
using ImageGear.Formats.PDF;
namespace ImageGear.Formats.Office
{
    /// <summary>
    /// Implements IMarshal only through the explicit PdfBook property, which hands out a fresh copy
    /// of the sheet PDF.
    /// </summary>
    public class ImGearExcelBookPage : ImGearVectorPage, IMarshal
    {

        #region Private Parameters
        internal const bool DefaultIsHidden = false;

        /// <summary>
        /// Margins and page breaks in page DIB pixels. TopMargin + HorizPageBreak is trimmed from
        /// the top of every PDF page after the first, and BottomMargin + VertPageBreak from the
        /// bottom of every page before the last.
        /// </summary>
        private readonly int LeftMargin;
        private readonly int TopMargin;
        private readonly int RightMargin;
        private readonly int BottomMargin;
        private readonly int HorizPageBreak;
        private readonly int VertPageBreak;

        /// <summary>
        /// Shared with clones and with the sheet documents Repaginate creates. The constructor
        /// passes this page to its H method, and ReleaseSheet passes it to I.
        /// </summary>
        private readonly WNC m_pManager;
        /// <summary>
        /// One PDF page per printed page of the sheet; when built by InitializeSheetPdf, each page
        /// DIB is resized to 96 dpi.
        /// </summary>
        private ImGearPDFDocument m_SheetPdf;
        /// <summary>
        /// Null for clones. In that case InitializeSheetPdf returns null, Repaginate skips its
        /// native settings, and IsHidden stays false.
        /// </summary>
        private ImGearExcelBookDocument m_Book;
        /// <summary>
        /// Sheet index passed to the LNC calls; -1 marks a page that XB has released.
        /// </summary>
        private int m_Index = -1;
        private bool m_bHidden;
        #endregion;

        #region Constructors

        /// <summary>
        /// Builds the sheet PDF when none is supplied, then sizes the page DIB.
        /// InitializeProperties runs last because it needs m_Book and m_Index to be set.
        /// </summary>
        internal ImGearExcelBookPage(WNC pManager, ImGearExcelBookDocument doc,
            ImGearPDFDocument SheetPdf,
            int index,
            int leftMargin, int topMargin, int rightMargin, int bottomMargin,
            int horizPageBreak, int vertPageBreak)
        {
            m_Book = doc;
            m_SheetPdf = SheetPdf;
            m_Index = index;
            this.IsHidden = false;
            LeftMargin = leftMargin;
            TopMargin = topMargin;
            RightMargin = rightMargin;
            BottomMargin = bottomMargin;
            HorizPageBreak = horizPageBreak;
            VertPageBreak = vertPageBreak;

            m_pManager = pManager;

            // Clone supplies its own PDF here, so only pages created from a book go to the native
            // layer.
            if (this.m_SheetPdf == null)
                m_SheetPdf = InitializeSheetPdf();

            // With no PDF pages, no page DIB is created here.
            if (this.m_SheetPdf.Pages.Count > 0)
            {
                // The page DIB stacks all PDF pages and subtracts the four margins once per seam.
                // For example, 3 pages of height 1000 with margins and breaks summing to 30 give
                // 3000 - 30*2 = 2940 rows, with the width taken from page 0.
                ImGearPDFPage pdfPage = this.m_SheetPdf.Pages[0] as ImGearPDFPage;

                // create raster image
                int height = pdfPage.DIB.Height * this.m_SheetPdf.Pages.Count - (TopMargin + BottomMargin + HorizPageBreak + VertPageBreak) * (this.m_SheetPdf.Pages.Count - 1);
                base.m_dib = ImGearDIB.Create(pdfPage.DIB.Width, height, pdfPage.DIB.ColorSpace, pdfPage.DIB.ChannelDepths, false);
                // 96 dpi matches the resolution InitializeSheetPdf gives each PDF page DIB;
                // Rasterize scales relative to this value.
                base.DIB.ImageResolution = new ImGearResolution(96, 1, 96, 1, ImGearResolutionUnits.INCHES);
            }

            // ReleaseSheet later calls m_pManager.I with this same page.
            pManager.H(this);

            this.InitializeProperties();
        }

        /// <summary>
        /// Releases the sheet through ReleaseSheet when the page is collected without an explicit
        /// release.
        /// </summary>
        ~ImGearExcelBookPage()
        {
            this.ReleaseSheet();
        }

        #endregion;

        public bool IsHidden
        {
            get { return m_bHidden; }
            internal set
            {
                m_bHidden = value;
            }
        }

        #region IMarshal Members

        /// <summary>
        /// Each read saves the sheet PDF to a new temp file and loads it back, so the caller gets
        /// an independent document. The temp file is deleted in the finally block even if saving or
        /// loading throws. Null is returned if the loaded document is not a PDF document.
        /// </summary>
        ImGearPDFDocument IMarshal.PdfBook
        {
            get
            {
                String tempFilePath = Path.GetTempFileName();

                ImGearPDFDocument doc = null;

                try
                {
                    // Saving the sheet PDF is wrapped in the worker queue (J), as are the other sheet PDF
                    // accesses in this class.
                    m_pManager.J(delegate()
                    {
                        // GetTempFileName has already created the empty file, so the stream opens
                        // it rather than creating a new one.
                        using (FileStream stream = new FileStream(tempFilePath, FileMode.OpenOrCreate, FileAccess.Write))
                        {
                            m_SheetPdf.Save(stream, ImGearSavingFormats.PDF, 0, 0, -1, ImGearSavingModes.OVERWRITE);
                        }
                    });

                    using (FileStream stream = new FileStream(tempFilePath, FileMode.Open, FileAccess.Read))
                    {
                        doc = ImGearFileFormats.LoadDocument(stream) as ImGearPDFDocument;
                    }
                }
                finally
                {
                    if (File.Exists(tempFilePath))
                    {
                        File.Delete(tempFilePath);
                    }
                }

                return doc;
            }
        }

        #endregion

        #region Events

        /// <summary>
        /// Reports the value of the first PDF page, or NOT_SUPPORTED when the sheet PDF has no
        /// pages.
        /// </summary>
        internal override EEB LC
        {
            get
            {
                Dispose_Check();

                if (this.m_SheetPdf.Pages.Count > 0)
                    return ((this.m_SheetPdf.Pages[0] as ImGearPDFPage).LC);

                return EEB.NOT_SUPPORTED;
            }
        }

        internal override ImGearVectorPage ParentPage()
        {
            return null;
        }

        /// <summary>
        /// Exposes the live sheet PDF itself, not the copy that IMarshal.PdfBook returns.
        /// </summary>
        internal ImGearPDFDocument SheetPdfDocument
        {
            get { return m_SheetPdf; }
        }

        public void ReleaseRenderCache()
        {

        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Clones the PDF through m_pManager.J and wraps it in a page with no book and index -1.
        /// CopyProperties then gives the clone this page's index so it passes Dispose_Check. With
        /// no book, the clone never calls the native layer again.
        /// </summary>
        public override ImGearPage Clone()
        {
            Dispose_Check();

            ImGearPDFDocument clonedPdfDoc = null;
            m_pManager.J(
            delegate()
            {
                clonedPdfDoc = this.m_SheetPdf.Clone() as ImGearPDFDocument;

                for (int i = 0; i < clonedPdfDoc.Pages.Count; i++)
                {
                    bool bTemp = clonedPdfDoc.Pages.Contains(clonedPdfDoc.Pages[i]);
                }
            });

            ImGearExcelBookPage clonedPage = new ImGearExcelBookPage(m_pManager, null, clonedPdfDoc, -1,
            this.LeftMargin, this.TopMargin, this.RightMargin, this.BottomMargin,
            this.HorizPageBreak, this.VertPageBreak);

            CopyProperties(clonedPage);

            return clonedPage;
        }


        //Default Repagination, page order: Down, then over
        public ImGearExcelSheetDocument Repaginate(double pageWidth, double pageHeight)
        {
            return Repaginate(pageWidth, pageHeight, ImGearExcelPageOrder.DownThenOver, false);
        }

        // Repagination, can specify PageOrder
        public ImGearExcelSheetDocument Repaginate(double pageWidth, double pageHeight, ImGearExcelPageOrder pageOrder)
        {
            return Repaginate(pageWidth, pageHeight, pageOrder, false);
        }

        // For backward compatibility
        public ImGearExcelSheetDocument Repaginate(double pageWidth, double pageHeight, bool usePrintArea)
        {
            return Repaginate(pageWidth, pageHeight, ImGearExcelPageOrder.DownThenOver, usePrintArea);
        }

        // Repagination with PageOrder and usePrintArea args
        public ImGearExcelSheetDocument Repaginate(double pageWidth, double pageHeight, ImGearExcelPageOrder pageOrder, bool usePrintArea)
        {
            // Sends width, height, page order and print-area to the book's native layer before
            // InitializeSheetPdf renders a new PDF, so the new PDF reflects them. This page's own
            // m_SheetPdf and DIB are untouched; the result is a separate ImGearExcelSheetDocument.
            Dispose_Check();

            // Zero is accepted; only negative sizes are rejected, before anything is sent to the
            // book.
            if ((pageWidth < 0) || (pageHeight < 0))
                ImGearException.ThrowError(ImGearErrorCodes.InvalidParameter, Res.GetString("IFS_Invalid_Arg"));

            if (m_Book != null)
            {
                // Each LNC call returns 0 on success. Any other code throws InvalidParameter, and
                // settings already sent by earlier calls are not undone here.
                if (LNC.J(m_Book.VB.C, m_Index) != 0)
                    ImGearException.ThrowError(ImGearErrorCodes.InvalidParameter, Res.GetString("IFS_Sheet_Shall_Not_Have_Index"));
                if (LNC.C(m_Book.VB.C, pageWidth) != 0)
                    ImGearException.ThrowError(ImGearErrorCodes.InvalidParameter, Res.GetString("IFS_Invalid_Page_Width"));
                if (LNC.D(m_Book.VB.C, pageHeight) != 0)
                    ImGearException.ThrowError(ImGearErrorCodes.InvalidParameter, Res.GetString("IFS_Invalid_Page_Height"));
                if (LNC.E(m_Book.VB.C, (int)pageOrder) != 0)
                    ImGearException.ThrowError(ImGearErrorCodes.InvalidParameter, Res.GetString("IFS_Invalid_PageOrder"));
                if (LNC.F(m_Book.VB.C, usePrintArea) != 0)
                    ImGearException.ThrowError(ImGearErrorCodes.InvalidParameter, Res.GetString("IFS_Set_UsePrintArea_Failed"));
            }

            // Returns null when m_Book is null, so a cloned page passes a null PDF to the new
            // sheet document.
            ImGearPDFDocument SheetPdf = InitializeSheetPdf();
            return new ImGearExcelSheetDocument(m_pManager, SheetPdf, m_Index,
                                                         new System.Windows.Size(pageWidth, pageHeight),
                                                         pageOrder,
                                                         usePrintArea);
        }

        //Rasterization
        public override ImGearRasterPage Rasterize()
        {
            // Defaults to 24-bit RGB at the page DIB's own resolution (96 dpi as set by the
            // constructor), giving a raster the same size as the DIB.
            Dispose_Check();

            return RasterizeInternal(24, (int)DIB.GetXResolution(), (int)DIB.GetYResolution());
        }

        public override ImGearRasterPage Rasterize(int bitDepth, int resolutionX, int resolutionY)
        {
            Dispose_Check();

            return RasterizeInternal(bitDepth, resolutionX, resolutionY);
        }

        /// <summary>
        /// Resolutions are truncated, not rounded, so 149.9 becomes 149.
        /// </summary>
        public ImGearRasterPage Rasterize(double resolutionX, double resolutionY)
        {
            Dispose_Check();

            return RasterizeInternal(24, (int)resolutionX, (int)resolutionY);
        }

        #region ISFI Methods

        /// <summary>
        /// Treats resolutionX and resolutionY as scale factors of the DIB resolution and passes
        /// flags on as the bit depth. For example, 1.5 at 96 dpi gives (int)(144 + 0.5) = 144 dpi.
        /// The call goes through the public Rasterize, so Dispose_Check runs twice.
        /// </summary>
        internal override ImGearRasterPage RasterizeAt(int flags, double resolutionX, double resolutionY)
        {
            Dispose_Check();

            return this.Rasterize(flags, (int)((resolutionX * DIB.GetXResolution()) + 0.5), (int)((resolutionY * DIB.GetYResolution()) + 0.5));
        }

        /// <summary>
        /// SetBounds, SetResolution and SetRegion all throw NotSupported, in line with Capabilities
        /// returning Permissions.None.
        /// </summary>
        internal override void SetBounds(Palettes.IRectangleSource clipOp)
        {
            ImGearException.ThrowError(ImGearErrorCodes.NotSupported, Res.GetString("IFS_Operation_Not_Supported"));
        }

        internal override void SetResolution(Palettes.IFloatProperties smoothType)
        {
            ImGearException.ThrowError(ImGearErrorCodes.NotSupported, Res.GetString("IFS_Operation_Not_Supported"));
        }

        internal override void SetRegion(int size, int minInvalidSize, int maxInvalidSize, int lowerGrayThreshold)
        {
            ImGearException.ThrowError(ImGearErrorCodes.NotSupported, Res.GetString("IFS_Operation_Not_Supported"));
        }

        /// <summary>
        /// Draws the sheet by handing each PDF page its own slice of doc. DestinationRectangle is
        /// narrowed to that page's window, and ClipRectangle trims the overlapping margins. Both
        /// rectangles are written back at the end because doc belongs to the caller. Does nothing
        /// for a released page (m_Index &lt; 0) or a PDF with no pages.
        /// </summary>
        internal override void ApplyOptions(Palettes.IRectangleProperties doc)
        {
            if (m_SheetPdf != null && m_Index >= 0)
            {
                if (m_SheetPdf.Pages.Count > 0)
                {
                    // Copies of the caller's rectangles; they drive the window arithmetic and are
                    // restored after the loop.
                    ImGearRectangle workingArea = new ImGearRectangle(doc.DestinationRectangle);
                    ImGearRectangle pageArea = new ImGearRectangle(doc.ClipRectangle);
                    // A non-empty clip rectangle turns on pagination. Pages whose window lies
                    // outside it are skipped, and the loop ends once the window has moved past it.
                    bool paginate = (doc.ClipRectangle != null) && !doc.ClipRectangle.IsEmpty();
                    // In these four modes the sheet's vertical axis runs across the destination,
                    // so width takes the role of height below.
                    bool isRotated = doc.OrientationMode == ImGearOrientationModes.RIGHT_BOTTOM ||
                        doc.OrientationMode == ImGearOrientationModes.LEFT_BOTTOM ||
                        doc.OrientationMode == ImGearOrientationModes.LEFT_TOP ||
                        doc.OrientationMode == ImGearOrientationModes.RIGHT_TOP;
                    // Length of one PDF page along the paging axis, in destination units: the
                    // destination extent times one page's DIB height over the combined DIB height.
                    // For example, extent 2940, page 1000 and DIB 2940 give 1000.
                    double workingWidth = isRotated ? workingArea.Width : workingArea.Height;
                    workingWidth = workingWidth * m_SheetPdf.Pages[0].DIB.Height / DIB.Height;
                    ImGearDoubleRectangle wrk = isRotated ? new ImGearDoubleRectangle(workingArea.Left, workingArea.Top, workingWidth, workingArea.Height) :
                        new ImGearDoubleRectangle(workingArea.Left, workingArea.Top, workingArea.Width, workingWidth);
                    // For the bottom-first and right-first modes, the window is first shifted by
                    // -(extent - workingWidth) along the paging axis, e.g. -(2940 - 1000) = -1940.
                    if (doc.OrientationMode == ImGearOrientationModes.BOTTOM_LEFT ||
                            doc.OrientationMode == ImGearOrientationModes.BOTTOM_RIGHT)
                    {
                        wrk.Offset(0, -(workingArea.Height - workingWidth));
                    }
                    else if (doc.OrientationMode == ImGearOrientationModes.RIGHT_BOTTOM ||
                             doc.OrientationMode == ImGearOrientationModes.RIGHT_TOP)
                    {
                        wrk.Offset(-(workingArea.Width - workingWidth), 0);
                    }
                    // Destination units per page DIB pixel, used to convert the margins. For
                    // example, extent 2940 over DIB height 2940 gives 1.0, so the margins keep
                    // their pixel values.
                    double sourceScale = isRotated ? (workingArea.Width / (double)DIB.Height) : (workingArea.Height / (double)DIB.Height);
                    // Margins in destination units. topMargin comes from TopMargin +
                    // HorizPageBreak and bottomMargin from BottomMargin + VertPageBreak, matching
                    // the trimming in RasterizeInternal.
                    double topMargin = (TopMargin + HorizPageBreak) * sourceScale;
                    double bottomMargin = (BottomMargin + VertPageBreak) * sourceScale;
                    // Each iteration narrows doc.DestinationRectangle and doc.ClipRectangle to one PDF page,
                    // trims the shared margins at interior seams, saves it, then slides the window
                    // by one page minus the overlap.
                    for (int i = 0; i < m_SheetPdf.Pages.Count; ++i)
                    {
                        // The as cast yields null for a page that is not an ImGearPDFPage. Such a
                        // page is not drawn, but the window still advances.
                        ImGearPDFPage sheetPage = m_SheetPdf.Pages[i] as ImGearPDFPage;
                        // TOP_LEFT and TOP_RIGHT page along the vertical axis, so only the top and
                        // bottom edges of both rectangles change.
                        if (doc.OrientationMode == ImGearOrientationModes.TOP_LEFT ||
                            doc.OrientationMode == ImGearOrientationModes.TOP_RIGHT)
                        {
                            doc.DestinationRectangle.Top = (int)(Math.Round(wrk.Top));
                            doc.DestinationRectangle.Bottom = (int)(Math.Round(wrk.Bottom));
                            if (sheetPage != null)
                            {
                                // Under pagination, a page whose window ends at or before 0 is not
                                // drawn.
                                if (!paginate || doc.DestinationRectangle.Bottom > 0)
                                {
                                    // A single page keeps both window edges. The first of several
                                    // loses bottomMargin at its bottom, the last loses topMargin
                                    // at its top, and middle pages lose both.
                                    if (i == 0)
                                    {
                                        doc.ClipRectangle.Top = doc.DestinationRectangle.Top;
                                        if (m_SheetPdf.Pages.Count == 1)
                                            doc.ClipRectangle.Bottom = doc.DestinationRectangle.Bottom;
                                        else
                                            doc.ClipRectangle.Bottom = (int)Math.Round(wrk.Bottom - bottomMargin);

                                    }
                                    else if (i == m_SheetPdf.Pages.Count - 1)
                                    {
                                        doc.ClipRectangle.Top = (int)(Math.Round(wrk.Top + topMargin));
                                        doc.ClipRectangle.Bottom = doc.DestinationRectangle.Bottom;
                                    }
                                    else
                                    {
                                        doc.ClipRectangle.Top = (int)(Math.Round(wrk.Top + topMargin));
                                        doc.ClipRectangle.Bottom = (int)(Math.Round(wrk.Bottom - bottomMargin));
                                    }
                                    this.m_pManager.J(() => sheetPage.ApplyOptions(doc));
                                }
                            }
                            // Shifts the window by one page less both margins, e.g. 1000 - 10 - 20
                            // = 970 units, so neighbouring windows overlap by exactly the strip
                            // the clip edges remove.
                            wrk.Offset(0, -(workingWidth - topMargin - bottomMargin));
                            // Stops once the window has passed the end of the clip rectangle.
                            if (paginate && wrk.Top >= pageArea.Bottom)
                                break;
                        }
                        else if (doc.OrientationMode == ImGearOrientationModes.BOTTOM_LEFT ||
                        doc.OrientationMode == ImGearOrientationModes.BOTTOM_RIGHT)
                        {
                            // BOTTOM_LEFT and BOTTOM_RIGHT mirror the top case. The first page
                            // trims bottomMargin from its top edge, later pages trim topMargin
                            // from their bottom edge, and the window moves the opposite way.
                            doc.DestinationRectangle.Top = (int)(Math.Round(wrk.Top));
                            doc.DestinationRectangle.Bottom = (int)(Math.Round(wrk.Bottom));
                            if (sheetPage != null)
                            {
                                // Under pagination, a page whose window starts at or past the clip
                                // rectangle's bottom is not drawn.
                                if (!paginate || doc.DestinationRectangle.Top < pageArea.Bottom)
                                {
                                    if (i == 0)
                                    {
                                        if (m_SheetPdf.Pages.Count == 1)
                                            doc.ClipRectangle.Top = doc.DestinationRectangle.Top;
                                        else
                                            doc.ClipRectangle.Top = (int)Math.Round(wrk.Top + bottomMargin);

                                        doc.ClipRectangle.Bottom = doc.DestinationRectangle.Bottom;
                                    }
                                    else if (i == m_SheetPdf.Pages.Count - 1)
                                    {
                                        doc.ClipRectangle.Top = doc.DestinationRectangle.Top;
                                        doc.ClipRectangle.Bottom = (int)(Math.Round(wrk.Bottom - topMargin));
                                    }
                                    else
                                    {
                                        doc.ClipRectangle.Top = (int)(Math.Round(wrk.Top + bottomMargin));
                                        doc.ClipRectangle.Bottom = (int)(Math.Round(wrk.Bottom - topMargin));
                                    }
                                    this.m_pManager.J(() => sheetPage.ApplyOptions(doc));
                                }

                            }

                            wrk.Offset(0, (workingWidth - topMargin - bottomMargin));
                            // Stops once the window ends at or before 0.
                            if (paginate && wrk.Bottom <= 0)
                                break;
                        }
                        else if (doc.OrientationMode == ImGearOrientationModes.LEFT_TOP ||
                        doc.OrientationMode == ImGearOrientationModes.LEFT_BOTTOM)
                        {
                            // LEFT_TOP and LEFT_BOTTOM run the same scheme on the left and right
                            // edges.
                            doc.DestinationRectangle.Left = (int)(Math.Round(wrk.Left));
                            doc.DestinationRectangle.Right = (int)(Math.Round(wrk.Right));
                            if (sheetPage != null)
                            {
                                if (!paginate || doc.DestinationRectangle.Right > 0)
                                {
                                    if (i == 0)
                                    {
                                        doc.ClipRectangle.Left = doc.DestinationRectangle.Left;
                                        if (m_SheetPdf.Pages.Count == 1)
                                            doc.ClipRectangle.Right = doc.DestinationRectangle.Right;
                                        else
                                            doc.ClipRectangle.Right = (int)Math.Round(wrk.Right - bottomMargin);
                                    }
                                    else if (i == m_SheetPdf.Pages.Count - 1)
                                    {
                                        doc.ClipRectangle.Left = (int)(Math.Round(wrk.Left + topMargin));
                                        doc.ClipRectangle.Right = doc.DestinationRectangle.Right;
                                    }
                                    else
                                    {
                                        doc.ClipRectangle.Left = (int)(Math.Round(wrk.Left + topMargin));
                                        doc.ClipRectangle.Right = (int)(Math.Round(wrk.Right - bottomMargin));
                                    }
                                    this.m_pManager.J(() => sheetPage.ApplyOptions(doc));
                                }
                            }

                            wrk.Offset(-(workingWidth - topMargin - bottomMargin), 0);
                            if (paginate && wrk.Left >= pageArea.Right)
                                break;
                        }
                        else
                        {
                            // Any other mode, including RIGHT_TOP and RIGHT_BOTTOM, mirrors the
                            // left case along the horizontal axis.
                            doc.DestinationRectangle.Left = (int)(Math.Round(wrk.Left));
                            doc.DestinationRectangle.Right = (int)(Math.Round(wrk.Right));
                            if (sheetPage != null)
                            {
                                if (!paginate || doc.DestinationRectangle.Left < pageArea.Right)
                                {
                                    if (i == 0)
                                    {
                                        if (m_SheetPdf.Pages.Count == 1)
                                            doc.ClipRectangle.Left = doc.DestinationRectangle.Left;
                                        else
                                            doc.ClipRectangle.Left = (int)Math.Round(wrk.Left + bottomMargin);

                                        doc.ClipRectangle.Right = doc.DestinationRectangle.Right;
                                    }
                                    else if (i == m_SheetPdf.Pages.Count - 1)
                                    {
                                        doc.ClipRectangle.Left = doc.DestinationRectangle.Left;
                                        doc.ClipRectangle.Right = (int)Math.Round(wrk.Right - topMargin);
                                    }
                                    else
                                    {
                                        doc.ClipRectangle.Left = (int)(Math.Round(wrk.Left + bottomMargin));
                                        doc.ClipRectangle.Right = (int)Math.Round(wrk.Right - topMargin);
                                    }
                                    this.m_pManager.J(() => sheetPage.ApplyOptions(doc));
                                }
                            }
                            wrk.Offset(workingWidth - topMargin - bottomMargin, 0);
                            if (paginate && wrk.Right <= 0)
                                break;
                        }
                    }
                    // Restores the caller's rectangles field by field, since the loop overwrote
                    // them in place.
                    doc.DestinationRectangle.Left = workingArea.Left;
                    doc.DestinationRectangle.Top = workingArea.Top;
                    doc.DestinationRectangle.Right = workingArea.Right;
                    doc.DestinationRectangle.Bottom = workingArea.Bottom;
                    doc.ClipRectangle.Left = pageArea.Left;
                    doc.ClipRectangle.Top = pageArea.Top;
                    doc.ClipRectangle.Right = pageArea.Right;
                    doc.ClipRectangle.Bottom = pageArea.Bottom;
                }
            }
        }

        internal override void WB(ImGearDocument doc)
        {
            Dispose_Check();

            base.WB(doc);
        }

        /// <summary>
        /// Calling XB a second time throws, because Dispose_Check runs before the index is reset.
        /// </summary>
        internal override void XB()
        {
            Dispose_Check();

            base.XB();
            m_Index = -1;
        }

        #endregion

        #endregion

        /// <summary>
        /// Throws ObjectDisposedException once XB has set the index to -1.
        /// </summary>
        internal void Dispose_Check()
        {
            if (m_Index < 0)
                throw new ObjectDisposedException(Res.GetString("IFS_Object_Disposed"), innerException: null);
        }

        // clipping, smoothing and region edits are all not supported for a book page
        internal override Palettes.Permissions Capabilities() { return Palettes.Permissions.None; }

        /// <summary>
        /// PXLNative is the only format reported as a save-as target.
        /// </summary>
        internal override bool CanSaveAs(ImGearSavingFormats formatId)
        {
            if (formatId == ImGearSavingFormats.PXLNative)
                return true;
            return false;
        }

        internal override void ReleaseResources()
        {
            this.ReleaseRenderCache();
        }

        /// <summary>
        /// Disposal of the sheet PDF is routed through the worker queue (J) like the other sheet PDF
        /// accesses.
        /// </summary>
        internal void CloseSheetPdf()
        {
            // Skipped when no sheet PDF exists, so DisposeSheetPdf is never reached with a null
            // document.
            if (m_SheetPdf != null)
                m_pManager.J(DisposeSheetPdf);
        }

        /// <summary>
        /// Copies only the index; Clone relies on this to replace the -1 it constructs with.
        /// </summary>
        internal void CopyProperties(ImGearExcelBookPage destination)
        {
            destination.m_Index = this.m_Index;
        }

        /// <summary>
        /// Has the book's native layer produce a PDF for m_Index through LNC calls on m_Book.VB.C,
        /// reads its path, loads it and rescales each page DIB to 96 dpi. Returns null without a
        /// book or when the first LNC.J call fails; later failures throw.
        /// </summary>
        internal ImGearPDFDocument InitializeSheetPdf()
        {
            ImGearPDFDocument SheetPdf = null;

            if (m_Book == null)
            {
                return SheetPdf;
            }

            int rc = LNC.J(m_Book.VB.C, m_Index);

            if (rc == 0)
            {
                string tempFilePath = string.Empty;
                try
                {
                    // P and O both return 0 for success. A failure in O throws at once, so the
                    // branches below only ever see P's code.
                    rc = LNC.P(m_Book.VB.C, 0);

                    IntPtr pfilename = IntPtr.Zero;
                    if (rc == 0)
                    {
                        rc = LNC.O(m_Book.VB.C, ref pfilename);
                        if (rc != 0)
                            ImGearException.ThrowError(ImGearErrorCodes.ExternalLibraryError, string.Format(Res.GetString("PI_Error"), rc));
                    }

                    if (rc == 0)
                    {
                        // Reads the returned pointer as a UTF-16 string; the file at that path is
                        // deleted in the finally block.
                        tempFilePath = Marshal.PtrToStringUni(pfilename);
                        using (FileStream stream = new FileStream(tempFilePath, FileMode.Open, FileAccess.Read))
                        {
                            ImGearLoadOptions options = new ImGearLoadOptions();
                            options.Format = ImGearFormats.PDF;
                            m_pManager.J(delegate()
                            {
                                SheetPdf = ImGearFileFormats.LoadDocument(stream, 0, -1, options) as ImGearPDFDocument;
                                if(SheetPdf != null)
                                {
                                    for(int i = 0, count = SheetPdf.Pages.Count; i < count;++i)
                                    {
                                        ImGearPDFPage page = SheetPdf.Pages[i] as ImGearPDFPage;
                                        // Converts the page DIB size from 72 to 96 per inch with
                                        // integer arithmetic, e.g. 612 x 792 becomes 816 x 1056.
                                        // Only the empty DIB is replaced.
                                        int width = page.DIB.Width * 96 / 72;
                                        int height = page.DIB.Height * 96 / 72;
                                        page.m_dib = ImGearDIB.Create(width, height, page.DIB.ColorSpace, page.DIB.ChannelDepths, false);
                                        page.DIB.ImageResolution = new ImGearResolution(96, 1, 96, 1, ImGearResolutionUnits.INCHES);

                                    }
                                }
                            });
                        }

                    }
                    else if (rc == (int)PX_ReturnCode.PI_PDF_WritingError)
                    {
                        // PI_PDF_WritingError is reported with the message from LNC.W as
                        // InvalidParameter; any other code is reported by number.
                        string error = Marshal.PtrToStringUni(LNC.W(m_Book.VB.C));
                        ImGearException.ThrowError(ImGearErrorCodes.InvalidParameter, error);
                    }
                    else
                    {
                        ImGearException.ThrowError(ImGearErrorCodes.ExternalLibraryError, string.Format(Res.GetString("PI_Error"), rc));
                    }
                }
                catch (ImGearException)
                {
                    // ImGearExceptions thrown above pass through unchanged; anything else is
                    // wrapped as ExternalLibraryError with its message.
                    throw;
                }
                catch (Exception ex)
                {
                    ImGearException.ThrowError(ImGearErrorCodes.ExternalLibraryError, string.Format(Res.GetString("IFS_Create_Sheet_PDF_Failed"), ex.Message));
                }
                finally
                {
                    // We should delete the temp file after we are done with it...
                    if (!String.IsNullOrEmpty(tempFilePath))
                    {
                        if (File.Exists(tempFilePath))
                        {
                            File.Delete(tempFilePath);
                        }
                    }
                }
            }

            return SheetPdf;

        }

        /// <summary>
        /// The hidden flag comes from LNC.T for this sheet; a non-zero return code is treated as
        /// not hidden.
        /// </summary>
        private void InitializeProperties()
        {
            bool Value = false;
            if (m_Book != null)
            {
                if (LNC.T(m_Book.VB.C, m_Index, ref Value) != 0)
                    Value = false;
                IsHidden = Value;
            }
            else
                IsHidden = false;
        }


        /// <summary>
        /// Disposes the sheet PDF and passes this page to m_pManager.I. It then suppresses
        /// finalization, so an explicit call is not followed by a second one from the finalizer.
        /// </summary>
        internal void ReleaseSheet()
        {
            this.CloseSheetPdf();
            m_pManager.I(this);
            System.GC.SuppressFinalize(this);
        }

        #region Implementation

        /// <summary>
        /// PDF and TwoStagePXLClientOnly are matched on the low 16 bits of saveFormat, so extra
        /// bits above are allowed, while PXLNative must match exactly. The whole sheet PDF is
        /// written to sfiPage's stream at pagePos, and any exception yields false instead of
        /// propagating.
        /// </summary>
        internal override bool HandlesRegion(Palettes.BinaryStream sfiPage, int pagePos, int saveMode, int saveFormat)
        {
            if ((saveFormat & 0xFFFF) != (int)ImGearSavingFormats.PDF
                && saveFormat != (int)ImGearSavingFormats.PXLNative
                && (saveFormat & 0xFFFF) != (int)ImGearSavingFormats.TwoStagePXLClientOnly)
                return false;

            try
            {
                m_pManager.J(() => ImGearFileFormats.SaveDocument(this.m_SheetPdf, sfiPage.BaseStream(), pagePos, (ImGearSavingModes)saveMode, (ImGearSavingFormats)saveFormat, null));
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Renders each PDF page at the requested scale, crops the shared margins at the seams, and
        /// merges the pieces top to bottom into one raster sized like the page DIB at the requested
        /// resolution.
        /// </summary>
        private ImGearRasterPage RasterizeInternal(int bitDepth,
            int resolutionX, int resolutionY)
        {
            int bdValue = bitDepth;

            // Resolutions below 1 are rejected before any image is allocated.
            if (resolutionX < 1 || resolutionY < 1)
                ImGearException.ThrowError(ImGearErrorCodes.InvalidParameter, Res.GetString("E_Invalid_Resolution"));


            ImGearRasterPage rasterPage = null;

            ImGearRGBQuad[] rasterPalette = null;
            int[] rasterBitsPerChannel = null;
            ImGearColorSpaceIDs rasterColorSpace = ImGearColorSpaceIDs.RGB;

            // Supports 1- and 8-bit indexed grey with palettes, 24-bit RGB, and 32-bit CMYK with
            // four 8-bit channels; any other depth throws ImageDimensions.
            switch (bdValue)
            {
                case 1:
                    rasterBitsPerChannel = new int[1] { 1 };
                    rasterColorSpace = ImGearColorSpaceIDs.I;
                    rasterPalette = new ImGearRGBQuad[2];
                    for (int i = 0; i < rasterPalette.Length; i++)
                    {
                        // We want 0 for Black and 255 for White
                        rasterPalette[i].Red = (byte)(i * 255);
                        rasterPalette[i].Green = (byte)(i * 255);
                        rasterPalette[i].Blue = (byte)(i * 255);
                    }
                    break;

                case 8:
                    rasterBitsPerChannel = new int[1] { 8 };
                    rasterColorSpace = ImGearColorSpaceIDs.I;

                    // Set up a grayscale palette
                    rasterPalette = new ImGearRGBQuad[256];
                    // Index i maps to grey level i.
                    for (int i = 0; i < rasterPalette.Length; i++)
                    {
                        rasterPalette[i].Red = (byte)i;
                        rasterPalette[i].Green = (byte)i;
                        rasterPalette[i].Blue = (byte)i;
                    }
                    break;

                case 24:
                    rasterBitsPerChannel = new int[3] {
                                                    8,
                                                    8,
                                                    8                                              };
                    rasterColorSpace = ImGearColorSpaceIDs.RGB;
                    break;

                case 32:
                    rasterBitsPerChannel = new int[4] {
                                                    8,
					                                8,
					                                8,
					                                8                                              };
                    rasterColorSpace = ImGearColorSpaceIDs.CMYK;
                    break;

                default:
                    ImGearException.ThrowError(ImGearErrorCodes.ImageDimensions);
                    break;
            }

            // Update the res
            int tempWidth = (int)(((double)(DIB.Width) * resolutionX) / DIB.GetXResolution() + 0.5);
            // Scaled size rounded to the nearest pixel. For example, width 816 at 96 dpi rendered
            // at 192 dpi gives (int)(816*192/96 + 0.5) = 1632.
            int tempHeight = (int)(((double)(DIB.Height) * resolutionY) / DIB.GetYResolution() + 0.5);

            try
            {
                int rasterWidth, rasterHeight;
                double zoomFactorH, zoomFactorV;
                // Gets its palette and resolution before any page is merged into it.
                rasterPage = new ImGearRasterPage(tempWidth, tempHeight, new ImGearColorSpace(rasterColorSpace), rasterBitsPerChannel, true);
                rasterPage.DIB.Palette = rasterPalette;
                rasterPage.DIB.ImageResolution = new ImGearResolution(resolutionX, 1, resolutionY, 1, ImGearResolutionUnits.INCHES);
                zoomFactorH = (double)resolutionX / DIB.GetXResolution();
                zoomFactorV = (double)resolutionY / DIB.GetYResolution();
                // Each page is rendered at the zoom factor times ImGearWordPage.UnitDips, rounded.
                rasterWidth = (int)Math.Round(zoomFactorH * ImGearWordPage.UnitDips);
                rasterHeight = (int)Math.Round(zoomFactorV * ImGearWordPage.UnitDips);
                // Margins in output pixels. For example, zoom 2 with TopMargin + HorizPageBreak =
                // 15 gives 30 rows cropped from the top of each page after the first.
                int topInPages = (int)Math.Round(zoomFactorV * (TopMargin + HorizPageBreak));
                int bottomInPages = (int)Math.Round(zoomFactorV * (BottomMargin + VertPageBreak));
                int topMargin;
                int bottomMargin;
                int nextTop = 0;
                for (int i = 0; i < m_SheetPdf.Pages.Count; ++i)
                {
                    ImGearPDFPage pdfPage = m_SheetPdf.Pages[i] as ImGearPDFPage;
                    // The first page keeps its top, the last keeps its bottom, and a single page
                    // keeps both.
                    if (i == 0)
                    {
                        topMargin = 0;
                        if (m_SheetPdf.Pages.Count > 1)
                            bottomMargin = bottomInPages;
                        else
                            bottomMargin = 0;
                    }
                    else
                        if (i == m_SheetPdf.Pages.Count - 1)
                        {
                            topMargin = topInPages;
                            bottomMargin = 0;
                        }
                        else
                        {
                            topMargin = topInPages;
                            bottomMargin = bottomInPages;
                        }

                    ImGearRasterPage pxlInRange = null;

                    // Rendered through m_pManager.J at the same bit depth as rasterPage.
                    this.m_pManager.J(() => pxlInRange = pdfPage.Rasterize(bitDepth, rasterWidth, rasterHeight));
                    // Keeps the full width and removes topMargin rows above and bottomMargin rows
                    // below.
                    ImGearProcessing.Crop(pxlInRange, 0, topMargin, pxlInRange.DIB.Width, (pxlInRange.DIB.Height - topMargin - bottomMargin));
                    ImGearRasterProcessing.Merge(rasterPage, pxlInRange, 0, nextTop, ImGearMergeModes.OVER);
                    // Advances by the cropped height, so each piece starts where the previous one
                    // ended.
                    nextTop += pxlInRange.DIB.Height;
                }

            }
            catch (Exception e)
            {
                // Any failure, including one from Crop or Merge, is rethrown as
                // ExternalLibraryError with the original message.
                ImGearException.ThrowError(ImGearErrorCodes.ExternalLibraryError, e.Message);
            }

            return rasterPage;
        }

        private void DisposeSheetPdf()
        {
            // Called only through CloseSheetPdf, which checks for null first.
            m_SheetPdf.Dispose();
        }
        #endregion;

    }
}
