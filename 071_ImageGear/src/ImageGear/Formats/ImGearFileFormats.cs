using System;
using System.IO;
using ImageGear.Core;
using App.Core;
using Palettes;
using Accessors;
using AnnotationModels;
using ColorTransforms;
using ResourceStrings = Resources.ResourceStrings;


namespace ImageGear.Formats
{
	/// <summary>
	/// Represents a static class that handles file formats.
	/// </summary>
	public sealed class ImGearFileFormats
	{
		/// <summary>
		/// Private constructor: the class exposes only static members and is not meant to be
		/// instantiated.
		/// </summary>
		private ImGearFileFormats()
		{
		}


		#region Class properties
		/// <summary>
		/// Gets the value that indicates applying file filters
		/// </summary>
		public static ImGearFileFilters DefaultFilters
		{
			get
			{
				return m_Filters;
			}
		}

		/// <summary>
		/// The same collection as <see cref="DefaultFilters"/>, under the name the callers use.
		/// </summary>
		public static ImGearFileFilters Filters
		{
			get { return m_Filters; }
		}

		#endregion

		#region Internal class methods
		internal static IImGearFormat FindFormat(BinaryStream stream, ImGearLoadOptions loadOptions, ref MetadataHeadHolder fInfo)
		{
			// Options take precedence only when they carry their own filter collection; otherwise
			// the shared default collection is searched.
			ImGearFileFilters filter = loadOptions != null && loadOptions.Filters != null ? loadOptions.Filters : m_Filters;
			IImGearFormat result = null;
			// The collection is locked for the whole scan so a concurrent Add or reorder cannot
			// change the detection order mid-search.
			lock (filter)
			{
				// Detection order is the collection order, so the first handler whose TryLoad
				// accepts the stream wins; a looser handler placed early can shadow a stricter
				// one.
				foreach (IFormatHandler format in filter)
				{
					// Handlers with detection disabled are skipped here but can still be reached
					// by explicit format lookups through Get.
					if (format.DetectionEnabled && format.TryLoad(stream, loadOptions, ref fInfo))
					{
						result = format;
						break;
					}
				}
			}
			// No match is always an error rather than a null result, so callers may cast the
			// result without a null check.
			if (result == null)
				ImGearException.ThrowError(ImGearErrorCodes.CANT_DETECT_FORMAT);
			return result;
		}


		internal static IImGearFormat FindFormat(BinaryStream stream, ref MetadataHeadHolder fInfo)
		{
			return FindFormat(stream, null, ref fInfo);
		}
		#endregion

		#region Class methods

		/// <overloads>
		/// The ImGearFileFormats.Detect method returns the file format.
		/// </overloads>
		/// @cond 0
		/// <summary>
		/// Returns the format interface when provided with a <paramref name="stream"/>.
		/// </summary>
		/// @endcond
		/// <summary>
		/// Returns format interface.
		/// </summary>
		/// <param name="stream">Input stream.</param>
		/// <returns> 
		/// Interface that corresponds to the format taken from the stream.
		/// </returns>
		/// <example>
		/// The following example gets the image file format.
		/// It displays the filter and the format.
		/// <code>
		/// static void DetectFormatByStream(string filename)
		/// {
		/// 	using ( FileStream fileStream = new FileStream( filename, FileMode.Open ) )
		/// 	{
		/// 		// Returns what format the file is
		/// 		IImGearFormat stream_currentFormat = ImGearFileFormats.Detect( fileStream );
		/// 		stream_currentFormat.Stream = fileStream;
		/// 
		/// 		// Shows the filter
		/// 		ShowMessage( stream_currentFormat.Filter );
		/// 
		/// 		// Shows the format
		/// 		ShowMessage( stream_currentFormat.GetType().FullName );
		/// 	}
		/// }
		/// </code>
		/// </example>
		public static IImGearFormat Detect(Stream stream)
		{
			IImGearFormat result;
			// The header holder filled during detection is discarded here; only the matched format
			// is returned.
			MetadataHeadHolder			fInfo = new MetadataHeadHolder( );
			// Disposing the wrapper at the end of the using block follows BinaryStream's disposal
			// rules for the caller's stream; the shown code does not rewind the stream after
			// detection.
			using( BinaryStream imGearStream = BinaryStream.OpenStream(stream) )
			{
				result = FindFormat(imGearStream, ref fInfo);
			}
			return result;
		}

		/// @cond 0
		/// <include file='Doc/IImGearFormat.xml' path='members/member[@name="LoadPageMetadata_Stream"]/*' />
		/// @endcond
		public static ImGearMetadataHead LoadDocumentMetadata(Stream stream)
		{
			return LoadDocumentMetadata(stream, null);
		}


		/// @cond 0
		/// <include file='Doc/IImGearFormat.xml' path='members/member[@name="LoadPageMetadata_Stream"]/*' />
		/// @endcond
		public static ImGearMetadataHead LoadDocumentMetadata(Stream stream, ImGearLoadOptions options)
		{
			// Null is rejected before touching Position, which would otherwise throw a less
			// descriptive NullReferenceException.
			if( stream == null )
				throw new ArgumentNullException( ResourceStrings.StreamParamName( ), ResourceStrings.LoadDocumentMetadataStreamNull( ) );
			if( options == null )
				options = new ImGearLoadOptions( );

			// The position is remembered because detection reads ahead; reading metadata must
			// start where the caller's stream was, not where detection stopped.
			long curPos = stream.Position;
			BinaryStream imGearStream = BinaryStream.OpenStream( stream );
			MetadataHeadHolder fInfo = new MetadataHeadHolder( );
			IImGearFormat format = FindFormat( imGearStream, ref fInfo );

			// Rewinding after detection is required, otherwise ReadMetadata would begin in the
			// middle of the header that TryLoad consumed.
			imGearStream.Seek( curPos, Compression.Set );
			// The cast assumes every registered handler derives from FormatBase; a handler that
			// only implements the interface would throw InvalidCastException here.
			return ( (FormatBase)format ).ReadMetadata( imGearStream, options );
		}

		/// @cond 0
		/// <include file='Doc/IImGearFormat.xml' path='members/member[@name="LoadPageMetadata_Stream_Int"]/*' />
		/// @endcond
		public static ImGearMetadataHead LoadPageMetadata(Stream stream, int pageNumber)
		{
			return LoadPageMetadata(stream, pageNumber, null);
		}


		/// @cond 0
		/// <include file='Doc/IImGearFormat.xml' path='members/member[@name="LoadPageMetadata_Stream_Int"]/*' />
		/// @endcond
		public static ImGearMetadataHead LoadPageMetadata(Stream stream, int pageNumber, ImGearLoadOptions options)
		{
			if( stream == null )
				throw new ArgumentNullException( ResourceStrings.StreamParamName( ), ResourceStrings.LoadPageMetadataStreamNull( ) );

			// As in LoadDocumentMetadata, the start position is captured so the page read begins
			// at the caller's offset after detection has advanced the stream.
			long curPos = stream.Position;
			BinaryStream imGearStream = BinaryStream.OpenStream( stream );
			MetadataHeadHolder fInfo = new MetadataHeadHolder( );
			IImGearFormat format = FindFormat( imGearStream, ref fInfo );

			imGearStream.Seek( curPos, Compression.Set );
			return ( (FormatBase)format ).ReadPageMetadata( imGearStream, pageNumber, options );
		}

