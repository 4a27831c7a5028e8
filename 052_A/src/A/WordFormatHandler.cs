using MY = App.Core.PageMode;
using System;
using System.IO;

using ImageGear.Core;
using ImageGear.Formats;
using ImageGear.Formats.Office;


using A;


namespace A
{
	/// <summary>
	/// Word format handler implementation
	/// </summary>
	internal class WordFormatHandler : OfficeFormatHandler
	{
		#region Constructor
		/// <summary>
		/// With no factory given, a new ImGearWordDocument serves as the factory.
		/// </summary>
		internal WordFormatHandler() : base( new ImGearWordDocument() )
		{
		}// ImGearWordFormatHandler()

		internal WordFormatHandler( IOfficeDocumentFactory documentFactory ) : base( documentFactory )
		{
		} // Constructor
		#endregion Constructor


		#region Handler Stuff
		/// <summary>
		/// Creates page overrides of format
		/// </summary>
		/// <returns>An instance of BY class</returns>
		public override BY PP()
		{			
			return new WordFormatHandler.WordPageOverrides();
		}// CreatePageOverrides()


		/// <summary>
		/// Specifies whether the file in question can be accessed as Word.
		/// </summary>
		/// <param name="source">File access object</param>
		/// <returns>True if can load as Word, false otherwise</returns>
		public override bool JP( VDB source )
		{
			// A null source is reported as "not Word".
			return ( source != null ) ? OfficeSchemaDetector.E( source, OfficeSchemaDetector.DetectedFormats.C ) : false;
		} // CanLoadFormat()


		/// <summary>
		/// Loads Word page raster.
		/// </summary>
		/// <param name="source">Data source to read from.</param>
		/// <param name="imageNumber">Number of the page to read.</param>
		/// <param name="loadOptions">The provided Word load options</param>
		/// <param name="pageOverrides">Page options to override default for this page</param>
		/// <returns>A ImGearRasterPage object.</returns>
		public override ImageGear.Core.ImGearRasterPage LP( VDB source, int imageNumber, MY loadOptions, BY pageOverrides )
		{
			// This function is not supported by design. There is no raster load of ImGearWordPage. A User should call the
			// CreateVectorPage and page.Rasterize method instead.
			return null;
		}// LoadPageRaster()

		/// <summary>
		/// Loads Word page vector.
		/// </summary>
		/// <param name="source">Data source to read from.</param>
		/// <param name="imageNumber">Number of the page to read.</param>
		/// <param name="loadOptions">The provided Word load options</param>
		/// <param name="pageOverrides">Page options to override default for this page</param>
		/// <returns>A ImGearPage object that is a page designated by imageNumber</returns>
		/// <exception cref="ImGearCoreException">Thrown always, as this load is not supported.</exception>
		public override ImageGear.Core.ImGearPage KP( VDB source, int imageNumber, MY loadOptions, BY pageOverrides )
		{
			// This always throws; the return statement after it is never reached.
			ImGearException.ThrowError( ImGearErrorCodes.MethodNotSupported, "This function is not supported by design. There is no raster load of ImGearWordPage. A User should call the CreateVectorPage and page.Rasterize method instead." );
			return null;
		}// LoadPageVector()

		/// <summary>
		/// Retrieves the number of Word pages in the source.
		/// </summary>
		/// <param name="source">Source to read from.</param>
		/// <param name="loadOptions">The loadOptions is used to determine the number of pages.</param>
		/// <returns>-1, the number of pages is not known here.</returns>
		public override int WO( VDB source, BY loadOptions )
		{
			// This function is not supported.
			return -1;
		}	// GetPageCount();


		/// <summary>
		/// This function saves the document as word.
		/// </summary>
		/// <param name="document">Document to be saved.</param>
		/// <param name="sink">Data sink to write to.</param>
		/// <exception cref="NotSupportedException">Thrown when the document is not a ImGearWordDocument.</exception>
		public override void OP( ImageGear.Core.ImGearDocument document, VDB sink, int pageNumber, ImageGear.Formats.ImGearCompressions compression, ImageGear.Formats.ImGearSavingModes savingMode, ImageGear.Formats.ImGearSaveOptions saveOptions, BY pageOverrides )
		{
			// A null document fails the type check and raises NotSupportedException.
			ImGearWordDocument wordDocument = document as ImGearWordDocument;
			if ( !( document is ImGearWordDocument ) )
			{
				throw new NotSupportedException( "SaveDocument can save supports ImGearWordDocument objects only" );
			}
			// save document
			wordDocument.Save( sink, pageNumber, savingMode, saveOptions );
		}// SaveDocument()


		/// <summary>
		/// This function creates a ImGearWordDocument from a file.
		/// </summary>
		/// <param name="fileName">Name of the file.</param>
		/// <returns>A ImGearWordDocument from the file.</returns>
		internal override ImageGear.Core.ImGearDocument JQ( string fileName, int pageIndex, int pageCount, long dataLength, bool firstFlag, bool secondFlag )
		{
			// Both boolean flags are ignored for Word documents, and the first argument is always
			// null.
			return ImGearWordDocument.LoadWithOptions( null, fileName, pageIndex, pageCount, dataLength );
		}// CreateWordDocumentFromFile()

		/// <summary>
		/// This function creates a ImGearWordDocument from a byte array.
		/// </summary>
		/// <param name="data">Data to convert to a ImGearDocument.</param>
		/// <returns>A ImGearWordDocument from the data.</returns>
		internal override ImageGear.Core.ImGearDocument JQ( byte[] data, long dataLength, int pageIndex, int pageCount, long sourceLength, bool firstFlag, bool secondFlag )
		{
			// Built through WPB, not the document type itself; the flags are ignored here as well.
			return WPB.IB( data, dataLength, pageIndex, pageCount, sourceLength );
		}// CreateWordDocumentFromByteArray()


		/// <summary>
		/// The format is always Word; only the names and extensions depend on whether the binary
		/// flavour is licensed.
		/// </summary>
		internal override void IQ( bool isBinaryFormat )
		{
			if ( isBinaryFormat )
			{
				this.A = ImGearFormats.Word;
				this.B = "Microsoft Office Word";
				this.C = @"doc,dot";
				this.D = @"Microsoft Office Word Document,Microsoft Office Word Template";
				this.F = "MS Word";
			}
			else
			{
				this.A = ImGearFormats.Word;
				this.B = "DOCX";
				this.C = @"docx,docm,dotx,dotm";
				this.D = @"Microsoft Word Open XML Format";
				this.F = "Microsoft Office Word OOXML";
			}
		} // InitializeFromLicensing
		#endregion

		private class WordPageOverrides : BY
		{
			public WordPageOverrides()
			{
			}
		} // class WordPageOverrides
	} // class WordFormatHandler

} // namespace A
