using ImageGear.Core;
using ImageGear.Formats.PDF;
using System.Diagnostics.CodeAnalysis;
using A;
using System.Windows;
using System;
using System.IO;

namespace ImageGear.Formats.Office
{
    /// <summary>
    /// A sheet page is a vector page backed by one PDF page; drawing, rasterizing and saving are
    /// all delegated to that PDF page under the engine manager's read lock.
    /// </summary>
    public class ImGearExcelSheetPage : ImGearVectorPage, IPageResource
    {
        #region Private Fields
        private readonly ImGearPDFPage m_PdfPage = null;
        private readonly WNC m_EngineManager = null;
        private ImGearExcelSheetDocument m_SheetDocument = null;

        private int m_PageIndex = -1;
        #endregion

        #region Internal Constructors

        /// <summary>
        /// sheetDoc may be null, as for a cloned page; pdfPage must not be null because its bitmap
        /// is read at once.
        /// </summary>
        internal ImGearExcelSheetPage(WNC engineManager, ImGearExcelSheetDocument sheetDoc, ImGearPDFPage pdfPage, int pageIndex)
        {
            m_SheetDocument = sheetDoc;
            m_PdfPage = pdfPage;

            // The page shows the PDF page's bitmap directly, so both share the same image.
            VC = pdfPage.DIB;

            // A negative index marks the page as deleted or disposed; ValidateObject relies on
            // this.
            m_PageIndex = pageIndex;

            m_EngineManager = engineManager;
            m_EngineManager.H(this);
        }
        #endregion

        #region Destructors

        /// <summary>
        /// The finalizer disposes the PDF page and unregisters; pages disposed through their
        /// document have this suppressed.
        /// </summary>
        ~ImGearExcelSheetPage()
        {
            ProperDispose();
        }
        #endregion
        #region IPageResource Members

        /// <summary>
        /// Returns an independent copy of the PDF page by writing it to a temp file and loading it
        /// back, so callers never hold the page this object owns.
        /// </summary>
        ImGearPDFPage IPageResource.PageResource
        {
            get
            {
                // Creates an empty temp file that is filled below and always deleted in the
                // finally block, even if writing or loading fails.
                string tempFileName = Path.GetTempFileName();
                //
                // Saves the PDF page to a temporary file and reopens it.
                //
                ImGearPDFPage pdfPage = null;
                try
                {
                    m_EngineManager.J(
                      delegate
                      {
                          // OpenOrCreate is used because the temp file already exists; only
                          // writing needs the lock, since the reload reads the file and not this
                          // page.
                          using (FileStream stream = new FileStream(tempFileName, FileMode.OpenOrCreate, FileAccess.Write))
                          {
                              using (Palettes.BinaryStream imGearIOStream = Palettes.BinaryStream.OpenStream(stream))
                              {
                                  ImGearFileFormats.SavePageCore(m_PdfPage, imGearIOStream, 0, ImGearSavingModes.OVERWRITE, ImGearSavingFormats.PDF);
                              }
                          }
                      }
                    );
                    using (FileStream stream = new FileStream(tempFileName, FileMode.Open, FileAccess.Read))
                    {
                        pdfPage = ImGearFileFormats.LoadPage(stream, 0, null) as ImGearPDFPage;
                    }
                }
                finally
                {
                    if (File.Exists(tempFileName))
                    {
                        File.Delete(tempFileName);
                    }
                }
                // Null when loading yields something other than a PDF page.
                return pdfPage;
            }
        }
        #endregion
        #region Publics Properties

        internal WNC EngineManager
        {
            get
            {
                return m_EngineManager;
            }
        }

        internal override EEB LC
        {
            get
            {
                ValidateObject();
                // A page without a PDF page reports the default value.
                if (m_PdfPage != null)
                {
                    return m_PdfPage.LC;
                }
                return EEB.DEFAULT;
            }
        }

        internal override ImGearVectorPage ParentPage()
        {
                // Always null for this page type.
                return null;
        }
        #endregion

        #region Publics Methods

        /// <summary><a id="ReleaseRenderCache_M_ImGear.Formats.Office.ImGearExcelSheetPage" />The <b>ReleaseRenderCache</b> method</summary>
		#region ReleaseRenderCache

		/// <overloads>The <b>ReleaseRenderCache</b> method
		/// releases all the used resources from the render pool dedicated to this page.</overloads>
		/// <summary>
		/// <b>ReleaseRenderCache</b> method
		/// releases all the used resources from the render pool dedicated to this page.
		/// </summary>
		#endregion
		#region ReleaseRenderCache_M
		public void ReleaseRenderCache()
		{
           
		}
		#endregion