		/// @cond 0
		/// <include file='Doc/IImGearFormat.xml' path='members/member[@name="UpdatePageMetadata_Streams_Int"]/*' />
		/// @endcond
		public static void UpdateDocumentMetadata( Stream sourceStream, Stream destinationStream, ImGearMetadataHead metadata )
		{
			if( sourceStream == null )
				throw new ArgumentNullException( ResourceStrings.SourceStreamParamName( ), ResourceStrings.UpdateDocumentMetadataSourceNull( ) );
			if( destinationStream == null )
				throw new ArgumentNullException( ResourceStrings.DestinationStreamParamName( ), ResourceStrings.UpdateDocumentMetadataDestinationNull( ) );
			if( metadata == null )
				throw new ArgumentNullException( ResourceStrings.MetadataParamName( ), ResourceStrings.UpdateDocumentMetadataMetadataNull( ) );

			// Only the source is rewound; the destination stream is written from its current
			// position.
			long curPos = sourceStream.Position;
			BinaryStream imGearStream = BinaryStream.OpenStream( sourceStream );
			BinaryStream destStream = BinaryStream.OpenStream( destinationStream );
			MetadataHeadHolder fInfo = new MetadataHeadHolder( );
			IImGearFormat format = FindFormat( imGearStream, ref fInfo );

			// The source must be back at its starting offset before CopyMetadata, since detection
			// has moved it forward.
			imGearStream.Seek( curPos, Compression.Set );
			( (FormatBase)format ).CopyMetadata( imGearStream, destStream, metadata );
		}

		/// @cond 0
		/// <include file='Doc/IImGearFormat.xml' path='members/member[@name="UpdatePageMetadata_Streams_Int_Int"]/*' />
		/// @endcond
		public static void UpdatePageMetadata( Stream sourceStream, Stream destinationStream, ImGearMetadataHead metadata, int pageNumber )
		{
			if( sourceStream == null )
				throw new ArgumentNullException( ResourceStrings.SourceStreamParamName( ), ResourceStrings.UpdatePageMetadataSourceNull( ) );
			if( destinationStream == null )
				throw new ArgumentNullException( ResourceStrings.DestinationStreamParamName( ), ResourceStrings.UpdatePageMetadataDestinationNull( ) );
			if( metadata == null )
				throw new ArgumentNullException( ResourceStrings.MetadataParamName( ), ResourceStrings.UpdatePageMetadataMetadataNull( ) );

			// Detection runs on the source only; the destination's format is not checked and is
			// written by the source format's handler.
			long curPos = sourceStream.Position;
			BinaryStream imGearStream = BinaryStream.OpenStream( sourceStream );
			BinaryStream destStream = BinaryStream.OpenStream( destinationStream );
			MetadataHeadHolder fInfo = new MetadataHeadHolder( );
			IImGearFormat format = FindFormat( imGearStream, ref fInfo );

			imGearStream.Seek( curPos, Compression.Set );
			( (FormatBase)format ).CopyPageMetadata( imGearStream, destStream, metadata, pageNumber );
		}

		//------------------------------------------ LoadPage -----------------------------------------

		#region internal LoadPage
		internal static ImGearPage LoadPageFromInput( BinaryStream stream, int pageNumber )
		{
			// An empty stream yields null instead of a detection error, so callers of this path
			// must handle a null page.
			if( stream.Length() == 0 )
				return null;
			// Negative page numbers are rejected only after the empty check, so an empty stream
			// with page -1 still returns null.
			if( pageNumber < 0 )
			{
				ImGearException.ThrowError( ImGearErrorCodes.PARAMETER_HAS_INVALID_VALUE, ResourceStrings.PageNumberParamName( ), pageNumber );
			}
			MetadataHeadHolder inFileInfo = new MetadataHeadHolder( );
			IImGearFormat filter = FindFormat( stream, ref inFileInfo );
			// Loads with PageMode.None and fresh default options, so any custom filters or Office
			// settings are ignored on this path.
			return ((IFormatHandler)filter).LoadPage( stream, pageNumber, PageMode.None, inFileInfo, new ImGearLoadOptions() );
		}

		/// <overloads>Generates the page from the <paramref name="stream"/> at a particular <paramref name="pageNumber"/>.</overloads>
		/// @cond 0
		/// <summary>
		/// Generates the page from the <paramref name="stream"/> at a particular <paramref name="pageNumber"/>.
		/// </summary>
		/// @endcond
		/// <summary>
		/// Loads the page from the stream by its number.
		/// </summary>
		/// <param name="stream">Input stream. Its format detected automatically.</param>
		/// <param name="pageNumber">Zero-based page number.</param>
		/// <returns>The page loaded.</returns>
		public static ImGearPage LoadPage(Stream stream, int pageNumber)
		{
			return LoadPageFromStream(stream, pageNumber);
		}

		internal static ImGearPage LoadPageFromStream(Stream stream, int pageNumber)
		{
			ImGearPage page;
			using (BinaryStream imGearStream = BinaryStream.OpenStream(stream))
			{
				page = LoadPageFromInput(imGearStream, pageNumber);
			}
			return page;
		}

		/// @cond 0
		/// <include file='ImGearFileFormats.xml' path='members/member[@name="M:ImageGear.Formats.ImGearFileFormats.LoadPage(System.IO.Stream)"]/summary'/>
		/// @endcond
		/// <overloads>Load the default page from the <paramref name="stream"/>.</overloads>
		/// <include file='ImGearFileFormats.xml' path='members/member[@name="M:ImageGear.Formats.ImGearFileFormats.LoadPage(System.IO.Stream)"]/*[not(self::summary)]'/>
		public static ImGearPage LoadPage(Stream stream)
		{
			return LoadPageFromStream(stream);
		}

		internal static ImGearPage LoadPageFromStream(Stream stream)
		{
			// The single-argument overload always loads the first page, index 0.
			return LoadPageFromStream(stream, 0);
		}
		#endregion

		//----------------------------------- LoadPageHeader ------------------------------------------

		/// @cond 0
		/// <summary>
		/// Loads the page header from the stream by its number.
		/// </summary>
		/// @endcond
		/// <summary>
		/// Loads the page header from the stream by its number.
		/// </summary>
		/// <param name="stream">Input stream. Its format detected automatically.</param>
		/// <param name="pageNumber">Zero-based page number.</param>
		/// <returns>The page header loaded.</returns>
		/// <example>
		/// The following example loads the header for the first page in the TIFF file.
		/// It shows the header information.
		/// <code>
		/// static void LoadPageHeader( string fileName )
		/// {
		/// 	using( FileStream inFileStream = new FileStream( fileName, FileMode.Open ) )
		/// 	{
		/// 		// Load a header
		/// 		ImGearPage page = ImGearFileFormats.LoadPageHeader( inFileStream, 0 );
		/// 		Console.WriteLine( "Page Format: {0}", page.Format.ToString( ) );
		/// 		Console.WriteLine( "Page Compression: {0}", page.Compression.ToString( ) );
		/// 	}
		/// }
		/// </code>
		/// </example>
		public static ImGearPage LoadPageHeader( Stream stream, int pageNumber )
		{
			return LoadPageHeader( stream, pageNumber, null );
		}


		/// <overloads>Loads the page header from the stream by its number.</overloads>
		/// @cond 0
		/// <include file='ImGearFileFormats.xml' path='members/member[@name="M:ImageGear.Formats.ImGearFileFormats.LoadPageHeader(System.IO.Stream,System.Int32)"]/summary'/>
		/// @endcond
		/// <include file='ImGearFileFormats.xml' path='members/member[@name="M:ImageGear.Formats.ImGearFileFormats.LoadPageHeader(System.IO.Stream,System.Int32)"]/*[not(self::summary)]'/>
		/// <param name="stream">The input <see cref="System.IO.Stream"/> that can be used both for reading and for seeking.</param>
		/// <param name="pageNumber">Zero-based page number.</param>
		/// <param name="options">Page load options. Can be <b>null</b>.</param>
		/// <returns>The page header loaded.</returns>
		public static ImGearPage LoadPageHeader(Stream stream, int pageNumber, ImGearLoadOptions options)
		{
			using (BinaryStream imGearStream = BinaryStream.OpenStream(stream))
			{
				return LoadPageWithOptions(imGearStream, pageNumber, options);
			}
		}

		
		internal static ImGearPage LoadPageWithOptions( BinaryStream stream, int pageNumber, ImGearLoadOptions options)
		{
			MetadataHeadHolder inFileInfo = new MetadataHeadHolder();
			// Detection happens before the page number check, so an undetectable stream reports
			// the format error even when the page number is also invalid.
			IFormatHandler filter = (IFormatHandler)FindFormat(stream, options, ref inFileInfo);

			if (pageNumber < 0)
			{
				ImGearException.ThrowError(ImGearErrorCodes.PARAMETER_HAS_INVALID_VALUE, ResourceStrings.PageNumberParamName(), pageNumber);
			}
			// PageMode.Info requests only the page header, not the pixel data; null options are
			// replaced with defaults.
			return filter.LoadPage(stream, pageNumber, PageMode.Info, inFileInfo, options != null ? options : new ImGearLoadOptions());
		}

