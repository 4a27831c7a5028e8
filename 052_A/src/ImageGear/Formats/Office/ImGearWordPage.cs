namespace ImageGear.Formats.Office
{
	using System;
	using System.IO;


	using ImageGear.Core;
	using ImageGear.Formats.PDF;
	using ImageGear.Formats;
	using ImageGear.Processing;


	using A;


    /// <summary>
	/// Summary description for ImGearWordPage.
	/// </summary>
	public class ImGearWordPage : ImGearVectorPage, TRC
	{
		#region Static
		/// <summary>
		/// Unit size in DIPs
		/// </summary>
		static private short unitDips = 72;
		/// <summary>
		/// Screen resolution in DPI
		/// </summary>
		static private short screenResolution = 96;
        #endregion

        #region Constructor

        /// <summary>
        /// The page registers itself with the wrapper here, and Destroy unregisters it, so the two
        /// calls must stay paired.
        /// </summary>
        internal ImGearWordPage( WNC officeComWrapper, ImGearPDFPage pdfPageStub, int disposed )
        {
            m_PDFPageStub = pdfPageStub;
            // The page's image info is taken from the PDF stub and must be refreshed whenever the
            // stub changes shape, as DC does.
            VC = m_PDFPageStub.DIB;
            // A value of zero or more means the page is live. Negative means disposed, and most
            // operations then throw.
            m_disposed = disposed;
            m_officeComWrapper = officeComWrapper;
            m_officeComWrapper.H( this );
        }

        /// <summary>
        /// The finalizer only runs if Destroy was never called, because Destroy suppresses
        /// finalization.
        /// </summary>
        ~ImGearWordPage()
        {
            Destroy();
        }
        #endregion Constructor

        /// <summary>
        /// Event fires upon page destroy.
        /// </summary>
        public event EventHandler PageDestroyed;

		#region Members

		/// <summary>
		/// Office wrapper
		/// </summary>
		readonly WNC m_officeComWrapper;
		/// <summary>
		/// Stub for the page in PDF format.
		/// </summary>
		private ImGearPDFPage m_PDFPageStub;
		/// <summary>
		/// Dispose flag
		/// </summary>
		private int m_disposed = -1;

		#endregion Members

		#region Extended properties

		/// <summary>
		/// Extracts and returns a copy of the PDF stub page.
		/// </summary>
		/// <returns>Copy of the PDF stub page.</returns>
		ImGearPDFPage TRC.TC
		{
			get	
			{
				// Stays null if the reloaded file does not load as a PDF page.
				ImGearPDFPage pdfPageStub = null;
				// The copy round-trips through a temp file: it is written on the office thread and
				// read back here, giving a page independent of the stub. The file is deleted in
				// finally even when saving or loading fails.
				var tempFile = Path.GetTempFileName();
				try
				{
					// this action must be performed on office thread, and synchronously, so the Stream is kept on the same thread as well
					m_officeComWrapper.J(() =>
					{
						using (var tempFileStream = new FileStream(tempFile, FileMode.OpenOrCreate, FileAccess.Write))
						using (var outSource = Palettes.BinaryStream.OpenStream(tempFileStream))
							ImGearFileFormats.SavePageCore(m_PDFPageStub, outSource, 0, ImGearSavingModes.OVERWRITE, ImGearSavingFormats.PDF);
					});

					// Creates and loads PDF page from PDF temp file stream 
					using (var tempFileStream = new FileStream(tempFile, FileMode.Open, FileAccess.Read))
						pdfPageStub = ImGearFileFormats.LoadPage(tempFileStream, 0, null) as ImGearPDFPage;
				}
				finally
				{
					// remove the temp file
					if (File.Exists(tempFile))
						File.Delete(tempFile);
				}
				return pdfPageStub;
			}
		}// PDFPageStub


		/// <summary>
		/// Returns unit size in DIPs
		/// </summary>
		internal static short UnitDips
		{
			get { return unitDips; }
		}// UnitDips

		/// <summary>
		/// Returns screen resolution in DPI
		/// </summary>
		internal static short ScreenResolution
		{
			get { return screenResolution; }
		}// ScreenResolution

		/// <summary>
		/// Returns wrapper of the office COM objects
		/// </summary>
		internal WNC OfficeComWrapper
		{
			get
			{
				return m_officeComWrapper;
			}
		}// OfficeCOMWrapper

		/// <summary>
		/// Returns resolution of the image data.
		/// </summary>
		internal override EEB LC
		{
			get
			{
				// Throws ObjectDisposedException once the page has been disposed, even though the
				// fallback value below needs no stub.
				ThrowExceptionIfInvalidState();
				if ( m_PDFPageStub != null )
					return m_PDFPageStub.LC;
				else
					return EEB.BlackAndWhite;
			}
		}// ImageResolution


		#endregion Extended properties


		#region Public methods

		/// <summary>
		/// Clones the page including the page stub and properties.
		/// </summary>
		/// <returns>Cloned page.</returns>
		/// <exception cref="ImGearCoreException">Thrown when the page or page stub cannot be cloned.</exception>
		public override ImGearPage Clone()
		{
			// The clone shares this page's wrapper and disposed state, and no state check is made
			// first.
			ImGearPDFPage clonedPage = null;
			m_officeComWrapper.J( () => {
				clonedPage = m_PDFPageStub.Clone() as ImGearPDFPage;
			});

			return new ImGearWordPage( m_officeComWrapper, clonedPage, m_disposed );
		}// Clone()


		/// <summary>
		/// Rasterizes to 96 DPI 24 bpp.
		/// </summary>
		/// <returns>Result of rasterizing.</returns>
		public override ImGearRasterPage Rasterize()
		{
			ThrowExceptionIfInvalidState();
			// 24 bpp at 96 DPI on both axes.
			return Rasterize( 24, screenResolution, screenResolution );
		}// Rasterize()

		/// <summary>
		/// Rasterizes to the given resolution and bit depth.
		/// </summary>
		/// <param name="bitDepth">Desired bit depth of the image object that is returning.</param>
		/// <param name="resolutionX">New horizontal resolution of the image</param>
		/// <param name="resolutionY">New vertical resolution of the image</param>
		/// <returns>Result of rasterizing with bitDepth bits per pixel on specified resolution.</returns>
		public override ImGearRasterPage Rasterize( int bitDepth, int resolutionX, int resolutionY )
		{
			ThrowExceptionIfInvalidState();

			// A zero or negative resolution is rejected before any scale is computed.
			if ( resolutionX < 1 || resolutionY < 1 )
				ImGearException.ThrowError( ImGearErrorCodes.InvalidArgument, LOC.B( 2755 ) );

			// convert image sizes to "pixels"
			double scaleX = (double)( resolutionX ) / (double)DIB.I() * UnitDips;
			double scaleY = (double)(resolutionY) / (double)DIB.J() * UnitDips;
			ImGearRasterPage resultRasterPage = 	null;
			m_officeComWrapper.J( () => {
				// The scales are truncated to integers, so the raster's own resolution can drift.
				// It is overwritten below with the exact requested values.
				resultRasterPage = m_PDFPageStub.Rasterize( bitDepth, (int)scaleX, (int)scaleY );
			});
			// due to rounding
			resultRasterPage.DIB.ImageResolution = 
				new ImGearResolution( resolutionX, 1,
				resolutionY, 1, ImGearResolutionUnits.Inch );
			return resultRasterPage;
		}// Rasterize()

		/// <summary>
		/// Rasterizes to the given resolution with 24 BPP.
		/// </summary>
		/// <param name="resolutionX">Desired horizontal resolution of the result image.</param>
		/// <param name="resolutionY">Desired vertical resolution of the result image.</param>
		/// <returns>Result of rasterizing with 24 bits per pixel on specified resolution.</returns>
		/// <exception cref="ImGearCoreException">Thrown when the page cannot be rasterized.</exception>
		public ImGearRasterPage Rasterize( double resolutionX, double resolutionY )
		{
			ThrowExceptionIfInvalidState();
			// Fractional resolutions are truncated, for example 150.9 becomes 150.
			return Rasterize( 24, (Int32)resolutionX, (Int32)resolutionY );
		}// Rasterize()


		/// <summary>
		/// Releases the cache used to rasterize this page.
		/// </summary>
		public void ReleaseRenderCache()
		{

		}
        #endregion Public methods

        #region Internal methods

        /// <summary>
        /// The stub is disposed on the office thread, then the page unregisters from the wrapper,
        /// and finalization is suppressed so cleanup happens only once.
        /// </summary>
        internal void Destroy()
        {
            m_officeComWrapper.J( DestroyUnmanaged );
            m_officeComWrapper.I( this );
            GC.SuppressFinalize( this );
        }// Destroy()

        internal override ImGearRasterPage RasterizeAt( int bitDepth, double scaleX, double scaleY )
		{
			ThrowExceptionIfInvalidState();

			ImGearRasterPage resultRasterPage = null;
			m_officeComWrapper.J( () => {
				resultRasterPage = m_PDFPageStub.RasterizeAt( bitDepth, scaleX, scaleY );
			});

			// The resolution is rebuilt from page resolution times scale, rounded to nearest. For
			// example, 96 * 1.5 + 0.5 = 144.5, which becomes 144.
			resultRasterPage.DIB.ImageResolution = 
				new ImGearResolution( (int)(DIB.I() * scaleX + 0.5),	1,
				(int)(DIB.J() * scaleY + 0.5), 1, ImGearResolutionUnits.Inch );
			return resultRasterPage;
		}


		internal ImGearRasterPage RasterizeRegion( ImGearDoublePoint position, ImGearSize pageSize, double resolutionX, double resolutionY )
		{
			ThrowExceptionIfInvalidState();
			if ( resolutionX < 1 || resolutionY < 1 )
				ImGearException.ThrowError( ImGearErrorCodes.InvalidArgument, LOC.B( 2755 ) );

			ImGearRasterPage resultRasterPage = null;
			m_officeComWrapper.J( () => {
				// Always rasterizes at 24 bpp; only the region and the resolution vary.
				resultRasterPage = m_PDFPageStub.Rasterize( position, pageSize, 24, resolutionX, resolutionY );
			});
			return resultRasterPage;
		}


		internal override void SetBounds( Palettes.IRectangleSource cropParams )
		{
			ImGearException.ThrowError( ImGearErrorCodes.MethodNotSupported, LOC.B( 7651 ) );
		}// cropping is not supported


		/// <summary>
		/// Rotates the page.
		/// </summary>
		/// <param name="rotateParams">Rotation paramaters</param>
		internal override void SetResolution( Palettes.IFloatProperties rotateParams )
		{
			m_officeComWrapper.J(
				() =>
				{
					// The angle is reduced to quarter turns. For example, 270 gives 3, -90 gives 1
					// because the absolute value is taken, and 45 gives 0.
					ImGearRotationValues angle = ( ImGearRotationValues )( Math.Abs( (int)rotateParams.Resolution() % 360 ) / 90 );
					ImGearProcessing.Rotate( m_PDFPageStub, angle ); 
				});
			// Rotation can swap width and height, so the image info is re-read from the stub.
			this.VC = m_PDFPageStub.DIB;
		}// DoRotate


		internal override void SetRegion( int x, int y, int width, int height )
		{
			ImGearException.ThrowError( ImGearErrorCodes.MethodNotSupported, LOC.B( 7762 ) );
		}


		/// <summary>
		/// Redacts the page.
		/// </summary>
		/// <param name="imGearPageRedactParams">Paramaters for redaction.</param>
		internal override void ApplyOptions( Palettes.IRectangleProperties imGearPageRedactParams )
		{
			// On a disposed page, or one with no stub, redaction is skipped silently instead of
			// throwing.
			if ( m_PDFPageStub != null && m_disposed >= 0 )
				m_officeComWrapper.J(
					() => { m_PDFPageStub.ApplyOptions( imGearPageRedactParams ); 
			} );
		}// DoRedact


        internal override void WB( ImGearDocument document )
        {
            base.WB( document );
        } // SetDocument

        internal override void XB()
        {
            base.XB();
            // Marks the page disposed after base cleanup, so later calls fail the state check,
            // then notifies subscribers.
            m_disposed = -1;
            if ( PageDestroyed != null )
                PageDestroyed( this, null );
        }// Dispose


        #endregion Methods



        #region Private methods

        internal void ThrowExceptionIfInvalidState()
		{
			// Check that we are disposed and throw ObjectDisposedException
			if ( m_disposed < 0 )
				throw new ObjectDisposedException( LOC.B( 7892 ), (Exception)null );
		}// ThrowExceptionIfInvalidState()

		/// <summary>
		/// This function checks to see if the page supports the passed in saving format.
		/// </summary>
		/// <param name="format">Format to check.</param>
		/// <returns>True if the format is supported, false otherwise.</returns>
		// rotation goes to the PDF page stub; cropping and region edits are refused
		internal override Palettes.Permissions Capabilities() { return Palettes.Permissions.Rotate; }

		internal override bool CanSaveAs( ImGearSavingFormats format )
		{
			// PDF only
			if ( format == ImGearSavingFormats.PDF )
				return true;
			// Every format other than PDF is reported as unsupported.
			return false;
		}// Supports()


		/// <summary>
		/// Stub saving
		/// </summary>
		/// <param name="sink">Stream to save to.</param>
		/// <param name="dataNumber">Page to write.</param>
		/// <param name="savingMode">Saving modes for this class (RW, Append, etc.)</param>
		/// <param name="savingFormat">Format to save to.</param>
		/// <returns>Has saved or not</returns>
		internal override bool HandlesRegion( Palettes.BinaryStream sink, int dataNumber, int savingMode, int savingFormat )
		{
			// "non-native" save modes first
			if ( savingFormat == (int)ImGearSavingFormats.PDF )
			{
				// using PDF format to do the work ... 

				bool hasSaved = false;
				// For PDF, the stub's own result is returned, and its exceptions are not caught.
				m_officeComWrapper.J(
					() => 
				{ hasSaved = m_PDFPageStub.HandlesRegion( sink, dataNumber, savingMode, savingFormat );
				} );
				return hasSaved; 
			} // if ( savingFormat == ImGearFormats.PDF )

			// native format from here down ...
			try
			{
				// For any other format, a failure is swallowed and reported as false.
				m_officeComWrapper.J( () => {
					ImGearFileFormats.SavePageCore( m_PDFPageStub, sink, dataNumber, (ImGearSavingModes)savingMode, (ImGearSavingFormats)savingFormat, null );
				});
				return true;
			}
			catch ( Exception ex )
			{
				// could not save
				return false;
			}
		}// SaveImGearImage()


		private void DestroyUnmanaged()
		{
			// it must be done on the same thread as page was created
			try
			{
				// Disposal errors are ignored so that Destroy always goes on to unregister the
				// page.
				if ( m_PDFPageStub != null )
					m_PDFPageStub.Dispose();
			}
			catch ( Exception ex )
			{
				// the object may be disposed already, so just catch the rest of exceptions
			}
		}// Destroy();

		#endregion Private methods

	}// class ImGearWordPage

} // namespace ImageGear.Formats.Office
