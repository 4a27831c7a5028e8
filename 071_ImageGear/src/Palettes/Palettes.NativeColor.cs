/*
 * Declares the native color management entry points, lcms2 for Linux and mscms.dll for Windows,
 * with the structs, enums and callback types their signatures need. Every import sets
 * SetLastError, so Windows callers can read the failure code through Marshal.GetLastWin32Error.
 * lcms2 reports errors through one process-wide log callback rather than return values. ErrorScope
 * therefore registers the calling thread's scope in a shared dictionary, and DispatchError routes
 * each logged error to the scope of the thread that raised it. Callers open a scope around a
 * native call and read ErrorCode and ErrorMessage afterwards.
 */
using ImageGear.Core;

using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading;

namespace Palettes
{
	internal sealed class NativeColor
	{
		// Nested Types
		public class ErrorScope : IDisposable
		{
			// Fields
			public static Dictionary<int, ErrorScope> ScopesByThread;
			/// <summary>
			/// Guards ScopesByThread, which scope construction, scope disposal and DispatchError
			/// all touch from any thread.
			/// </summary>
			public static object SyncRoot;
			/// <summary>
			/// Held in a static field so the delegate handed to native code stays reachable and is
			/// not collected while lcms2 keeps its function pointer.
			/// </summary>
			private static LogErrorCallback logHandler;
			private UInt32 errorCode;
			private String errorMessage;

			// Properties
			public UInt32 ErrorCode
			{
				get { return this.errorCode; }
				set { this.errorCode = value; }
			}

			public String ErrorMessage
			{
				get { return this.errorMessage; }
				set { this.errorMessage = value; }
			}


			// Static constructor
			static ErrorScope()
			{
				// Runs once, before ErrorScope is first used, and installs DispatchError as the
				// error handler for the whole process.
				ErrorScope.ScopesByThread = new Dictionary<int, ErrorScope>();
				ErrorScope.SyncRoot = new object();
				ErrorScope.logHandler = new NativeColor.LogErrorCallback( NativeColor.DispatchError );
				NativeColor.cmsSetLogErrorHandler( ErrorScope.logHandler );
			}

			// Constructors
			public ErrorScope()
			{
				// Keyed by managed thread id through Dictionary.Add, so only one scope per thread
				// may be open at a time; opening a second on the same thread throws
				// ArgumentException. On other platforms nothing is registered.
				if ( RuntimeInformation.IsOSPlatform( OSPlatform.Linux ) ) {
					lock ( ErrorScope.SyncRoot ) {
						ScopesByThread.Add(Thread.CurrentThread.ManagedThreadId, this);
					}
				}
			}

			// Methods
			public void Dispose()
			{
				// Removes whatever scope the current thread registered, so a scope must be
				// disposed on the thread that created it.
				if ( RuntimeInformation.IsOSPlatform( OSPlatform.Linux ) ) {
					lock ( ErrorScope.SyncRoot ) {
						ScopesByThread.Remove(Thread.CurrentThread.ManagedThreadId);
					}
				}
			}
		}


		internal enum ColorSpaceType : uint
		{
			Unknown = 0,
			Gray = 1,
			Rgb = 2,
			Cmy = 3,
			Cmyk = 4,
			YCbCr = 5,
			Lab = 6,
			Hls = 7
		}

		public enum TransformFormat : uint
		{
			None = 0,
			GrayFormat = 521,
			RgbFormat = 4,
			LabFormat = 515,
			CmyFormat = 36,
			CmykFormat = 773
		}

		public enum ProfileAccess : uint
		{
			Read = 1,
			ReadWrite = 2
		}

		public enum TransformOptions : uint
		{
			Permissive = 1,
			Strict = 2,
			Ordinal = 3,
			HighPrecision = 65536,
			NoOptimize = 131072,
			LowResolution = 262144
		}