		internal static ImGearPage LoadPageWithFormat(BinaryStream stream, int pageNumber, ImGearLoadOptions options)
		{
			// Null options mean autodetect and no thumbnail; these match the defaults of a new
			// ImGearLoadOptions, set explicitly here.
			if (options == null)
			{
				options = new ImGearLoadOptions();
				options.Format = ImGearFormats.UNKNOWN;
				options.ThumbnailLoading = false;
			}

			IFormatHandler filter;
			MetadataHeadHolder format = new MetadataHeadHolder();
			// An explicit Format skips detection entirely, so a wrong format is not caught here
			// and the header holder stays empty for LoadPage.
			if (options.Format == ImGearFormats.UNKNOWN)
				filter = (IFormatHandler)FindFormat(stream, options, ref format);
			else
				filter = (IFormatHandler)(options != null && options.Filters != null ? options.Filters : m_Filters).Get(options.Format);

			// Only Office Open XML handlers read the timeout from stream metadata; other formats
			// never see this key.
			if (filter.FormatId == ImGearFormats.DOCX || filter.FormatId == ImGearFormats.XLSX || filter.FormatId == ImGearFormats.PPTX)
				(stream.Metadata)[ResourceStrings.OfficeProcessingTimeoutKey()] = options.OfficeProcessingTimeout;

			ImGearPage page;
			// Thumbnail loading goes through the raster path and ignores the header holder and the
			// remaining options.
			if (options.ThumbnailLoading)
				page = filter.LoadRasterPage(stream, pageNumber, PageMode.None);
			else
				page = filter.LoadPage(stream, pageNumber, PageMode.None, format, options);
			return page;
		}

		//--------------------------------------- LoadPage ----------------------------------------------

		/// @cond 0
		/// <summary>
		/// Loads the page by its number.
		/// </summary>
		/// @endcond
		/// <summary>
		/// Loads the page from the stream by its number with advanced options.
		/// </summary>
		/// <param name="stream">The stream to load the page from.</param>
		/// <param name="pageNumber">Zero-based page number.</param> 
		/// <param name="loadOptions">Advanced options for page loading process.</param>
		/// <returns>The page loaded.</returns>
		/// <example>
		/// The following example loads the third page from the source stream.
		/// It converts the format to JPG.
		/// It discards the remaining pages.
		/// It saves it to the output stream.
		/// <code>
		/// static void ConvertStreamData( Stream inputStream, Stream outputStream )
		/// {
		/// 	using ( MemoryStream filestream = new MemoryStream( ) )
		/// 	{
		/// 		// Load the third page from the source stream
		/// 		ImGearPage page = ImGearFileFormats.LoadPage( inputStream, 2 );
		/// 		// Convert the page's format to JPG
		/// 		page.ConvertToFormatOptimization = ImGearConvertToFormatOptimizationType.DISCARD;
		/// 		( ( IImGearPage ) page ).ConvertToFormat( ImGearDataFormat.FORMAT_RGB_8 );
		/// 		// Save the page to the output stream
		/// 		ImGearFileFormats.SavePage( page, outputStream, ImGearSavingFormats.JPEG );
		/// 	}
		/// }
		/// </code>
		/// </example>
		public static ImGearPage LoadPage(Stream stream, int pageNumber, ImGearLoadOptions loadOptions)
		{
			return LoadPageFromStream(stream, pageNumber, loadOptions);
		}

		internal static ImGearPage LoadPageFromStream(Stream stream, int pageNumber, ImGearLoadOptions loadOptions)
		{
			ImGearPage page;
			using (BinaryStream imGearStream = BinaryStream.OpenStream(stream))
			{
				page = LoadPageWithFormat(imGearStream, pageNumber, loadOptions);
			}
			return page;
		}

		//--------------------------------------- LoadDocument ------------------------------------------
		/// <overloads>Generates a document from the <paramref name="stream"/>.</overloads>
		/// @cond 0
		/// <include file='ImGearFileFormats.xml' path='members/member[@name="M:ImageGear.Formats.ImGearFileFormats.LoadDocument(System.IO.Stream)"]/summary'/>
		/// @endcond
		/// <include file='ImGearFileFormats.xml' path='members/member[@name="M:ImageGear.Formats.ImGearFileFormats.LoadDocument(System.IO.Stream)"]/*[not(self::summary)]'/>
		public static ImGearDocument LoadDocument(Stream stream)
		{
			// A count of -1 is passed on as the request for all pages from the start page.
			return LoadDocument(stream, 0, -1, null);
		}

		internal static ImGearDocument LoadDocumentFromStream(Stream stream)
		{
			return LoadDocumentFromStream(stream, 0, -1, null);
		}


		/// @cond 0
		/// <summary>
		/// Loads a document with page range specified.
		/// </summary>
		/// @endcond
		/// <summary>
		/// Loads a document with page range specified.
		/// </summary>
		/// <param name="stream">Input stream. The format is detected automatically.</param>
		/// <param name="startPageNumber">Start page number.</param>
		/// <param name="count">Page count.</param>
		/// <returns>The <see cref="ImGearDocument"/> that represents loaded document.</returns>
		/// <example>
		/// The following example retrieves all of the pages of the image stream and displays them in a <see cref="System.Windows.Forms.PictureBox"/> one at a time.
		/// <code>
		/// using System;
		/// using System.IO;
		/// using System.Diagnostics;
		/// using ImageGear.Core;
		/// using ImageGear.Formats;
		/// using System.Windows.Forms;
		/// using SD = System.Drawing;
		/// 
		/// 
		/// namespace LoadDocumentByFilename
		/// {
		/// 	public class MyForm : System.Windows.Forms.Form
		/// 	{
		/// 		// Create variables
		/// 		private System.ComponentModel.Container components = null;
		/// 		ImGearDocument m_Document;
		/// 		System.Windows.Forms.PictureBox pictureBox;
		/// 		String currentDirectory;
		/// 
		/// 		public MyForm( string fileName )
		/// 		{
		/// 			if( System.IO.File.Exists( fileName ) )
		/// 			{
		/// 				using( FileStream fileStream = new FileStream( fileName, FileMode.Open, FileAccess.ReadWrite ) )
		/// 				{
		/// 					// Loads the document with all pages
		/// 					m_Document = ImGearFileFormats.LoadDocument(fileStream, 0, -1);
		/// 
		/// 					// Gets the number of pages
		/// 					int pageCount = m_Document.Pages.Count;
		/// 
		/// 					// Loops for each page in the document
		/// 					for(int i=0; i<pageCount; i++)
		/// 					{
		/// 						// Gets a particular page 
		/// 						ImGearPage page = m_Document.Pages[i];
		/// 						// Converts the drawing image into a format usable by the PictureBox
		/// 						SD.Image drawingImage = page.ToDrawingImage();
		/// 						
		/// 						// Clears and displays a new PictureBox
		/// 						pictureBox.Image = null;
		/// 						pictureBox.Image = drawingImage;
		/// 					}
		/// 				}
		/// 			}
		/// 		}
		/// 	}
		/// }
		/// </code>
		/// </example>
		public static ImGearDocument LoadDocument(Stream stream, int startPageNumber, int count)
		{
			return LoadDocument(stream, startPageNumber, count, null);
		}