		/// <summary><a id="Clone_M_ImGear.Formats.Office.ImGearExcelSheetPage" /> Overrides <see cref="ImageGear.Core.ImGearPage.Clone">ImGearPage.Clone</see>.</summary>
		#region Clone

		/// <overloads><a id="Clone_Overloads_M_ImGear.Formats.Office.ImGearExcelSheetPage" />Clones an ImGearExcelSheetPage object and returns the clone.</overloads>
		/// <summary>
		/// <para>Clones an ImGearExcelSheetPage object and returns the clone.</para>
		/// </summary>
		/// <returns>An ImGearExcelSheetPage object.</returns>
		#endregion
		#region Clone_M
        public override ImGearPage Clone()
        {
            // Cloning a deleted page throws.
            ValidateObject();
            ImGearExcelSheetPage excelSheetPage = null;

            if (m_PdfPage != null)
            {
                ImGearPDFPage pdfClone = null;
                m_EngineManager.J(
                    delegate
                    {
                        pdfClone = m_PdfPage.Clone() as ImGearPDFPage;
                    }
                );
                // The clone has no owning document and keeps the source index, so it stays valid
                // under ValidateObject.
                excelSheetPage = new ImGearExcelSheetPage(m_EngineManager, null, pdfClone, m_PageIndex);
        
            }
            // Null if there is no PDF page.
            return excelSheetPage;
		}
		#endregion

		/// <summary>
		/// Overrides ImGearVectorPage.Rasterize( ).
		/// Resolution used to re-rasterize the page will be the resolution returned by XResolution and YResolution.
		/// </summary> 
		#region Rasterize

		/// <overloads>
		/// <para>Rasterize overloads:</para>
		/// <para><see cref="M:ImageGear.Formats.Office.ImGearExcelSheetPage.Rasterize()"/> - Overrides
		/// ImGearVectorPage.Rasterize().</para>
		/// <para><see cref="M:ImageGear.Formats.Office.ImGearExcelSheetPage.Rasterize(System.Int32, System.Int32, System.Int32)"/> - Overrides
		/// ImGearVectorPage.Rasterize(int, int, int).</para>
		/// </overloads>
		/// <summary>
		/// <para>Overrides ImGearVectorPage.Rasterize( ).
		/// Resolution used to re-rasterize the page will be the resolution returned by XResolution and YResolution.
		/// </para>
		/// </summary>
		/// <returns></returns>
		#endregion
		#region Rasterize_M
		public override ImageGear.Core.ImGearRasterPage Rasterize()
		{
			ImGearRasterPage rasterizedPage = null;
			ValidateObject();
            // Returns null instead of throwing when there is no PDF page.
            if (m_PdfPage != null)
			{
				m_EngineManager.J(
					delegate
					{
                        rasterizedPage = m_PdfPage.Rasterize();
					}
				);
			}
			return rasterizedPage;
		}
		#endregion

		#region Rasterize

		/// <summary>
		/// <para>Overrides ImGearVectorPage.Rasterize(int bitDepth, int resolutionX, int resolutionY)</para>
		/// </summary>
		/// <param name="bitDepth">The desired bit depth.</param>
		/// <param name="resolutionX">The desired X resolution.</param>
		/// <param name="resolutionY">The desired Y resolution.</param>
		/// <returns>An ImGearRasterPage object.</returns>
		#endregion
		#region Rasterize_M
		public override ImageGear.Core.ImGearRasterPage Rasterize(int bitDepth, int resolutionX, int resolutionY)
		{
			ImGearRasterPage rasterizedPage = null;
			ValidateObject();
			// Resolutions below 1 are rejected before any rendering.
			if (resolutionX < 1 || resolutionY < 1)
			{
				ImGearException.ThrowError(ImGearErrorCodes.VectorRasterizeError, LOC.B(2755));
			}
            if (m_PdfPage != null)
			{
				m_EngineManager.J(
					delegate
					{
                        rasterizedPage = m_PdfPage.Rasterize(bitDepth, resolutionX, resolutionY);
					}
				);
			}
            return rasterizedPage;
        }
        #endregion

        /// <summary>
		/// <para> Rasterizes this ImGearExcelSheetPage according the to specified <paramref name="resolutionX"/> and
		/// <paramref name="resolutionY"/>. Resolution used to re-rasterize this page will
		/// be the resolution returned by the XResolution and YResolution methods.</para>
		/// </summary>
		/// <param name="resolutionX">The desired X resolution.</param>
		/// <param name="resolutionY">The desired Y resolution.</param>
		/// <returns>An ImGearRasterPage object.</returns>
		#region Rasterize

