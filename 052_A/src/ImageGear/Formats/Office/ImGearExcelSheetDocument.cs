using System;
using System.Windows;
using System.Diagnostics;
using A;
using ImageGear.Core;
using ImageGear.Formats.PDF;
using System.Diagnostics.CodeAnalysis;

namespace ImageGear.Formats.Office
{
	/// <summary>
	/// The ImGearExcelSheetDocument class represents an Excel sheet as an image document stored in the memory. It derives from the ImGearDocument class and exposes its properties and methods.
    /// </summary>
	/// <remarks>
	/// <para>The ImGearExcelSheetDocument object must be destroyed (disposed) when it is no longer needed by the application.</para>
	/// </remarks>
	/// <example>
	/// <code>
	/// C#:
	/// using System;
	/// using System.Windows;
	/// using System.Windows.Media.Imaging;
	/// using ImageGear.Core;
	/// using ImageGear.Formats;
	/// using ImageGear.Formats.Office;
	/// 
	/// class SaveVisioPage
	/// {
	///   static void Main(string[] args)
	///   {
	///     // Get the Visio document
	///     ImGearVisioDocument doc = ImGearFileFormats.LoadVisioFile( @"..\..\Data\Visio\Sample08.vsd", 0 );
	///     ImGearVisioPage page = doc.Pages[1];
	///     // Rasterize it to an image
	///     ImGearPage rasterizedPage = page.Rasterize();
	///     // Process
	///     rasterizedPage = ImGearPageProcessing.BWQuantize( rasterizedPage, (ImGearPageColorQuantizeMethods)0 );
	///     // Rasterize
	///     BitmapSource rasterizedBitmap = ImGearWPFConversions.GetImageSource( rasterizedPage );
	///     // Render to a file
	///     RenderTargetBitmap renderTargetBitmap = new RenderTargetBitmap( rasterizedBitmap.PixelWidth, rasterizedBitmap.PixelHeight, rasterizedPage.XResolution, rasterizedPage.YResolution, PixelFormats.Pbgra32 );
	///     DrawingVisual drawingVisual = new DrawingVisual();
	///     DrawingContext drawingContext = drawingVisual.RenderOpen();
	///     drawingContext.DrawImage( rasterizedBitmap, new Rect( 0, 0, rasterizedBitmap.Width, rasterizedBitmap.Height ));
	///     drawingContext.Close();
	///     renderTargetBitmap.Render( drawingVisual );
	///     ImGearFileFormats.SaveWICFile(renderTargetBitmap, @"..\..\Data\Processed\Sample08_7.png");
	///   }
	/// }
	/// </code>
	/// <code>
	/// VB:
	/// Imports System
	/// Imports System.Windows
	/// Imports System.Windows.Media.Imaging
	/// Imports ImageGear.Core
	/// Imports ImageGear.Formats
	/// Imports ImageGear.Formats.Office
	/// 
	/// Class SaveVisioPage
	///   Shared Sub Main(args As String())
	///     ' Get the Visio document
	///     Dim doc As ImGearVisioDocument = ImGearFileFormats.LoadVisioFile("..\..\Data\Visio\Sample08.vsd", 0)
	///     Dim page As ImGearVisioPage = doc.Pages(1)
	///     ' Rasterize it to an image
	///     Dim rasterizedPage As ImGearPage = page.Rasterize()
	///     ' Process
	///     rasterizedPage = ImGearPageProcessing.BWQuantize(rasterizedPage, _
	///       ImGearPageColorQuantizeMethods.ImGearThresholdDiffusion)
	///     ' Rasterize
	///     Dim rasterizedBitmap As BitmapSource = ImGearWPFConversions.GetImageSource(rasterizedPage)
	///     ' Render to a file
	///     Dim renderTargetBitmap As New RenderTargetBitmap(rasterizedBitmap.PixelWidth, _
	///       rasterizedBitmap.PixelHeight, rasterizedPage.XResolution, rasterizedPage.YResolution, _
	///       PixelFormats.Pbgra32)
	///     Dim drawingVisual As New DrawingVisual()
	///     Dim drawingContext As DrawingContext = drawingVisual.RenderOpen()
	///     drawingContext.DrawImage(rasterizedBitmap, New Rect(0, 0, rasterizedBitmap.Width, rasterizedBitmap.Height))
	///     drawingContext.Close()
	///     renderTargetBitmap.Render(drawingVisual)
	///     ImGearFileFormats.SaveWICFile(renderTargetBitmap, "..\..\Data\Processed\sample08_7.png")
	///   End Sub
	/// End Class
	/// </code>
	/// </example>
	public class ImGearExcelSheetDocument : ImGearDocument
    {
        #region Private Fields