		internal static ImGearDocument LoadDocumentFromStream(Stream stream, int startPageNumber, int count)
		{
			return LoadDocumentFromStream(stream, startPageNumber, count, null);
		}


		/// <overloads>Generates a document from the <paramref name="stream"/> with span of pages specified.</overloads>
		/// @cond 0
		/// <include file='ImGearFileFormats.xml' path='members/member[@name="M:ImageGear.Formats.ImGearFileFormats.LoadDocument(System.IO.Stream,System.Int32,System.Int32)"]/summary'/>
		/// @endcond
		/// <include file='ImGearFileFormats.xml' path='members/member[@name="M:ImageGear.Formats.ImGearFileFormats.LoadDocument(System.IO.Stream,System.Int32,System.Int32)"]/*[not(self::summary)]'/>
		/// <param name="stream">Input stream. Its format detected automatically.</param>
		/// <param name="startPageNumber">Start page number.</param>
		/// <param name="count">Page count.</param>
		/// <param name="options">Document load options.</param>
		/// <returns>The <see cref="ImGearDocument"/> that represents loaded document.</returns>
		public static ImGearDocument LoadDocument(Stream stream, int startPageNumber, int count, ImGearLoadOptions options)
		{
			ImGearLicense.RequireFeature(ErrorCode.LoadDocument, ResourceStrings.LoadDocumentFeature());
			// The page count result is discarded; the call is used for its checks, such as
			// rejecting unsupported Open XML streams with NotSupportedException before loading.
			GetPageCount(stream, ImGearFormats.UNKNOWN);
			ImGearDocument doc = LoadDocumentFromStream(stream, startPageNumber, count, options);
			return doc;
		}


		internal static ImGearDocument LoadDocumentFromStream(Stream stream, int startPageNumber, int count, ImGearLoadOptions options)
		{
			ImGearDocument document;
			using (BinaryStream imGearStream = BinaryStream.OpenStream(stream))
			{
				MetadataHeadHolder inFileInfo = new MetadataHeadHolder();
				IFormatHandler filter;

				try
				{
					filter = (IFormatHandler)FindFormat(imGearStream, options, ref inFileInfo);
				}
				catch (ImGearException e)
				{
					// When detection fails but a handler has marked the stream as Open XML, the
					// document is retried with an Office handler instead of failing.
					if (e.ErrorCode == ImGearErrorCodes.CANT_DETECT_FORMAT)
					{
						object isOpenXML;
						if (imGearStream.Metadata.TryGetValue(ResourceStrings.IsOpenXmlKey(), out isOpenXML) && (isOpenXML is bool) && ((bool)isOpenXML))
						{
							try
							{
								// Fallback order is DOCX, then XLSX, then PPTX: the first one
								// registered in the default filters is used, even if the stream is
								// a different Office type.
								filter = (IFormatHandler)DefaultFilters.Get(ImGearFormats.DOCX);
							}
							catch (ImGearException e2)
							{
								// Only a missing-format error moves on to the next candidate; any
								// other error is rethrown unchanged.
								if (e2.ErrorCode == ImGearErrorCodes.CANT_FIND_FORMAT)
								{
									try
									{
										filter = (IFormatHandler)DefaultFilters.Get(ImGearFormats.XLSX);
									}
									catch (ImGearException e3)
									{
										if (e3.ErrorCode == ImGearErrorCodes.CANT_FIND_FORMAT)
											filter = (IFormatHandler)DefaultFilters.Get(ImGearFormats.PPTX);
										else
											throw;
									}
								}
								else
									throw;
							}
						}
						else
							throw;
					}
					else
					{
						// Errors other than a failed detection are never retried.
						throw;
					}
				}

				// RTF is included here but not in the page count path, so RTF receives these
				// Office settings only when loading a document.
				if ((filter.FormatId == ImGearFormats.DOCX) || (filter.FormatId == ImGearFormats.XLSX) ||
					(filter.FormatId == ImGearFormats.PPTX) || (filter.FormatId == ImGearFormats.RTF))
				{
					if (options != null)
					{
						// Options values are copied into stream metadata because handlers read
						// them from the stream, not from the options object.
						imGearStream.Metadata[ResourceStrings.OfficeProcessingTimeoutKey()] = options.OfficeProcessingTimeout;
						imGearStream.Metadata[ResourceStrings.OfficeLoadHiddenSheetsKey()] = options.OfficeLoadHiddenSheets;
						imGearStream.Metadata[ResourceStrings.OfficeLoadSheetAsSinglePageKey()] = options.OfficeLoadSheetAsSinglePage;
					}
					else
					{
						// Without options the defaults mirror a new ImGearLoadOptions: five minute
						// timeout, hidden sheets loaded, sheets split into pages.
						imGearStream.Metadata[ResourceStrings.OfficeProcessingTimeoutKey()] = ImGearLoadOptions.DefaultOfficeTimeout;
						imGearStream.Metadata[ResourceStrings.OfficeLoadHiddenSheetsKey()] = true;
						imGearStream.Metadata[ResourceStrings.OfficeLoadSheetAsSinglePageKey()] = false;
					}
				}

				// The header holder from detection is passed on; after a fallback it is whatever
				// detection left in it.
				document = filter.LoadDocument(imGearStream, startPageNumber, count, PageMode.None, inFileInfo);
			}
			return document;
		}
		//--------------------------------------- SavePage ----------------------------------------------
		#region Internal SavePage
		private static void GetSaveFormat(ImGearSavingFormats saveFormat, out ImGearFormats format, out ImGearCompressions compression)
		{
			// A saving format packs the file format in the low 16 bits and the compression in the
			// high bits; for example 0x00030005 gives format 5 and compression 3.
			format = (ImGearFormats)((int)saveFormat & ((int)UInt16.MaxValue));
			// Arithmetic shift on int: a value with the top bit set would give a negative
			// compression.
			compression = (ImGearCompressions)((int)saveFormat >> 16);
		}


		private static void GetSaveFormat(BinaryStream stream, ImGearSavingFormats saveFormat, ImGearSaveOptions options, out IFormatHandler filter, out ImGearCompressions compression)
		{
			filter = null;
			ImGearFormats format;
			ImGearFileFilters curFilter = options != null && options.Filters != null ? options.Filters : m_Filters;
			GetSaveFormat(saveFormat, out format, out compression);
			// Get resolves only the format part; the compression is returned separately for the
			// handler to apply.
			filter = (IFormatHandler)curFilter.Get(format);
		}


		internal static void SavePageCore(ImGearPage page, BinaryStream stream, int pageNumber, ImGearSavingModes saveMode, ImGearSavingFormats saveFormat, ImGearSaveOptions options = null)
		{
			// A page that handles the request itself short-circuits the format handler entirely.
			if (page.HandlesRegion(stream, pageNumber, (int)saveMode, (int)saveFormat))
				return;
			IFormatHandler filter;
			ImGearCompressions compression;
			GetSaveFormat(stream, saveFormat, options, out filter, out compression);
			filter.SavePage(page, stream, pageNumber, compression, saveMode, options);
		}
		#endregion

		/// @cond 0
		/// <include file='ImGearFileFormats.xml' path='members/member[@name="M:ImageGear.Formats.ImGearFileFormats.SavePage(ImageGear.Core.ImGearPage,System.IO.Stream,System.Int32,ImageGear.Formats.ImGearSavingModes,ImageGear.Formats.ImGearSavingFormats)"]/summary'/>
		/// @endcond
		/// <overloads>Saves the page to a stream.</overloads>
		/// <include file='ImGearFileFormats.xml' path='members/member[@name="M:ImageGear.Formats.ImGearFileFormats.SavePage(ImageGear.Core.ImGearPage,System.IO.Stream,System.Int32,ImageGear.Formats.ImGearSavingModes,ImageGear.Formats.ImGearSavingFormats)"]/*[not(self::summary)]'/>
		/// <param name="page"><see cref="ImGearPage"/> to save.</param>
		/// <param name="stream">The output <see cref="Stream"/> where saving properties.</param>
		/// <param name="pageNumber">Page number in file.</param>
		/// <param name="saveMode">Mode.</param>
		/// <param name="saveFormat">The output format used for the <see cref="ImGearPage"/> instance.</param>
		public static void SavePage(ImGearPage page, Stream stream, int pageNumber, ImGearSavingModes saveMode, ImGearSavingFormats saveFormat)
		{
			SavePageToStream(page, stream, pageNumber, saveMode, saveFormat);
		}

