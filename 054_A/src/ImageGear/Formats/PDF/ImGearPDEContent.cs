/*
 * Wraps a native PDF content object that holds an ordered list of elements, and forwards element
 * count, lookup, insertion, removal, attributes, default color space lookup and conversion to Cos
 * dictionaries to the igpdfnu library. Every member calls the native entry point on NativeHandle,
 * then CheckNativeError(false), and passes any exception to ThrowNativeError. An instance either
 * adopts an existing handle through the internal constructor or gets a new one from
 * CreateEmptyContent. ReleaseNative frees the native object only when an ownership flag is set.
 */
using System;
using System.Runtime.InteropServices;
using App.Pdf;

namespace ImageGear.Formats.PDF
{
	public sealed class ImGearPDEContent : ImGearPDEObject
	{
		/// <summary>
		/// Set only by CreateEmptyContent, so a wrapper built around a handle passed to the
		/// constructor does not delete that handle on release.
		/// </summary>
		private bool holdOwnership;
		internal bool ownsElements;

		[DllImport( "igpdfnu", EntryPoint = "CPDEContent_GetElementCount" )]
		private static extern int CPDEContent_GetElementCount( IntPtr content );

		[DllImport( "igpdfnu", EntryPoint = "CPDEContent_Create" )]
		private static extern IntPtr CPDEContent_Create();

		[DllImport( "igpdfnu", EntryPoint = "CPDEContent_Delete" )]
		private static extern void CPDEContent_Delete( IntPtr content );

		[DllImport( "igpdfnu", EntryPoint = "CPDEContent_GetElement" )]
		private static extern IntPtr CPDEContent_GetElement( IntPtr content, int index );

		[DllImport( "igpdfnu", EntryPoint = "CPDEContent_AddElement" )]
		private static extern void CPDEContent_AddElement( IntPtr content, int precedingIndex, IntPtr element );

		[DllImport( "igpdfnu", EntryPoint = "CPDEContent_RemoveElement" )]
		private static extern void CPDEContent_RemoveElement( IntPtr content, int index );

		[DllImport( "igpdfnu", EntryPoint = "CPDEContent_GetAttrs" )]
		private static extern void CPDEContent_GetAttrs( IntPtr content, [In, Out] ImGearPDEContentAttrs attrs );

		[DllImport( "igpdfnu", EntryPoint = "CPDEContent_GetDefaultColorSpace" )]
		private static extern IntPtr CPDEContent_GetDefaultColorSpace( IntPtr content, IntPtr colorSpaceName );

		[DllImport( "igpdfnu", EntryPoint = "CPDEContent_ToCosDict" )]
		private static extern void CPDEContent_ToCosDict( IntPtr content, IntPtr cosDocument, ref IntPtr contentDict, ref IntPtr resourcesDict );

		public int ElementCount
		{
			get
			{
				int count = 0;

				try
				{
					count = CPDEContent_GetElementCount( NativeHandle );
					CheckNativeError( false );
				}
				catch ( Exception e )
				{
					ThrowNativeError( e );
				}
				return count;
			}
		}
		/// <summary>
		/// Adopts the handle as it is, with both ownership flags false, so ReleaseNative leaves the
		/// native object alive and the caller stays responsible for it.
		/// </summary>
		internal ImGearPDEContent( IntPtr content )
		{
			NativeHandle = content;
		}

		/// <summary>
		/// Returns null instead of throwing when the native create gives back a zero handle or
		/// throws, so callers must check the result before use.
		/// </summary>
		public static ImGearPDEContent CreateEmptyContent()
		{
			ImGearPDEContent content = null;
			try
			{
				IntPtr contentPtr = CPDEContent_Create();
				if (contentPtr != IntPtr.Zero)
				{
					content = new ImGearPDEContent(contentPtr);
					// Marks the new handle as owned so that ReleaseNative deletes it.
					content.holdOwnership = true;
				}
			}
			catch (Exception)
			{
			}
			return content;
		}

		/// <summary>
		/// The native content is deleted when either ownership flag is set. With both flags false,
		/// nothing is freed.
		/// </summary>
		internal override void ReleaseNative()
		{
			if (holdOwnership)
			{
				CPDEContent_Delete(NativeHandle);
			}
			if (ownsElements)
			{
				CPDEContent_Delete(NativeHandle);
			}
		}

		public ImGearPDEElement GetElement( int index )
		{
			ImGearPDEElement element = null;
			try
			{
				IntPtr elementPtr = CPDEContent_GetElement( NativeHandle, index );
				CheckNativeError( false );
				element = ImGearPDEElement.FromHandle( elementPtr );
			}
			catch ( Exception e )
			{
				ThrowNativeError( e );
			}
			return element;
		}

		public void AddElement( int precedingIndex, ImGearPDEElement element )
		{
			try
			{
				CPDEContent_AddElement( NativeHandle, precedingIndex, element.NativeHandle );
				CheckNativeError( false );
			}
			catch ( Exception e )
			{
				ThrowNativeError( e );
			}
		}

		public void RemoveElement( int index )
		{
			try
			{
				CPDEContent_RemoveElement( NativeHandle, index );
				CheckNativeError( false );
			}
			catch ( Exception e )
			{
				ThrowNativeError( e );
			}
		}

		public ImGearPDEContentAttrs GetAttributes()
		{
			// The attrs object is created here and filled in place by the native call through [In,
			// Out] marshalling, so the returned instance carries the native values.
			ImGearPDEContentAttrs attrs = new ImGearPDEContentAttrs();
			try
			{
				CPDEContent_GetAttrs( NativeHandle, attrs );
				CheckNativeError( false );
			}
			catch ( Exception e )
			{
				ThrowNativeError( e );
			}
			return attrs;
		}

		public ImGearPDEColorSpace GetDefaultColorSpace( ImGearPDFAtom colorSpaceName )
		{
			ImGearPDEColorSpace colorSpace = null;
			try
			{
				// The atom crosses as its native handle, and the returned pointer is wrapped
				// without a zero check.
				IntPtr colorSpacePtr = CPDEContent_GetDefaultColorSpace( NativeHandle, colorSpaceName.NativeHandle );
				CheckNativeError( false );
				colorSpace = new ImGearPDEColorSpace( colorSpacePtr );
			}
			catch ( Exception e )
			{
				ThrowNativeError( e );
			}
			return colorSpace;
		}

		internal void GetCosDictionaries( PdfDocument document , ref ImGearPDFBasDict content , ref ImGearPDFBasDict resources )
		{
			try
			{
				IntPtr contentPtr = IntPtr.Zero;
				IntPtr resourcePtr = IntPtr.Zero;
				// The Cos document handle is disposed when the using block ends, which is after
				// the two dictionary pointers have been wrapped.
				using ( CosDocumentHandle cosDocument = document.CosDocument )
				{
					// Both pointers start at IntPtr.Zero and are filled by the native call.
					// content and resources are assigned only after the call and the error check
					// succeed; if either throws first, the caller's refs keep their old values.
					CPDEContent_ToCosDict( NativeHandle, cosDocument.NativeHandle, ref contentPtr, ref resourcePtr );
					CheckNativeError( false );
					content = new ImGearPDFBasDict( contentPtr );
					resources = new ImGearPDFBasDict( resourcePtr );
				}
			}
			catch ( Exception e )
			{
				ThrowNativeError( e );
			}
		}
	}
}