        /// <summary>
        /// Shared lock and object registry for this document and its pages; every PDF call goes
        /// through its read lock.
        /// </summary>
        private readonly WNC m_EngineManager = null;
        private ImGearPDFDocument m_PDFDocument = null;
        private Size m_PageSize = new Size();
        private int m_SheetIndex = -1;
        private ImGearExcelPageOrder m_PageOrder;
        private bool m_Gridlines = false;

        #endregion

        #region Internal Constructors

        /// <summary>
        /// The PDF document must already be converted; one sheet page is created per PDF page, in
        /// the same order, so page index N wraps PDF page N.
        /// </summary>
        internal ImGearExcelSheetDocument(WNC engineManager, ImGearPDFDocument pdfDoc, int sheedIndex, Size pageSize, ImGearExcelPageOrder pageOrder, bool gridlines)
        {
            m_SheetIndex = sheedIndex;
            m_PageSize = pageSize;
            m_PageOrder = pageOrder;
            m_Gridlines = gridlines;
            m_PDFDocument = pdfDoc;

            m_EngineManager = engineManager;
            // Registered before the pages so the document is tracked even if building a page
            // throws.
            m_EngineManager.H(this);

            if (m_PDFDocument != null)
            {
                // A null PDF document leaves the sheet with no pages and keeps the page size as
                // passed.
                for (int pageIndex = 0; pageIndex < m_PDFDocument.Pages.Count; pageIndex++)
                {
                    // Convert a page and add to sheet document
                    ImGearExcelSheetPage sheetPage = new ImGearExcelSheetPage(m_EngineManager, this, m_PDFDocument.Pages[pageIndex] as ImGearPDFPage, pageIndex);
                    int index = m_Pages.Add(sheetPage);
                    m_EngineManager.H(sheetPage);
                }

                // A zero width or height means no size was given; the first page's bitmap size is
                // used instead, e.g. a 0 x 0 request with a first page of 850 x 1100 gives
                // PageWidth 850 and PageHeight 1100.
                if ((Math.Abs(pageSize.Width) < 1e-09) || (Math.Abs(pageSize.Height) < 1e-09))
                {
                    // With no pages the size stays zero.
                    if (m_Pages.Count > 0)
                    {
                        m_PageSize.Width = m_Pages[0].DIB.Width;
                        m_PageSize.Height = m_Pages[0].DIB.Height;
                    }
                }
            }
        }

        #endregion

        #region Destructors

        /// <summary>
        /// The finalizer runs the same disposal path as an explicit Dispose call.
        /// </summary>
        ~ImGearExcelSheetDocument()
        {
            Dispose();
        }
        #endregion

        #region Public Properties

        /// <summary><a id="Pages_P_ImGear.Formats.Office.ImGearExcelSheetDocument" /> Overrides <see cref="ImageGear.Core.ImGearDocument.Pages"/>.</summary>
		#region Pages

		/// <overloads><a id="Pages_M_ImGear.Formats.Office.ImGearExcelSheetDocument" />The <b>Pages</b> property or method is used for storing and retrieving
		/// pages of a document in a
		/// <see cref="ImGearExcelSheetDocument">ImGearExcelSheetDocument</see> object.</overloads>
		/// <summary>
		/// <b>Get</b> Returns the collection of all pages in the document. New pages do
		/// not generally get added to the document by modifying this collection, instead they get added
		/// as the result of an operation (<see cref="ImGearPageArray.Create()"/>, 
		/// <see cref="ImGearPageArray.Load(ImageGear.Common.IImGearIOStream, int, ImGearLoadOptions, ImGearPageLoadOptions[])"/>, and so on).
		/// </summary>
		/// <value>The ImGearPageArray that identifies the collection of pages
		/// associated with the ImGearDocument object. </value>
		/// <remarks>
		/// <para>The <b>Pages</b> property returns integer indexes to the array of
		/// <see cref="ImGearPage">ImGearPage</see> objects contained in the
		/// collection of the ImGearDocument object.</para>
		/// </remarks>
		/// <seealso cref="ImageGear.Core.ImGearDocument.Pages_P"/>
		/// <seealso cref="ImageGear.Core.ImGearDocument.Pages_M"/>
		#endregion
		#region Pages_P
		public override ImageGear.Core.ImGearDocumentPageArray Pages
		{
			get
			{
				// Every public member checks disposal first, so reading a disposed document throws
				// instead of returning stale pages.
				CheckDisposed( );
				return base.Pages;
			}
		}
		#endregion