		internal static void SavePageToStream(ImGearPage page, Stream stream, int pageNumber, ImGearSavingModes saveMode, ImGearSavingFormats saveFormat)
		{
			using (BinaryStream imGearStream = BinaryStream.OpenStream(stream))
			{
				SavePageCore(page, imGearStream, pageNumber, saveMode, saveFormat, null);
			}
		}

		/// @cond 0
		/// <include file='ImGearFileFormats.xml' path='members/member[@name="M:ImageGear.Formats.ImGearFileFormats.SavePage(ImageGear.Core.ImGearPage,System.IO.Stream,ImageGear.Formats.ImGearSavingFormats)"]/summary'/>
		/// @endcond
		public static void SavePage(ImGearPage page, Stream stream, ImGearSavingFormats saveFormat)
		{
			SavePageToStream(page, stream, saveFormat);
		}

		internal static void SavePageToStream(ImGearPage page, Stream stream, ImGearSavingFormats saveFormat)
		{
			using (BinaryStream imGearStream = BinaryStream.OpenStream(stream))
			{
				// Page number -1 with OVERWRITE is the form used for a plain single-page save.
				SavePageCore(page, imGearStream, -1, ImGearSavingModes.OVERWRITE, saveFormat, null);
			}
		}

		/// @cond 0
		/// <summary>
		/// Saves the page to the stream with some page range, saving mode and additional format options.
		/// </summary>
		/// @endcond
		/// <summary>
		/// Saves the page to the stream with some page range, saving mode and additional format options.
		/// </summary>
		/// <param name="page"><see cref="ImGearPage"/> to save.</param>
		/// <param name="stream">The output <see cref="Stream"/> where the page will be saved.</param>
		/// <param name="pageNumber">Page number in file.</param>
		/// <param name="mode"><see cref="ImGearSavingModes">Mode</see>.</param>
		/// <param name="saveFormat">The output format used for the <see cref="ImGearPage"/> instance.</param>
		/// <param name="saveOptions">Advanced options. Can be <b>null</b>.</param>
		/// <example>
		/// The example loads a 3-page image file and displays the first page in a <see cref="System.Windows.Forms.PictureBox"/>. <br/>
		/// It flips the first page. <br/>
		/// It displays the second page in the <see cref="System.Windows.Forms.PictureBox"/>. <br/>
		/// It adds the second page to the end of the image. <br/>
		/// It gets the third page. <br/>
		/// It converts its color format to RGB. <br/>
		/// It adds the third page to the end of the image. <br/>
		/// It displays the first page again and shows that it has three pages. <br/>
		/// It saves all three pages in the new image.  
		/// <code>
		/// using System;
		/// using System.IO;
		/// using System.Diagnostics;
		/// using ImageGear.Core;
		/// using ImageGear.Formats;
		/// using System.Windows.Forms;
		/// using SD = System.Drawing;
		/// 
		/// 
		/// namespace SaveAndAppendPage
		/// {
		/// 	// declaring a Windows Form
		/// 	public class MyForm : System.Windows.Forms.Form
		/// 	{
		///  
		/// 		// Create variables
		/// 		private System.ComponentModel.Container components = null;
		/// 		ImGearDocument m_Document;
		/// 		System.Windows.Forms.PictureBox pictureBox;
		/// 		String currentDirectory;
		/// 
		/// 		// declaring the class constructor
		/// 		public MyForm( string fileName )
		/// 		{
		/// 			// opening a file to be added to
		/// 			if( System.IO.File.Exists( fileName ) )
		/// 			{
		/// 				using( FileStream inputStream = new FileStream( fileName, FileMode.Open ) )
		/// 				{
		/// 					using ( MemoryStream outputStream = new MemoryStream() )
		/// 					{
		/// 						// loading the document
		/// 						m_Document = ImGearFileFormats.LoadDocument( inputStream );
		/// 
		/// 						// flipping the first page
		/// 						m_Document.Pages[0].Flip( ImGearFlipModes.HORIZONTAL );
		/// 
		/// 						// refreshing PictureBox for the first page change
		/// 						displayPage( 0 );
		/// 
		/// 						// move to the second page
		/// 						displayPage( 1 );
		/// 
		/// 						// creates the new image
		/// 						outputStream.SetLength( 0 );
		/// 
		/// 						// saves the page into the new file
		/// 						ImGearPage savedPage = m_Document.Pages[1];
		/// 						ImGearFileFormats.SavePage( savedPage, outputStream, ImGearSavingFormats.TIFF );
		/// 
		/// 						// getting third page of the image
		/// 						savedPage = m_Document.Pages[2];
		/// 
		/// 						// converts the page to another format type
		/// 						savedPage.ConvertToFormat( ImGearDataFormat.FORMAT_RGB_8 );
		/// 
		/// 						// appends the third page to the image
		/// 						ImGearFileFormats.SavePage( savedPage, outputStream, outputStream.Length,
		/// 													ImGearSavingModes.APPEND, ImGearSavingFormats.TIFF );
		/// 
		/// 						// displays the first page again
		/// 						displayPage( 0 );
		/// 						// show the images total pages
		/// 						int pageCount = m_Document.Pages.Count;
		/// 						Console.WriteLine( "Total pages number = " + pageCount.ToString() );
		/// 
		/// 						// save all three pages in TIFF
		/// 						outputStream.Position = 0;
		/// 						ImGearFileFormats.SaveDocument(m_Document, outputStream, 0, ImGearSavingModes.OVERWRITE, ImGearSavingFormats.TIFF);
		/// 					}
		/// 				}
		/// 			}
		/// 		}
		/// 	}
		/// }
		/// </code>
		/// </example>
		public static void SavePage(ImGearPage page, Stream stream, int pageNumber, ImGearSavingModes mode, ImGearSavingFormats saveFormat, ImGearSaveOptions saveOptions)
		{
			SavePageToStream(page, stream, pageNumber, mode, saveFormat, saveOptions);
		}

		internal static void SavePageToStream(ImGearPage page, Stream stream, int pageNumber, ImGearSavingModes mode, ImGearSavingFormats saveFormat, ImGearSaveOptions saveOptions)
		{
			using (BinaryStream imGearStream = BinaryStream.OpenStream(stream))
			{
				// UNKNOWN means infer the format from the output file name, which only works when
				// the stream wraps a FileStream.
				if (saveFormat == ImGearSavingFormats.UNKNOWN)
					GetSaveFormat(out saveFormat, imGearStream, saveOptions);

				IFormatHandler filter;
				ImGearCompressions compression;
				GetSaveFormat(imGearStream, saveFormat, saveOptions, out filter, out compression);
				// Unlike SavePageCore, this path does not ask the page to handle the save itself
				// first.
				filter.SavePage(page, imGearStream, pageNumber, compression, mode, saveOptions);
			}
		}


