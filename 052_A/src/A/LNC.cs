using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices; // Marshalling
using System.Runtime.Versioning;

using ImageGear.Core;
using ImageGear.Formats;
using ImageGear.Formats.PDF;
using ImageGear.Formats.Office;

namespace A
{
	/// <summary>
	/// Static front end over one process-wide engine. Y must run before any other member, because
	/// all of them go through s_instance.
	/// </summary>
	internal class LNC
	{
        #region Private constructor
        private readonly ONC m_engine;
		private static LNC s_instance;

		private LNC( ONC engine )
		{
			this.m_engine = engine;
		}
        #endregion Private constructor

		#region Public methods
		/// <summary>
		/// This function returns the default resolution.
		/// </summary>
		/// <param name="pageHandle">Handle of the page.</param>
		/// <param name="resolution">Default resolution.</param>
		/// <returns>0 if no error, otherwise the error code.</returns>
		public static int C( IntPtr pageHandle, double resolution )
		{
			// Most wrappers are not synchronized. Only Y, Z and AB lock on the type.
			return s_instance.m_engine.A( pageHandle, resolution );
		}// OpenOffice OO_PageGetDefaultResolution()

		/// <summary>
		/// This function returns the current page resolution.
		/// </summary>
		/// <param name="pageHandle">Handle of the page.</param>
		/// <param name="resolution">Page resolution.</param>
		/// <returns>0 if no error, otherwise the error code.</returns>
		public static int D( IntPtr pageHandle, double resolution )
		{
			return s_instance.m_engine.B( pageHandle, resolution );
		}// OpenOffice OO_PageGetResolution()


		/// <summary>
		/// Gets the number of pages
		/// </summary>
		/// <param name="documentHandle">Handle of the document.</param>
		/// <param name="pageCount">Number of pages.</param>
		/// <returns>0 if no error, otherwise error code.</returns>
		public static int E( IntPtr documentHandle, int pageCount )
		{
			return s_instance.m_engine.C( documentHandle, pageCount );
		}// OpenOffice OO_DocumentGetPageCount()

		/// <summary>
		/// Sets whether the default resolution is used.
		/// </summary>
		/// <param name="pageHandle">Handle of the page.</param>
		/// <param name="isDefaultResolution">Whether the default resolution is used.</param>
		/// <returns>0 if no error, otherwise error code</returns>
		public static int F( IntPtr pageHandle, bool isDefaultResolution )
		{
			return s_instance.m_engine.D( pageHandle, isDefaultResolution );
		}// OpenOffice OO_PageSetDefaultResolution()

		/// <summary>
		/// Sets the page continuous tone.
		/// </summary>
		/// <param name="pageHandle">Handle of the page.</param>
		/// <param name="continuousTone">Continuous tone value.</param>
		/// <returns>0 if no error, otherwise the error code.</returns>
		public static int G( IntPtr pageHandle, int continuousTone )
		{
			return s_instance.m_engine.E( pageHandle, continuousTone );
		}// OpenOffice OO_PageSetPageContinuousTone()

		/// <summary>
		/// This function sets the page protection.
		/// </summary>
		/// <param name="pageHandle">Handle of the page.</param>
		/// <param name="protectionType">Protection type.</param>
		/// <returns>0 if no error, otherwise the error code.</returns>
		public static int H( IntPtr pageHandle, int protectionType )
		{
			return s_instance.m_engine.F( pageHandle, protectionType );
		}// OpenOffice OO_PageSetPageProtectionType()

		/// <summary>
		/// This function sets the page rotation angle.
		/// </summary>
		/// <param name="pageHandle">Handle of the page.</param>
		/// <param name="angle">Rotation angle.</param>
		/// <returns>0 if no error, otherwise the error code.</returns>
		public static int I( IntPtr pageHandle, int angle )
		{			
			return s_instance.m_engine.G( pageHandle, angle );
		}// OpenOffice OO_PageSetPageRotationAngle()

		/// <summary>
		/// This gets the page rotation angle.
		/// </summary>
		/// <param name="pageHandle">Handle of the page.</param>
		/// <param name="angle">Rotation angle.</param>
		/// <returns>0 if no error, otherwise the error code.</returns>
		public static int J( IntPtr pageHandle, int angle )
		{			
			return s_instance.m_engine.H( pageHandle, angle );
		}// OpenOffice OO_PageGetPageRotationAngle()