		/// <overloads>
		/// <para>Rasterize overloads:</para>
		/// <para><see cref="M:ImageGear.Formats.Office.ImGearExcelSheetPage.Rasterize()"/> - Overrides
		/// ImGearVectorPage.Rasterize().</para>
		/// <para><see cref="M:ImageGear.Formats.Office.ImGearExcelSheetPage.Rasterize(System.Int32, System.Int32, System.Int32)"/> - Overrides
		/// ImGearVectorPage.Rasterize(int, int, int).</para>
		/// </overloads>
		/// <summary>
		/// <para> Rasterizes this ImGearExcelSheetPage according the to specified <paramref name="resolutionX"/> and
		/// <paramref name="resolutionY"/>. Resolution used to re-rasterize this page will
		/// be the resolution returned by the XResolution and YResolution methods.</para>
		/// </summary>
		#endregion
		#region Rasterize_M
		public ImageGear.Core.ImGearRasterPage Rasterize(double resolutionX, double resolutionY)
		{
			ImGearRasterPage rasterizedPage = null;
			ValidateObject();
			// Checked as doubles before truncation, so 1.9 passes and renders at 1; 0.5 is
			// rejected.
			if (resolutionX < 1 || resolutionY < 1)
			{
				ImGearException.ThrowError(ImGearErrorCodes.VectorRasterizeError, LOC.B(2755));
			}
            if (m_PdfPage != null)
			{
				m_EngineManager.J(
					delegate
					{
                        // Always renders at 24 bits per pixel; the fractional part of each
                        // resolution is dropped.
                        rasterizedPage = m_PdfPage.Rasterize(24, (int)resolutionX, (int)resolutionY);
					}
				);
			}
            return rasterizedPage;
        }
        #endregion

        /// <summary>
        /// No range check here; width and height go straight to the PDF page.
        /// </summary>
        internal override ImageGear.Core.ImGearRasterPage RasterizeAt(int bitDepth, double destWidth, double destHeight)
        {
            ImGearRasterPage rasterizedPage = null;
            ValidateObject();
            if (m_PdfPage != null)
			{
				m_EngineManager.J(
					delegate
					{
                        rasterizedPage = m_PdfPage.RasterizeAt(bitDepth, destWidth, destHeight);
					}
				);
            }
            return rasterizedPage;
        }

        internal ImageGear.Core.ImGearRasterPage RasterizeRegion(ImGearDoublePoint position, ImGearSize size,
            double destWidth, double destHeight)
        {
            ImGearRasterPage rasterizedPage = null;
            ValidateObject();
            // Destination sizes below 1 are rejected; the region is always rendered at 24 bits per
            // pixel.
            if (destWidth < 1 || destHeight < 1)
            {
                ImGearException.ThrowError(ImGearErrorCodes.VectorRasterizeError, LOC.B(2755));
            }

            if (m_PdfPage != null)
			{
				m_EngineManager.J(
					delegate
					{
                        rasterizedPage = m_PdfPage.Rasterize( position, size, 24, destWidth, destHeight );
					}
				);
            }
            return rasterizedPage;
        }

        /// <exclude>Hidden because does nothing for this class.</exclude>
        /// <summary>
        /// This method is not implemented and will not change the attribute state.
        /// </summary>
        /// <param name="DashStyle">The new ImGearVectorPageDashStyle attribute.</param>
        #region DashStyle
        internal override void SetBounds( Palettes.IRectangleSource DashStyle)
		{
			ImGearException.ThrowError(ImGearErrorCodes.NotImplemented, LOC.B(4336));
		}
		#endregion

		/// <exclude>Hidden because does nothing for this class.</exclude>
        /// <summary>
        /// This method is not implemented and will not change the attribute state.
        /// </summary>
        /// <param name="FillMode">The new ImGearVectorPageRule attribute.</param>
        #region FillMode
        internal override void SetResolution( Palettes.IFloatProperties FillMode)
		{
			ImGearException.ThrowError(ImGearErrorCodes.NotImplemented, LOC.B(4449));
		}
		#endregion
		
		/// <exclude>Hidden because does nothing for this class.</exclude>
        /// <summary>
        /// This method is not implemented and will not change the attribute state.
        /// </summary>
        /// <param name="FillColor">The new ImGearVectorPageColor attribute.</param>
        /// <param name="StrokeColor">The new ImGearVectorPageColor attribute.</param>
        /// <param name="TextColor">The new ImGearVectorPageColor attribute.</param>
        /// <param name="BackColor">The new ImGearVectorPageColor attribute.</param>
        #region SetColors
        internal override void SetRegion(int FillColor, int StrokeColor, int TextColor, int BackColor)
		{
			ImGearException.ThrowError(ImGearErrorCodes.NotImplemented, LOC.B(4566));
		}
		#endregion