		/// @cond 0
		/// <summary>
		/// Saves a stream in a particular format.
		/// </summary>
		/// @endcond
		/// <summary>
		/// Saves the document to the stream with some saving mode and additional saving format options.
		/// </summary>
		/// <param name="document">Document to save.</param>
		/// <param name="stream">Output stream.</param>
		/// <param name="startPageInFile">Page number in file to overwrite/insert.</param>
		/// <param name="mode"><see cref="ImGearSavingModes">Mode</see>.</param>
		/// <param name="saveFormat">Saving format.</param>
		/// <param name="saveOptions">Additional format options.</param>
		/// <example>
		/// The example loads a 3-page image file and displays the first page in a <see cref="System.Windows.Forms.PictureBox"/>. <br/>
		/// It flips the first page. <br/>
		/// It displays the second page in the <see cref="System.Windows.Forms.PictureBox"/>. <br/>
		/// It adds the second page to the end of the image. <br/>
		/// It gets the third page. <br/>
		/// It converts its color format to RGB. <br/>
		/// It adds the third page to the end of the image. <br/>
		/// It displays the first page again and shows that it has three pages. <br/>
		/// It saves all three pages in the new image.  
		/// <code>
		/// using System;
		/// using System.IO;
		/// using System.Diagnostics;
		/// using ImageGear.Core;
		/// using ImageGear.Formats;
		/// using System.Windows.Forms;
		/// using SD = System.Drawing;
		/// 
		/// 
		/// namespace SaveAndAppendPage
		/// {
		/// 	// declaring a Windows Form
		/// 	public class MyForm : System.Windows.Forms.Form
		/// 	{
		///  
		/// 		// Create variables
		/// 		private System.ComponentModel.Container components = null;
		/// 		ImGearDocument m_Document;
		/// 		System.Windows.Forms.PictureBox pictureBox;
		/// 		String currentDirectory;
		/// 
		/// 		// declaring the class constructor
		/// 		public MyForm( string fileName )
		/// 		{
		/// 			// opening a file to be added to
		/// 			if( System.IO.File.Exists( fileName ) )
		/// 			{
		/// 				using( FileStream inputStream = new FileStream( fileName, FileMode.Open ) )
		/// 				{
		/// 					using ( MemoryStream outputStream = new MemoryStream() )
		/// 					{
		/// 						// loading the document
		/// 						m_Document = ImGearFileFormats.LoadDocument( inputStream );
		/// 
		/// 						// flipping the first page
		/// 						m_Document.Pages[0].Flip( ImGearFlipModes.HORIZONTAL );
		/// 
		/// 						// refreshing PictureBox for the first page change
		/// 						displayPage( 0 );
		/// 
		/// 						// move to the second page
		/// 						displayPage( 1 );
		/// 
		/// 						// creates the new image
		/// 						outputStream.SetLength( 0 );
		/// 
		/// 						// saves the page into the new file
		/// 						ImGearPage savedPage = m_Document.Pages[1];
		/// 						ImGearFileFormats.SavePage( savedPage, outputStream, ImGearSavingFormats.TIFF );
		/// 
		/// 						// getting third page of the image
		/// 						savedPage = m_Document.Pages[2];
		/// 
		/// 						// converts the page to another format type
		/// 						savedPage.ConvertToFormat( ImGearDataFormat.FORMAT_RGB_8 );
		/// 
		/// 						// appends the third page to the image
		/// 						ImGearFileFormats.SavePage( savedPage, outputStream, outputStream.Length,
		/// 													ImGearSavingModes.APPEND, ImGearSavingFormats.TIFF );
		/// 
		/// 						// displays the first page again
		/// 						displayPage( 0 );
		/// 						// show the images total pages
		/// 						int pageCount = m_Document.Pages.Count;
		/// 						Console.WriteLine( "Total pages number = " + pageCount.ToString() );
		/// 
		/// 						// save all three pages in TIFF
		/// 						outputStream.Position = 0;
		/// 						ImGearFileFormats.SaveDocument(m_Document, outputStream, 0, ImGearSavingModes.OVERWRITE, ImGearSavingFormats.TIFF);
		/// 					}
		/// 				}
		/// 			}
		/// 		}
		/// 	}
		/// }
		/// </code>
		/// </example>
		public static void SaveDocument(ImGearDocument document, Stream stream, int startPageInFile, ImGearSavingModes mode, ImGearSavingFormats saveFormat, ImGearSaveOptions saveOptions)
		{
			SaveDocumentToStream(document, stream, startPageInFile, mode, saveFormat, saveOptions);
		}

		internal static void SaveDocumentToStream(ImGearDocument document, Stream stream, int startPageInFile, ImGearSavingModes mode, ImGearSavingFormats saveFormat, ImGearSaveOptions saveOptions)
		{
			using (BinaryStream imGearStream = BinaryStream.OpenStream(stream))
			{
				if (saveFormat == ImGearSavingFormats.UNKNOWN)
					GetSaveFormat(out saveFormat, imGearStream, saveOptions);
				// The document may save itself directly; only when it declines is the format
				// handler used.
				if (!document.SaveDocumentOptimization(imGearStream, startPageInFile, (int)mode, (int)saveFormat, saveOptions))
				{
					IFormatHandler filter;
					ImGearCompressions compression;
					GetSaveFormat(imGearStream, saveFormat, saveOptions, out filter, out compression);
					filter.SaveDocument(document, imGearStream, startPageInFile, compression, mode, saveOptions);
				}
			}
		}

		/// <summary>
		/// Infers the saving format from the file extension; any non-file stream, a name without a
		/// dot, or a trailing dot always throws.
		/// </summary>
		private static void GetSaveFormat(out ImGearSavingFormats saveFormat, BinaryStream stream, ImGearSaveOptions options)
		{
			saveFormat = ImGearSavingFormats.UNKNOWN;

			if (stream.BaseStream() is FileStream)
			{
				ImGearFileFilters filter = options != null && options.Filters != null ? options.Filters : m_Filters;
				string fileName = ((FileStream)(stream.BaseStream())).Name;
				int point = fileName.LastIndexOf(ResourceStrings.ExtensionSeparator());
				// point < Length - 1 excludes names ending in the separator, which would give an
				// empty extension.
				if (point >= 0 && point < fileName.Length - 1)
				{
					string fileExt = fileName.Substring(point + 1, fileName.Length - point - 1).ToLower();
					foreach (IFormatHandler format in filter)
					{
						// DefaultExtension may list several extensions separated by ';'; all are
						// compared in lower case.
						foreach (string str in format.DefaultExtension.ToLower().Split(';'))
						{
							// EndsWith rather than equality: an extension matches any listed one
							// ending with it, and the first handler in collection order wins; for
							// example "if" would match "tif".
							if (str.EndsWith(fileExt))
							{
								// The format ID is used as a saving format with zero compression
								// bits, meaning no explicit compression.
								saveFormat = (ImGearSavingFormats)format.FormatId;
								return;
							}
						}
					}
					// This throw ends the method, so the later generic error is reached only when
					// no usable extension exists.
					ImGearException.ThrowError(ImGearErrorCodes.CANT_FIND_FORMAT, ResourceStrings.FormatNotFound() + fileExt + ResourceStrings.ExtensionSeparator());
				}
			}

			ImGearException.ThrowError(ImGearErrorCodes.CANT_FIND_FORMAT, ResourceStrings.FormatIsUnknown());
		}


		/// @cond 0
		/// <include file='ImGearFileFormats.xml' path='members/member[@name="M:ImageGear.Formats.ImGearFileFormats.GetPageCount(System.IO.Stream,ImageGear.Formats.ImGearFormats)"]/summary'/>
		/// @endcond
		/// <overloads>Gets the page count.</overloads>
		/// <include file='ImGearFileFormats.xml' path='members/member[@name="M:ImageGear.Formats.ImGearFileFormats.GetPageCount(System.IO.Stream,ImageGear.Formats.ImGearFormats)"]/*[not(self::summary)]'/>
		public static int GetPageCount(Stream stream, ImGearFormats formatId)
		{
			return GetPageCount(stream, formatId, null);
		}

