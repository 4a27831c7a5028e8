/*
 * Opens a native color profile from an in-memory byte array, through lcms2 on Linux and the
 * Windows color management API on Windows. It reads the profile's color space, rendering intent
 * and description into a ProfileInfo once, at construction. If reading fails, the handle is closed
 * before the exception leaves the constructor. Dispose and the finalizer share one release path
 * that zeroes the handle, so later calls do nothing.
 */
using ImageGear.Core;

using System;
using System.Runtime.InteropServices;
using System.Text;

namespace Palettes
{
	internal sealed class ColorProfile : IDisposable
	{
		// Nested Types
		public struct ProfileInfo
		{
			public ImageGear.Core.ImGearColorSpace ColorSpace;
			public ImageGear.Core.ImGearRenderingIntents RenderingIntent;
			public string Description;
		}


		// Fields
		private const UInt32 DescriptionTag = 0x64657363;
		/// <summary>
		/// A struct, so Info returns copies that stay valid after the handle is closed.
		/// </summary>
		private ProfileInfo info;
		private IntPtr handle = IntPtr.Zero;

		// Constructors
		public ColorProfile( Byte[] data )
		{
			// On failure, Dispose(false) closes any handle OpenProfile returned without
			// suppressing finalization; the finalizer later finds the handle zeroed.
			bool succeeded = false;
			try {
				this.handle = OpenProfile( data );
				this.info = ReadInfo( this.handle );
				succeeded = true;
			} finally {
				if ( !succeeded ) {
					this.Dispose( false );
				}
			}
		}

		// Destructor
		~ColorProfile()
		{
			this.Dispose( false );
		}

		// Properties
		public IntPtr Handle
		{
			get { return this.handle; }
		}

		public ProfileInfo Info
		{
			get { return this.info; }
		}

		// Methods
		public void Dispose()
		{
			this.Dispose( true );
		}

		/// <summary>
		/// Only a nonzero handle is released, and it is zeroed afterwards; SuppressFinalize runs
		/// only on the Dispose() path.
		/// </summary>
		private void Dispose( bool disposing )
		{
			if ( IntPtr.Zero != this.handle ) {
				if ( RuntimeInformation.IsOSPlatform( OSPlatform.Linux ) ) {
					NativeColor.cmsCloseProfile( this.handle );
				} else if ( RuntimeInformation.IsOSPlatform( OSPlatform.Windows ) ) {
					NativeColor.CloseColorProfile( this.handle );
				}
				this.handle = IntPtr.Zero;
				if ( disposing ) {
					GC.SuppressFinalize( this );
				}
			}
		}

		private static IntPtr OpenProfile( Byte[] data )
		{
			// The array stays pinned only until this method returns; the finally block frees the
			// handle.
			GCHandle pin = new GCHandle();
			try {
				NativeColor.ProfileData profileData = new NativeColor.ProfileData();
				profileData.Type = 2;
				profileData.Size = (UInt32)data.Length;
				profileData.Data = PinnedArrayHelper.PinArray( data, out pin );
				IntPtr profile = IntPtr.Zero;
				if ( RuntimeInformation.IsOSPlatform( OSPlatform.Linux ) ) {
					// lcms2 reports failure through its log callback, so the scope captures this
					// thread's error code and message for the exception text.
					using ( NativeColor.ErrorScope scope = new NativeColor.ErrorScope() ) {
						profile = NativeColor.cmsOpenProfileFromMem( pin.AddrOfPinnedObject(), (UInt32)data.Length );
						if ( profile == IntPtr.Zero ) {
							ImGearException.ThrowError( ImGearErrorCodes.CANT_READ_PROFILE, Resources.ResourceStrings.QT() + scope.ErrorMessage, (int)scope.ErrorCode );
						}
					}
				} else if ( RuntimeInformation.IsOSPlatform( OSPlatform.Windows ) ) {
					profile = NativeColor.OpenColorProfile( ref profileData, 1, 0, 0 );
				} else {
					throw new PlatformNotSupportedException();
				}
				// The imports set SetLastError, so GetLastWin32Error returns the OpenColorProfile
				// failure code.
				if ( IntPtr.Zero == profile ) {
					ImGearException.ThrowError( ImGearErrorCodes.CANT_READ_PROFILE, Resources.ResourceStrings.Qt(), Marshal.GetLastWin32Error() );
				}
				return profile;
			} finally {
				pin.Free();
			}
		}