        /// <summary>
        /// Passes the line cap mode to the underlying PDF page.
        /// </summary>
        /// <param name="mode">The ImGearVectorPageLineCapMode mode.</param>
        #region LineCapMode
        internal override void ApplyOptions( Palettes.IRectangleProperties mode)
        {
            // Does nothing for a page with no PDF page or one already deleted.
            if (m_PdfPage != null && m_PageIndex >= 0)
            {
                m_EngineManager.J(
                    delegate
                    {
                        m_PdfPage.ApplyOptions(mode);
                    }
                );
            }
        }
		#endregion

		#region SetDocument

		/// <summary>
		/// <para>Associates this page with a new ImGearDocument.</para>
		/// <para> Changes the ImGearDocument that contains this page.</para>
		/// </summary>
		/// <param name="imGearDocument">A new ImGearDocument to be associated with this ImGearPage.</param>
		/// <exceptions>
		/// ImGearException.ThrowError()
		/// </exceptions>
		/// <seealso cref="ImageGear.Core.ImGearDocument"/>
		/// <seealso cref="ImageGear.Core.ImGearPage"/>
		#endregion
		#region SetDocument_M
		internal override void WB(ImGearDocument imGearDocument)
		{
            ValidateObject();
            base.WB(imGearDocument);
		}
		#endregion

		#region Delete
		internal override void XB()
		{
            ValidateObject();
            base.XB();
            // Set after the base delete so any later call to this page throws
            // ObjectDisposedException.
            m_PageIndex = -1;
		}
        #endregion

        #region ValidateObject
        internal void ValidateObject()
        {
            // Any negative index counts as disposed, including the -1 set by XB.
            if (m_PageIndex < 0)
            {
                throw new ObjectDisposedException(LOC.B(5042), (Exception)null);
            }
        }
        #endregion

        #region ImGearVectorPage class functions

        // cropping, rotation and region edits are all not implemented for a sheet page
        internal override Palettes.Permissions Capabilities() { return Palettes.Permissions.None; }

        internal override bool CanSaveAs(ImGearSavingFormats fmt)
		{
			// Only the sheet document format can be saved natively.
			return fmt == ImGearSavingFormats.ExcelSheetDocument;
		}
        #endregion

 		/// <summary>
		/// <para>Saves a page to an IImGearIOStream in the format specified, for the mode specified. </para>
		/// </summary> 
		/// <param name="stream">Identifies the stream of an IO object (IImGearIOStream) to
		/// which the image on this page will be stored.</param>
		/// <param name="pageIndex">The index of the page being saved.</param>
		/// <param name="filter">The mode to be used - From enumeration ImGearSavingModes.</param>
		/// <param name="format">The format to be saved - From enumeration ImGearSavingFormats.</param>
		/// <returns>true if successful; otherwise false.</returns>
		#region SaveCore_M
		internal override bool HandlesRegion( Palettes.BinaryStream stream, int pageIndex, int filter, int format)
		{
			// Any save failure is swallowed and reported only as false.
			try
			{
                m_EngineManager.J(
                    delegate
                    {
                        ImGearFileFormats.SavePageCore(m_PdfPage, stream, pageIndex, (ImGearSavingModes)filter, (ImGearSavingFormats)format, null);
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

		/// <summary>
		/// <para> Release the image drawn in a display context or an off-screen area for the specified page.</para> 
		/// <para> This method should be called when the underlying pixel data of a page has been changed.</para>
		/// </summary>
		#region InvalidateDrawCache

		/// <overloads><a id="InvalidateDrawCache_Overloads_M_ImageGear.Formats.Office.ImGearExcelSheetPage" />The <b>InvalidateDrawCache</b> method releases the cached draw image on the ImGearExcelSheetPage object.</overloads>
		/// <summary>
		/// <para> Release the image drawn in a display context or an off-screen area for the specified page.</para> 
		/// <para> This method should be called when the underlying pixel data of a page has been changed.</para>
		/// </summary>
		#endregion
		#region InvalidateDrawCache_M
		internal override void ReleaseResources()
		{
            // Releasing the render cache does nothing here, so this call has no effect.
            ReleaseRenderCache();
        }
        #endregion

        internal void ProperDispose()
        {
            // PDF disposal errors are swallowed so the page is still unregistered and its
            // finalizer suppressed.
            m_EngineManager.J(
                delegate
                {
                    try
                    {
                        if (m_PdfPage != null)
                        {
                            m_PdfPage.Dispose();
                        }
                    }
                    catch (System.Exception)
                    { 
                    }
                }
            );
            m_EngineManager.I(this);
            GC.SuppressFinalize(this);
        }
        #endregion

    }
}