		/// <overloads>Gets the page count.</overloads>
		/// <include file='ImGearFileFormats.xml' path='members/member[@name="M:ImageGear.Formats.ImGearFileFormats.GetPageCount2(System.IO.Stream,ImageGear.Formats.ImGearFormats,ImageGear.Formats.ImGearLoadOptions)"]/summary'/>
		/// <include file='ImGearFileFormats.xml' path='members/member[@name="M:ImageGear.Formats.ImGearFileFormats.GetPageCount2(System.IO.Stream,ImageGear.Formats.ImGearFormats,ImageGear.Formats.ImGearLoadOptions)"]/*[not(self::summary)]'/>
		public static int GetPageCount(Stream stream, ImGearFormats formatId, ImGearLoadOptions options)
		{
			int pagesNumber;
			using (BinaryStream imGearStream = BinaryStream.OpenStream(stream))
			{
				IFormatHandler filter;
				if (formatId == ImGearFormats.UNKNOWN)
				{
					MetadataHeadHolder inFileInfo = new MetadataHeadHolder();
					try
					{
						filter = (IFormatHandler)FindFormat(imGearStream, options, ref inFileInfo);
					}
					catch (ImGearException e)
					{
						// A failed detection on an Open XML stream is reported as
						// NotSupportedException instead of the detection error.
						CheckIfOpenSchemedOfficeFormat(imGearStream);
						// throw e resets the stack trace of the original exception.
						throw e;
					}
				}
				else
				{
					filter = (IFormatHandler)(options != null && options.Filters != null ? options.Filters : m_Filters).Get(formatId);
				}

				if ((filter.FormatId == ImGearFormats.DOCX) || (filter.FormatId == ImGearFormats.XLSX) ||
					(filter.FormatId == ImGearFormats.PPTX))
				{
					// Open XML streams are rejected before counting, since the check throws
					// whenever the stream is marked as Open XML.
					CheckIfOpenSchemedOfficeFormat(imGearStream);
					if (options != null)
						imGearStream.Metadata[ResourceStrings.OfficeProcessingTimeoutKey()] = options.OfficeProcessingTimeout;
					else
						imGearStream.Metadata[ResourceStrings.OfficeProcessingTimeoutKey()] = ImGearLoadOptions.DefaultOfficeTimeout;
				}

				try
				{
					pagesNumber = filter.GetPageCount(imGearStream);
				}
				catch (ImGearException e)
				{
					// Same translation as after detection: counting errors on Open XML streams
					// surface as NotSupportedException.
					CheckIfOpenSchemedOfficeFormat(imGearStream);
					throw e;
				}
			}
			return pagesNumber;
		}


		private static void CheckIfOpenSchemedOfficeFormat(BinaryStream stream)
		{
			object isOpenXML;
			// Only a boxed true counts; a missing key or a non-bool value leaves the stream
			// treated as ordinary.
			if (stream.Metadata.TryGetValue(ResourceStrings.IsOpenXmlKey(), out isOpenXML) && (isOpenXML is bool) && ((bool)isOpenXML))
				throw new NotSupportedException(ResourceStrings.OpenXmlOnlyDocxPagesCount());
		}


		static void fillFormats(System.Collections.Generic.List<ImGearSavingFormats> list)
		{
			// Enumerates every declared saving format, including UNKNOWN and any aliases sharing a
			// value, in enum value order.
			foreach (object val in Enum.GetValues(typeof(ImGearSavingFormats)))
			{
				list.Add((ImGearSavingFormats)val);
			}
		}


		static string compressionToString(ImGearCompressions compression)
		{
			string ret;
			switch (compression)
			{
				case ImGearCompressions.AUTO: ret = ResourceStrings.CompressionAuto(); break;
				case ImGearCompressions.ASCII: ret = ResourceStrings.CompressionAscii(); break;
				case ImGearCompressions.CCITT_G3: ret = ResourceStrings.CompressionCcittG3(); break;
				case ImGearCompressions.CCITT_G32D: ret = ResourceStrings.CompressionCcittG32D(); break;
				case ImGearCompressions.CCITT_G4: ret = ResourceStrings.CompressionCcittG4(); break;
				case ImGearCompressions.DEFLATE: ret = ResourceStrings.CompressionDeflate(); break;
				case ImGearCompressions.HUFFMAN: ret = ResourceStrings.CompressionHuffman(); break;
				case ImGearCompressions.JPEG: ret = ResourceStrings.CompressionJpeg(); break;
				case ImGearCompressions.JPEG2000: ret = ResourceStrings.CompressionJpeg2000(); break;
				case ImGearCompressions.LZW: ret = ResourceStrings.CompressionLzw(); break;
				case ImGearCompressions.NONE: ret = ResourceStrings.CompressionNone(); break;
				case ImGearCompressions.PACKED_BITS: ret = ResourceStrings.CompressionPacked(); break;
				case ImGearCompressions.RAW: ret = ResourceStrings.CompressionRaw(); break;
				case ImGearCompressions.RLE: ret = ResourceStrings.CompressionRle(); break;
				case ImGearCompressions.IBM_MMR: ret = ResourceStrings.CompressionMmr(); break;
				// Unknown compression values throw; the assigned placeholder text is never
				// returned.
				default:
					ret = ResourceStrings.UnknownValue();
					ImGearException.ThrowError(ImGearErrorCodes.INVALID_COMPRESSION, ResourceStrings.CompressionIsUnknown(), (int)compression);
					break;
			}
			return ret;
		}


		/// @cond 0
		/// <include file='ImGearFileFormats.xml' path='members/member[@name="M:ImageGear.Formats.ImGearFileFormats.GetSavingFilter(ImageGear.Formats.ImGearSavingFormats)"]/summary'/>
		/// @endcond
		/// <overloads>Returns a filter string for saving format.</overloads>
		/// <include file='ImGearFileFormats.xml' path='members/member[@name="M:ImageGear.Formats.ImGearFileFormats.GetSavingFilter(ImageGear.Formats.ImGearSavingFormats)"]/*[not(self::summary)]'/>
		/// <include file='ImGearFileFormats.xml' path='members/member[@name="M:ImageGear.Formats.ImGearFileFormats.GetSavingFilter(ImageGear.Formats.ImGearSavingFormats)"]/*[self::example]'/>
		public static string GetSavingFilter(ImGearSavingFormats saveFormat)
		{
			return GetSavingFilter(saveFormat, null);
		}

		/// <include file='ImGearFileFormats.xml' path='members/member[@name="M:ImageGear.Formats.ImGearFileFormats.GetSavingFilter2(ImageGear.Formats.ImGearSavingFormats,ImageGear.Formats.ImGearSaveOptions)"]/summary'/>
		/// <include file='ImGearFileFormats.xml' path='members/member[@name="M:ImageGear.Formats.ImGearFileFormats.GetSavingFilter2(ImageGear.Formats.ImGearSavingFormats,ImageGear.Formats.ImGearSaveOptions)"]/*[not(self::summary)]'/>
		public static string GetSavingFilter(ImGearSavingFormats saveFormat, ImGearSaveOptions options)
		{
			ImGearFormats format;
			ImGearCompressions compression;

			GetSaveFormat(saveFormat, out format, out compression);

			// The compression is converted before the UNKNOWN check, so an unmapped compression
			// throws even for the UNKNOWN result.
			string compressionStr = compressionToString(compression);

			string result;
			if (saveFormat == ImGearSavingFormats.UNKNOWN)
			{
				result = ResourceStrings.FilterUnknown();
			}
			else
			{
				IFormatHandler filter = (IFormatHandler)(options != null && options.Filters != null ? options.Filters : m_Filters).Get(format);
				result = filter.FullName + ResourceStrings.FilterSeparator();

				// Zero compression bits add no compression part to the filter name.
				if (compression != 0)
					result = result + compressionStr + ResourceStrings.FilterSeparator();

				result = result + ResourceStrings.FilterExtensionPrefix() + filter.DefaultExtension + ResourceStrings.FilterExtensionSuffix();
				// The result is a dialog filter pair: a description with the extension list, then
				// the pattern part.
				result = result + ResourceStrings.AllFilesPrefix() + filter.DefaultExtension;
			}
			return result;
		}