		/// <summary><a id="PageWidth_P_ImGear.Formats.Office.ImGearExcelSheetDocument" />The <b>PageWidth</b> property</summary>
		#region PageWidth

		/// <overloads>The <b>PageWidth</b> property returns the sheet size in pixel width.</overloads>
		/// <summary>
		/// <para>Read-Only.  Returns the sheet size in pixel width.</para>
		/// </summary>
		/// <value>The width of a page in pixels.</value>
		#endregion
		#region PageWidth_P
		public double PageWidth
		{
			get
			{
				// Value is fixed at construction; it does not follow later changes to the pages.
				CheckDisposed();
				return m_PageSize.Width;
			}
		}
		#endregion

		/// <summary><a id="PageHeight_P_ImGear.Formats.Office.ImGearExcelSheetDocument" />The <b>PageHeight</b> property</summary>
		#region PageHeight

		/// <overloads>The <b>PageHeight</b> property returns the sheet size in pixel height.</overloads>
		/// <summary>
		/// <para>Read-Only.  Returns the sheet size in pixel height.</para>
		/// </summary>
		/// <value>The height of a page in pixels.</value>
		#endregion
		#region PageHeight_P
		public double PageHeight
		{
			get
			{
				CheckDisposed();
				return m_PageSize.Height;
			}
		}
		#endregion
        #endregion

        #region Public Methods

        /// <summary><a id="Clone_M_ImGear.Formats.Office.ImGearExcelSheetDocument" />The <b>Clone</b> method</summary>
		#region Clone

		/// <overloads><a id="Clone_Overloads_M_ImGear.Formats.Office.ImGearExcelSheetDocument" />The <b>Clone</b> method does a deep copy of the ImGearExcelSheetDocument
		/// object associated with it.</overloads>
		/// <summary>
		/// <para>Clones an ImGearExcelSheetDocument object and returns the clone.</para>
		/// </summary>
		/// <returns>The clone of this ImGearExcelSheetDocument object.</returns>
		#endregion
		#region Clone_M
        public override ImageGear.Core.ImGearDocument Clone()
        {
            // The clone shares the engine manager with this document, so both use the same lock
            // and registry.
            CheckDisposed();

            ImGearPDFDocument pdfClone = null;
            // The size is copied before the lock so the clone keeps this sheet's size rather than
            // re-deriving it from its first page.
            Size pageSize = new Size(PageWidth, PageHeight);
            m_EngineManager.J(
                delegate
                {
                    // The PDF document is cloned under the read lock so no writer changes it
                    // mid-copy.
                    pdfClone = m_PDFDocument.Clone() as ImGearPDFDocument;

                    for (int pageIndex = 0; pageIndex < pdfClone.Pages.Count; pageIndex++)
                    {
                        bool contains = pdfClone.Pages.Contains(pdfClone.Pages[pageIndex]);
                    }
                }
            );
            // The new document builds fresh sheet pages for every cloned PDF page and registers
            // them.
            return new ImGearExcelSheetDocument(m_EngineManager, pdfClone, m_SheetIndex, pageSize, m_PageOrder, m_Gridlines);
		}
		#endregion

