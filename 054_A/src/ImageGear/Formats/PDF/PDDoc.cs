/*
 * Wraps a native PDF document handle and exposes opening, creation, page editing, metadata,
 * security, saving and PostScript export through P/Invoke calls into one native library. Documents
 * are opened from a file path or from an in-memory byte buffer. PostScript input is first
 * converted to PDF and then opened the same way, and an authentication delegate kept on the
 * instance lets the native open call back and record whether full access was granted. Raster pages
 * are added by converting the image to an accepted pixel format, writing its rows to a native
 * temporary file, and building a page image with a color space, filter chains and an optional
 * alpha soft mask. Native calls are usually wrapped in try/catch blocks that pass failures to
 * _checkExceptions, and a successful call is followed by MarkForManualCloseNativeObject(false).
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Runtime.InteropServices;
using ImageGear.Core;
using ImageGear.Formats;
using ImageGear.Formats.PDF;
using ImageGear.Formats.Common;
using ImageGear.Formats.JPG;
using ImageGear.Processing;
using ImageGear.Formats.PDF.Signatures;
using ImageGear.Formats.PDF.Forms;

namespace ImageGear.Formats.PDF
{
	//[!]Internal
	internal class PDDoc : ImGearPDFObject //Encapsulates PDDoc
	{
		/// <summary>
		/// Every extern below binds to this single native library with the cdecl calling
		/// convention.
		/// </summary>
		private const string NativeLibrary = "igPDFnu.dll";
		/// <summary>
		/// Length of the fixed character sequence that RemovePasswordMarkers searches for and
		/// strips from passwords read back from native security data.
		/// </summary>
		private const int PasswordMarkerLength = 9;

		/// <summary>
		/// Holds the authentication delegate passed to the native open calls. Keeping it in a field
		/// keeps the delegate reachable for as long as this instance lives, so the marshalled
		/// function pointer stays valid while native code may call it.
		/// </summary>
		private AuthProc _AuthProcPointer;
		/// <summary>
		/// Set by ReleaseDocument only when the native document was actually released. While other
		/// references keep RefCount above one it stays false, so a later Dispose or the finalizer
		/// tries again.
		/// </summary>
		private bool _disposed;
		/// <summary>
		/// The public document wrapper built by the open constructors around this instance; the
		/// parameterless constructor leaves it null.
		/// </summary>
		internal ImGearPDFDocument _PDFDocument;
		/// <summary>
		/// Starts true and is overwritten by HandleAuthentication while a native open runs; the
		/// open constructors read it in their catch blocks to report a permission failure ahead of
		/// a generic open failure.
		/// </summary>
		private bool _canWrite = true;

		[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)]
		private static extern int CPDDoc_GetOCGsCount(IntPtr doc);
		[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)]
		private static extern bool CPDFDocument_IsModified(IntPtr doc);
		[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)]
		private static extern void CPDFDocument_ClearModified(IntPtr doc);
		[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)]
		private static extern int CPDDoc_GetHostEncoding();
		[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)]
		private static extern int CPDDoc_GetRefCount(IntPtr doc);
		[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)]
		private static extern int CPDDoc_GetPageCount(IntPtr doc);
		[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)]
		private static extern void CPDDoc_DeleteAcroform(IntPtr doc);
		[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)]
		private static extern eDocFormat CPDFDocument_GetFormat(IntPtr doc);
		[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)]
		private static extern bool CPDFDocument_HasXFA(IntPtr doc);
		[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)]
		private static extern bool CPDFDocument_HasDynamicXFA(IntPtr doc);
		[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)]
		private static extern IntPtr CPDDoc_GetCosDoc(IntPtr doc);
		[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)]
		private static extern IntPtr CPDFDocument_Create();
		/// <summary>
		/// The open entry points receive the authentication callback as a function pointer;
		/// HandleAuthentication is what runs when native code invokes it.
		/// </summary>
		[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)]
		private static extern IntPtr CPDFDocument_OpenBuffer(eDocFormat format, byte[] buffer, int length, [MarshalAs(UnmanagedType.LPStr)] string password, [MarshalAs(UnmanagedType.FunctionPtr)] AuthProc authProc);
		[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)]
		private static extern IntPtr CPDFDocument_OpenFileName(eDocFormat format, [MarshalAs(UnmanagedType.LPStr)] string fileName, [MarshalAs(UnmanagedType.LPStr)] string password, [MarshalAs(UnmanagedType.FunctionPtr)] AuthProc authProc);
		[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)]
		private static extern int CPDDoc_TranslateToHostEncoding([MarshalAs(UnmanagedType.LPStr)] StringBuilder text, int length);
		[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)]
		private static extern void CPDFDocument_RegisterAuthProc([MarshalAs(UnmanagedType.FunctionPtr)] AuthProc authProc, IntPtr clientData);
		[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)]
		private static extern int CPDFDocument_ConvertTextToPaths(IntPtr doc);
		[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)]
		private static extern void CPDFDocument_Delete(IntPtr doc);
		[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)]
		private static extern IntPtr CPDDoc_GetBookmarkRoot(IntPtr doc);
		[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)]
		private static extern IntPtr CPDDoc_GetSecurityData(IntPtr doc);
		[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)]
		private static extern IntPtr CPDDoc_GetNewCryptHandler(IntPtr doc);
		[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)]
		private static extern IntPtr CPDDoc_GetNewSecurityData(IntPtr doc);
		[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)]
		private static extern ImGearPDFSecurityInfoFlags CPDDoc_GetNewSecurityInfo(IntPtr doc);
		[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)]
		private static extern ImGearPDFSecurityInfoFlags CPDDoc_SetNewCryptHandler(IntPtr doc, IntPtr handlerName, IntPtr clientData);
		[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)]
		private static extern ImGearPDFSecurityInfoFlags CPDDoc_SetNewSecurityData(IntPtr doc, [MarshalAs(UnmanagedType.LPStruct)] ImGearPDFSecurityData securityData);
		[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)]
		private static extern IntPtr CPDDoc_GetOCG(IntPtr doc, int index);
		[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)]
		private static extern void CPDFDocument_SetInfoAuto(IntPtr doc, [MarshalAs(UnmanagedType.LPStr)] string key, [MarshalAs(UnmanagedType.LPStr)] string value, int length);
		/// <summary>
		/// This overload and the IntPtr one below differ only in buffer type: GetInfo calls the
		/// IntPtr form with a null pointer and zero length to learn the size, then this form to
		/// receive the text.
		/// </summary>
		[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)]
		private static extern int CPDFDocument_GetInfoAuto(IntPtr doc, [MarshalAs(UnmanagedType.LPStr)] string key, [MarshalAs(UnmanagedType.LPStr)] StringBuilder buffer, int length);
		[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)]
		private static extern int CPDFDocument_GetInfoAuto(IntPtr doc, [MarshalAs(UnmanagedType.LPStr)] string key, IntPtr buffer, int length);
		/// <summary>
		/// Same two-overload pattern as GetInfoAuto, used by GetInfoNonXmp with a raw byte buffer
		/// instead of a string.
		/// </summary>
		[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)]
		private static extern int CPDFDocument_GetInfoNonXmp(IntPtr doc, [MarshalAs(UnmanagedType.LPStr)] string key, byte[] buffer, int length);
		[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)]
		private static extern int CPDFDocument_GetInfoNonXmp(IntPtr doc, [MarshalAs(UnmanagedType.LPStr)] string key, IntPtr buffer, int length);
		[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)]
		private static extern bool CPDFDocument_IsSame(IntPtr doc, [MarshalAs(UnmanagedType.LPStr)] string fileName);
		[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)]
		private static extern void CPDDoc_Print(IntPtr doc, [MarshalAs(UnmanagedType.LPStruct)] ImGearPDFPrintOptions options);
		[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)]
		private static extern void CPDFDocument_SetDrariVanCreator(IntPtr doc);
		[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)]
		private static extern void CPDDoc_SetXAPMetadata(IntPtr doc, IntPtr metadata);
		[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)]
		private static extern IntPtr CPDDoc_GetXAPMetadata(IntPtr doc);
		[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)]
		private static extern void CPDDoc_GetRoot(IntPtr doc, ref IntPtr root);
		[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)]
		private static extern void CPDDoc_InsertPages(IntPtr doc, int afterPage, IntPtr sourceDoc, int startPage, int pageCount, ushort flags);
		[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)]
		private static extern void CPDDoc_ReplacePages(IntPtr doc, int startPage, IntPtr sourceDoc, int sourceStartPage, int pageCount, ushort mergeTextAnnots);
		[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)]
		private static extern void CPDDoc_DeletePages(IntPtr doc, int firstPage, int lastPage);
		[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)]
		private static extern void CPDDoc_Release(IntPtr doc);
		[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)]
		private static extern IntPtr CPDDoc_AcquirePDPage(IntPtr doc, int pageIndex);
		[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)]
		private static extern ImGearPDFPermsFlags CPDDoc_Authorize(IntPtr doc, ImGearPDFPermsFlags permissions, [MarshalAs(UnmanagedType.LPStr)] string password);
		[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)]
		private static extern ImGearPDFPermReqStatus CPDDoc_PermRequest(IntPtr doc, ImGearPDFPermReqObj requestObject, ImGearPDFPermReqOpr requestOperation, byte[] authData);
		[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)]
		private static extern int CPDFDocument_GetUserOrOwnerPassword(IntPtr doc, [MarshalAs(UnmanagedType.LPWStr)] StringBuilder buffer, int length);
		[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)]
		private static extern int CPDFDocument_GetUserPassword(IntPtr doc, [MarshalAs(UnmanagedType.LPWStr)] StringBuilder buffer, int length);
		[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)]
		private static extern int CPDFDocument_GetOwnerPassword(IntPtr doc, [MarshalAs(UnmanagedType.LPWStr)] StringBuilder buffer, int length);
		/// <summary>
		/// Writes a copy of the document to a native temporary file and returns a stream pointer
		/// and a file pointer through the ref arguments; callers read the stream and then close and
		/// remove the file themselves.
		/// </summary>
		[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)]
		private static extern void CPDFDocument_SaveCopyToTemp(IntPtr doc, ImGearPDFSaveFlags flags, int majorVersion, int minorVersion, ref IntPtr stream, ref IntPtr file);
		[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)]
		private static extern void CPDFDocument_SaveToPDFFile(IntPtr doc, [MarshalAs(UnmanagedType.LPStr)] string fileName, PDFSaveMode mode, ImGearPDFSaveFlags flags, int majorVersion, int minorVersion);
		/// <summary>
		/// Compressed variant of the temporary-copy save; the parameter block is passed by
		/// reference in the native layout of CompressParams.
		/// </summary>
		[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)]
		private static extern void CPDFDocument_SaveCompressedCopyToTempEx(IntPtr doc, ImGearPDFSaveFlags flags, int majorVersion, int minorVersion, ref IntPtr stream, ref IntPtr file, ref CompressParams parameters);
		[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)]
		private static extern void CPDFDocument_SaveCompressedToPDFFileEx(IntPtr doc, [MarshalAs(UnmanagedType.LPStr)] string fileName, PDFSaveMode mode, ImGearPDFSaveFlags flags, int majorVersion, int minorVersion, ref CompressParams parameters);
		[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)]
		private static extern int CPDDoc_VerifySignatures(IntPtr doc);
		[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)]
		private static extern void CPDFDocument_RemoveXFA(IntPtr doc);
		[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)]
		private static extern IntPtr CPDDoc_GetCASFile(IntPtr doc);
		[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)]
		private static extern IntPtr CPDFDocument_CreatePDEFormFromAnnotation(IntPtr doc, IntPtr annotation);
		[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)]
		private static extern IntPtr CPDFDocument_FlattenAnnotation(IntPtr doc, IntPtr annotation, bool flag);
		[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)]
		private static extern void CPDFDocument_FlattenFormField(IntPtr doc, IntPtr field, bool flag);
		[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)]
		private static extern void CPDFDocument_FlattenFormFields(IntPtr doc, bool flag);

		/// <summary>
		/// Creates an empty native document. A null handle is turned into an exception inside the
		/// try, so it flows through _checkExceptions like any native failure. Unlike the open
		/// constructors it creates no auth delegate and no _PDFDocument, and does not call
		/// MarkForManualCloseNativeObject(true).
		/// </summary>
		private PDDoc()
		{
			try
			{
				NativePDFObject = CPDFDocument_Create();
				if (NativePDFObject == IntPtr.Zero)
					ImGearException.ThrowError(ImGearErrorCodes.IE_PDF_OPERATION_BAD_RESULT, StringResources.Get(2329));
			}
			catch (Exception e)
			{
				_checkExceptions(e);
			}
		}

		/// <summary>
		/// Opens a document from an in-memory byte buffer. The auth delegate is created first
		/// because the native open receives it and may call back during the open, and that callback
		/// sets _canWrite.
		/// </summary>
		private PDDoc(ImGearFormats srcFormat, byte[] buffer, string password)
		{
			InitializeAuthProc();

			// Only PDF and PS map to a native format; any other source format is passed on as
			// eDocNothing.
			eDocFormat format = eDocFormat.eDocNothing;

			if (srcFormat == ImGearFormats.PDF)
				format = eDocFormat.eDocPDF;
			else if (srcFormat == ImGearFormats.PS)
				format = eDocFormat.eDocPostscript;

			try
			{
				// The whole array is handed over with its length, and the password is marshalled
				// as an ANSI string.
				NativePDFObject = CPDFDocument_OpenBuffer(format, buffer, buffer.Length, password, _AuthProcPointer);

				if (NativePDFObject == IntPtr.Zero)
					ImGearException.ThrowError(ImGearErrorCodes.IE_PDF_OPERATION_BAD_RESULT, StringResources.Get(2376));

				// Reached only with a non-null handle; the wrapper is created in the Normal state,
				// in contrast to the Temporary wrapper HandleAuthentication builds.
				_PDFDocument = new ImGearPDFDocument(this, ImGearPDFDocument.InstanceState.Normal);
			}
			catch (Exception e)
			{
				// The order of checks decides the reported error: a false _canWrite wins over a
				// null handle, which wins over whatever the native layer raised. For example, if
				// the callback set _canWrite to false and the handle is null, error 2419 is thrown
				// rather than 2376.
				if (!_canWrite)
					ImGearException.ThrowError(ImGearErrorCodes.IE_PDF_OPERATION_BAD_RESULT, StringResources.Get(2419));

				if (NativePDFObject == IntPtr.Zero)
					ImGearException.ThrowError(ImGearErrorCodes.IE_PDF_OPERATION_BAD_RESULT, StringResources.Get(2376));

				_checkExceptions(e);
			}

			// Runs only when no exception escaped the catch block.
			MarkForManualCloseNativeObject(true);
		}

		/// <summary>
		/// Same flow as the buffer constructor, but the native library opens the document by path;
		/// this is also how the PDF produced from PostScript input is opened.
		/// </summary>
		private PDDoc(ImGearFormats srcFormat, string inputFile, string password)
		{
			InitializeAuthProc();

			eDocFormat format = eDocFormat.eDocNothing;

			switch(srcFormat)
			{
				case ImGearFormats.PDF:
					format = eDocFormat.eDocPDF;
					break;
				case ImGearFormats.PS:
					format = eDocFormat.eDocPostscript;
					break;
			}	

			try
			{
				NativePDFObject = CPDFDocument_OpenFileName(format, inputFile, password, _AuthProcPointer);
				if (NativePDFObject == IntPtr.Zero)
				{
					ImGearException.ThrowError(ImGearErrorCodes.IE_PDF_OPERATION_BAD_RESULT, StringResources.Get(2376));
				}

				_PDFDocument = new ImGearPDFDocument(this, ImGearPDFDocument.InstanceState.Normal);
			}
			catch (Exception e)
			{
				if (!_canWrite)
					ImGearException.ThrowError(ImGearErrorCodes.IE_PDF_OPERATION_BAD_RESULT, StringResources.Get(2419));

				if (NativePDFObject == IntPtr.Zero)
					ImGearException.ThrowError(ImGearErrorCodes.IE_PDF_OPERATION_BAD_RESULT, StringResources.Get(2376));

				_checkExceptions(e);
			}

			MarkForManualCloseNativeObject(true);
		}

		/// <summary>
		/// The default 0 is returned only if the native call fails and _checkExceptions returns
		/// without throwing.
		/// </summary>
		public int LayersCount
		{
			get
			{
				int ret = 0;

				try
				{
					ret = CPDDoc_GetOCGsCount(this.NativePDFObject);
					MarkForManualCloseNativeObject(false);
				}
				catch (Exception exc)
				{
					_checkExceptions(exc);
				}

				return ret;
			}
		}

		/// <summary>
		/// Queried from native code on every access; AcquirePage, CreatePage and InsertPage read
		/// it, so each bounds check is a native round trip.
		/// </summary>
		public int PageCount
		{
			get
			{
				int ret = 0;

				try
				{
					ret = CPDDoc_GetPageCount(this.NativePDFObject);
					MarkForManualCloseNativeObject(false);
				}
				catch (Exception exc)
				{
					_checkExceptions(exc);
				}

				return ret;
			}
		}

		public bool IsModified()
		{
			// Defaults to true, so a failing call that _checkExceptions does not rethrow reports
			// the document as modified rather than unmodified.
			bool ret = true;

			try
			{
				ret = CPDFDocument_IsModified(this.NativePDFObject);
				MarkForManualCloseNativeObject(false);
			}
			catch (Exception exc)
			{
				_checkExceptions(exc);
			}

			return ret;
		}

		/// <summary>
		/// Clears the native modified flag that IsModified reads.
		/// </summary>
		public void ResetModified()
		{
			try
			{
				CPDFDocument_ClearModified(this.NativePDFObject);
				MarkForManualCloseNativeObject(false);
			}
			catch (Exception exc)
			{
				_checkExceptions(exc);
			}
		}

		// Static
		public static int ClientSideEncoding
		{
			// Static: asks the native library for its host encoding without needing a document
			// handle.
			get{ return CPDDoc_GetHostEncoding(); }
		}

		public int RefCount
		{
			get
			{
				int ret = 0;

				try
				{
					// Skips the native call on a zero handle, so after ReleaseDocument zeroes
					// NativePDFObject the count reads as 0.
					if (NativePDFObject != IntPtr.Zero)
					{
						ret = CPDDoc_GetRefCount(NativePDFObject);
						MarkForManualCloseNativeObject(false);
					}
				}
				catch (Exception exc)
				{
					_checkExceptions(exc);
				}

				return ret;
			}
		}

		/// <summary>
		/// Has no try/catch, so native failures reach the caller directly instead of going through
		/// _checkExceptions.
		/// </summary>
		public void DeleteAcroForm()
		{
			CPDDoc_DeleteAcroform(NativePDFObject);
		}

		public ImGearFormats Format
		{
			get
			{
				ImGearFormats format = ImGearFormats.UNKNOWN;

				try
				{
					eDocFormat docFormat = CPDFDocument_GetFormat(NativePDFObject);
					MarkForManualCloseNativeObject(false);

					// Maps the native format back; any value other than PDF or PostScript,
					// including eDocNothing, leaves UNKNOWN.
					switch (docFormat)
					{
						case eDocFormat.eDocPDF:
							format = ImGearFormats.PDF;
							break;
						case eDocFormat.eDocPostscript:
							format = ImGearFormats.PS;
							break;
					}
				}
				catch (Exception exc)
				{
					_checkExceptions(exc);
				}

				return format;
			}
		}

		public ImGearPDFXFAContentTypes XFAContentType
		{
			get
			{
				ImGearPDFXFAContentTypes contentType;

				// HasDynamicXFA is consulted only when HasXFA is true, giving three outcomes:
				// NONE, STATIC or DYNAMIC. This getter has no try/catch.
				if (CPDFDocument_HasXFA(NativePDFObject))
				{
					if (CPDFDocument_HasDynamicXFA(NativePDFObject))
						contentType = ImGearPDFXFAContentTypes.DYNAMIC;
					else
						contentType = ImGearPDFXFAContentTypes.STATIC;
					MarkForManualCloseNativeObject(false);
				}
				else
				{
					contentType = ImGearPDFXFAContentTypes.NONE;
				}
				MarkForManualCloseNativeObject(false);

				return contentType;
			}
		}

		internal CosDocument CosDoc
		{
			get
			{
				CosDocument cosDoc = null;

				try
				{
					IntPtr cosDocPointer = CPDDoc_GetCosDoc(NativePDFObject);
					MarkForManualCloseNativeObject(false);
					// A new CosDocument wrapper is built on every access around the pointer
					// returned by native code.
					cosDoc = new CosDocument(cosDocPointer);
				}
				catch (Exception exc)
				{
					_checkExceptions(exc);
				}

				return cosDoc;
			}
		}

		public static PDDoc Create()
		{
			return new PDDoc();
		}

		/// <summary>
		/// Opens the file for reading only to detect its format, then dispatches to the PDF or
		/// PostScript opener while the FileStream is still open.
		/// </summary>
		public static PDDoc Open(string fileName)
		{
			ImGearFormats format;

			using (FileStream stream = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read))
			{
				format = ImGearPDF.DetectFormat(_VirtualStream.FromStream(stream));

				switch (format)
				{
					case ImGearFormats.PDF:
						// The password and the PostScript rendering settings come from the global
						// filter parameters, looked up by resource names; each cast throws if the
						// stored value has another type.
						string password = (string)ImGearFileFormats.Filters.Get(ImGearFormats.PDF).Parameters.GetByName(StringResources.Get(770)).Value;
						// OpenPDF(FileStream) passes only stream.Name, so the native library
						// reopens the file by path while this FileStream is still open with
						// FileShare.Read.
						return OpenPDF(stream, password);
					case ImGearFormats.PS:
						int width = (int)ImGearFileFormats.Filters.Get(ImGearFormats.PS).Parameters.GetByName(StringResources.Get(787)).Value;
						int height = (int)ImGearFileFormats.Filters.Get(ImGearFormats.PS).Parameters.GetByName(StringResources.Get(798)).Value;
						string settings = (string)ImGearFileFormats.Filters.Get(ImGearFormats.PS).Parameters.GetByName(StringResources.Get(811)).Value;
						bool settingEnabled = (bool)ImGearFileFormats.Filters.Get(ImGearFormats.PS).Parameters.GetByName(StringResources.Get(840)).Value;
						return OpenPostScript(stream, width, height, settings, settingEnabled);
					// Formats other than PDF and PS return null rather than throwing.
					default:
						return null;
				}
			}
		}

		public static PDDoc OpenPDF(FileStream stream, string password)
		{
			// Only the path is used; the stream's position and contents are ignored.
			return new PDDoc(ImGearFormats.PDF, stream.Name, password);
		}

		/// <summary>
		/// Returns true only for a FileStream whose path can be opened a second time for reading
		/// with FileShare.ReadWrite; non-file streams and any open failure give false. The probe
		/// stream is closed at once.
		/// </summary>
		private static bool CanReopenFile(Stream stream)
		{
			FileStream fileStream = stream as FileStream;
			if (fileStream == null)
				return false;

			FileStream probe = null;
			try
			{
				probe = new FileStream(fileStream.Name, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
			}
			catch (Exception)
			{
				return false;
			}
			probe.Close();
			return true;
		}

		/// <summary>
		/// Copies everything from the current position to the end into a byte array and opens it
		/// from memory; the original position is restored in finally whether or not opening
		/// succeeds.
		/// </summary>
		public static PDDoc OpenPDF(_VirtualStream stream, string password)
		{
			PDDoc doc = null;
			long position = 0L;

			try
			{
				position = stream.Position;
				stream.Seek(0L, VirtualSeekOrigin.End);
				// The length is measured from the starting position, not from zero: a 5000-byte
				// stream positioned at 1000 gives a 4000-byte buffer. The cast to int limits this
				// to remainders below 2 GB.
				int length = (int)(stream.Position - position);
				// An empty remainder opens nothing, and the method returns null.
				if (length > 0)
				{
					stream.Seek(position, VirtualSeekOrigin.Begin);
					byte[] buffer = new byte[length];
					stream.Read(buffer, 0, length);
					doc = new PDDoc(ImGearFormats.PDF, buffer, password);
				}
			}
			finally
			{
				stream.Seek(position, VirtualSeekOrigin.Begin);
			}

			return doc;
		}

		public static PDDoc OpenPostScript(FileStream stream, int width, int height, string settings, bool settingEnabled)
		{
			// Converts the PostScript file at the stream's path to a PDF file and opens it with an
			// empty password, passing the PS format to the native open.
			string pdfFile = ImGearPDF.ConvertPostScriptToPDF(stream.Name, width, height, settings, settingEnabled);
			return new PDDoc(ImGearFormats.PS, pdfFile, "");
		}

		public static PDDoc OpenPostScript(_VirtualStream stream, int width, int height, string settings, bool settingEnabled)
		{
			PDDoc doc = null;

			FileStream fileStream = stream.BaseStream as FileStream;
			// The path-based conversion is tried first, and only when the underlying stream is a
			// file that CanReopenFile confirms can be opened again.
			if (fileStream != null && CanReopenFile(fileStream))
			{
				// Any failure in the path-based conversion or open is swallowed, and control falls
				// through to converting from the stream itself.
				try
				{
					string pdfFile = ImGearPDF.ConvertPostScriptToPDF(fileStream.Name, width, height, settings, settingEnabled);
					doc = new PDDoc(ImGearFormats.PS, pdfFile, "");
					return doc;
				}
				catch (Exception)
				{
				}
			}

			// Fallback: converts the virtual stream into a new in-memory PDF stream, which is then
			// read from its current position to the end exactly as OpenPDF(_VirtualStream) does.
			_VirtualStream converted = ImGearPDF.ConvertPostScriptToPDF(stream, width, height, settings, settingEnabled);
			long position = 0L;

			try
			{
				position = converted.Position;
				converted.Seek(0L, VirtualSeekOrigin.End);
				int length = (int)(converted.Position - position);
				if (length > 0)
				{
					converted.Seek(position, VirtualSeekOrigin.Begin);
					byte[] buffer = new byte[length];
					converted.Read(buffer, 0, length);
					// The converted bytes are opened with the PS source format and an empty
					// password; a zero-length result leaves doc null.
					doc = new PDDoc(ImGearFormats.PS, buffer, "");
				}
			}
			finally
			{
				converted.Seek(position, VirtualSeekOrigin.Begin);
			}

			return doc;
		}

		private void InitializeAuthProc()
		{
			// Binds the callback to this instance, so HandleAuthentication can update _canWrite
			// and swap NativePDFObject; it must run before any native open receives the delegate.
			_AuthProcPointer = new AuthProc(HandleAuthentication);
		}

		/// <summary>
		/// The text is copied into a StringBuilder whose capacity equals its length, translated in
		/// place by native code, and written back through the ref parameter.
		/// </summary>
		public static void TranslateToHostEncoding(ref string text)
		{
			StringBuilder buffer = new StringBuilder(text);
			CPDDoc_TranslateToHostEncoding(buffer, buffer.Length);
			text = buffer.ToString();
		}

		/// <summary>
		/// Registers a callback with null client data; unlike the open constructors it does not
		/// store the delegate, so keeping it reachable is up to the caller.
		/// </summary>
		public void RegisterAuthProc(AuthProc authProc)
		{
			try
			{
				CPDFDocument_RegisterAuthProc(authProc, IntPtr.Zero);
			}
			catch (Exception exc)
			{
				_checkExceptions(exc);
			}
		}

		~PDDoc()
		{
			// Finalizer path: ReleaseDocument(false) queries RefCount but makes no release or
			// delete call, and may only zero the handle.
			ReleaseDocument(false);
		}

		public override void Dispose()
		{
			// Finalization is suppressed even when ReleaseDocument kept the document because
			// RefCount was above one.
			ReleaseDocument(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Decides per call whether this wrapper may release the native document. With RefCount 1,
		/// base.Dispose runs, the handle is zeroed and _disposed becomes true. With RefCount 2,
		/// DeleteNativeObject runs CPDFDocument_Delete, the handle is kept and _disposed stays
		/// false. On the finalizer path with RefCount 1 the handle is only zeroed.
		/// </summary>
		private void ReleaseDocument(bool disposing)
		{
			bool release = true;

			if (!_disposed)
			{
				if (RefCount > 1)
					release = false;

				if (disposing)
				{
					if (release)
						base.Dispose();
					else
						DeleteNativeObject();
				}

				if (release)
					NativePDFObject = IntPtr.Zero;
			}

			// Once _disposed is true, release stays true on later calls, so _disposed stays true
			// and repeated calls do nothing.
			_disposed = release;
		}

		internal void ConvertTextToPaths()
		{
			try
			{
				// Converts text in the whole native document to paths; the integer result is
				// ignored.
				CPDFDocument_ConvertTextToPaths(NativePDFObject);
				MarkForManualCloseNativeObject(false);
			}
			catch (Exception exc)
			{
				_checkExceptions(exc);
			}
		}

		/// <summary>
		/// Used by ReleaseDocument when other references keep RefCount above one.
		/// </summary>
		internal override void DeleteNativeObject()
		{
			try
			{
				CPDFDocument_Delete(NativePDFObject);
			}
			catch (Exception exc)
			{
				_checkExceptions(exc);
			}
		}

		/// <summary>
		/// Removes the first occurrence of a fixed nine-character sequence from the user password
		/// and from the owner password. Null data, null passwords and strings shorter than
		/// PasswordMarkerLength are left untouched. Example: a 12-character password containing the
		/// sequence at index 3 keeps only the three characters before it.
		/// </summary>
		private void RemovePasswordMarkers(ref ImGearPDFSecurityData securityData)
		{
			if (securityData == null)
				return;

			string userPassword = securityData.UserPW;
			string ownerPassword;

			if (userPassword != null && userPassword.Length >= PasswordMarkerLength)
			{
				// The bound Length - 9 keeps i + 8 inside the string; for a password of exactly
				// nine characters only i = 0 is tested.
				for (int i = 0; i <= userPassword.Length - PasswordMarkerLength; i++)
				{
					if (userPassword[i] == '(' && userPassword[i + 1] == '\u0457' && userPassword[i + 2] == 'N' &&
						userPassword[i + 3] == '^' && userPassword[i + 4] == 'N' && userPassword[i + 5] == 'u' &&
						userPassword[i + 6] == '\u0409' && userPassword[i + 7] == 'A' && userPassword[i + 8] == 'd')
					{
						// Only the first match is removed, and break moves on to the owner
						// password.
						securityData.UserPW = userPassword.Remove(i, PasswordMarkerLength);
						break;
					}
				}
			}

			ownerPassword = securityData.OwnerPW;
			if (ownerPassword != null && ownerPassword.Length >= PasswordMarkerLength)
			{
				for (int i = 0; i <= ownerPassword.Length - PasswordMarkerLength; i++)
				{
					if (ownerPassword[i] == '(' && ownerPassword[i + 1] == '\u0457' && ownerPassword[i + 2] == 'N' &&
						ownerPassword[i + 3] == '^' && ownerPassword[i + 4] == 'N' && ownerPassword[i + 5] == 'u' &&
						ownerPassword[i + 6] == '\u0409' && ownerPassword[i + 7] == 'A' && ownerPassword[i + 8] == 'd')
					{
						// return ends the method after the owner password's first match.
						securityData.OwnerPW = ownerPassword.Remove(i, PasswordMarkerLength);
						return;
					}
				}
			}
		}

		/// <summary>
		/// Picks the PDF color space from the total bit depth of the converted format. Depths 1 to
		/// 8 use the space from resource 865 when the palette is missing or grayscale, otherwise an
		/// indexed space over the base from resource 886, the same space 24-bit images get. 32 bits
		/// use resource 29, and any other depth throws. The returned object belongs to the caller,
		/// who disposes it.
		/// </summary>
		private ImGearPDEColorSpace CreateColorSpace(ImGearDIB dib, ImageFormatConversion conversion)
		{
			ImGearPDEColorSpace colorSpace = null;
			ImGearPDEColorSpace baseColorSpace = null;
			bool indexed = false;
			ImGearPDEColorDataIndexed indexedData = null;
			int paletteSize = 0;

			try
			{
				ImGearRGBQuad[] palette = conversion.Palette.Entries;
				// The depth is the sum of the converted channel depths, so three 8-bit channels
				// give 24.
				int bitDepth = BitDepthUtils.GetTotal(conversion.ChannelDepths);

				switch (bitDepth)
				{
					case 1:
					case 2:
					case 3:
					case 4:
					case 5:
					case 6:
					case 7:
					case 8:
						if (palette == null || PaletteUtils.IsGrayscale(palette))
						{
							colorSpace = new ImGearPDEColorSpace(new ImGearPDFAtom(StringResources.Get(865)));
							break;
						}
						indexed = true;
						baseColorSpace = new ImGearPDEColorSpace(new ImGearPDFAtom(StringResources.Get(886)));
						break;
					case 24:
						colorSpace = new ImGearPDEColorSpace(new ImGearPDFAtom(StringResources.Get(886)));
						break;
					case 32:
						colorSpace = new ImGearPDEColorSpace(new ImGearPDFAtom(StringResources.Get(29)));
						break;
					default:
						ImGearException.ThrowError(ImGearErrorCodes.IE_UNSUPPORTED_BIT_DEPTH);
						break;
				}

				// HiVal is the last valid index, and LookUp stores three bytes per entry in red,
				// green, blue order; if GetSize returns 16, HiVal is 15 and LookUp holds 48 bytes.
				if (indexed)
				{
					paletteSize = PaletteUtils.GetSize(bitDepth);
					indexedData = new ImGearPDEColorDataIndexed();
					indexedData.BaseColorSpace = baseColorSpace;
					indexedData.HiVal = paletteSize - 1;
					indexedData.LookUp = new byte[paletteSize * 3];
					// The palette is read for paletteSize entries, so it must contain at least
					// that many.
					for (int i = 0; i < paletteSize; i++)
					{
						indexedData.LookUp[i * 3] = palette[i].Red;
						indexedData.LookUp[i * 3 + 1] = palette[i].Green;
						indexedData.LookUp[i * 3 + 2] = palette[i].Blue;
					}
					// The indexed space's name, resource 14, is what the three image builders
					// compare against to set the INDEXED attribute flag.
					colorSpace = new ImGearPDEColorSpace(new ImGearPDFAtom(StringResources.Get(14)), indexedData);
				}
			}
			finally
			{
				// The base space is disposed on every path, including after it has been placed
				// into indexedData.
				if (baseColorSpace != null)
					baseColorSpace.Dispose();
			}

			return colorSpace;
		}

		/// <summary>
		/// Maps the global JPEG quality to a factor along two curves that meet at quality 75: a
		/// logarithmic curve below 75 and a straight line from 75 up. Examples: quality 1 gives 25,
		/// 50 gives about 2.84, 75 gives 0.54234, and 100 gives about 0.0083, so higher quality
		/// yields a smaller factor.
		/// </summary>
		private double GetJpegQFactor()
		{
			int quality = ImGearCommonFormats.GetJpegOptions().Quality;
			double qFactor;

			if (quality < 75)
				qFactor = -24.45766 / Math.Log(75d) * Math.Log((double)quality) + 25d;
			else
				qFactor = (quality - 75d) * -0.5340066666666667 / 25d + 0.54234;

			return qFactor;
		}

		/// <summary>
		/// CreateFilterParams calls this twice: first with null arrays only to learn the counts,
		/// then with allocated arrays to fill them. Example: DECIMATE_411211 stores 4, 1, 1
		/// horizontally and 2, 1, 1 vertically. A decimation not listed in the switch leaves the
		/// arrays unfilled.
		/// </summary>
		private void FillJpegSamplingFactors(ImGearPDFBasArray hSamples, ref uint hCount, ImGearPDFBasArray vSamples, ref uint vCount)
		{
			ImGearDecimationTypes decimation = ImGearCommonFormats.GetJpegOptions().Decimation;

			if (hSamples != null && vSamples != null)
			{
				int[] horizontal = null;
				int[] vertical = null;

				switch (decimation)
				{
					case ImGearDecimationTypes.DECIMATE_111111:
						horizontal = new int[] { 1, 1, 1 };
						vertical = new int[] { 1, 1, 1 };
						break;
					case ImGearDecimationTypes.DECIMATE_211111:
						horizontal = new int[] { 2, 1, 1 };
						vertical = new int[] { 1, 1, 1 };
						break;
					case ImGearDecimationTypes.DECIMATE_111211:
						horizontal = new int[] { 1, 1, 1 };
						vertical = new int[] { 2, 1, 1 };
						break;
					case ImGearDecimationTypes.DECIMATE_211211:
						horizontal = new int[] { 2, 1, 1 };
						vertical = new int[] { 2, 1, 1 };
						break;
					case ImGearDecimationTypes.DECIMATE_222211:
						horizontal = new int[] { 2, 2, 2 };
						vertical = new int[] { 2, 1, 1 };
						break;
					case ImGearDecimationTypes.DECIMATE_411211:
						horizontal = new int[] { 4, 1, 1 };
						vertical = new int[] { 2, 1, 1 };
						break;
					case ImGearDecimationTypes.DECIMATE_211411:
						horizontal = new int[] { 2, 1, 1 };
						vertical = new int[] { 4, 1, 1 };
						break;
					case ImGearDecimationTypes.DECIMATE_411111:
						horizontal = new int[] { 4, 1, 1 };
						vertical = new int[] { 1, 1, 1 };
						break;
					case ImGearDecimationTypes.DECIMATE_111411:
						horizontal = new int[] { 1, 1, 1 };
						vertical = new int[] { 4, 1, 1 };
						break;
					case ImGearDecimationTypes.DECIMATE_422111:
						horizontal = new int[] { 4, 2, 2 };
						vertical = new int[] { 1, 1, 1 };
						break;
					case ImGearDecimationTypes.DECIMATE_111422:
						horizontal = new int[] { 1, 1, 1 };
						vertical = new int[] { 4, 2, 2 };
						break;
					case ImGearDecimationTypes.DECIMATE_422422:
						horizontal = new int[] { 4, 2, 2 };
						vertical = new int[] { 4, 2, 2 };
						break;
				}

				if (horizontal != null)
				{
					for (int i = 0; i < 3; i++)
					{
						hSamples.PutInt(i, false, horizontal[i]);
						vSamples.PutInt(i, false, vertical[i]);
					}
				}
			}

			// The counts are set to 3 on every call, so the first null-array call is enough to
			// size the arrays.
			hCount = 3u;
			vCount = 3u;
		}

		/// <summary>
		/// Names the compression filter in filterSpec and builds its parameter dictionary. The same
		/// dictionary becomes both DecodeParams and EncodeParams and is returned, so the caller can
		/// dispose it. DEFLATE, JBIG2, LZW and unlisted compressions get no dictionary, which nulls
		/// both params; unlisted ones also leave Name unchanged.
		/// </summary>
		internal ImGearPDFBasDict CreateFilterParams(ref ImGearPDEFilterSpec filterSpec, ImGearCompressions compression, ImGearDIB dib, int colorComponents)
		{
			ImGearPDFBasDict parameters = null;
			ImGearPDFBasArray hSamples = null;
			ImGearPDFBasArray vSamples = null;
			uint hCount = 0u;
			uint vCount = 0u;

			switch (compression)
			{
				// The three CCITT cases share the filter name and the dictionary shape and differ
				// only in the first integer: 0 for G3, 4 for G3 2D and -1 for G4. The second entry
				// is the image width.
				case ImGearCompressions.CCITT_G3:
					filterSpec.Name = new ImGearPDFAtom(StringResources.Get(905));
					parameters = new ImGearPDFBasDict(this, false, 2u);
					parameters.PutInt(new ImGearPDFAtom(StringResources.Get(934)), false, 0);
					parameters.PutInt(new ImGearPDFAtom(StringResources.Get(937)), false, dib.Width);
					break;
				case ImGearCompressions.CCITT_G3_2D:
					filterSpec.Name = new ImGearPDFAtom(StringResources.Get(905));
					parameters = new ImGearPDFBasDict(this, false, 2u);
					parameters.PutInt(new ImGearPDFAtom(StringResources.Get(934)), false, 4);
					parameters.PutInt(new ImGearPDFAtom(StringResources.Get(937)), false, dib.Width);
					break;
				case ImGearCompressions.CCITT_G4:
					filterSpec.Name = new ImGearPDFAtom(StringResources.Get(905));
					parameters = new ImGearPDFBasDict(this, false, 2u);
					parameters.PutInt(new ImGearPDFAtom(StringResources.Get(934)), false, -1);
					parameters.PutInt(new ImGearPDFAtom(StringResources.Get(937)), false, dib.Width);
					break;
				// JPEG stores width, height, color component count and the fixed-point quality
				// factor, then sampling arrays sized by one FillJpegSamplingFactors call and
				// filled by a second.
				case ImGearCompressions.JPEG:
					filterSpec.Name = new ImGearPDFAtom(StringResources.Get(952));
					parameters = new ImGearPDFBasDict(this, false, 6u);
					parameters.PutInt(new ImGearPDFAtom(StringResources.Get(937)), false, dib.Width);
					parameters.PutInt(new ImGearPDFAtom(StringResources.Get(971)), false, dib.Height);
					parameters.PutInt(new ImGearPDFAtom(StringResources.Get(980)), false, colorComponents);
					parameters.PutFixed(new ImGearPDFAtom(StringResources.Get(993)), false, ImGearPDF.DoubleToFixed(GetJpegQFactor()));
					FillJpegSamplingFactors(null, ref hCount, null, ref vCount);
					hSamples = new ImGearPDFBasArray(this, false, hCount);
					vSamples = new ImGearPDFBasArray(this, false, vCount);
					FillJpegSamplingFactors(hSamples, ref hCount, vSamples, ref vCount);
					parameters.Put(new ImGearPDFAtom(StringResources.Get(1008)), hSamples);
					parameters.Put(new ImGearPDFAtom(StringResources.Get(1025)), vSamples);
					break;
				case ImGearCompressions.DEFLATE:
					filterSpec.Name = new ImGearPDFAtom(StringResources.Get(1042));
					break;
				case ImGearCompressions.JPEG2K:
					filterSpec.Name = new ImGearPDFAtom(StringResources.Get(1065));
					parameters = new ImGearPDFBasDict(this, false, 2u);
					// JPEG2K uses the same resource keys that Open uses to read the PostScript
					// width and height settings.
					parameters.PutInt(new ImGearPDFAtom(StringResources.Get(787)), false, dib.Width);
					parameters.PutInt(new ImGearPDFAtom(StringResources.Get(798)), false, dib.Height);
					break;
				case ImGearCompressions.JBIG2:
					filterSpec.Name = new ImGearPDFAtom(StringResources.Get(1084));
					break;
				case ImGearCompressions.LZW:
					filterSpec.Name = new ImGearPDFAtom(StringResources.Get(1103));
					break;
			}

			filterSpec.DecodeParams = parameters;
			filterSpec.EncodeParams = parameters;
			return parameters;
		}

		/// <summary>
		/// Only ASCII_85 and ASCII_HEX set a filter name; any other value leaves Name unchanged.
		/// Both parameter slots are cleared in every case.
		/// </summary>
		private void SetTextEncodingFilter(ref ImGearPDEFilterSpec filterSpec, ImGearPDFTextEncoding encoding)
		{
			switch (encoding)
			{
				case ImGearPDFTextEncoding.ASCII_85:
					filterSpec.Name = new ImGearPDFAtom(StringResources.Get(1134));
					break;
				case ImGearPDFTextEncoding.ASCII_HEX:
					filterSpec.Name = new ImGearPDFAtom(StringResources.Get(1161));
					break;
			}

			filterSpec.DecodeParams = null;
			filterSpec.EncodeParams = null;
		}

		/// <summary>
		/// Builds the list of pixel formats the chosen compression accepts and lets FormatConverter
		/// choose the conversion. JPEG allows BGR 8, RGB 8, CMYK 8 and I 8; JBIG2 allows BGR 1, 4
		/// and 8 and I 8; the CCITT variants allow only BGR 1; unlisted compressions allow BGR 1 to
		/// 8, RGB 8, CMYK 8, I 8 and I 16.
		/// </summary>
		internal ImageFormatConversion ConvertPageForSaving(ImGearPage page, bool createCopy, ImGearColorSpaceIDs forcedColorSpace, ImGearCompressions compression)
		{
			ArrayList formats = new ArrayList();
			ImGearSaveOptions options;

			switch (compression)
			{
				case ImGearCompressions.NONE:
				case ImGearCompressions.JPEG:
				case ImGearCompressions.LZW:
				case ImGearCompressions.JBIG2:
				case ImGearCompressions.DEFLATE:
				case ImGearCompressions.JPEG2K:
					// In this group JPEG alone skips the 1- and 4-bit BGR targets and JBIG2 alone
					// skips RGB and CMYK; NONE receives the full list.
					if (compression != ImGearCompressions.JPEG)
					{
						formats.Add(new TargetFormat(ImGearColorSpaceIDs.BGR, 1, 0, null));
						formats.Add(new TargetFormat(ImGearColorSpaceIDs.BGR, 4, 0, null));
					}
					formats.Add(new TargetFormat(ImGearColorSpaceIDs.BGR, 8, 0, null));
					if (compression != ImGearCompressions.JBIG2)
					{
						formats.Add(new TargetFormat(ImGearColorSpaceIDs.RGB, 8, 0, null));
						formats.Add(new TargetFormat(ImGearColorSpaceIDs.CMYK, 8, 0, null));
					}
					formats.Add(new TargetFormat(ImGearColorSpaceIDs.I, 8, 0, null));
					break;
				case ImGearCompressions.CCITT_G3:
				case ImGearCompressions.CCITT_G4:
				case ImGearCompressions.CCITT_G3_2D:
					formats.Add(new TargetFormat(ImGearColorSpaceIDs.BGR, 1, 0, null));
					break;
				default:
					for (int bitDepth = 1; bitDepth <= 8; bitDepth++)
					{
						formats.Add(new TargetFormat(ImGearColorSpaceIDs.BGR, bitDepth, 0, null));
					}
					formats.Add(new TargetFormat(ImGearColorSpaceIDs.RGB, 8, 0, null));
					formats.Add(new TargetFormat(ImGearColorSpaceIDs.CMYK, 8, 0, null));
					formats.Add(new TargetFormat(ImGearColorSpaceIDs.I, 8, 0, null));
					formats.Add(new TargetFormat(ImGearColorSpaceIDs.I, 16, 0, null));
					break;
			}

			// The forced color space is applied on top of the default save options before
			// conversion.
			options = ImGearSaveOptions.DefaultOptions;
			options.ForceColorspace = forcedColorSpace;
			return FormatConverter.Convert(page, formats, options, createCopy, true);
		}

		private ImageFormatConversion ConvertMaskForSaving(ImGearPage page, bool createCopy)
		{
			ArrayList formats = new ArrayList();
			formats.Add(new TargetFormat(ImGearColorSpaceIDs.I, 8, 0, null));
			return FormatConverter.Convert(page, formats, ImGearSaveOptions.DefaultOptions, createCopy);
		}

		/// <summary>
		/// Streams the converted rows into a native temporary file, rewinds it, and builds an
		/// unencoded page image with the given color space and filters. The temporary stream and
		/// file are disposed and removed in finally once the image is constructed.
		/// </summary>
		private ImGearPDEImage CreateImage(ImGearDIB dib, ImageFormatConversion conversion, double scaleX, double scaleY, ImGearPDEColorSpace colorSpace, ImGearPDEFilterArray filters)
		{
			ImGearPDEImage image = null;
			ImGearPDEImageAttrs attributes = new ImGearPDEImageAttrs();
			ImGearPDFFixedMatrix matrix = new ImGearPDFFixedMatrix();
			NativeStream nativeStream = null;
			NativeFileSystem fileSystem = null;
			NativeFile tempFile = null;
			ImGearPDFStream pdfStream = null;

			try
			{
				fileSystem = new NativeFileSystem();
				tempFile = fileSystem.OpenTempFile(null);
				nativeStream = new NativeStream(fileSystem, tempFile, NativeFileMode.ReadWrite);

				int rowSize = 0;
				int bitDepth = BitDepthUtils.GetTotal(conversion.ChannelDepths);
				switch (bitDepth)
				{
					case 9:
					case 10:
					case 11:
					case 12:
					case 13:
					case 14:
					case 15:
					case 16:
						// Row size rounds the bit count up to whole bytes, and depths 9 to 16 are
						// stored at 16 bits per pixel. Examples for width 100: 1 bit gives (100 +
						// 7) / 8 = 13 bytes, 24 bits give 300 bytes, and 12 bits give 200 bytes.
						rowSize = (dib.Width * 16 + 7) / 8;
						break;
					default:
						rowSize = (dib.Width * bitDepth + 7) / 8;
						break;
				}

				byte[] row = new byte[rowSize];
				for (int y = 0; y < dib.Height; y++)
				{
					ImGearArrayRef rowRef = conversion.RowReader(dib, y, conversion);
					// Each row is packed into the same reusable buffer: Int32-stored rows are
					// narrowed to bytes, rows of a single 4-bit channel are packed two nibbles per
					// byte (rowSize * 2 nibbles), and all others are copied from the row's offset.
					if (RowUtils.GetStorageType(conversion.ChannelDepths) == RowUtils.StorageType.Int32)
						RowUtils.CopyIntsToBytes((int[])rowRef.Content, row, 0, rowSize);
					else if (conversion.ChannelDepths.Length == 1 && conversion.ChannelDepths[0] == 4)
						RowUtils.PackNibbles((byte[])rowRef.Content, rowRef.Offset, row, 0, rowSize * 2);
					else
						Array.Copy((byte[])rowRef.Content, rowRef.Offset, row, 0, rowSize);
					nativeStream.Write(row);
				}
				// Rewinds so the image reads the stream from its first byte.
				nativeStream.Seek(0);

				pdfStream = new ImGearPDFStream(nativeStream, (ushort)0);
				attributes.Flags = ImGearPDEImageAttrFlags.EXTERNAL;
				// INDEXED is set by comparing the color space name with the indexed name that
				// CreateColorSpace uses.
				if (colorSpace.Name.String == StringResources.Get(14))
					attributes.Flags |= ImGearPDEImageAttrFlags.INDEXED;
				attributes.Width = dib.Width;
				attributes.Height = dib.Height;

				// Depths 1 to 7 pass through, 16 stays 16, and everything else, including 8, 24
				// and 32 total bits, becomes 8 bits per component.
				switch (bitDepth)
				{
					case 1:
					case 2:
					case 3:
					case 4:
					case 5:
					case 6:
					case 7:
						attributes.BitsPerComponent = bitDepth;
						break;
					case 16:
						attributes.BitsPerComponent = 16;
						break;
					default:
						attributes.BitsPerComponent = 8;
						break;
				}

				// AddRasterPage passes scaleX = mediaBox.Right / width, so Width * scaleX equals
				// the media box width and the image fills the page. The product is truncated to an
				// int before conversion to fixed point: width 2000 with scaleX 0.24 gives A = 480.
				matrix.A = ImGearPDF.IntToFixed((int)(dib.Width * scaleX));
				matrix.D = ImGearPDF.IntToFixed((int)(dib.Height * scaleY));
				matrix.B = matrix.C = 0;
				matrix.H = ImGearPDF.IntToFixed(0);
				matrix.V = ImGearPDF.IntToFixed(0);

				image = new ImGearPDEImage(attributes, matrix, ImGearPDEImageDataFlags.DECODED, colorSpace, (ImGearPDEColorValue)null, filters, pdfStream, (byte[])null);
			}
			finally
			{
				// Cleanup order is PDF stream, native stream, then the temporary file is closed,
				// removed and disposed before its file system.
				if (pdfStream != null)
					pdfStream.Dispose();
				if (nativeStream != null)
					nativeStream.Dispose();
				if (fileSystem != null)
				{
					if (tempFile != null)
					{
						fileSystem.Close(tempFile);
						fileSystem.Remove(tempFile);
						tempFile.Dispose();
					}
					fileSystem.Dispose();
				}
			}

			return image;
		}

		/// <summary>
		/// Follows the same row-writing flow as CreateImage, but the caller supplies the whole
		/// matrix, and the method builds its own color space and a single compression filter from
		/// CreateFilterParams. The filter dictionary and color space are disposed in finally along
		/// with the temporary file.
		/// </summary>
		internal ImGearPDEImage CreateCompressedImage(ImGearDIB dib, ImageFormatConversion conversion, ImGearPDFFixedMatrix matrix, ImGearCompressions compression)
		{
			ImGearPDEImage image = null;
			ImGearPDEImageAttrs attributes = new ImGearPDEImageAttrs();
			NativeStream nativeStream = null;
			NativeFileSystem fileSystem = null;
			NativeFile tempFile = null;
			ImGearPDFStream pdfStream = null;
			ImGearPDEColorSpace colorSpace = null;
			ImGearPDFBasDict filterParams = null;
			ImGearPDEFilterArray filters = null;

			try
			{
				fileSystem = new NativeFileSystem();
				tempFile = fileSystem.OpenTempFile(null);
				nativeStream = new NativeStream(fileSystem, tempFile, NativeFileMode.ReadWrite);

				int rowSize = 0;
				int bitDepth = BitDepthUtils.GetTotal(conversion.ChannelDepths);
				switch (bitDepth)
				{
					case 9:
					case 10:
					case 11:
					case 12:
					case 13:
					case 14:
					case 15:
					case 16:
						rowSize = (dib.Width * 16 + 7) / 8;
						break;
					default:
						rowSize = (dib.Width * bitDepth + 7) / 8;
						break;
				}

				byte[] row = new byte[rowSize];
				ImGearPDEFilterSpec filterSpec;
				for (int y = 0; y < dib.Height; y++)
				{
					ImGearArrayRef rowRef = conversion.RowReader(dib, y, conversion);
					if (RowUtils.GetStorageType(conversion.ChannelDepths) == RowUtils.StorageType.Int32)
						RowUtils.CopyIntsToBytes((int[])rowRef.Content, row, 0, rowSize);
					else if (conversion.ChannelDepths.Length == 1 && conversion.ChannelDepths[0] == 4)
						RowUtils.PackNibbles((byte[])rowRef.Content, rowRef.Offset, row, 0, rowSize * 2);
					else
						Array.Copy((byte[])rowRef.Content, rowRef.Offset, row, 0, rowSize);
					nativeStream.Write(row);
				}
				nativeStream.Seek(0);

				pdfStream = new ImGearPDFStream(nativeStream, (ushort)0);
				attributes.Flags = ImGearPDEImageAttrFlags.EXTERNAL;
				colorSpace = CreateColorSpace(dib, conversion);
				if (colorSpace.Name.String == StringResources.Get(14))
					attributes.Flags |= ImGearPDEImageAttrFlags.INDEXED;
				attributes.Width = dib.Width;
				attributes.Height = dib.Height;

				switch (bitDepth)
				{
					case 1:
					case 2:
					case 3:
					case 4:
					case 5:
					case 6:
					case 7:
						attributes.BitsPerComponent = bitDepth;
						break;
					case 16:
						attributes.BitsPerComponent = 16;
						break;
					default:
						attributes.BitsPerComponent = 8;
						break;
				}

				filters = new ImGearPDEFilterArray();
				filterSpec = new ImGearPDEFilterSpec();
				// The color component count of the new color space feeds the JPEG parameters.
				filterParams = CreateFilterParams(ref filterSpec, compression, dib, colorSpace.ColorComponents);
				filters.AddSpec(filterSpec);

				image = new ImGearPDEImage(attributes, matrix, ImGearPDEImageDataFlags.DECODED, colorSpace, (ImGearPDEColorValue)null, filters, pdfStream, (byte[])null);
			}
			finally
			{
				if (filterParams != null)
					filterParams.Dispose();
				if (colorSpace != null)
					colorSpace.Dispose();
				if (pdfStream != null)
					pdfStream.Dispose();
				if (nativeStream != null)
					nativeStream.Dispose();
				if (fileSystem != null)
				{
					if (tempFile != null)
					{
						fileSystem.Close(tempFile);
						fileSystem.Remove(tempFile);
						tempFile.Dispose();
					}
					fileSystem.Dispose();
				}
			}

			return image;
		}

		/// <summary>
		/// Instead of raw rows, re-encodes a clone of the page as JPEG 2000 into memory, copies
		/// those bytes into a native temporary file, and builds an ENCODED image together with the
		/// encoded length.
		/// </summary>
		private ImGearPDEImage CreateEncodedImage(ImGearPage page, ImageFormatConversion conversion, double scaleX, double scaleY, ImGearPDEColorSpace colorSpace, ImGearPDEFilterArray filters)
		{
			ImGearPDEImage image = null;
			ImGearPDEImageAttrs attributes = new ImGearPDEImageAttrs();
			ImGearPDFFixedMatrix matrix = new ImGearPDFFixedMatrix();
			NativeStream nativeStream = null;
			NativeFileSystem fileSystem = null;
			NativeFile tempFile = null;
			ImGearPDFStream pdfStream = null;

			try
			{
				ImGearRasterPage rasterPage = page.Clone() as ImGearRasterPage;
				// When the conversion carries a page converter it is applied to the clone, so the
				// encoded data has the converted format while the caller's page stays unchanged.
				if (conversion.Converter != null)
					((IPageConverter)conversion.Converter).Apply(rasterPage);

				_VirtualStream encoded = _VirtualStream.CreateInMemInstance();
				ImGearFileFormats.SavePage(rasterPage, encoded, 0, ImGearSavingModes.OVERWRITE, ImGearSavingFormats.JPEG2K, null);
				encoded.Seek(0L, VirtualSeekOrigin.Begin);

				fileSystem = new NativeFileSystem();
				tempFile = fileSystem.OpenTempFile(null);
				nativeStream = new NativeStream(fileSystem, tempFile, NativeFileMode.ReadWrite);
				nativeStream.Write(encoded);
				nativeStream.Seek(0);

				pdfStream = new ImGearPDFStream(nativeStream, (ushort)0);
				attributes.Flags = ImGearPDEImageAttrFlags.EXTERNAL;
				if (colorSpace.Name.String == StringResources.Get(14))
					attributes.Flags |= ImGearPDEImageAttrFlags.INDEXED;
				attributes.Width = rasterPage.DIB.Width;
				attributes.Height = rasterPage.DIB.Height;

				// Bits per component come from the converted clone's DIB rather than from the
				// conversion's channel depths, using the same mapping as CreateImage.
				switch (rasterPage.DIB.BitDepth)
				{
					case 1:
					case 2:
					case 3:
					case 4:
					case 5:
					case 6:
					case 7:
						attributes.BitsPerComponent = rasterPage.DIB.BitDepth;
						break;
					case 16:
						attributes.BitsPerComponent = 16;
						break;
					default:
						attributes.BitsPerComponent = 8;
						break;
				}

				matrix.A = ImGearPDF.IntToFixed((int)(rasterPage.DIB.Width * scaleX));
				matrix.D = ImGearPDF.IntToFixed((int)(rasterPage.DIB.Height * scaleY));
				matrix.B = matrix.C = 0;
				matrix.H = ImGearPDF.IntToFixed(0);
				matrix.V = ImGearPDF.IntToFixed(0);

				image = new ImGearPDEImage(attributes, matrix, ImGearPDEImageDataFlags.ENCODED, colorSpace, (ImGearPDEColorValue)null, filters, pdfStream, (byte[])null, (int)encoded.Length);
				ImGearPDFBasDict dictionary = image.GetDictionary();
				// Two entries, named by resources 1190 and 1211, are removed from the image
				// dictionary after the image is built.
				dictionary.Remove(new ImGearPDFAtom(StringResources.Get(1190)));
				dictionary.Remove(new ImGearPDFAtom(StringResources.Get(1211)));
			}
			finally
			{
				if (pdfStream != null)
					pdfStream.Dispose();
				if (nativeStream != null)
					nativeStream.Dispose();
				if (fileSystem != null)
				{
					if (tempFile != null)
					{
						fileSystem.Close(tempFile);
						fileSystem.Remove(tempFile);
						tempFile.Dispose();
					}
					fileSystem.Dispose();
				}
			}

			return image;
		}

		public ImGearPDFBookmark GetBookmarkRoot()
		{
			ImGearPDFBookmark bookmark = null;

			try
			{
				IntPtr root = CPDDoc_GetBookmarkRoot(NativePDFObject);
				MarkForManualCloseNativeObject(false);
				// A null root pointer yields null instead of a bookmark wrapper.
				if (root != IntPtr.Zero)
					bookmark = new ImGearPDFBookmark(root);
			}
			catch (Exception exc)
			{
				_checkExceptions(exc);
			}

			return bookmark;
		}

		/// <summary>
		/// Copies the native security structure into a managed object and strips the password
		/// markers; returns null when the native call yields no data.
		/// </summary>
		public ImGearPDFSecurityData GetSecurityData()
		{
			ImGearPDFSecurityData securityData = null;

			try
			{
				IntPtr data = CPDDoc_GetSecurityData(NativePDFObject);
				MarkForManualCloseNativeObject(false);
				if (data != IntPtr.Zero)
				{
					securityData = (ImGearPDFSecurityData)Marshal.PtrToStructure(data, typeof(ImGearPDFSecurityData));
					RemovePasswordMarkers(ref securityData);
				}
			}
			catch (Exception exc)
			{
				_checkExceptions(exc);
			}

			return securityData;
		}

		public ImGearPDFAtom GetNewCryptHandler()
		{
			ImGearPDFAtom handlerName = null;

			try
			{
				IntPtr handler = CPDDoc_GetNewCryptHandler(NativePDFObject);
				MarkForManualCloseNativeObject(false);
				// A null handler pointer yields null instead of an atom.
				if (handler != IntPtr.Zero)
					handlerName = new ImGearPDFAtom(handler);
			}
			catch (Exception exc)
			{
				_checkExceptions(exc);
			}

			return handlerName;
		}

		/// <summary>
		/// Same marshalling and marker stripping as GetSecurityData, applied to the security data
		/// pending for the next save.
		/// </summary>
		public ImGearPDFSecurityData GetNewSecurityData()
		{
			ImGearPDFSecurityData securityData = null;

			try
			{
				IntPtr data = CPDDoc_GetNewSecurityData(NativePDFObject);
				MarkForManualCloseNativeObject(false);
				if (data != IntPtr.Zero)
				{
					securityData = (ImGearPDFSecurityData)Marshal.PtrToStructure(data, typeof(ImGearPDFSecurityData));
					RemovePasswordMarkers(ref securityData);
				}
			}
			catch (Exception exc)
			{
				_checkExceptions(exc);
			}

			return securityData;
		}

		public ImGearPDFSecurityInfoFlags GetNewSecurityInfo()
		{
			ImGearPDFSecurityInfoFlags flags = 0;

			try
			{
				flags = CPDDoc_GetNewSecurityInfo(NativePDFObject);
				MarkForManualCloseNativeObject(false);
			}
			catch (Exception exc)
			{
				_checkExceptions(exc);
			}

			return flags;
		}

		public void SetNewCryptHandler(ImGearPDFAtom handlerName)
		{
			try
			{
				// Passes null client data; handlerName must not be null because its native pointer
				// is read.
				CPDDoc_SetNewCryptHandler(NativePDFObject, handlerName.NativePDFObject, IntPtr.Zero);
				MarkForManualCloseNativeObject(false);
			}
			catch (Exception exc)
			{
				_checkExceptions(exc);
			}
		}

		/// <summary>
		/// Treats the password bytes as a buffer that must hold at least maxLength bytes: shorter
		/// arrays fail, an array of exactly maxLength passes, and a longer one passes only if a
		/// zero byte occurs within its first maxLength + 1 bytes. With maxLength 32, a 20-byte
		/// array fails, a 128-byte array with a zero at index 10 passes, and one whose first zero
		/// is at index 40 fails.
		/// </summary>
		private bool IsPasswordLengthValid(byte[] password, int maxLength)
		{
			if (maxLength > password.Length)
				return false;
			if (maxLength == password.Length)
				return true;

			for (int i = 0; i <= maxLength; i++)
			{
				if (password[i] == 0)
					return true;
			}
			return false;
		}

		/// <summary>
		/// Accepts only characters from space (32) through 127 inclusive; an empty string passes.
		/// </summary>
		private bool IsPrintableAscii(string text)
		{
			for (int i = 0; i < text.Length; i++)
			{
				if (text[i] < ' ' || text[i] > 127)
					return false;
			}
			return true;
		}

		/// <summary>
		/// Revisions 2 to 4 limit new passwords to 32 bytes and printable ASCII; revisions 5 and 6
		/// allow 127 bytes with no character check; other revisions are not checked. Only passwords
		/// flagged as new are tested.
		/// </summary>
		private void ValidateSecurityData(ImGearPDFSecurityData securityData)
		{
			int maxLength;

			switch (securityData.Revision)
			{
				case ImGearPDFRevision.REVISION_2:
				case ImGearPDFRevision.REVISION_3:
				case ImGearPDFRevision.REVISION_4:
					maxLength = 32;
					if (securityData.NewUserPW)
					{
						if (!IsPasswordLengthValid(securityData.UserPWBytes, maxLength))
							throw new ImGearException(ImGearErrorCodes.IE_PDF_OPERATION_BAD_RESULT, string.Format(StringResources.Get(1244), maxLength, securityData.Revision));
						if (!IsPrintableAscii(securityData.UserPW))
							throw new ImGearException(ImGearErrorCodes.IE_PDF_OPERATION_BAD_RESULT, string.Format(StringResources.Get(1412), securityData.Revision));
					}
					if (securityData.NewOwnerPW)
					{
						if (!IsPasswordLengthValid(securityData.OwnerPWBytes, maxLength))
							throw new ImGearException(ImGearErrorCodes.IE_PDF_OPERATION_BAD_RESULT, string.Format(StringResources.Get(1562), maxLength, securityData.Revision));
						if (!IsPrintableAscii(securityData.OwnerPW))
							throw new ImGearException(ImGearErrorCodes.IE_PDF_OPERATION_BAD_RESULT, string.Format(StringResources.Get(1732), securityData.Revision));
					}
					break;
				case ImGearPDFRevision.REVISION_5:
				case ImGearPDFRevision.REVISION_6:
					maxLength = 127;
					if (securityData.NewUserPW && !IsPasswordLengthValid(securityData.UserPWBytes, maxLength))
						throw new ImGearException(ImGearErrorCodes.IE_PDF_OPERATION_BAD_RESULT, string.Format(StringResources.Get(1244), maxLength, securityData.Revision));
					if (securityData.NewOwnerPW && !IsPasswordLengthValid(securityData.OwnerPWBytes, maxLength))
						throw new ImGearException(ImGearErrorCodes.IE_PDF_OPERATION_BAD_RESULT, string.Format(StringResources.Get(1562), maxLength, securityData.Revision));
					break;
			}
		}

		public void SetNewSecurityData(ImGearPDFSecurityData securityData)
		{
			try
			{
				// Validation runs first, so an invalid password throws before anything reaches the
				// native document, and that exception also passes through _checkExceptions.
				ValidateSecurityData(securityData);
				CPDDoc_SetNewSecurityData(NativePDFObject, securityData);
				MarkForManualCloseNativeObject(false);
			}
			catch (Exception exc)
			{
				_checkExceptions(exc);
			}
		}

		public ImGearPDFLayer GetLayer(int index)
		{
			ImGearPDFLayer layer = null;

			try
			{
				// The index is not checked against LayersCount here; a null native pointer yields
				// null.
				IntPtr ocg = CPDDoc_GetOCG(NativePDFObject, index);
				MarkForManualCloseNativeObject(false);
				if (ocg != IntPtr.Zero)
					layer = new ImGearPDFLayer(ocg);
			}
			catch (Exception exc)
			{
				_checkExceptions(exc);
			}

			return layer;
		}

		public ImGearPDFLayer CreateLayer(string name)
		{
			ImGearPDFLayer layer = null;

			try
			{
				layer = ImGearPDFLayer.Create(this, name);
			}
			catch (Exception exc)
			{
				_checkExceptions(exc);
			}

			return layer;
		}

		public void DeleteLayer(ImGearPDFLayer layer)
		{
			// Delegates to the layer itself without touching this document's handle.
			layer.Remove();
		}

		public ImGearPDFDictionary CreateOCMD(ImGearPDFLayer[] layers, ImGearPDFOCMDVisPolicy policy)
		{
			return ImGearPDFDictionary.Create(this, layers, policy);
		}

		public void SetInfo(string key, string value)
		{
			try
			{
				// The length passed is value.Length in characters; a null value throws inside the
				// try and goes to _checkExceptions.
				CPDFDocument_SetInfoAuto(NativePDFObject, key, value, value.Length);
				MarkForManualCloseNativeObject(false);
			}
			catch (Exception exc)
			{
				_checkExceptions(exc);
			}
		}

		/// <summary>
		/// Two-call pattern: the first call with a null buffer returns the required size, and a
		/// StringBuilder of that capacity is filled by the second call.
		/// </summary>
		public string GetInfo(string key)
		{
			StringBuilder value = null;

			try
			{
				int length = CPDFDocument_GetInfoAuto(NativePDFObject, key, IntPtr.Zero, 0);
				MarkForManualCloseNativeObject(false);
				value = new StringBuilder(length);
				CPDFDocument_GetInfoAuto(NativePDFObject, key, value, value.Capacity);
				MarkForManualCloseNativeObject(false);
			}
			catch (Exception exc)
			{
				_checkExceptions(exc);
			}

			return value.ToString();
		}

		/// <summary>
		/// Fetches the raw bytes with the same two-call pattern, then decodes them. Data starting
		/// with bytes 254, 255 is read as big-endian UTF-16 after those two bytes, leaving out the
		/// final byte: the seven bytes 254, 255, 0, 65, 0, 66, 0 decode four bytes into "AB".
		/// Anything else is mapped byte by byte through the ProductWideEncoding table; no data
		/// gives an empty string.
		/// </summary>
		internal string GetInfoNonXmp(string key)
		{
			byte[] data = null;
			char[] trimChars;

			try
			{
				int length = CPDFDocument_GetInfoNonXmp(NativePDFObject, key, IntPtr.Zero, 0);
				MarkForManualCloseNativeObject(false);
				data = new byte[length];
				CPDFDocument_GetInfoNonXmp(NativePDFObject, key, data, length);
				MarkForManualCloseNativeObject(false);
			}
			catch (Exception exc)
			{
				_checkExceptions(exc);
			}

			// A one-element char array holds '\0', so TrimEnd removes only trailing NUL
			// characters.
			trimChars = new char[1];
			if (data != null && data.GetLength(0) > 0)
			{
				if (data.GetLength(0) > 2 && data[0] == 254 && data[1] == 255)
					return Encoding.BigEndianUnicode.GetString(data, 2, data.GetLength(0) - 3);

				return ProductWideEncoding.ProductWideToUnicode(data).TrimEnd(trimChars);
			}

			return string.Empty;
		}

		public bool IsSame(string fileName)
		{
			bool same = false;

			try
			{
				same = CPDFDocument_IsSame(NativePDFObject, fileName);
				MarkForManualCloseNativeObject(false);
			}
			catch (Exception exc)
			{
				_checkExceptions(exc);
			}

			return same;
		}

		public PDPage AcquirePage(int pageIndex)
		{
			// Rejects indices outside 0 to PageCount - 1 before acquiring the page.
			if (pageIndex < 0 || pageIndex >= PageCount)
				ImGearException.ThrowError(ImGearErrorCodes.IE_INVALID_PARAM);

			return PDPage.Acquire(this, pageIndex);
		}

		/// <summary>
		/// Converts a 1-based insert position into the index PDPage.Create receives: -2 or anything
		/// at or past PageCount becomes PageCount - 1, values below 1 become -1, and the rest are
		/// decremented. With 5 pages, 3 becomes 2, 0 becomes -1 and 9 becomes 4.
		/// </summary>
		public PDPage CreatePage(int pageIndex, IImGearRectangle mediaBox)
		{
			ImGearPDFFixedRect rect = new ImGearPDFFixedRect();

			if (pageIndex == -2 || pageIndex >= PageCount)
				pageIndex = PageCount - 1;
			else if (pageIndex < 1)
				pageIndex = -1;
			else
				pageIndex--;

			// The media box coordinates are whole numbers converted to fixed point.
			rect.Top = ImGearPDF.IntToFixed(mediaBox.Top);
			rect.Left = ImGearPDF.IntToFixed(mediaBox.Left);
			rect.Right = ImGearPDF.IntToFixed(mediaBox.Right);
			rect.Bottom = ImGearPDF.IntToFixed(mediaBox.Bottom);

			return PDPage.Create(this, pageIndex, rect);
		}

		/// <summary>
		/// Maps pageIndex like CreatePage, except that -1 and -2 pass through and positions at or
		/// past PageCount become -2 rather than PageCount - 1. With 5 pages, 3 becomes 2, 0 becomes
		/// -1 and 7 becomes -2. One page is copied from the page's own document with flags 0.
		/// </summary>
		public void InsertPage(int pageIndex, PDPage page)
		{
			if (pageIndex != -2 && pageIndex != -1)
			{
				if (pageIndex >= PageCount)
					pageIndex = -2;
				else if (pageIndex < 1)
					pageIndex = -1;
				else
					pageIndex--;
			}

			InsertPages(pageIndex, page.Document, page.PageIndex, 1, 0);
		}

		internal void AddVectorPage(int pageIndex, PdfVectorPage page, ImGearCompressions compression, ImGearPDFTextEncoding encoding, bool useCustomSize, int width, int height, ImGearColorSpaceIDs colorSpace)
		{
			// Vector pages are rasterized first and then follow the raster path with identical
			// settings.
			ImGearRasterPage rasterPage = ((ImGearVectorPage)page).Rasterize();
			AddRasterPage(pageIndex, rasterPage, compression, encoding, useCustomSize, width, height, colorSpace);
		}

		/// <summary>
		/// Sizes a media box, converts the page to a format the compression accepts, creates the
		/// PDF page, builds its color space and filter chains, adds the image and an optional soft
		/// mask as one element, then stores the page metadata and disposes the temporary objects.
		/// </summary>
		public void AddRasterPage(int pageIndex, ImGearPage page, ImGearCompressions compression, ImGearPDFTextEncoding encoding, bool useCustomSize, int width, int height, ImGearColorSpaceIDs colorSpace)
		{
			ImGearRectangle mediaBox = new ImGearRectangle(0, 0);
			ImGearPDFBasDict filterParams = null;

			// A custom size is used only when it is requested and both dimensions are positive;
			// otherwise the size comes from the DIB and its resolution.
			if (useCustomSize && width > 0 && height > 0)
			{
				mediaBox.Left = 0;
				mediaBox.Right = width;
				mediaBox.Top = height;
				mediaBox.Bottom = 0;
			}
			else
			{
				mediaBox.Left = 0;
				// With a positive resolution, pixels become points through PointsPerInch; without
				// one, each pixel counts as one point.
				if (page.DIB.GetResolutionX() > 0)
					mediaBox.Right = page.DIB.Width * ImGearPDF.PointsPerInch / page.DIB.GetResolutionX();
				else
					mediaBox.Right = page.DIB.Width;

				if (page.DIB.GetResolutionY() > 0)
					mediaBox.Top = page.DIB.Height * ImGearPDF.PointsPerInch / page.DIB.GetResolutionY();
				else
					mediaBox.Top = page.DIB.Height;

				mediaBox.Bottom = 0;

				// The larger side is capped at 14400 with the aspect ratio kept: a 20000 by 10000
				// box scales by 0.72 to 14400 by 7200.
				if (Math.Max(mediaBox.Right, mediaBox.Top) > 14400)
				{
					double scale = 14400d / Math.Max(mediaBox.Right, mediaBox.Top);
					mediaBox.Right = (int)(scale * mediaBox.Right);
					mediaBox.Top = (int)(scale * mediaBox.Top);
				}
			}

			using (ImageFormatConversion conversion = ConvertPageForSaving(page, true, colorSpace, compression))
			{
				// A null conversion means none of the listed target formats fits the page.
				if (conversion == null)
					ImGearException.ThrowError(ImGearErrorCodes.IE_FORMAT_NOT_SUPPORTED, StringResources.Get(1884), 13);

				// A JPEG2K request whose conversion ends as 1-, 4- or 8-bit BGR without a palette
				// is rejected before any page is created.
				if (compression == ImGearCompressions.JPEG2K && conversion.ColorSpaceId.Value == ImGearColorSpaceIDs.BGR &&
					(conversion.ChannelDepths[0] == 1 || conversion.ChannelDepths[0] == 4 || conversion.ChannelDepths[0] == 8) &&
					conversion.Palette.Entries == null)
				{
					ImGearException.ThrowError(ImGearErrorCodes.IE_INVALID_PARAM, StringResources.Get(1983));
				}

				// The page is inserted using CreatePage's position mapping.
				PDPage pdfPage = CreatePage(pageIndex, mediaBox);
				ImGearPDEContent content = pdfPage.AcquireContent();
				ImGearPDEColorSpace pdeColorSpace = CreateColorSpace(page.DIB, conversion);
				ImGearPDEFilterArray imageFilters = new ImGearPDEFilterArray();
				ImGearPDEFilterArray maskFilters = new ImGearPDEFilterArray();
				double scaleX, scaleY;
				ImGearPDEImage image, softMask;

				// The text-encoding filter goes first in both the image chain and the mask chain,
				// ahead of any compression filter.
				if (encoding != ImGearPDFTextEncoding.NONE)
				{
					ImGearPDEFilterSpec encodingSpec = new ImGearPDEFilterSpec();
					SetTextEncodingFilter(ref encodingSpec, encoding);
					imageFilters.AddSpec(encodingSpec);
					maskFilters.AddSpec(encodingSpec);
				}

				// NONE adds no compression filter; the returned dictionary is kept so it can be
				// disposed after the image is built.
				if (compression != ImGearCompressions.NONE)
				{
					ImGearPDEFilterSpec compressionSpec = new ImGearPDEFilterSpec();
					filterParams = CreateFilterParams(ref compressionSpec, compression, page.DIB, pdeColorSpace.ColorComponents);
					imageFilters.AddSpec(compressionSpec);
				}

				// The scale factors are points per pixel, so the image matrix spans exactly the
				// media box.
				scaleX = (double)mediaBox.Right / (double)page.DIB.Width;
				scaleY = (double)mediaBox.Top / (double)page.DIB.Height;

				// JPEG2K pages are stored as pre-encoded data; every other compression writes raw
				// rows with the filter chain attached.
				if (compression == ImGearCompressions.JPEG2K)
					image = CreateEncodedImage(page, conversion, scaleX, scaleY, pdeColorSpace, imageFilters);
				else
					image = CreateImage(page.DIB, conversion, scaleX, scaleY, pdeColorSpace, imageFilters);

				// CreateSoftMask appends its own compression filter to maskFilters, after any
				// encoding filter already there.
				softMask = CreateSoftMask(page, compression, scaleX, scaleY, maskFilters);
				if (softMask != null)
					image.SetSoftMask(softMask);

				content.AddElement(2147483646, image);
				pdfPage.SetContent();

				// The mask, image, filter dictionary and color space are disposed only after the
				// content has been set on the page.
				if (softMask != null)
					softMask.Dispose();
				image.Dispose();
				if (filterParams != null)
					filterParams.Dispose();
				pdeColorSpace.Dispose();

				// Content is released before the page metadata is stored and before the content
				// and page wrappers are disposed.
				pdfPage.ReleaseContent();
				pdfPage.StoreMetadata(page.InternalMetadata, null);
				content.Dispose();
				pdfPage.Dispose();
			}
		}

		/// <summary>
		/// Builds a single-channel 8-bit (I 8) mask image from the alpha channel when the DIB's
		/// color space has one, and returns null otherwise. The mask's compression comes from
		/// GetSoftMaskCompression, not directly from the image's compression.
		/// </summary>
		private ImGearPDEImage CreateSoftMask(ImGearPage page, ImGearCompressions compression, double scaleX, double scaleY, ImGearPDEFilterArray filters)
		{
			ImGearPDEImage softMask = null;

			if (page.DIB.ColorSpace.ContainsAlpha)
			{
				int alphaIndex = page.DIB.ColorSpace.AlphaIndex;
				// The alpha channel is copied into its own raster page before conversion.
				ImGearRasterPage alphaPage = ImGearRasterProcessing.CreateChannelCopy((ImGearRasterPage)page, alphaIndex);
				ImageFormatConversion conversion = ConvertMaskForSaving(alphaPage, true);

				if (compression == ImGearCompressions.JPEG2K && conversion.ColorSpaceId.Value == ImGearColorSpaceIDs.BGR &&
					(conversion.ChannelDepths[0] == 1 || conversion.ChannelDepths[0] == 4 || conversion.ChannelDepths[0] == 8) &&
					conversion.Palette.Entries == null)
				{
					ImGearException.ThrowError(ImGearErrorCodes.IE_INVALID_PARAM, StringResources.Get(1983));
				}

				using (ImGearPDEColorSpace colorSpace = CreateColorSpace(alphaPage.DIB, conversion))
				{
					ImGearPDEFilterSpec filterSpec = new ImGearPDEFilterSpec();
					CreateFilterParams(ref filterSpec, GetSoftMaskCompression(compression), alphaPage.DIB, colorSpace.ColorComponents);
					filters.AddSpec(filterSpec);
					softMask = CreateImage(alphaPage.DIB, conversion, scaleX, scaleY, colorSpace, filters);
				}
			}

			return softMask;
		}

		/// <summary>
		/// LZW and DEFLATE are kept; every other choice, including JPEG, JPEG2K and the CCITT
		/// variants, falls back to DEFLATE for the mask.
		/// </summary>
		private ImGearCompressions GetSoftMaskCompression(ImGearCompressions compression)
		{
			switch (compression)
			{
				case ImGearCompressions.LZW:
				case ImGearCompressions.DEFLATE:
					return compression;
				default:
					return ImGearCompressions.DEFLATE;
			}
		}

		public void Print(ImGearPDFPrintOptions options)
		{
			try
			{
				CPDDoc_Print(NativePDFObject, options);
				MarkForManualCloseNativeObject(false);
			}
			catch (Exception exc)
			{
				// On failure the shared print state is reset before the error is reported.
				PrintState.Reset();
				_checkExceptions(exc);
			}
		}

		public void SetCreator()
		{
			try
			{
				// Sets the document's creator entry through the native library.
				CPDFDocument_SetDrariVanCreator(NativePDFObject);
				MarkForManualCloseNativeObject(false);
			}
			catch (Exception exc)
			{
				_checkExceptions(exc);
			}
		}

		public void SetXmpMetadata(string xmp)
		{
			try
			{
				// The XMP text is wrapped in a NativeText that the using block disposes after the
				// native call.
				using (NativeText text = new NativeText(xmp))
				{
					CPDDoc_SetXAPMetadata(NativePDFObject, text.NativePDFObject);
					MarkForManualCloseNativeObject(false);
				}
			}
			catch (Exception exc)
			{
				// One specific native error, code -5531 with the message text from resource 2064,
				// is downgraded to a warning; every other failure goes through _checkExceptions.
				StringBuilder message = new StringBuilder(256);
				if (ImGearPDFObject.GetLastErrorInfo(NativePDFObject, message, 256u) == -5531 && message.ToString() == StringResources.Get(2064))
					ImGearWarning.Raise(ImGearErrorCodes.IE_PDF_WARNING, StringResources.Get(2177));
				else
					_checkExceptions(exc);
			}
		}

		/// <summary>
		/// Returns an empty string when the document yields no metadata pointer; the NativeText
		/// wrapper is disposed right after reading.
		/// </summary>
		public string GetXmpMetadata()
		{
			string xmp = string.Empty;

			try
			{
				IntPtr metadata = CPDDoc_GetXAPMetadata(NativePDFObject);
				MarkForManualCloseNativeObject(false);
				if (metadata != IntPtr.Zero)
				{
					NativeText text = new NativeText(metadata);
					xmp = text.GetString();
					text.Dispose();
				}
			}
			catch (Exception exc)
			{
				_checkExceptions(exc);
			}

			return xmp;
		}

		public ImGearPDFBasDict GetRoot()
		{
			ImGearPDFBasDict root = null;

			try
			{
				IntPtr rootPointer = IntPtr.Zero;
				// The native function writes the root through a ref pointer, which is wrapped even
				// if it stays zero.
				CPDDoc_GetRoot(NativePDFObject, ref rootPointer);
				MarkForManualCloseNativeObject(false);
				root = new ImGearPDFBasDict(rootPointer);
			}
			catch (Exception exc)
			{
				_checkExceptions(exc);
			}

			return root;
		}

		public void InsertPages(int afterPage, PDDoc sourceDoc, int startPage, int pageCount, ushort flags)
		{
			try
			{
				// afterPage and the source range are passed unchanged; InsertPage is where 1-based
				// positions are mapped.
				CPDDoc_InsertPages(NativePDFObject, afterPage, sourceDoc.NativePDFObject, startPage, pageCount, flags);
				MarkForManualCloseNativeObject(false);
			}
			catch (Exception exc)
			{
				_checkExceptions(exc);
			}
		}

		public void ReplacePages(int startPage, PDDoc sourceDoc, int sourceStartPage, int pageCount, bool mergeTextAnnots)
		{
			try
			{
				// The managed bool is converted to the native boolean type before the call.
				CPDDoc_ReplacePages(NativePDFObject, startPage, sourceDoc.NativePDFObject, sourceStartPage, pageCount, ImGearPDF.ToASBool(mergeTextAnnots));
				MarkForManualCloseNativeObject(false);
			}
			catch (Exception exc)
			{
				_checkExceptions(exc);
			}
		}

		public void DeletePages(int firstPage, int lastPage)
		{
			try
			{
				CPDDoc_DeletePages(NativePDFObject, firstPage, lastPage);
				MarkForManualCloseNativeObject(false);
			}
			catch (Exception exc)
			{
				_checkExceptions(exc);
			}
		}

		public void Release()
		{
			try
			{
				// Unlike most wrappers here, it does not call MarkForManualCloseNativeObject.
				CPDDoc_Release(NativePDFObject);
			}
			catch (Exception exc)
			{
				_checkExceptions(exc);
			}
		}

		/// <summary>
		/// Returns a raw native page pointer, or IntPtr.Zero when the call fails and
		/// _checkExceptions does not throw.
		/// </summary>
		public IntPtr AcquirePDPage(int pageIndex)
		{
			IntPtr page = IntPtr.Zero;

			try
			{
				page = CPDDoc_AcquirePDPage(NativePDFObject, pageIndex);
				MarkForManualCloseNativeObject(false);
			}
			catch (Exception exc)
			{
				_checkExceptions(exc);
			}

			return page;
		}

		/// <summary>
		/// Native callback run during opening with the handle being opened and the password. With a
		/// user handler, NativePDFObject is swapped to that handle so a Temporary document wrapper
		/// can expose it, the handler's answer becomes _canWrite, and the saved pointer is restored
		/// afterwards. Without one, all permissions are requested with the password.
		/// </summary>
		private ushort HandleAuthentication(IntPtr pNativePDDoc, string password)
		{
			if (ImGearPDFDocument.AuthenticationHandler != null)
			{
				IntPtr savedPointer = NativePDFObject;
				NativePDFObject = pNativePDDoc;
				ImGearPDFDocument document = new ImGearPDFDocument(this, ImGearPDFDocument.InstanceState.Temporary);
				_canWrite = ImGearPDFDocument.AuthenticationHandler(document, ImGearPDFDocument.AuthenticationUserData);
				// Clearing PDFDoc before Dispose detaches this PDDoc from the temporary wrapper.
				document.PDFDoc = null;
				document.Dispose();
				NativePDFObject = savedPointer;
			}
			else
			{
				ImGearPDFPermsFlags requested = ImGearPDFPermsFlags.ALL;
				ImGearPDFPermsFlags granted = CPDDoc_Authorize(pNativePDDoc, requested, password);
				// Any partial grant counts as failure: if ALL is requested and fewer flags come
				// back, _canWrite becomes false, and the open constructors report error 2419 if
				// the open then fails.
				_canWrite = requested == granted;
				MarkForManualCloseNativeObject(false);
			}

			// The result goes back to native code as its boolean type.
			return ImGearPDF.ToASBool(_canWrite);
		}

		public ImGearPDFPermsFlags Authorize(ImGearPDFPermsFlags permissions, string password)
		{
			ImGearPDFPermsFlags granted = ImGearPDFPermsFlags.NONE;

			try
			{
				// Returns NONE when the native call fails and _checkExceptions does not throw.
				granted = CPDDoc_Authorize(NativePDFObject, permissions, password);
				MarkForManualCloseNativeObject(false);
			}
			catch (Exception exc)
			{
				_checkExceptions(exc);
			}

			return granted;
		}

		public ImGearPDFPermReqStatus PermRequest(ImGearPDFPermReqObj requestObject, ImGearPDFPermReqOpr requestOperation, string authData)
		{
			ImGearPDFPermReqStatus status = ImGearPDFPermReqStatus.DENIED;

			try
			{
				// authData is sent as UTF-8 bytes; a null string throws inside the try, and the
				// status stays DENIED if _checkExceptions returns.
				byte[] data = Encoding.UTF8.GetBytes(authData);
				status = CPDDoc_PermRequest(NativePDFObject, requestObject, requestOperation, data);
				MarkForManualCloseNativeObject(false);
			}
			catch (Exception exc)
			{
				_checkExceptions(exc);
			}

			return status;
		}

		/// <summary>
		/// Copies encryption from this document to a target that has none. The source's security
		/// data is reused with both passwords reset, refilled from the actual passwords when they
		/// exist, and applied after the target's crypt handler. Nothing happens when this document
		/// returns no security data or the target already has some.
		/// </summary>
		internal void CopySecurityTo(PDDoc target)
		{
			ImGearPDFSecurityData sourceData = GetSecurityData();
			ImGearPDFSecurityData targetData = target.GetSecurityData();

			if (sourceData != null && targetData == null)
			{
				// targetData is the same object as sourceData, so the changes below also alter the
				// object returned by GetSecurityData.
				targetData = sourceData;
				targetData.NewUserPW = false;
				targetData.HasUserPW = false;
				targetData.UserPW = string.Empty;
				targetData.NewOwnerPW = false;
				targetData.HasOwnerPW = false;
				targetData.OwnerPW = string.Empty;

				string userPassword = GetUserPassword();
				if (!string.IsNullOrEmpty(userPassword))
				{
					targetData.NewUserPW = true;
					targetData.HasUserPW = true;
					targetData.UserPW = userPassword;
				}

				string ownerPassword = GetOwnerPassword();
				if (!string.IsNullOrEmpty(ownerPassword))
				{
					targetData.NewOwnerPW = true;
					targetData.HasOwnerPW = true;
					targetData.OwnerPW = ownerPassword;
				}

				// The crypt handler is set before the security data, and SetNewSecurityData
				// validates the copied passwords against the revision limits.
				target.SetNewCryptHandler(GetNewCryptHandler());
				target.SetNewSecurityData(targetData);
			}
		}

		internal string GetUserOrOwnerPassword()
		{
			// The password getters use a fixed 256-character wide buffer; the returned count is
			// ignored and the text ends at the first NUL.
			int length = 256;
			StringBuilder buffer = new StringBuilder(length);
			CPDFDocument_GetUserOrOwnerPassword(NativePDFObject, buffer, length);
			MarkForManualCloseNativeObject(false);
			return buffer.ToString();
		}

		internal string GetUserPassword()
		{
			int length = 256;
			StringBuilder buffer = new StringBuilder(length);
			CPDFDocument_GetUserPassword(NativePDFObject, buffer, length);
			MarkForManualCloseNativeObject(false);
			return buffer.ToString();
		}

		internal string GetOwnerPassword()
		{
			int length = 256;
			StringBuilder buffer = new StringBuilder(length);
			CPDFDocument_GetOwnerPassword(NativePDFObject, buffer, length);
			MarkForManualCloseNativeObject(false);
			return buffer.ToString();
		}

		/// <summary>
		/// Has the native library write a copy to a temporary file, copies that file's full length
		/// into the caller's stream, then closes and removes the temporary file.
		/// </summary>
		public void Save(ImGearPDFSaveFlags flags, int majorVersion, int minorVersion, _VirtualStream stream)
		{
			NativeFile tempFile;
			int length = 0;

			try
			{
				IntPtr streamPointer = IntPtr.Zero;
				IntPtr filePointer = IntPtr.Zero;
				CPDFDocument_SaveCopyToTemp(NativePDFObject, flags, majorVersion, minorVersion, ref streamPointer, ref filePointer);
				MarkForManualCloseNativeObject(false);

				NativeStream tempStream = new NativeStream(streamPointer);
				// The native stream is rewound before reading its length and again before copying,
				// so the copy starts at byte 0.
				tempStream.Seek(0);
				length = tempStream.GetLength();
				tempStream.Seek(0);
				tempStream.ReadTo(length, stream);
				tempStream.Dispose();

				NativeFileSystem fileSystem = new NativeFileSystem();
				// The temporary file comes back as a raw pointer and is closed, removed and
				// disposed here.
				tempFile = new NativeFile(filePointer);
				fileSystem.Close(tempFile);
				fileSystem.Remove(tempFile);
				tempFile.Dispose();
				fileSystem.Dispose();
			}
			catch (Exception exc)
			{
				_checkExceptions(exc);
			}
		}

		public void Save(PDFSaveMode mode, ImGearPDFSaveFlags flags, int majorVersion, int minorVersion, string fileName)
		{
			try
			{
				CPDFDocument_SaveToPDFFile(NativePDFObject, fileName, mode, flags, majorVersion, minorVersion);
				MarkForManualCloseNativeObject(false);
			}
			catch (Exception exc)
			{
				_checkExceptions(exc);
			}
		}

		/// <summary>
		/// Same temporary-copy flow as Save, with a compression parameter block built from options
		/// and force passed through unchanged. Any failure is replaced by one generic error from
		/// resource 2286 instead of going through _checkExceptions.
		/// </summary>
		public void SaveCompressed(ImGearPDFSaveFlags flags, int majorVersion, int minorVersion, _VirtualStream stream, ImGearCompressOptions options, bool force)
		{
			NativeFile tempFile;
			int length = 0;

			try
			{
				IntPtr streamPointer = IntPtr.Zero;
				IntPtr filePointer = IntPtr.Zero;
				CompressParams parameters = default(CompressParams);
				parameters.RemoveImageThumbnail = options.IsRemoveImageThumbnailEnabled;
				parameters.DownsampleImages = options.IsDownsampleImagesEnabled;
				parameters.RemoveMetadata = options.IsRemoveMetadataEnabled;
				parameters.RecompressUsingJpeg2k = options.RecompressUsingJpeg2k;
				parameters.FlattenFields = options.IsFieldFlatteningEnabled;
				parameters.JpegCompressionLevel = (int)options.RecompressImageJpegCompressionLevel;
				parameters.Jbig2CompressionLevel = (int)options.RecompressImageJbig2CompressionLevel;
				parameters.Jpeg2kCompressionLevel = (int)options.RecompressImageJpeg2kCompressionLevel;
				parameters.Force = force;

				CPDFDocument_SaveCompressedCopyToTempEx(NativePDFObject, flags, majorVersion, minorVersion, ref streamPointer, ref filePointer, ref parameters);
				MarkForManualCloseNativeObject(false);

				NativeStream tempStream = new NativeStream(streamPointer);
				tempStream.Seek(0);
				length = tempStream.GetLength();
				tempStream.Seek(0);
				tempStream.ReadTo(length, stream);
				tempStream.Dispose();

				NativeFileSystem fileSystem = new NativeFileSystem();
				tempFile = new NativeFile(filePointer);
				fileSystem.Close(tempFile);
				fileSystem.Remove(tempFile);
				tempFile.Dispose();
				fileSystem.Dispose();
			}
			catch (Exception)
			{
				ImGearException.ThrowError(ImGearErrorCodes.IE_PDF_OPERATION_BAD_RESULT, StringResources.Get(2286));
			}
		}

		/// <summary>
		/// Without force, first makes a trial compressed copy to learn its size and writes the file
		/// only if it is smaller than the GetCASFile stream length: a trial of 800,000 bytes
		/// against 1,000,000 saves, while 1,200,000 writes nothing. The parameter block carries
		/// Force true for both the trial and the real save.
		/// </summary>
		public void SaveCompressed(PDFSaveMode mode, ImGearPDFSaveFlags flags, int majorVersion, int minorVersion, string fileName, ImGearCompressOptions options, bool force)
		{
			bool save = force;
			CompressParams parameters = default(CompressParams);
			parameters.DownsampleImages = options.IsDownsampleImagesEnabled;
			parameters.RemoveMetadata = options.IsRemoveMetadataEnabled;
			parameters.RecompressUsingJpeg2k = options.RecompressUsingJpeg2k;
			parameters.FlattenFields = options.IsFieldFlatteningEnabled;
			parameters.JpegCompressionLevel = (int)options.RecompressImageJpegCompressionLevel;
			parameters.Jbig2CompressionLevel = (int)options.RecompressImageJbig2CompressionLevel;
			parameters.RemoveImageThumbnail = options.IsRemoveImageThumbnailEnabled;
			parameters.Jpeg2kCompressionLevel = (int)options.RecompressImageJpeg2kCompressionLevel;
			parameters.Force = true;

			if (!force)
			{
				try
				{
					IntPtr streamPointer = IntPtr.Zero;
					IntPtr filePointer = IntPtr.Zero;
					CPDFDocument_SaveCompressedCopyToTempEx(NativePDFObject, flags, majorVersion, minorVersion, ref streamPointer, ref filePointer, ref parameters);
					MarkForManualCloseNativeObject(false);

					NativeStream tempStream = new NativeStream(streamPointer);
					int compressedLength = tempStream.GetLength();
					tempStream.Dispose();
					// save is recomputed only here; with force true it keeps its initial true
					// value and the trial is skipped.
					save = compressedLength < GetCASFile().GetLength();

					NativeFileSystem fileSystem = new NativeFileSystem();
					// The trial's temporary file is removed after only its length has been used.
					NativeFile tempFile = new NativeFile(filePointer);
					fileSystem.Close(tempFile);
					fileSystem.Remove(tempFile);
					tempFile.Dispose();
					fileSystem.Dispose();
				}
				catch (Exception)
				{
					ImGearException.ThrowError(ImGearErrorCodes.IE_PDF_OPERATION_BAD_RESULT, StringResources.Get(2286));
				}
			}

			if (save)
			{
				try
				{
					CPDFDocument_SaveCompressedToPDFFileEx(NativePDFObject, fileName, mode, flags, majorVersion, minorVersion, ref parameters);
					MarkForManualCloseNativeObject(false);
				}
				catch (Exception exc)
				{
					_checkExceptions(exc);
				}
			}
		}

		/// <summary>
		/// Writer callback for the PostScript output stream: clientData is expected to be the
		/// PostScriptBuffer. Returns the chunk length on success, and 0 on IOException or when
		/// clientData is anything else.
		/// </summary>
		private int WriteStreamChunk(byte[] data, object clientData)
		{
			int written = 0;

			PostScriptBuffer buffer = clientData as PostScriptBuffer;
			if (buffer != null)
			{
				try
				{
					buffer.SaveChunk(data);
				}
				catch (IOException)
				{
					return 0;
				}
				written = data.Length;
			}

			return written;
		}

		/// <summary>
		/// Renders the document to PostScript by printing into a managed stream. The creator is set
		/// first, print options are fixed except type, level and encoding, and output flows through
		/// WriteStreamChunk into a PostScriptBuffer that forwards to the caller's stream.
		/// </summary>
		public void SaveAsPostScript(ImGearPSType type, ImGearPSLevel level, ImGearPDFTextEncoding encoding, _VirtualStream stream)
		{
			ImGearPDFPrintOptions options = new ImGearPDFPrintOptions();
			ImGearPDFStream.ImGearPDFStreamWriter writer = new ImGearPDFStream.ImGearPDFStreamWriter(WriteStreamChunk);
			ImGearPDFStream pdfStream = null;
			PostScriptBuffer buffer = new PostScriptBuffer();

			SetCreator();

			options.ShrinkToFit = true;
			options.PSLevel = level;
			options.PSType = type;
			options.EmitFonts = PrintOption.Auto;
			options.EmitHalftones = PrintOption.No;
			options.EmitTransferFunctions = PrintOption.No;
			options.EmitSeparations = PrintOption.Yes;
			options.EmitBlackGeneration = PrintOption.No;
			options.EmitUndercolorRemoval = PrintOption.No;
			options.EmitColorProfiles = PrintOption.No;
			options.EmitOverprint = PrintOption.No;
			options.EmitShowPage = true;
			options.EmitSaveVM = true;
			options.EmitDSC = true;
			options.EmitPageDSC = true;
			options.Reverse = false;
			options.EmitAnnotations = false;
			options.RotateAndCenter = true;
			options.Scale = 100f;
			options.EmitPageClip = true;
			options.EmitTTFontsFirst = false;
			options.CenterPages = true;
			options.EmitExternalStreams = false;
			options.EmitPageRotation = true;
			options.EmitHalftonesForImages = false;
			options.EmitFlatness = false;
			options.EmitColorSeparationsOnly = false;
			options.EmitPageSize = true;
			options.EmitDocumentFonts = true;
			options.EmitImages = true;
			options.EmitText = true;

			// NONE allows binary image data, the two ASCII encodings turn binary output off, and
			// other values leave both options at their defaults.
			switch (encoding)
			{
				case ImGearPDFTextEncoding.NONE:
					options.EmitBinaryImages = true;
					options.BinaryOK = true;
					break;
				case ImGearPDFTextEncoding.ASCII_85:
				case ImGearPDFTextEncoding.ASCII_HEX:
					options.EmitBinaryImages = false;
					options.BinaryOK = false;
					break;
			}

			// The buffer is bound to the caller's stream before the print stream that writes into
			// it is created.
			buffer.SetCustomStream(stream);
			pdfStream = new ImGearPDFStream(writer, (ImGearPDFStream.ImGearPDFStreamCleanUp)null, buffer);
			options.OutputType = PrintOutputType.Stream;
			options.OutputStream = pdfStream;

			try
			{
				Print(options);
			}
			catch (ImGearException exc)
			{
				// An ImGearException from Print is rethrown as a new error with the same code and
				// message; other exception types propagate unchanged.
				ImGearException.ThrowError(exc.ErrorCode, exc.Message);
			}
			finally
			{
				// Runs even after an error: the print stream is disposed, then whatever is still
				// buffered is written to the caller's stream.
				pdfStream.Dispose();
				buffer.Flush();
			}
		}

		public void SaveAsPostScript(ImGearPSType type, ImGearPSLevel level, ImGearPDFTextEncoding encoding, string fileName)
		{
			// The file is created or truncated and not shared while the PostScript is written.
			using (FileStream file = new FileStream(fileName, FileMode.Create, FileAccess.Write, FileShare.None))
			{
				SaveAsPostScript(type, level, encoding, _VirtualStream.FromStream(file));
			}
		}

		public SignatureVerificationResult VerifySignatures()
		{
			// INTEGRITY_PROBLEM remains if the native call fails; otherwise the native integer is
			// cast directly to the enum.
			SignatureVerificationResult result = SignatureVerificationResult.INTEGRITY_PROBLEM;

			try
			{
				result = (SignatureVerificationResult)CPDDoc_VerifySignatures(NativePDFObject);
				MarkForManualCloseNativeObject(false);
			}
			catch (Exception exc)
			{
				_checkExceptions(exc);
			}

			return result;
		}

		public void RemoveXFA()
		{
			// Has no try/catch, so native failures reach the caller directly.
			CPDFDocument_RemoveXFA(NativePDFObject);
			MarkForManualCloseNativeObject(false);
		}

		/// <summary>
		/// Wraps the native file pointer as a stream, or returns null; SaveCompressed uses its
		/// length as the size a compressed copy must beat.
		/// </summary>
		internal NativeStream GetCASFile()
		{
			NativeStream casFile = null;

			try
			{
				IntPtr file = CPDDoc_GetCASFile(NativePDFObject);
				MarkForManualCloseNativeObject(false);
				if (file != IntPtr.Zero)
					casFile = new NativeStream(file);
			}
			catch (Exception exc)
			{
				_checkExceptions(exc);
			}

			return casFile;
		}

		internal ImGearPDEForm CreateFormFromAnnotation(ImGearPDFAnnotation annotation)
		{
			ImGearPDEForm form = null;

			try
			{
				IntPtr formPointer = CPDFDocument_CreatePDEFormFromAnnotation(NativePDFObject, annotation.NativePDFObject);
				MarkForManualCloseNativeObject(false);
				// A null native form pointer yields null instead of a wrapper.
				form = formPointer == IntPtr.Zero ? null : new ImGearPDEForm(formPointer);
			}
			catch (Exception exc)
			{
				_checkExceptions(exc);
			}

			return form;
		}

		internal void FlattenAnnotation(ImGearPDFAnnotation annotation, bool flag)
		{
			try
			{
				CPDFDocument_FlattenAnnotation(NativePDFObject, annotation.NativePDFObject, flag);
				MarkForManualCloseNativeObject(false);
				// After flattening, the annotation's native pointer is zeroed so the managed
				// wrapper no longer refers to it.
				annotation.NativePDFObject = IntPtr.Zero;
			}
			catch (Exception exc)
			{
				_checkExceptions(exc);
			}
		}

		internal void FlattenFormField(Field field, bool flag)
		{
			try
			{
				// Flattens one field through its native pointer; the field wrapper is left as it
				// is.
				CPDFDocument_FlattenFormField(NativePDFObject, field.NativePDFObject, flag);
				MarkForManualCloseNativeObject(false);
			}
			catch (Exception exc)
			{
				_checkExceptions(exc);
			}
		}

		internal void FlattenFormFields(bool flag)
		{
			try
			{
				// Flattens all form fields of the document in one native call.
				CPDFDocument_FlattenFormFields(NativePDFObject, flag);
				MarkForManualCloseNativeObject(false);
			}
			catch (Exception exc)
			{
				_checkExceptions(exc);
			}
		}

		//[!]Internal
		// Nested classes
		private static class ProductWideEncoding
		{
			// Product-wide encoding character code to UNICODE mapping array
			// Source: http://www.microsoft.com/typography/otspec/WGL4.htm
			private static int[] _W1252ToSEC = {
												  0,     //NOT USED - Indexes are greater than zero
												  0xfffd,    //NOT USED - Undefined character
												  0xfffd,    //NOT USED - Undefined character
												  0xfffd,    //NOT USED - Undefined character
												  0xfffd,    //NOT USED - Undefined character
												  0xfffd,    //NOT USED - Undefined character
												  0xfffd,    //NOT USED - Undefined character
												  0xfffd,    //NOT USED - Undefined character
												  0xfffd,    //NOT USED - Undefined character
												  9,     //Horizontal Tab
												  10,     //Line Feed
												  0xfffd,    //NOT USED - Undefined character
												  12,     //Form Feed
												  13,     //Carriage Return
												  0xfffd,    //NOT USED - Undefined character
												  0xfffd,    //NOT USED - Undefined character
												  0xfffd,    //NOT USED - Undefined character
												  0xfffd,    //NOT USED - Undefined character
												  0xfffd,    //NOT USED - Undefined character
												  0xfffd,    //NOT USED - Undefined character
												  0xfffd,    //NOT USED - Undefined character
												  0xfffd,    //NOT USED - Undefined character
												  0xfffd,    //NOT USED - Undefined character
												  0xfffd,    //NOT USED - Undefined character
												  0x2d8,     //Breve
												  0x2c7,     //Caron
												  0x2c6,     //Modifier Letter Circumflex Accent
												  0x2d9,     //Dot Above
												  0x2dd,     //Double Acute Accent
												  0x2db,     //Ogonek
												  0x2da,     //Ring Above
												  0x2dc,     //Small Tilde
												  32,     //Space
												  33,     //Exclamation Mark
												  34,     //Quotation Mask
												  35,     //Number Sign
												  36,     //Dollar Sign
												  37,     //Percent Sign
												  38,     //Ampersand
												  39,     //Apostrophe
												  40,     //Left Parenthesis
												  41,     //Right Parenthesis
												  42,     //Asterisk
												  43,     //Plus Sign
												  44,     //Comma
												  45,     //Hyphen
												  46,     //Period
												  47,     //Slash
												  48,     //Zero
												  49,     //One
												  50,     //Two
												  51,     //Three
												  52,     //Four
												  53,     //Five
												  54,     //Six
												  55,     //Seven
												  56,     //Eight
												  57,     //Nine
												  58,     //Colon
												  59,     //Semi Colon
												  60,     //Less Than
												  61,     //Equal
												  62,     //Greater Than
												  63,     //Question Mark
												  64,     //At
												  65,     //A
												  66,     //B
												  67,     //C
												  68,     //D
												  69,     //E
												  70,     //F
												  71,     //G
												  72,     //H
												  73,     //I
												  74,     //J
												  75,     //K
												  76,     //L
												  77,     //M
												  78,     //N
												  79,     //O
												  80,     //P
												  81,     //Q
												  82,     //R
												  83,     //S
												  84,     //T
												  85,     //U
												  86,     //V
												  87,     //W
												  88,     //X
												  89,     //Y
												  90,     //Z
												  91,     //Left Square Bracket
												  92,     //Back Slash
												  93,     //Right Square Bracket
												  94,     //Caret
												  95,     //Underscore
												  96,     //Grave
												  97,     //a
												  98,     //b
												  99,     //c
												  100,     //d
												  101,     //e
												  102,     //f
												  103,     //g
												  104,     //h
												  105,     //i
												  106,     //j
												  107,     //k
												  108,     //l
												  109,     //m
												  110,     //n
												  111,     //o
												  112,     //p
												  113,     //q
												  114,     //r
												  115,     //s
												  116,     //t
												  117,     //u
												  118,     //v
												  119,     //w
												  120,     //x
												  121,     //y
												  122,     //z
												  123,     //Left Brace
												  124,     //Vertical Bar
												  125,     //Right Brace
												  126,     //Tilde
												  0xfffd,    //NOT USED - Undefined character
												  0x2022,     //Bullet
												  0x2020,     //Dagger
												  0x2021,     //Double Dagger
												  0x2026,     //Horizontal Ellipsis
												  0x2014,     //Emdash
												  0x2013,     //Endash
												  0x192,     //Latin Small Letter F With Hook
												  0x2044,     //Fraction Slash
												  0x2039,     //Single Left-Pointing Angle Quotation Marl
												  0x203a,     //Single Right-Pointing Angle Quotation Mark
												  0x2212,     //Minus Sign
												  0x2030,     //Per Mille Sign
												  0x201e,     //Double Low-9 Quotation Mark
												  0x201c,     //Left Double Quotation Mark
												  0x201d,     //Right Double Quotation Mark
												  0x2018,     //Left Single Quotation Mark
												  0x2019,     //Right Single Quotation Mark
												  0x201a,     //Single Low-9 Quotatio Mark
												  0x2122,     //Trade Mark Sign
												  0xfb01,     //Latin Small Ligature Fi
												  0xfb02,     //Latin Small Ligature Fl
												  0x141,     //Latin Capital Letter L With Stroke
												  0x152,     //Latin Capital Ligature OE
												  0x160,     //Latin Capital Letter S With Caron
												  0x178,     //Latin Capital Letter Y With Diaeresis
												  0x17d,     //Latin Capital Letter Z
												  0x131,     //Latin Small Letter Dotless I
												  0x142,     //Latin Small Letter Slashed Lati
												  0x153,     //Latin Small Ligature OE
												  0x161,     //Latin Small Letter S With Caron
												  0x17e,     //Latin Small Letter Z With Caron
												  0xfffd,    //NOT USED - Undefined character
												  0x20ac,     //Euro Sign
												  0xa1,     //Inverted Exclamation Mark
												  0xa2,     //Cent Sign
												  0xa3,     //Pound Sign
												  0xa4,     //Currency Sign
												  0xa5,     //Yen Sign
												  0xa6,     //Broken Bar
												  0xa7,     //Section Sign
												  0xa8,     //Diaeresi
												  0xa9,     //Copyright Sign
												  0xaa,     //Feminine Ordinal Indicator
												  0xab,     //Left-Pointing Double Angle Quotation Mark
												  0xac,     //Not Sign
												  0xfffd,    //NOT USED - Undefined character
												  0xae,     //Registered Sign
												  0xaf,     //Macro
												  0xb0,     //Degree
												  0xb1,     //Plus-Minus Sign
												  0xb2,     //Superscript Two
												  0xb3,     //Superscript Three
												  0xb4,     //Acute Acce
												  0xb5,     //Micro Sign
												  0xb6,     //Pilcrow Sign
												  0xb7,     //Middle Dot
												  0xb8,     //Cedilla
												  0xb9,     //superscript One
												  0xba,     //Masculine Ordinal Indicator
												  0xbb,     //Right-Pointing Double Angle Quotation Mark
												  0xbc,     //Vulgar Fraction One Quarte
												  0xbd,     //Vulgar Fraction One Half
												  0xbe,     //Vulgar Fraction Three Quarters
												  0xbf,     //Inverted Question Mark
												  0xc0,     //Latin Capital Letter A With Grave
												  0xc1,     //Latin Capital Letter A With Acute
												  0xc2,     //Latin Capital Letter A With Circumflex
												  0xc3,     //Latin Capital Letter A With Tilde
												  0xc4,     //Latin Capital Letter A With Diaeresis
												  0xc5,     //Latin Capital Letter A With Ring Above
												  0xc6,     //Latin Capital Letter Ae
												  0xc7,     //Latin Capital Letter C With Cedilla
												  0xc8,     //Latin Capital Letter E With Grave
												  0xc9,     //Latin Capital Letter E With Acute
												  0xca,     //Latin Capital Letter E With Circumflex
												  0xcb,     //Latin Capital Letter E With Diaeresis
												  0xcc,     //Latin Capital Letter I With Grave
												  0xcd,     //Latin Capital Letter I With Acute
												  0xce,     //Latin Capital Letter I With Circumflex
												  0xcf,     //Latin Capital Letter I With Diaeresis
												  0xd0,     //Latin Capital Letter Eth
												  0xd1,     //Latin Capital Letter N With Tilde
												  0xd2,     //Latin Capital Letter O With Grave
												  0xd3,     //Latin Capital Letter O With Acute
												  0xd4,     //Latin Capital Letter O With Circumflex
												  0xd5,     //Latin Capital Letter O With Tilde
												  0xd6,     //Latin Capital Letter O With Diaeresis
												  0xd7,     //Multiplication Sign
												  0xd8,     //Latin Capital Letter O With Stroke
												  0xd9,     //Latin Capital Letter U With Grave
												  0xda,     //Latin Capital Letter U With Ache
												  0xdb,     //Latin Capital Letter U With Circumflex
												  0xdc,     //Latin Capital Letter U With Diaeresis
												  0xdd,     //Latin Capital Letter Y With Ache
												  0xde,     //Latin Capital Letter Thorn
												  0xdf,     //Latin Small Letter Sharp
												  0xe0,     //Latin Small Letter A With Grav
												  0xe1,     //Latin Small Letter A With Ache
												  0xe2,     //Latin Small Letter A With Circumflex
												  0xe3,     //Latin Small Letter A With Tilde
												  0xe4,     //Latin Small Letter A With Diaeresis
												  0xe5,     //Latin Small Letter A With Ring Abov
												  0xe6,     //Latin Small Letter Ae
												  0xe7,     //Latin Small Letter C With Cedilla
												  0xe8,     //Latin Small Letter E With Grav
												  0xe9,     //Latin Small Letter E With Ache
												  0xea,     //Latin Small Letter E With Circumflex
												  0xeb,     //Latin Small Letter E With Diaeresis
												  0xec,     //Latin Small Letter I With Grav
												  0xed,     //Latin Small Letter I With Ache
												  0xee,     //Latin Small Letter I With Circumflex
												  0xef,     //Latin Small Letter I With Diaeresis
												  0xf0,     //Latin Small Letter Eth
												  0xf1,     //Latin Small Letter N With Tilde
												  0xf2,     //Latin Small Letter O With Grave
												  0xf3,     //Latin Small Letter O With Ache
												  0xf4,     //Latin Small Letter O With Circumflex
												  0xf5,     //Latin Small Letter O With Tilde
												  0xf6,     //Latin Small Letter O With Diaeresis
												  0xf7,     //Division Sign
												  0xf8,     //Latin Small Letter O With Stroke
												  0xf9,     //Latin Small Letter U With Grav
												  0xfa,     //Latin Small Letter U With Ache
												  0xfb,     //Latin Small Letter U With Circumflex
												  0xfc,     //Latin Small Letter U With Diaeresis
												  0xfd,     //Latin Small Letter Y With Ache
												  0xfe,     //Latin Small Letter Thorn
												  0xff,     //Latin Small Letter Y With Diaeresis
		};

            /// <summary>
            /// Maps each byte to the table entry at that byte's index and casts it to char; the
            /// builder is sized to the byte count, giving one char per input byte. For example,
            /// byte 65 maps to 65, the letter A.
            /// </summary>
            public static string ProductWideToUnicode(byte[] bytearray)
            {
                StringBuilder sb = new StringBuilder(bytearray.Length);

                for (int i = 0; i < bytearray.Length; i++)
                {
                    byte b = bytearray[i];
                    // Entries marked as not used hold U+FFFD, the replacement character, so such
                    // bytes decode to it; byte 0 decodes to NUL, which GetInfoNonXmp trims from
                    // the end.
                    char c = (char)(_W1252ToSEC[b]);
                    sb = sb.Append(c);
                    
                }
                return sb.ToString();
            }
		}

		/// <summary>
		/// Collects PostScript chunks in memory and forwards them to the custom stream whenever at
		/// least _BUF_SIZE bytes have accumulated; Flush forwards the remainder. SetCustomStream
		/// has to be called before any chunk is saved or flushed.
		/// </summary>
		private class PostScriptBuffer
		{
			/// <summary>
			/// The default threshold is 32768 bytes; the second constructor replaces it.
			/// </summary>
			private readonly long _BUF_SIZE = 32768;
			private _VirtualStream _vCustomStream;
			private readonly _VirtualStream _Storage;

			public PostScriptBuffer ()
			{
				_Storage = _VirtualStream.CreateInMemInstance ();
			}

			public PostScriptBuffer (long BufSize)
			{
				_BUF_SIZE = BufSize;
				_Storage = _VirtualStream.CreateInMemInstance ();
			}

			public void SetCustomStream (_VirtualStream vStream)
			{
				_vCustomStream = vStream;
				_vCustomStream.Seek ();
			}

			public void SaveChunk (byte[] ChunkData)
			{	
				_Storage.Write (ChunkData);
				// The check runs after each write, so a forward can exceed the threshold: with
				// 10000-byte chunks the fourth chunk brings the store to 40000 bytes, and all of
				// them are forwarded together.
				if ( _Storage.Length >= _BUF_SIZE )
				{
					_Storage.FlushTo (_vCustomStream);
					// Reset empties the in-memory store after each forward, so data is never
					// written twice.
					_Storage.Reset();
				}
			}

			public void Flush ()
			{
				_Storage.FlushTo (_vCustomStream);
				_Storage.Reset ();
			}
		}

		/// <summary>
		/// Signature the native open calls use for authentication; the ushort result carries a
		/// native boolean.
		/// </summary>
		public delegate ushort AuthProc(IntPtr pNativePDDoc, string Password);

		/// <summary>
		/// Passed by reference to the native compressed-save functions, so field order and the
		/// one-byte marshalling of each bool have to match the native layout; reordering or
		/// retyping fields would shift what native code reads.
		/// </summary>
		public struct CompressParams
		{
			[MarshalAs(UnmanagedType.I1)]
			public bool DownsampleImages;
			[MarshalAs(UnmanagedType.I1)]
			public bool RecompressUsingJpeg2k;
			[MarshalAs(UnmanagedType.I1)]
			public bool RemoveMetadata;
			[MarshalAs(UnmanagedType.I1)]
			public bool RemoveImageThumbnail;
			[MarshalAs(UnmanagedType.I1)]
			public bool FlattenFields;
			/// <summary>
			/// The three compression levels are the option enum values cast to int.
			/// </summary>
			public int JpegCompressionLevel;
			public int Jbig2CompressionLevel;
			public int Jpeg2kCompressionLevel;
			[MarshalAs(UnmanagedType.I1)]
			public bool Force;
		}
	}
}