		public static ProfileInfo ReadFromBytes( Byte[] data )
		{
			// The using block closes the native handle before the caller receives the copied info.
			using ( ColorProfile profile = new ColorProfile( data ) ) {
				return profile.Info;
			}
		}

		private static ProfileInfo ReadInfo( IntPtr profile )
		{
			ProfileInfo result = new ProfileInfo();
			if ( RuntimeInformation.IsOSPlatform( OSPlatform.Linux ) ) {
				GCHandle pin = new GCHandle();
				IntPtr tag = IntPtr.Zero;
				try {
					result.ColorSpace = new ImGearColorSpace( ColorSpaceMap.FromSignature( NativeColor.cmsGetColorSpace( profile ) ) );
					result.RenderingIntent = ColorSpaceMap.ToRenderingIntent( NativeColor.cmsGetHeaderRenderingIntent( profile ) );
					String description = Resources.ResourceStrings.j();
					if ( NativeColor.cmsIsTag( profile, DescriptionTag ) ) {
						tag = NativeColor.cmsReadTag( profile, DescriptionTag );
						// With a null buffer and size 0 the call returns the needed length; the
						// second call fills a buffer of exactly that length.
						UInt32 length = NativeColor.cmsMLUgetASCII( tag, Encoding.ASCII.GetBytes( Resources.ResourceStrings.QU().ToCharArray() ), Encoding.ASCII.GetBytes( Resources.ResourceStrings.Qu().ToCharArray() ), IntPtr.Zero, 0 );
						if ( length > 0 ) {
							Byte[] buffer = new Byte[length];
							PinnedArrayHelper.PinArray( buffer, out pin );
							NativeColor.cmsMLUgetASCII( tag, Encoding.ASCII.GetBytes( Resources.ResourceStrings.QU().ToCharArray() ), Encoding.ASCII.GetBytes( Resources.ResourceStrings.Qu().ToCharArray() ), pin.AddrOfPinnedObject(), length );
							// The last byte is dropped as the terminator, so a length of 6 yields
							// 5 characters.
							description = Encoding.ASCII.GetString( buffer, 0, buffer.Length - 1 );
						}
					}
					result.Description = description;
				} finally {
					if ( pin.IsAllocated ) {
						pin.Free();
					}
				}
			} else if ( RuntimeInformation.IsOSPlatform( OSPlatform.Windows ) ) {
				NativeColor.ColorProfileHeader header = new NativeColor.ColorProfileHeader();
				NativeColor.GetColorProfileHeader( profile, ref header );
				result.ColorSpace = new ImGearColorSpace( ColorSpaceMap.FromSignature( header.ColorSpace ) );
				result.RenderingIntent = ColorSpaceMap.ToRenderingIntent( header.RenderingIntent );
				UInt32 size = 0;
				bool isReference = true;
				String description = Resources.ResourceStrings.j();
				// The first call, with a null buffer, only sets size; the second call fills the
				// array.
				NativeColor.GetColorProfileElement( profile, DescriptionTag, 0, ref size, null, ref isReference );
				if ( size != 0 ) {
					Byte[] element = new Byte[size];
					NativeColor.GetColorProfileElement( profile, DescriptionTag, 0, ref size, element, ref isReference );
					// The length comes from byte 11 and the text starts at byte 12. With
					// element[11] = 6, end is 17 and bytes 12 to 16 give five characters; end is
					// capped at the array length.
					if ( element.Length > 11 ) {
						int end = Math.Min( (int)element[11] + 11, element.Length );
						for ( int index = 12; index < end; index++ ) {
							description += ((char)element[index]).ToString();
						}
					}
				}
				result.Description = description;
			} else {
				throw new PlatformNotSupportedException();
			}
			return result;
		}
	}
}