		/// <summary>
		///  Set whether the image needs to be preserved from alterations.
		/// </summary>
		/// <param name="pageHandle">Handle of the page.</param>
		/// <param name="needsPreserve">State of the image.</param>
		/// <returns>0 if no error, otherwise the error code.</returns>
		public static int K( IntPtr pageHandle, bool needsPreserve )
		{
			return s_instance.m_engine.I( pageHandle, needsPreserve );
		}//OpenOffice OO_PageSetNeedsPreserve()

		/// <summary>
		///  Loads Files from the given path
		/// </summary>
		/// <param name="path">Path to the file to convert</param>
		/// <param name="pageHandle">returns the handle of the page</param>
		/// <returns>0 if no error, otherwise the error code.</returns>
		public static int L( string path, ref IntPtr pageHandle, long size )
		{
			return s_instance.m_engine.J( path, ref pageHandle, size );
		}// OpenOffice OO_PageProLoadFromFile ()

		/// <summary>
		///  Loads Files from the given data
		/// </summary>
		/// <param name="data">Data to convert</param>
		/// <param name="pageHandle">returns the handle of the page</param>
		/// <returns>0 if no error, otherwise the error code.</returns>
		public static int M( byte[] data, int length, ref IntPtr pageHandle, long size )
		{
			return s_instance.m_engine.K( data, length, ref pageHandle, size );
		}// OpenOffice OO_PageProLoadFromStream ()


		/// <summary>
		///  Converts the document to a PDF document stream.
		/// </summary>
		/// <param name="documentHandle">Handle of the document.</param>
		/// <param name="streamHandle">Handle of the stream.</param>
		/// <returns>0 if no error, otherwise the error code.</returns>
		public static int N( IntPtr documentHandle, ref IntPtr streamHandle )
		{
			return s_instance.m_engine.L( documentHandle, ref streamHandle );
		}// OO_PageProConvertToPDFDocumentStream


		/// <summary>
		///Gets the stream handle from a Document handle
		/// </summary>
		/// <param name="documentHandle">Handle of Document</param>
		/// <param name="streamHandle">Handle of stream </param>
		/// <returns>0 if no error, otherwise the error code.</returns>
		public static int O( IntPtr documentHandle, ref IntPtr streamHandle )
		{
			return s_instance.m_engine.M( documentHandle, ref streamHandle );
		}//OpenOffice OO_PageProGetStream


		/// <summary>
		///    This function selects a page of the document.
		/// </summary>
		/// <param name="documentHandle">Handle of the document </param>
		/// <param name="pageNumber">Page number to select</param>
		/// <returns>0 if no error, otherwise the error code.</returns>
		public static int P( IntPtr documentHandle, int pageNumber )
		{
			return s_instance.m_engine.N( documentHandle, pageNumber );
		}// OpenOffice OO_DocumentSetSelectedPage()


		/// <summary>
		///   This function releases the handle associated with the Page.
		/// </summary>
		/// <param name="pageHandle">Handle of the page to dispose of </param>
		/// <returns>0 if no error, otherwise the error code.</returns>
		public static int Q( IntPtr pageHandle )
		{
			return s_instance.m_engine.O( pageHandle );
		}// OpenOffice OO_PageDispose()



		/// <summary>
		/// Gets a value from the document.
		/// </summary>
		/// <param name="documentHandle">Handle of Document</param>
		/// <param name="value">Returned value</param>
		/// <returns>0 if no error, otherwise the error code.</returns>
		public static int R( IntPtr documentHandle, ref short value )
		{
			return s_instance.m_engine.P( documentHandle, ref value );
		}

		/// <summary>
		/// This function gets the size of a page.
		/// </summary>
		/// <param name="documentHandle">Handle of the document</param>
		/// <param name="pageNumber">Page number to select</param>
		/// <returns>0 if no error, otherwise the error code.</returns>
		public static int S( IntPtr documentHandle, int pageNumber, ref double width, ref double height )
		{
			return s_instance.m_engine.Q( documentHandle, pageNumber, ref width, ref height );
		}//OO_DocumentGetPageSize

		/// <summary>
		/// Gets whether the page is shrunk to fit.
		/// </summary>
		/// <param name="documentHandle">Handle of the document </param>
		///  <param name="pageNumber">Page number to select</param>
		/// <returns>0 if no error, otherwise the error code.</returns>
		public static int T( IntPtr documentHandle, int pageNumber, ref bool isShrinkToFit )
		{
			return s_instance.m_engine.R( documentHandle, pageNumber, ref isShrinkToFit );
		}// OO_DocumentGetPageIsShrinkToFit

