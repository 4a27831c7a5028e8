/*
 * Wraps a PDF page produced from a PowerPoint slide and exposes it as a vector page. Every
 * operation on the wrapped ImGearPDFPage runs as a delegate through the shared WNC manager's J
 * method, including rasterizing, rotating, cloning, saving and disposal. The constructor registers
 * the page with the manager through H, and FD disposes the PDF page and unregisters through I; FD
 * also runs from the finalizer. index is -1 for clones and after XB, and ApplyOptions acts only
 * while it is 0 or more.
 */
using System;
using ImageGear.Core;
using ImageGear.Processing;
using ImageGear.Formats.PDF;
using A;

namespace ImageGear.Formats.Office
{
    /// <summary>
    /// The <see cref="ImGearPowerPointPage"/> class represents a power point page.
    /// </summary>
	public class ImGearPowerPointPage : ImGearVectorPage, TRC
    {
        /// <summary>
        /// Shared with the handler that loaded the page and with every clone, so all of them route
        /// their work through the same J.
        /// </summary>
        private readonly WNC manager;
        private ImGearPDFPage currentPDFPage;
        private int index = -1;
        private static short pdfResolution = 72;
        private static short screenResolution = 96;

        internal ImGearPowerPointPage(WNC powerPointManager, ImGearPDFPage currPdfPage, int pageIndex)
        {
            // currPdfPage must not be null, because its DIB is read here to set VC.
            currentPDFPage = currPdfPage;
            VC = ((ImGearPage)currentPDFPage).DIB;
            index = pageIndex;
            manager = powerPointManager;
            // This registration is undone only by FD.
            manager.H(this);
        }

        ///<inheritdoc />
        ~ImGearPowerPointPage()
        {
            // Covers pages that were never released explicitly; FD suppresses finalization, so FD
            // does not run twice.
            FD();
        }

        #region TRC Members

        ImGearPDFPage TRC.TC
        {
            get
            {
                //export the page to a temporary PDF file and load it back
                string tempFile = System.IO.Path.GetTempFileName();
                ImGearPDFPage pdfPage = null;
                try
                {
                    // Only the save runs through J. The reload from the temporary file happens
                    // outside it and yields a page independent of currentPDFPage, which LC
                    // disposes after use.
                    manager.J(new WNC.TNC(() =>
                    {
                        using (System.IO.FileStream fileAsStream = new System.IO.FileStream(tempFile, System.IO.FileMode.OpenOrCreate, System.IO.FileAccess.Write))
                        {
                            ImGearFileFormats.SavePage((ImGearPage)currentPDFPage, fileAsStream, ImGearSavingFormats.Pdf);
                        }
                    }));
                    using (System.IO.Stream stream = new System.IO.FileStream(tempFile, System.IO.FileMode.Open, System.IO.FileAccess.Read))
                    {                        
                        // Null options load with defaults; a result that is not an ImGearPDFPage
                        // becomes null through the as cast.
                        pdfPage = ImGearFileFormats.LoadPage(stream, 0, (ImGearLoadOptions)null) as ImGearPDFPage;
                    }
                }
                finally
                {
                    if (System.IO.File.Exists(tempFile))
                    {
                        //delete it immediately
                        System.IO.File.Delete(tempFile);
                    }
                }
                return pdfPage;
            }
        }

        internal static short DD
        {
            get { return pdfResolution; }
        }

        internal static short ED
        {
            get { return screenResolution; }
        }

        /// <summary>
        /// Reads LC from a temporary copy rather than from currentPDFPage and disposes that copy
        /// afterwards; with no PDF page it returns EEB.Power.
        /// </summary>
        internal override EEB LC
        {
            get 
            {
                if (currentPDFPage != null)
                {
                    using (ImGearPDFPage pdfCopy = ((TRC)this).TC)
                    {
                        return ((ImGearVectorPage)pdfCopy).LC;
                    }
                }
                else
                {
                    return EEB.Power;
                }
            }
        }
        #endregion