		/// <overloads><a id="Save_M_ImGear.Formats.Office.ImGearExcelSheetDocument" />This <b>Save</b> method writes an
		/// <see cref="ImGearExcelSheetDocument">ImGearExcelSheetDocument</see>
		/// to I/O stream.</overloads>
		/// <summary>
		/// <para>
		/// Saves an Excel sheet document to given I/O stream with the given parameters.
		/// <see cref="ImGearExcelSheetDocument">ImGearExcelSheetDocument</see> will be saved to the I/O stream <paramref name="stream"/>.
		/// The save operation saves the the document at the specified <paramref name="pageIndex"/>,
		/// <paramref name="savingMode"/>, and <paramref name="savingFormat"/>.
		/// </para>
		/// </summary>
		/// <param name="stream">Identifies the stream of an IO object (IImGearIOStream) to which this ImGearExcelSheetDocument will be stored.</param>
		/// <param name="pageIndex">The index of the page in this document to save.</param>
		/// <param name="savingMode">The mode in which this document will be saved.</param>
		/// <param name="savingFormat">The format in which this document will be saved (use ImGearSavingFormat.Auto by default).</param>
		/// <returns>
		/// true if successful; otherwise false.
		/// </returns>
		internal override bool SaveDocumentOptimization(Palettes.BinaryStream stream, int pageIndex, int savingMode, int savingFormat, ImGearSaveOptions saveOptions)
		{
            // Any exception from saving is swallowed and reported only as a false return.
            try
			{
                m_EngineManager.J(
                    delegate
					{
                        // The whole underlying PDF document is saved; pageIndex is passed through
                        // to the save call.
                        ImGearFileFormats.SaveDocument(m_PDFDocument, stream.BaseStream(), pageIndex, (ImGearSavingModes)savingMode, (ImGearSavingFormats)savingFormat, null);
					}
				);
                return true;
			}
            catch (System.Exception)
            {
            }

            return false;
        }

        #endregion

        #region Internal Methods

        /// <summary>
		/// <para>Saves a page to the ImGearDocument.</para>
		/// <para>Allows for overriding the default <see cref="ImGearPage.Save">Save</see> method of the ImGearDocument and adding additional code as needed.</para>
		/// </summary>
		/// <param name="imageGearPage">The page to be saved to the document.</param>
		internal override void HB(ImGearPage imageGearPage)
		{
			// Base checks before.
			base.HB(imageGearPage);

			// If the page is not an Excel sheet page.
            if (!(imageGearPage is ImGearExcelSheetPage))
			{
                // Only sheet pages may be added to a sheet document; any other page type throws
                // here.
                ImGearException.ThrowError(ImGearErrorCodes.VectorRasterizeError, LOC.B(4931));
			}

			// If we get this far we are fine.
		}

		#endregion

        #region Protected Methods

        /// <summary><a id="Dispose_M_ImGear.Formats.Office.ImGearExcelSheetDocument" />Overrides <see cref="ImGearObject.Dispose( bool )"/>.</summary>
		/// <remarks>Performs application-defined tasks when freeing, releasing, or
		/// resetting unmanaged resources. Call <b>Dispose</b> when you are finished using the
		/// <see cref="ImageGear.Formats.Office.ImGearExcelSheetDocument">ImGearExcelSheetDocument</see>.
		/// The <see cref="ImGearExcelSheetDocument.Dispose( bool )">ImGearExcelSheetDocument</see> method leaves the ImGearExcelSheetDocument in an unusable
		/// state. After calling Dispose, you must release all references to the ImGearExcelSheetDocument so the garbage
		/// collector can reclaim the memory that the ImGearExcelSheetDocument was occupying.
		/// If this Method is called, ImGearPages must not be used anymore, or an ImGearErrors.PageDisposed <see
		/// cref="ImageGear.Core.ImGearException">ImGearException</see> will be thrown.
		/// </remarks>
		/// <param name="disposing">true to release resources.</param>
		protected override void Dispose(bool disposing)
		{
			try
			{
				// Repeated Dispose calls, including the finalizer after an explicit Dispose,
				// return at once.
				if (Disposed == true)
				{
					return;
				}
		
				if (disposing == true)
				{
					// Each page is detached and unregistered before the PDF document goes, and its
					// finalizer is suppressed so it does not dispose its PDF page a second time.
					for (int pO = 0; pO < Pages.Count; pO++)
					{
						Pages[pO].XB();
						(Pages[pO] as ImGearExcelSheetPage).EngineManager.I(Pages[pO]);
						GC.SuppressFinalize(Pages[pO]);
					}
                    if (m_PDFDocument != null)
                    {
                        if (m_EngineManager != null)
                        {
                            // The PDF document is disposed under the read lock so it is not freed
                            // while another call is using it.
                            m_EngineManager.J(DisposeActionDelegate);
                        }
                        // Cleared so no later call reaches a disposed PDF document.
                        m_PDFDocument = null;
                    }
                }
			}
			finally
			{
				// Base cleanup runs even if page or PDF disposal throws.
				base.Dispose(false);
			}
		}
        #endregion

        #region Private Methods

        private void DisposeActionDelegate()
        {
            m_PDFDocument.Dispose();
        }
        #endregion
    }
}