		/// <summary>
		/// Converts the page stream to pdf 
		/// </summary>
		/// <param name="inputHandle">Handle of file input stream </param>
		/// <param name="outputHandle">Handle of file output stream </param>
		/// <returns>0 if no error, otherwise the error code.</returns>
		public static int U( IntPtr inputHandle, int pageNumber, ref IntPtr outputHandle )
		{
			return s_instance.m_engine.S( inputHandle, pageNumber, ref outputHandle );
		}//OO_PageProGetConvertedPDFToStream

		/// <summary>
		/// Converts the page stream
		/// </summary>
		/// <param name="inputHandle">Handle of file input stream </param>
		/// <param name="outputHandle">Handle of file output stream </param>
		/// <returns>0 if no error, otherwise the error code.</returns>
		public static int V( IntPtr inputHandle, int pageNumber, ref IntPtr outputHandle )
		{
			return s_instance.m_engine.T( inputHandle, pageNumber, ref outputHandle );
		}//OO_PageProGetConvertedTMBToStream

		/// <summary>
		/// Converts the page to an ImGear Image Object
		/// </summary>
		/// <param name="pageHandle">Handle of the page</param>
		/// <returns>a handle of the image object created from the page</returns>
		public static IntPtr W( IntPtr pageHandle )
		{
			return s_instance.m_engine.U( pageHandle );
		}// Office OO_PageAsImage()

		/// <summary>
		/// This function returns information about the page.
		/// </summary>
		/// <param name="pageHandle">Handle of the page.</param>
		/// <returns>0 if no error, otherwise the error code.</returns>
		public static int X( IntPtr pageHandle, ref int value1, ref int value2, ref int value3, ref int value4, ref int value5, ref int value6 )
		{
			return s_instance.m_engine.V( pageHandle, ref value1, ref value2, ref value3, ref value4, ref value5, ref value6 );
		}// OpenOffice OO_PageGetPageInfo()

		/// <summary>
		/// Creates the instance with the default engine if there is none,
        /// otherwise initializes the existing engine.
		/// </summary>
		/// <returns>0 if no error, otherwise error code.</returns>
		[MethodImplAttribute(MethodImplOptions.Synchronized)]
		public static int Y( string initString )
		{
            // Runs while holding the type lock, and this call takes the same lock again, which is
            // allowed because the lock is re-entrant.
            if (s_instance == null)
            {
                // create impl
                return Y(initString, new NNC());
            }
            else
            {
                // Later calls re-initialize the existing engine instead of replacing it.
                return s_instance.m_engine.W( initString );
            }
		}// OpenOffice OO_EngineInitialize()

		/// <summary>
		/// Creates the instance with the given engine if there is none and initializes the engine.
		/// </summary>
		/// <returns>0 if no error, otherwise error code.</returns>
		[MethodImplAttribute(MethodImplOptions.Synchronized)]
		public static int Y( string initString, ONC engine )
		{
			// If an instance already exists, the engine passed in is ignored.
			if ( s_instance == null )
				s_instance = new LNC( engine );

            return s_instance.m_engine.W( initString );
		}// OO_WordConvertEngineInitializeCreate()


		/// <summary>
		///  This function releases resources associated with the convert.
		/// </summary>
		/// <returns>0 if no error, otherwise error code.</returns>
        [MethodImplAttribute(MethodImplOptions.Synchronized)]
		public static int Z()
		{
			// After termination the instance is cleared, so the next Y creates a new engine. Any
			// call before then fails on the null instance.
			int result = s_instance.m_engine.X();
		    s_instance = null;
		    return result;
		}// OpenOffice OO_WordConvertEngineTerminate()


		/// <summary>
		/// This function sets the user name.
		/// </summary>
		/// <param name="handle">Handle of the document.</param>
		/// <param name="userName">User name.</param>
		/// <param name="documentType">Type of the document.</param>
		/// <returns>0 if no error, otherwise the error code.</returns>
        [MethodImplAttribute(MethodImplOptions.Synchronized)]
		public static int AB( IntPtr handle, string userName, WorkerDocumentType documentType )
		{
			return s_instance.m_engine.Y( handle, userName, documentType );
		}// OpenOffice OO_EngineSetUserName()
		#endregion Public methods

		#region Public enumerations
		/// <summary>
		/// This enum is an indicator for the page protection policy.
		/// </summary>
		public enum JNC : int 
		{ 
			/// <summary>
			/// Values are fixed integers passed to the engine, so they must not be renumbered.
			/// </summary>
			A = 0
			, B = 1
		}// Open Office OO_PAGE_PROTECTION_TYPE

		/// <summary>
		/// This enum is an indicator for the page rotation value.
		/// </summary>
		public enum KNC : int { A = 0
		}    // Open Office OO_RotationValues
		#endregion
	} // class LNC
} // namespace A