		/// <summary>
		/// The field order must match the native structure that OpenColorProfile reads; Data points
		/// at pinned bytes the caller owns.
		/// </summary>
		public struct ProfileData
		{
			public UInt32 Type;
			public IntPtr Data;
			public UInt32 Size;
		}

		internal enum WindowsColorSpace : uint
		{
			Undefined = 0,
			Gray = 196617,
			Rgb = 262169,
			Cmy = 327705,
			Cmyk = 393249,
			YCbCr = 458777,
			Lab = 655385,
			Hls = 851993
		}

		public struct CieXyz
		{
			public UInt32 X;
			public UInt32 Y;
			public UInt32 Z;
		}

		public enum ProfileOpenMode : uint
		{
			Open = 1,
			Create = 2
		}

		public enum ProfileCategory : uint
		{
			Default = 0
		}


		/// <summary>
		/// Marshalled in declaration order with inline fixed arrays: six fields take 24 bytes,
		/// DateTime 12, five more fields 20, Reserved 8, RenderingIntent 4, illuminant 12, Creator
		/// 4 and padding 44, for 128 bytes in total.
		/// </summary>
		public struct ColorProfileHeader
		{
			public UInt32 Size;
			public UInt32 CmmType;
			public UInt32 Version;
			public UInt32 ProfileClass;
			public UInt32 ColorSpace;
			public UInt32 ConnectionSpace;
			[MarshalAs( UnmanagedType.ByValArray, SizeConst = 3 )]
			public UInt32[] DateTime;
			public UInt32 PlatformSignature;
			public UInt32 ProfileFlags;
			public UInt32 Manufacturer;
			public UInt32 Model;
			public UInt32 Attributes;
			[MarshalAs( UnmanagedType.ByValArray, SizeConst = 2 )]
			public UInt32[] Reserved;
			public UInt32 RenderingIntent;
			private CieXyz illuminant;
			public UInt32 Creator;
			[MarshalAs( UnmanagedType.ByValArray, SizeConst = 44 )]
			private byte[] padding;
		}

		/// <summary>
		/// Signature of the lcms2 error handler; the message arrives as an ANSI string.
		/// </summary>
		public delegate void LogErrorCallback( IntPtr context, UInt32 errorCode, [MarshalAs( UnmanagedType.LPStr )] String text );

		// Methods
		[DllImport( "liblcms2.so", EntryPoint = "cmsSetLogErrorHandler", SetLastError = true )]
		public extern static void cmsSetLogErrorHandler( [MarshalAs( UnmanagedType.FunctionPtr )] LogErrorCallback handler );

		[DllImport( "liblcms2.so", EntryPoint = "cmsOpenProfileFromMem", SetLastError = true )]
		public extern static IntPtr cmsOpenProfileFromMem( IntPtr memory, UInt32 size );

		[DllImport( "liblcms2.so", EntryPoint = "cmsCloseProfile", SetLastError = true )]
		public extern static bool cmsCloseProfile( IntPtr profile );

		[DllImport( "liblcms2.so", EntryPoint = "cmsGetColorSpace", SetLastError = true )]
		public extern static UInt32 cmsGetColorSpace( IntPtr profile );

		[DllImport( "liblcms2.so", EntryPoint = "cmsGetHeaderRenderingIntent", SetLastError = true )]
		public extern static UInt32 cmsGetHeaderRenderingIntent( IntPtr profile );

		[DllImport( "liblcms2.so", EntryPoint = "cmsIsTag", SetLastError = true )]
		public extern static bool cmsIsTag( IntPtr profile, UInt32 tag );

		[DllImport( "liblcms2.so", EntryPoint = "cmsReadTag", SetLastError = true )]
		public extern static IntPtr cmsReadTag( IntPtr profile, UInt32 tag );