		/// <overloads>
		/// Returns a list of formats supported when saving the page.
		/// </overloads>
		/// <include file='ImGearFileFormats.xml' path='members/member[@name="M:ImageGear.Formats.ImGearFileFormats.GetSavingFormats(ImageGear.Core.ImGearPage)"]/summary'/>
		/// <include file='ImGearFileFormats.xml' path='members/member[@name="M:ImageGear.Formats.ImGearFileFormats.GetSavingFormats(ImageGear.Core.ImGearPage)"]/*[not(self::summary)]'/>
		/// <param name="page"><see cref="ImGearPage"/> to inspect.</param>
		public static ImGearSavingFormats[] GetSavingFormats(ImGearPage page)
		{
			return GetSavingFormats(page, ImGearRasterConversionModes.ANY);
		}


		/// <include file='ImGearFileFormats.xml' path='members/member[@name="M:ImageGear.Formats.ImGearFileFormats.GetSavingFormats2(ImageGear.Core.ImGearPage,ImageGear.Formats.ImGearRasterConversionModes)"]/summary'/>
		/// <include file='ImGearFileFormats.xml' path='members/member[@name="M:ImageGear.Formats.ImGearFileFormats.GetSavingFormats2(ImageGear.Core.ImGearPage,ImageGear.Formats.ImGearRasterConversionModes)"]/*[not(self::summary)]'/>
		/// <include file='ImGearFileFormats.xml' path='members/member[@name="M:ImageGear.Formats.ImGearFileFormats.GetSavingFormats2(ImageGear.Core.ImGearPage,ImageGear.Formats.ImGearRasterConversionModes)"]/*[self::example]'/>
		/// <param name="page"><see cref="ImGearPage"/> to inspect.</param>
		/// <param name="rasterConversionModes"><see cref="ImGearRasterConversionModes"/> to simulate.</param>
		public static ImGearSavingFormats[] GetSavingFormats(ImGearPage page, ImGearRasterConversionModes rasterConversionModes)
		{
			return GetSavingFormats(page, rasterConversionModes, null);
		}


		/// <overloads>
		/// Returns a list of formats supported by a page.
		/// </overloads>
		/// <include file='ImGearFileFormats.xml' path='members/member[@name="M:ImageGear.Formats.ImGearFileFormats.GetSavingFormats3(ImageGear.Core.ImGearPage,ImageGear.Formats.ImGearRasterConversionModes,ImageGear.Formats.ImGearSaveOptions)"]/summary'/>
		/// <include file='ImGearFileFormats.xml' path='members/member[@name="M:ImageGear.Formats.ImGearFileFormats.GetSavingFormats3(ImageGear.Core.ImGearPage,ImageGear.Formats.ImGearRasterConversionModes,ImageGear.Formats.ImGearSaveOptions)"]/*[not(self::summary)]'/>
		public static ImGearSavingFormats[] GetSavingFormats(ImGearPage page, ImGearRasterConversionModes rasterConversionModes, ImGearSaveOptions options)
		{
			// A raster copy is prepared once so raster handlers are tested against it and others
			// against the original page.
			ImGearPage sourcePage = RasterCodecBase.ToRasterPage(page, options);
			System.Collections.Generic.List<ImGearSavingFormats> result = new System.Collections.Generic.List<ImGearSavingFormats>(128);
			System.Collections.Generic.List<ImGearSavingFormats> savngFormatsList = new System.Collections.Generic.List<ImGearSavingFormats>(128);
			fillFormats(savngFormatsList);

			// Passed options are modified in place: their ConversionMode is overwritten with the
			// requested mode.
			ImGearSaveOptions ops = options != null ? options : new ImGearSaveOptions();
			ops.ConversionMode = rasterConversionModes;

			foreach (ImGearSavingFormats format in savngFormatsList)
			{
				// UNKNOWN is listed only under ANY conversion; otherwise it is tested like other
				// formats and is dropped when no handler has its ID.
				if (format == ImGearSavingFormats.UNKNOWN && rasterConversionModes == ImGearRasterConversionModes.ANY)
				{
					result.Add(format);
					continue;
				}

				ImGearFormats imgFormat;
				ImGearCompressions compression;

				GetSaveFormat(format, out imgFormat, out compression);

				IFormatHandler filter = null;

				// A linear scan instead of Get, so a format without a registered handler is
				// skipped rather than throwing.
				foreach (IFormatHandler f in ops.Filters != null ? ops.Filters : m_Filters)
				{
					if (f.FormatId == imgFormat)
					{
						filter = f;
						break;
					}
				}

				if (filter != null)
				{
					if (filter.CanSave(filter is RasterCodecBase ? sourcePage : page, compression, ops))
						result.Add(format);
				}
			}

			return result.ToArray();
		}

		/// <summary>
		/// Returns whether an IImGearFormat interface is camera raw format.
		/// </summary>
		/// <param name="format">A format interface.</param>
		/// <returns><b>true</b> if the format is a camera raw format.</returns>
		public static bool IsCameraRawFormat(IImGearFormat format)
		{
			// The check is SupportsAppend on a raster codec, not a property of the format itself.
			return format is RasterCodecBase && (format as RasterCodecBase).SupportsAppend();
		}

		/// <summary>
		/// Returns whether an ImGearFormats object is camera raw format.
		/// </summary>
		/// <param name="format">A format object.</param>
		/// <returns><b>true</b> if the format is a camera raw format.</returns>
		internal static bool IsCameraRawFormatId(ImGearFormats format)
		{
			// Get may throw for a format not registered in the default filters.
			return IsCameraRawFormat(DefaultFilters.Get(format));
		}
		#endregion

		#region Class fields

		/// <summary>
		/// Shared by all callers and only filled by ImGearCommonFormats.Initialize; before that,
		/// detection and lookups find nothing.
		/// </summary>
		private static ImGearFileFilters m_Filters = new ImGearFileFilters(false);

		/// <summary>
		/// A second collection filled with the same handlers; it is not searched by the detection
		/// or saving code shown.
		/// </summary>
		private static ImGearFileFilters m_SystemFilters = new ImGearFileFilters(false);
		internal static ImGearFileFilters SecondaryFilters { get { return m_SystemFilters; } }
		// the short name the format parts (014, 020, 069) register their filters in the second collection under
		internal static ImGearFileFilters P { get { return m_SystemFilters; } }

		#endregion
		/// <summary>
		/// A 24-bit bitmap holding the pixels of a page of 8-bit RGB samples, with its resolution (the reverse of
		/// ImGearRasterPage.CreateFromImage). The caller disposes it.
		/// </summary>
		internal static System.Drawing.Bitmap ExportPageToBitmap(ImGearPage page)
		{
			ImGearDIB dib = page.DIB;
			int width = dib.Width;
			int height = dib.Height;
			System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(width, height, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
			System.Drawing.Imaging.BitmapData data = bitmap.LockBits(new System.Drawing.Rectangle(0, 0, width, height),
				System.Drawing.Imaging.ImageLockMode.WriteOnly, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
			try
			{
				byte[] line = new byte[Math.Abs(data.Stride)];
				for (int y = 0; y < height; y++)
				{
					ImGearArrayRef raster = dib.GetRaster(y);
					byte[] samples = (byte[])raster.Content;
					int offset = raster.Offset;
					for (int x = 0; x < width; x++)
					{
						line[x * 3 + 2] = samples[offset++];
						line[x * 3 + 1] = samples[offset++];
						line[x * 3] = samples[offset++];
					}
					System.Runtime.InteropServices.Marshal.Copy(line, 0, new IntPtr(data.Scan0.ToInt64() + (long)y * data.Stride), line.Length);
				}
			}
			finally
			{
				bitmap.UnlockBits(data);
			}
			var resolution = dib.ImageResolution;
			if (resolution.XNumerator > 0 && resolution.YNumerator > 0)
			{
				bitmap.SetResolution((float)resolution.XNumerator / Math.Max(resolution.XDenominator, 1), (float)resolution.YNumerator / Math.Max(resolution.YDenominator, 1));
			}
			return bitmap;
		}
	}
} //namespace
