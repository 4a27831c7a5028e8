using MY = App.Core.PageMode;
using System;

using ImageGear.Core;
using ImageGear.Formats;
using ImageGear.Formats.Office;


using A;


namespace A
{
	/// <summary>
	/// Excel format handler implementation
	/// </summary>
	internal class ExcelFormatHandler : OfficeFormatHandler
	{
		#region Constructor
		/// <summary>
		/// Each Excel document this handler creates comes from the OfficeFormatHandler.EmptyDocumentFactory factory passed to the
		/// base.
		/// </summary>
		internal ExcelFormatHandler() : base( new OfficeFormatHandler.EmptyDocumentFactory() )
		{
		}// ImGearExcelFormatHandler()
		#endregion Constructor


		#region Handler Stuff
		/// <summary>
		/// Creates page overrides of format
		/// </summary>
		/// <returns>An instance of BY class</returns>
		public override BY PP()
		{
			// Excel has no page-level overrides, so this returns an empty override object.
			return new ExcelFormatHandler.ExcelPageOverrides();
		}// CreatePageOverrides()


		/// <summary>
		/// Specifies whether the file in question can be accessed as Excel.
		/// </summary>
		/// <param name="source">File access object</param>
		/// <returns>True if can load as Excel, false otherwise</returns>
		public override bool JP( VDB source )
		{
			// A null source is reported as "not Excel" instead of being passed to the detector.
			return ( source != null ) ? OfficeSchemaDetector.E( source, OfficeSchemaDetector.DetectedFormats.D ) : false;
		} // CanLoadFormat()


		/// <summary>
		/// Raster load is not supported for Excel pages.
		/// </summary>
		/// <param name="source">Data source to read from.</param>
		/// <param name="imageNumber">Number of the page to read.</param>
		/// <param name="loadOptions">The provided load options</param>
		/// <param name="pageOverrides">Page options to override default for this page</param>
		/// <returns>Always null.</returns>
		public override ImageGear.Core.ImGearRasterPage LP( VDB source, int imageNumber, MY loadOptions, BY pageOverrides )
		{
			// Pages are never loaded one at a time as raster images, so callers get null here and
			// must handle it.
			return null;
		}// LoadPageRaster()

		/// <summary>
		/// Vector load is not supported for Excel pages.
		/// </summary>
		/// <param name="source">Data source to read from.</param>
		/// <param name="imageNumber">Number of the page to read.</param>
		/// <param name="loadOptions">The provided load options</param>
		/// <param name="pageOverrides">Page options to override default for this page</param>
		/// <returns>Always null.</returns>
		public override ImageGear.Core.ImGearPage KP( VDB source, int imageNumber, MY loadOptions, BY pageOverrides )
		{
			// This always throws, so the return statement after it is never reached.
			ImGearException.ThrowError( ImGearErrorCodes.MethodNotSupported, LOC.B( 7973 ) );
			return null;
		}// LoadPageVector()


		/// <summary>
		/// This function saves the document as Excel.
		/// </summary>
		/// <param name="document">Document to be saved.</param>
		/// <param name="sink">Data sink to write to.</param>
		public override void OP( ImageGear.Core.ImGearDocument document, VDB sink, int pageNumber, ImageGear.Formats.ImGearCompressions compression, ImageGear.Formats.ImGearSavingModes savingMode, ImageGear.Formats.ImGearSaveOptions saveOptions, BY pageOverrides )
		{
			// A null document or one of another type fails the type check below and raises
			// NotSupportedException before any save is attempted.
			ImGearExcelBookDocument excelDocument = document as ImGearExcelBookDocument;
			if ( !( document is ImGearExcelBookDocument ) )
			{
				throw new NotSupportedException( LOC.B( 8209 ) );
			}
			// save document
			excelDocument.PB( sink, pageNumber, savingMode, saveOptions );
		}// SaveDocument()


		/// <summary>
		/// This function creates a ImGearExcelBookDocument from a file.
		/// </summary>
		/// <param name="fileName">Name of the file.</param>
		/// <returns>A ImGearExcelBookDocument from the file.</returns>
		internal override ImageGear.Core.ImGearDocument JQ( string fileName, int pageIndex, int pageCount, long dataLength, bool firstFlag, bool secondFlag )
		{
			// Both boolean flags are passed through unchanged to the document factory.
			return ImGearExcelBookDocument.WB( fileName, pageIndex, pageCount, dataLength, firstFlag, secondFlag );
		}// CreateExcelDocumentFromFile()

		/// <summary>
		/// This function creates a ImGearExcelBookDocument from a byte array.
		/// </summary>
		/// <param name="data">Data to convert to a ImGearDocument.</param>
		/// <returns>A ImGearExcelBookDocument from the data.</returns>
		internal override ImageGear.Core.ImGearDocument JQ( byte[] data, long dataLength, int pageIndex, int pageCount, long sourceLength, bool firstFlag, bool secondFlag )
		{
			return ImGearExcelBookDocument.WB( data, dataLength, pageIndex, pageCount, sourceLength, firstFlag, secondFlag );
		}// CreateExcelDocumentFromByteArray()


		/// <summary>
		/// Both branches set the same format. Only the name, extensions, description and short name
		/// depend on whether the binary flavour is licensed.
		/// </summary>
		internal override void IQ( bool isBinaryFormat )
		{
			if ( isBinaryFormat )
			{
				this.A = ImGearFormats.Excel;
				this.B = LOC.B( 8371 );
				this.C = LOC.B( 8380 );
				this.D = LOC.B( 8443 );
				this.F = LOC.B( 8456 );
			}
			else
			{
				this.A = ImGearFormats.Excel;
				this.B = LOC.B( 8588 );
				this.C = LOC.B( 8595 );
				this.D = LOC.B( 8656 );
				this.F = LOC.B( 8667 );
			}
		} // InitializeFromLicensing
		#endregion

		/// <summary>
		/// Empty override type; it exists so that PP has a format-specific instance to return.
		/// </summary>
		private class ExcelPageOverrides : BY
		{
			public ExcelPageOverrides()
			{
			}
		} // class ExcelPageOverrides
	} // class ExcelFormatHandler

} // namespace A