		[DllImport( "liblcms2.so", EntryPoint = "cmsMLUgetASCII", SetLastError = true )]
		public extern static UInt32 cmsMLUgetASCII( IntPtr mlu, [MarshalAs( UnmanagedType.LPArray )] Byte[] languageCode, [MarshalAs( UnmanagedType.LPArray )] Byte[] countryCode, IntPtr buffer, UInt32 bufferSize );

		[DllImport( "liblcms2.so", EntryPoint = "cmsDeleteTransform", SetLastError = true )]
		public extern static void cmsDeleteTransform( IntPtr transform );

		[DllImport( "liblcms2.so", EntryPoint = "cmsDoTransform", SetLastError = true )]
		public extern static void cmsDoTransform( IntPtr transform, IntPtr input, IntPtr output, UInt32 pixelCount );

		[DllImport( "liblcms2.so", EntryPoint = "cmsCreateTransform", SetLastError = true )]
		public extern static IntPtr cmsCreateTransform( IntPtr input, UInt32 inputFormat, IntPtr output, UInt32 outputFormat, UInt32 intent, UInt32 flags );

		[DllImport( "mscms.dll", EntryPoint = "OpenColorProfile", SetLastError = true )]
		public extern static IntPtr OpenColorProfile( ref ProfileData profile, UInt32 desiredAccess, UInt32 shareMode, UInt32 creationMode );

		[DllImport( "mscms.dll", EntryPoint = "CloseColorProfile", SetLastError = true )]
		public extern static bool CloseColorProfile( IntPtr profile );

		[DllImport( "mscms.dll", EntryPoint = "GetColorProfileHeader", SetLastError = true )]
		public extern static bool GetColorProfileHeader( IntPtr profile, ref ColorProfileHeader header );

		/// <summary>
		/// intents points at a single value, which matches the intentCount of 1 that ColorTransform
		/// passes.
		/// </summary>
		[DllImport( "mscms.dll", EntryPoint = "CreateMultiProfileTransform", SetLastError = true )]
		public extern static IntPtr CreateMultiProfileTransform( [MarshalAs( UnmanagedType.LPArray, ArraySubType = UnmanagedType.SysInt )] IntPtr[] profiles, UInt32 profileCount, ref UInt32 intents, UInt32 intentCount, UInt32 flags, UInt32 indexPreferredCmm );

		[DllImport( "mscms.dll", EntryPoint = "GetColorProfileElement", SetLastError = true )]
		public extern static bool GetColorProfileElement( IntPtr profile, UInt32 tag, UInt32 offset, ref UInt32 size, [MarshalAs( UnmanagedType.LPArray )] Byte[] buffer, ref bool isReference );

		[DllImport( "mscms.dll", EntryPoint = "DeleteColorTransform", SetLastError = true )]
		public extern static bool DeleteColorTransform( IntPtr transform );

		[DllImport( "mscms.dll", EntryPoint = "TranslateBitmapBits", SetLastError = true )]
		public extern static bool TranslateBitmapBits( IntPtr transform, IntPtr input, UInt32 inputFormat, UInt32 width, UInt32 height, UInt32 inputStride, IntPtr output, UInt32 outputFormat, UInt32 outputStride, IntPtr callback, IntPtr callbackData );

		/// <summary>
		/// Called by lcms2 on the thread whose native call failed. The code and text go to that
		/// thread's open scope and overwrite any earlier error in it; they are dropped when the
		/// thread has no scope.
		/// </summary>
		public static void DispatchError( IntPtr context, UInt32 errorCode, [MarshalAs( UnmanagedType.LPStr )] String text )
		{
			lock ( ErrorScope.SyncRoot ) {
				if ( ErrorScope.ScopesByThread.ContainsKey( Thread.CurrentThread.ManagedThreadId ) ) {
					ErrorScope scope = ErrorScope.ScopesByThread[Thread.CurrentThread.ManagedThreadId];
					if ( scope != null ) {
						scope.ErrorCode = errorCode;
						scope.ErrorMessage = text;
					}
				}
			}
		}
	}
}
