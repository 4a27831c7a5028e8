/*
 * Wraps the native PDF library behind managed objects. ImGearPDFObject holds the native handle,
 * the dispose logic and the shared error checks, and PdfEngine builds on these to create and
 * configure the engine. The PdfEngine constructor puts the resource path in front of a runtime
 * search variable, creates the native engine, registers six font and resource paths and then
 * initializes it; the variable is restored afterwards. Most instance calls follow one pattern:
 * call the native function, run CheckNativeError to turn a native error status into an exception
 * or a warning, and route any exception through ThrowNativeError, which prefers the native error
 * text. Trusted certificates and the global lock are handled by static calls that pass no engine
 * handle.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using hb;
using ImageGear.Core;
using ImageGear.Formats.PDF;

namespace App.Pdf
{
	internal class PdfEngine : ImGearPDFObject
	{
		// Native methods

		[DllImport(ImGearPDFObject.NativeLibraryName, EntryPoint = "CPDFEngine_GetInitCount")]
		static extern int CPDFEngine_GetInitCount(IntPtr nativePDFEngine);

		[DllImport(ImGearPDFObject.NativeLibraryName, EntryPoint = "CPDFEngine_GetThreadID")]
		static extern int CPDFEngine_GetThreadID(IntPtr nativePDFEngine);

		[DllImport(ImGearPDFObject.NativeLibraryName,
			EntryPoint = "CPDFEngine_Create")]
		static extern IntPtr CPDFEngine_Create(
			UInt32 loadingFlags,
			Int32 memLimit);

		[DllImport(ImGearPDFObject.NativeLibraryName,
			EntryPoint = "CPDFEngine_AddResourcePath", CharSet=CharSet.Ansi)]
		static extern void CPDFEngine_AddResourcePath(
			IntPtr nativePDFEngine, Int32 resourceId,
			[In, MarshalAs(UnmanagedType.LPStr)]
			String resourcePath);

		[DllImport(ImGearPDFObject.NativeLibraryName,
			EntryPoint = "CPDFEngine_AddResourcePathW", CharSet = CharSet.Unicode)]
		static extern void CPDFEngine_AddResourcePathW(
			IntPtr nativePDFEngine, Int32 resourceId,
			[In, MarshalAs(UnmanagedType.LPWStr)]
			String resourcePath);

		[DllImport(ImGearPDFObject.NativeLibraryName,
			EntryPoint = "CPDFEngine_Delete")]
		internal static extern IntPtr CPDFEngineDelete(IntPtr nativePDFEngine);

		[DllImport(ImGearPDFObject.NativeLibraryName,
			EntryPoint = "CPDF_HandleCatch")]
		private static extern void CPDF_HandleCatch();

		[DllImport(ImGearPDFObject.NativeLibraryName,
			EntryPoint = "CPDF_Lock")]
		private static extern void CPDF_Lock();

		[DllImport(ImGearPDFObject.NativeLibraryName,
			EntryPoint = "CPDF_Unlock")]
		private static extern void CPDF_Unlock();

		[DllImport(ImGearPDFObject.NativeLibraryName,
			EntryPoint = "CPDFEngine_InitializePDF")]
		static extern void CPDFEngine_InitializePDF(
			Boolean initializeFonts, IntPtr nativePDFEngine);

		[DllImport(ImGearPDFObject.NativeLibraryName,
			EntryPoint = "CPDFEngine_TerminatePDF")]
		static extern void CPDFEngine_TerminatePDF(IntPtr nativePDFEngine);

		[DllImport(ImGearPDFObject.NativeLibraryName,
			EntryPoint = "CPDFEngine_AddTrustedCertificate")]
		static extern void CPDFEngine_AddTrustedCertificate(
			[MarshalAs(UnmanagedType.LPArray)]
			byte[] certificateData,
			int certificateDataLength);

		[DllImport(ImGearPDFObject.NativeLibraryName,
			EntryPoint = "CPDFEngine_ClearTrustedCertificates")]
		static extern void CPDFEngine_ClearTrustedCertificates();

		/// <summary>
		/// Identifiers that tell the native side which of the six registered paths it is receiving;
		/// each platform branch of the constructor passes every one of them once.
		/// </summary>
		private const Int32 ResourceFontSystem = 0;
		private const Int32 ResourceFontEmbedded = 1;
		private const Int32 ResourceCompositeFonts = 2;
		private const Int32 ResourceUserDefinedFonts = -1;
		private const Int32 ResourceRootDirectory = -2;
		private const Int32 ResourceSystemFontDirectory = -3;

		/// <summary>
		/// Reads the count from the engine handle. A native error raised by the read goes through
		/// ThrowNativeError and is not returned as a value.
		/// </summary>
		public Int32 GetInitCount()
		{
			Int32 count = 0;
			try
			{
				count = CPDFEngine_GetInitCount(NativeHandle);
				CheckNativeError();
			}
			catch (Exception e)
			{
				ThrowNativeError(e);
			}
			return count;
		}

		public Int32 GetThreadId()
		{
			Int32 threadID = 0;
			try
			{
				threadID = CPDFEngine_GetThreadID(NativeHandle);
				CheckNativeError();
			}
			catch (Exception e)
			{
				ThrowNativeError(e);
			}
			return threadID;
		}

		/// <summary>
		/// memoryLimit goes unchanged to CPDFEngine_Create, with loading flags 0.
		/// pdfUserResourcePath is the base for the five font entries, while pdfResourcePath is used
		/// both for the environment prefix and, made absolute, as the root directory entry. initPDF
		/// reaches Initialize as its initializeFonts flag.
		/// </summary>
		public PdfEngine(Int32 memoryLimit, String pdfResourcePath, String pdfUserResourcePath, Boolean initPDF)
		{
			// The original value is saved so the finally block can put it back whether creation
			// succeeds or throws, so the prefix is in effect only while this constructor runs. If
			// the variable was unset, the null original concatenates as empty, which gives just
			// the path followed by the separator.
			String originalRuntimeIdentifier = Environment.GetEnvironmentVariable(ImGearPDF.RUNTIME_RUNTIME_IDENTIFIERS);
			Environment.SetEnvironmentVariable(ImGearPDF.RUNTIME_RUNTIME_IDENTIFIERS, pdfResourcePath + ImGearPDF.RUNTIME_PATH_SEPARATOR + originalRuntimeIdentifier);

			try
			{
				// CheckNativeError also throws if the returned handle is zero, because it rejects
				// a zero NativeHandle before it reads any status.
				NativeHandle = CPDFEngine_Create(0, memoryLimit);
				CheckNativeError();

				String fontsFolder = pdfUserResourcePath;

				// Windows gets the paths through the wide-character entry point, so non-ANSI
				// characters in paths are kept. Other platforms use the ANSI entry point with an
				// LPStr string.
				if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
				{
					CPDFEngine_AddResourcePathW(NativeHandle, ResourceFontSystem, Path.Combine(fontsFolder, _FTSystem));
					CheckNativeError();
					CPDFEngine_AddResourcePathW(NativeHandle, ResourceFontEmbedded, Path.Combine(fontsFolder, _FTEmbedded));
					CheckNativeError();
					CPDFEngine_AddResourcePathW(NativeHandle, ResourceCompositeFonts, Path.Combine(fontsFolder, _FTCompositeFonts));
					CheckNativeError();
					CPDFEngine_AddResourcePathW(NativeHandle, ResourceUserDefinedFonts, Path.Combine(fontsFolder, _FTUserdefined));
					CheckNativeError();
					// Only the root directory entry is made absolute, and it comes from
					// pdfResourcePath rather than from the fonts folder. A relative "res" is
					// resolved against the current directory, for example to C:\app\res.
					string fullPathForUserResourcePath = Path.GetFullPath(pdfResourcePath);
					CPDFEngine_AddResourcePathW(NativeHandle, ResourceRootDirectory, fullPathForUserResourcePath);
					CheckNativeError();
					CPDFEngine_AddResourcePathW(NativeHandle, ResourceSystemFontDirectory, Path.Combine(fontsFolder, _FTSystemFontDir));
					CheckNativeError();
				}
				else
				{
					// Same six registrations in the same order as the Windows branch. Keep the two
					// branches in step when a resource id is added.
					CPDFEngine_AddResourcePath(NativeHandle, ResourceFontSystem, Path.Combine(fontsFolder, _FTSystem));
					CheckNativeError();
					CPDFEngine_AddResourcePath(NativeHandle, ResourceFontEmbedded, Path.Combine(fontsFolder, _FTEmbedded));
					CheckNativeError();
					CPDFEngine_AddResourcePath(NativeHandle, ResourceCompositeFonts, Path.Combine(fontsFolder, _FTCompositeFonts));
					CheckNativeError();
					CPDFEngine_AddResourcePath(NativeHandle, ResourceUserDefinedFonts, Path.Combine(fontsFolder, _FTUserdefined));
					CheckNativeError();
					string fullPathForUserResourcePath = Path.GetFullPath(pdfResourcePath);
					CPDFEngine_AddResourcePath(NativeHandle, ResourceRootDirectory, fullPathForUserResourcePath);
					CheckNativeError();
					CPDFEngine_AddResourcePath(NativeHandle, ResourceSystemFontDirectory, Path.Combine(fontsFolder, _FTSystemFontDir));
					CheckNativeError();
				}

				// Runs only after all six paths have been registered.
				Initialize(initPDF);
			}
			catch (Exception e)
			{
				// Catches failures from creation, from any path registration and from Initialize.
				// Once a handle exists, ThrowNativeError reports its native status text.
				ThrowNativeError(e);
			}
			finally
			{
				// Setting the variable back to a null original removes it instead of leaving an
				// empty value.
				Environment.SetEnvironmentVariable(ImGearPDF.RUNTIME_RUNTIME_IDENTIFIERS, originalRuntimeIdentifier);
			}
		}

		/// <summary>
		/// Deletes the native engine. Unlike the other calls, it does not check the native error
		/// status afterwards.
		/// </summary>
		internal override void ReleaseNative()
		{
			try
			{
				CPDFEngineDelete(NativeHandle);
			}
			catch (Exception e)
			{
				ThrowNativeError(e);
			}
		}

		/// <summary>
		/// HandleCatch, Lock and Unlock are static and pass no handle, so they are not tied to any
		/// engine instance. Nothing here pairs Lock with Unlock automatically.
		/// </summary>
		internal static void HandleCatch()
		{
			CPDF_HandleCatch();
		}

		internal static void Lock()
		{
			CPDF_Lock();
		}

		internal static void Unlock()
		{
			CPDF_Unlock();
		}

		/// <summary>
		/// Passes initializeFonts to the native initializer. The constructor calls this once with
		/// its initPDF argument.
		/// </summary>
		public void Initialize(Boolean initializeFonts)
		{
			try
			{
				CPDFEngine_InitializePDF(initializeFonts, NativeHandle);
				CheckNativeError();
			}
			catch (Exception e)
			{
				ThrowNativeError(e);
			}
		}

		/// <summary>
		/// Counterpart of Initialize. It does not delete the native engine; only ReleaseNative does
		/// that, through Dispose.
		/// </summary>
		public void Terminate()
		{
			try
			{
				CPDFEngine_TerminatePDF(NativeHandle);
				CheckNativeError();
			}
			catch (Exception e)
			{
				ThrowNativeError(e);
			}
		}

		/// <summary>
		/// Rebuilds the native trusted-certificate list from ImGearPDF.TrustedCertificates. Because
		/// the list is cleared first, a second call replaces it instead of adding duplicates. Each
		/// certificate is exported as DER bytes and passed with its length, and no error status is
		/// checked because these calls take no handle.
		/// </summary>
		public static void LoadTrustedCertificates()
		{
			// Remove all certificates that were previously added.
			CPDFEngine_ClearTrustedCertificates();

			X509Certificate2Enumerator certEnumerator = ImGearPDF.TrustedCertificates.GetEnumerator();
			while (certEnumerator.MoveNext())
			{
				byte[] certificateData = certEnumerator.Current.Export(X509ContentType.Cert);

				CPDFEngine_AddTrustedCertificate(certificateData, certificateData.Length);
			}
		}

		/// <summary>
		/// Names of the font subfolders, read from resource strings and combined with the fonts
		/// folder in the constructor. The system font directory is itself a two-level path: the
		/// root name followed by the system-font-dir name.
		/// </summary>
		private static readonly string _FTSystem = ResourceStrings.FONT_SYSTEM_NAME();
		private static readonly string _FTEmbedded = ResourceStrings.FONT_EMBEDDED_NAME();
		private static readonly string _FTSystemFontDir = Path.Combine(ResourceStrings.FONT_ROOT_NAME(), ResourceStrings.FONT_SYSTEM_FONT_DIR_NAME());
		private static readonly string _FTCompositeFonts = ResourceStrings.FONT_COMPOSITE_FONTS_NAME();
		private static readonly string _FTUserdefined = ResourceStrings.FONT_USERDEFINED_NAME();
	}
}

namespace ImageGear.Formats.PDF
{
	/// <summary>
	/// Base for objects that own one native handle. Subclasses set NativeHandle and implement
	/// ReleaseNative, and they get the dispose logic and the native error helpers from here.
	/// </summary>
	public abstract class ImGearPDFObject : IDisposable
	{
		#region Private Methods

		internal const String NativeLibraryName = "igpdfnu";

		/// <summary>
		/// Zero means there is no native object. CheckNativeError refuses to run on zero, and
		/// ThrowNativeError skips the native status lookup.
		/// </summary>
		internal IntPtr NativeHandle;

		/// <summary>
		/// Set on the first Dispose call of either kind, so a later Dispose or the finalizer does
		/// no further work.
		/// </summary>
		private Boolean _isDisposed;

		internal abstract void ReleaseNative();

		[DllImport(NativeLibraryName, EntryPoint = "CPDFBase_GetErrorLevel", CharSet = CharSet.Ansi)]
		internal static extern Int32 CPDFBaseGetErrorLevel(IntPtr nativePDFBase);

		[DllImport(NativeLibraryName, EntryPoint = "CPDFBase_ClearError", CharSet = CharSet.Ansi)]
		internal static extern void CPDFBaseClearError(IntPtr nativePDFBase);

		[DllImport(NativeLibraryName, EntryPoint = "CPDFBase_GetErrorStatus", CharSet = CharSet.Ansi)]
		internal static extern Int32 CPDFBaseGetErrorStatus(
			IntPtr nativeObject,
			[MarshalAs(UnmanagedType.LPStr)]
			StringBuilder errorBuffer,
			UInt32 size);

		#endregion // Private Methods


		#region Public Methods

		/// <exclude />
		internal ImGearPDFObject()
		{
			NativeHandle = IntPtr.Zero;
		}

		///<exclude/>
		~ImGearPDFObject()
		{
			// The finalizer passes false, so ReleaseNative is not called here. The native object
			// is released only by the disposing path.
			Dispose(false);
		}

		/// <exclude />
		public virtual void Dispose()
		{
			Dispose(true);
			// The finalizer has nothing left to do once release has run, so it is suppressed.
			GC.SuppressFinalize(this);
		}

		private void Dispose(Boolean disposing)
		{
			if (!_isDisposed)
			{
				if (disposing)
				{
					this.ReleaseNative();
				}
				// The handle is zeroed on both paths, so a later wrapper call fails in
				// CheckNativeError instead of passing a stale pointer.
				NativeHandle = IntPtr.Zero;
			}
			_isDisposed = true;
		}

		/// <summary>
		/// Throws an error built from the native error status, or from the given exception
		/// when no native error text is available.
		/// </summary>
		/// <param name="exception"></param>
		internal void ThrowNativeError(Exception exception)
		{
			// When a native object exists, its error text, read into a 256-character buffer, is
			// reported ahead of the caught exception's message.
			if (NativeHandle != IntPtr.Zero)
			{
				StringBuilder sb = new StringBuilder(256);
				CPDFBaseGetErrorStatus(NativeHandle, sb, 256);
				if (sb.Length != 0)
				{
					ImGearException.ThrowError(ImGearErrorCodes.PDFErrorCodeDLLNet,
						sb.ToString());
				}
			}

			// Used when there is no handle or no native text. The message is the exception's own,
			// or the engine-init-failed resource string if that message is empty.
			ImGearException.ThrowError(ImGearErrorCodes.PDFErrorCodeDLLNet,
				(exception.Message.Length != 0 ? exception.Message
				: ResourceStrings.ErrPDFENGINE_INIT_FAILED()));
		}

		/// <summary>
		/// Check for errors.
		/// </summary>
		internal void CheckNativeError(Boolean releaseOnError = false)
		{
			StringBuilder errorStringBuilder = new StringBuilder(256);

			if (NativeHandle == IntPtr.Zero)
			{
				throw new Exception(ResourceStrings.ErrPDFNULL_DLL_OBJECT());
			}

			// Status and level are both read first. A zero status means nothing is reported,
			// whatever the level.
			Int32 errorStatus = CPDFBaseGetErrorStatus(NativeHandle, errorStringBuilder, 256);

			global::Core.Direction errorLevel = (global::Core.Direction)CPDFBaseGetErrorLevel(NativeHandle);

			if (errorStatus != 0)
			{
				// Backward level: the error is either released along with the object or cleared,
				// and is then thrown with the native text.
				if (errorLevel == global::Core.Direction.Backward)
				{
					if (releaseOnError)
					{
						ReleaseNative();
					}
					else
					{
						CPDFBaseClearError(NativeHandle);
					}
					ImGearException.ThrowError(ImGearErrorCodes.PDFErrorCodeDLLNet,
						errorStringBuilder.ToString());
					return;
				}
				// Both level only raises a warning, and only when a handler is attached to
				// ImGearWarning.AddWarning; the status is not cleared here. A nonzero status at
				// any other level is ignored.
				if (errorLevel == global::Core.Direction.Both)
				{
					if (ImGearWarning.AddWarning != null)
					{
						ImGearWarning.Raise(ImGearErrorCodes.PDFErrorCodeDLLNet,
							errorStringBuilder.ToString());
					}
				}
			}
		}

		#endregion
	}
}