        #region public methods
        /// <summary>
        /// Releases the render cache. This page keeps no render cache, so nothing is released.
        /// </summary>
        public void ReleaseRenderCache()
        {
        }

        ///<inheritdoc />
        public override ImGearPage Clone()
        {
          ImGearPowerPointPage clone = null;
          if (currentPDFPage != null)
          {
            ImGearPDFPage clonePage = null;
            this.manager.J( new WNC.TNC( ()=>
            {
              clonePage = ((ImGearPage)currentPDFPage).Clone() as ImGearPDFPage;
            } ) );
            // The clone shares the manager and gets index -1, so ApplyOptions does nothing on it;
            // with no PDF page, Clone returns null.
            clone = new ImGearPowerPointPage(manager, clonePage, -1);
          }
          return clone;
        }

        /// <summary>
        /// Rasterizes this page.
        /// </summary>
        /// <returns>The rasterized page.</returns>
        public override ImGearRasterPage Rasterize()
        {
          ImGearRasterPage rasterized = null;
          if (currentPDFPage != null)
          {
            this.manager.J( new WNC.TNC( ()=>
            {
              rasterized = ((ImGearVectorPage)currentPDFPage).Rasterize();
            } ) );
          }
          return rasterized;
        }
        
        /// <summary>
        /// Rasterizes this page with the given bit depth and resolution.
        /// </summary>
        /// <param name="bitDepth">Bit depth of the resulting raster page.</param>
        /// <param name="resolutionX">Horizontal resolution of the resulting raster page, DPI.</param>
        /// <param name="resolutionY">Vertical resolution of the resulting raster page, DPI.</param>
        /// <returns>
        /// A rasterized image of the page.
        /// </returns>
        public override ImGearRasterPage Rasterize(int bitDepth, int resolutionX, int resolutionY)
        {
          // Resolutions below 1 are rejected before any work; a null PDF page then yields null
          // rather than an error.
          if (resolutionX < 1 || resolutionY < 1)
          {
            ImGearException.ThrowError(ImGearErrorCodes.RasterizationOptionsError, LOC.B(2755));
          }
          ImGearRasterPage rasterized = null;
          if (currentPDFPage != null)
          {
            this.manager.J( new WNC.TNC( ()=>
            {
              rasterized = ((ImGearVectorPage)currentPDFPage).Rasterize(bitDepth, resolutionX, resolutionY);
            } ) );
          }
          return rasterized;
        }

      /// <summary>
      /// Rasterizes this page.
      /// </summary>
      /// <param name="resolutionX">Resolution in X axis.</param>
      /// <param name="resolutionY">Resolution in Y axis.</param>
      /// <returns>A rasterized image of the page.</returns>
      public ImGearRasterPage Rasterize(double resolutionX, double resolutionY)
      {
        if (resolutionX < 1 || resolutionY < 1)
        {
          ImGearException.ThrowError(ImGearErrorCodes.RasterizationOptionsError, LOC.B(2755));
        }
        ImGearRasterPage rasterized = null;
        if (currentPDFPage != null)
        {
          this.manager.J( new WNC.TNC( ()=>
          {
            // Resolutions are truncated to int and the bit depth is fixed at 24. For example,
            // 150.9 by 72.4 rasterizes at 150 by 72 DPI, while 0.5 is already rejected by the
            // check above.
            rasterized = ((ImGearVectorPage)currentPDFPage).Rasterize(24, (int)resolutionX, (int)resolutionY);
          } ) );
        }
        return rasterized;
      }

        internal void FD()
        {
            try
            {
                if (currentPDFPage != null)
                {
                    // Dispose failures are swallowed so that unregistering and SuppressFinalize
                    // still happen, which matters when FD runs from the finalizer.
                    manager.J(new WNC.TNC(DisposePdfPage));
                }
            }
            catch (Exception)
            {
            }
            manager.I(this);
            System.GC.SuppressFinalize(this);
        }

        internal override ImGearRasterPage RasterizeAt(int bitDepth, double width, double height)
        {
          ImGearRasterPage rasterized = null;
          if (currentPDFPage != null)
          {
            this.manager.J( new WNC.TNC( ()=>
            {
              rasterized = ((ImGearVectorPage)currentPDFPage).RasterizeAt(bitDepth, width, height);
            } ) );
          }
          return rasterized;
        }

        internal ImGearRasterPage GD(ImGearDoublePoint startPoint, ImGearSize size, double dpiX, double dpiY)
        {
            if (dpiX < 1 || dpiY < 1)
            {
                ImGearException.ThrowError(ImGearErrorCodes.RasterizationOptionsError, LOC.B(2755));
            }
            ImGearRasterPage rasterized = null;
            if (currentPDFPage != null)
            {
                manager.J(new WNC.TNC(() =>
                {
                    // Renders only the area starting at startPoint with the given size, always at
                    // 24 bits.
                    rasterized = currentPDFPage.Rasterize(startPoint, size, 24, dpiX, dpiY);
                }));
            }
            return rasterized;
        }

        #endregion

        internal override void SetBounds( Palettes.IRectangleSource value)
        {
            ImGearException.ThrowError(ImGearErrorCodes.MethodInvalid, LOC.B(2826));
        }

        internal override void SetResolution( Palettes.IFloatProperties rotation)
        {
            manager.J(new WNC.TNC(delegate
            {
                //convert from ImGearRotationAngles to ImGearRotationValues 
                ImGearRotationValues value = (ImGearRotationValues)(Math.Abs((int)rotation.Resolution() % 360) / 90);
                // The angle is cast to int, reduced modulo 360, made positive and divided by 90.
                // So 270 gives 3, -90 gives 1, 450 gives 1, and 45 truncates to 0.
                ImGearProcessing.Rotate(currentPDFPage, value);
                // VC is read again from the rotated page's DIB so the wrapper matches the new
                // orientation.
                VC = ((ImGearPage)currentPDFPage).DIB;
            }));
        }

        internal override void SetRegion(int left, int top, int rght, int bottm)
        {
            ImGearException.ThrowError(ImGearErrorCodes.MethodInvalid, LOC.B(2949));
        }

        internal override void ApplyOptions( Palettes.IRectangleProperties dataSource)
        {
            if (currentPDFPage != null)
            {
                // Pages with index -1, meaning clones or pages after XB, skip the call entirely.
                if (index >= 0)
                {
                    manager.J(new WNC.TNC(delegate
                    {
                        ((ImGearVectorPage)currentPDFPage).ApplyOptions(dataSource);
                    }));
                }
            }
        }

        internal override void WB(ImGearDocument documentToDispose)
        {
            base.WB(documentToDispose);
        }

        internal override void XB()
        {
          base.XB();
          // Sets index to -1 so later ApplyOptions calls on this page do nothing.
          index = -1;
        }

        // rotation goes to the PDF page; cropping and region edits are refused
        internal override Palettes.Permissions Capabilities() { return Palettes.Permissions.Rotate; }

        /// <summary>
        /// Only MsPowerPoint is accepted; every other format returns false.
        /// </summary>
        internal override bool CanSaveAs(ImGearSavingFormats format)
        {
          if( format == ImGearSavingFormats.MsPowerPoint )
          {
            return true;
          }
          return false;
        }

        internal override void ReleaseResources()
        {
            ReleaseRenderCache();
        }

        internal override bool HandlesRegion( Palettes.BinaryStream stream, int countPages, int savingMode, int savingFormat)
        {
            try
            {
                manager.J( new WNC.TNC( ()=>
                {
                    // Any exception that reaches this method from the save is caught and reported
                    // as false rather than thrown.
                    ImGearFileFormats.SavePageCore((ImGearPage)currentPDFPage, stream, countPages, (ImGearSavingModes)savingMode, (ImGearSavingFormats)savingFormat, (ImGearSaveOptions)null);
                } ) );
                return true;
            }
            catch(Exception)
            {
                return false;
            }
        }

        #region Private methods

        private void DisposePdfPage()
        {
            // Called only through J from FD, and only when currentPDFPage is not null.
            currentPDFPage.Dispose();
        }
        #endregion
    }
}
