/*
 * Converts runs of interleaved pixel bytes from one array into another through a native transform
 * built from two ColorProfile handles. The constructor records each side's color space type and
 * the value A() returns, then creates the transform; the profiles stay owned by the caller.
 * Transform pins both arrays and sends tightly packed runs in one native call, and anything else
 * one pixel at a time. Dispose and the finalizer share one release path.
 */
using ImageGear.Core;

using System;
using System.Runtime.InteropServices;

namespace Palettes
{
	internal sealed class ColorTransform : IDisposable
	{
		// Fields
		private int sourcePixelSize;
		private int targetPixelSize;
		private NativeColor.ColorSpaceType sourceType;
		private NativeColor.ColorSpaceType targetType;
		private IntPtr transformHandle = IntPtr.Zero;

		// Constructors
		public ColorTransform( ColorProfile source, ColorProfile target, ImGearRenderingIntents intent )
		{
			ImGearColorSpace sourceSpace = source.Info.ColorSpace;
			ImGearColorSpace targetSpace = target.Info.ColorSpace;
			this.sourcePixelSize = sourceSpace.A();
			this.targetPixelSize = targetSpace.A();
			this.sourceType = ColorSpaceMap.ToColorSpaceType( sourceSpace.Value );
			this.targetType = ColorSpaceMap.ToColorSpaceType( targetSpace.Value );
			this.transformHandle = CreateTransform( source.Handle, target.Handle, ColorSpaceMap.ToNativeIntent( intent ) );
		}

		// Destructor
		~ColorTransform()
		{
			this.Dispose( false );
		}

		// Methods
		public void Dispose()
		{
			this.Dispose( true );
		}

		/// <summary>
		/// The handle is zeroed after release, so repeated calls do nothing; SuppressFinalize runs
		/// only from Dispose().
		/// </summary>
		private void Dispose( bool disposing )
		{
			if ( IntPtr.Zero != this.transformHandle ) {
				if ( RuntimeInformation.IsOSPlatform( OSPlatform.Linux ) ) {
					NativeColor.cmsDeleteTransform( this.transformHandle );
				} else if ( RuntimeInformation.IsOSPlatform( OSPlatform.Windows ) ) {
					NativeColor.DeleteColorTransform( this.transformHandle );
				} else {
					throw new PlatformNotSupportedException();
				}
				this.transformHandle = IntPtr.Zero;
				if ( disposing ) {
					GC.SuppressFinalize( this );
				}
			}
		}

		/// <summary>
		/// Steps are bytes between successive pixels; count is the number of pixels.
		/// </summary>
		// Transform, as the display's pixel processors call it
		public void A( Byte[] source, int sourceOffset, int sourceStep, Byte[] target, int targetOffset, int targetStep, int count )
		{
			Transform( source, sourceOffset, sourceStep, target, targetOffset, targetStep, count );
		}

		public void Transform( Byte[] source, int sourceOffset, int sourceStep, Byte[] target, int targetOffset, int targetStep, int count )
		{
			GCHandle sourceHandle = new GCHandle();
			// Both arrays stay pinned until the finally block, so the pointers advanced below
			// remain valid for the whole loop.
			IntPtr sourcePointer = PinnedArrayHelper.PinArray( source, sourceOffset, out sourceHandle );
			GCHandle targetHandle = new GCHandle();
			IntPtr targetPointer = PinnedArrayHelper.PinArray( target, targetOffset, out targetHandle );
			try {
				// When both steps equal the stored sizes, the run is contiguous and goes in one
				// native call. Otherwise each pixel is converted alone and the pointers advance by
				// the steps, for example 4 bytes on the source and 3 on the target after each
				// call. A count of 0 then makes no native call.
				if ( sourceStep == this.sourcePixelSize && targetStep == this.targetPixelSize ) {
					this.TransformPixels( sourcePointer, targetPointer, count );
					return;
				}
				while ( count-- != 0 ) {
					this.TransformPixels( sourcePointer, targetPointer, 1 );
					sourcePointer = IntPtr.Add( sourcePointer, sourceStep );
					targetPointer = IntPtr.Add( targetPointer, targetStep );
				}
			} finally {
				sourceHandle.Free();
				targetHandle.Free();
			}
		}

		private void TransformPixels( IntPtr source, IntPtr target, int count )
		{
			// cmsDoTransform returns nothing, so failure is detected only through the error
			// scope's captured code or message.
			if ( RuntimeInformation.IsOSPlatform( OSPlatform.Linux ) ) {
				using ( NativeColor.ErrorScope scope = new NativeColor.ErrorScope() ) {
					NativeColor.cmsDoTransform( this.transformHandle, source, target, (UInt32)count );
					if ( scope.ErrorCode != 0 || !String.IsNullOrEmpty( scope.ErrorMessage ) ) {
						ImGearException.ThrowError( ImGearErrorCodes.INTERNAL_FAILURE, Resources.ResourceStrings.QV() + scope.ErrorMessage, (int)scope.ErrorCode );
					}
				}
			} else if ( RuntimeInformation.IsOSPlatform( OSPlatform.Windows ) ) {
				// The run is passed as one row of count pixels, with height 1 and stride 0; the
				// formats come from the stored color space types.
				if ( !NativeColor.TranslateBitmapBits( this.transformHandle, source, (UInt32)ColorSpaceMap.ToTransformFormat( this.sourceType ), (UInt32)count, 1, 0, target, (UInt32)ColorSpaceMap.ToTransformFormat( this.targetType ), 0, IntPtr.Zero, IntPtr.Zero ) ) {
					ImGearException.ThrowError( ImGearErrorCodes.INTERNAL_FAILURE, Resources.ResourceStrings.Qv(), Marshal.GetLastWin32Error() );
				}
			} else {
				throw new PlatformNotSupportedException();
			}
		}

		private static IntPtr CreateTransform( IntPtr source, IntPtr target, UInt32 intent )
		{
			IntPtr transform = IntPtr.Zero;
			// Used only by the Windows branch, which takes the profiles as an array with one
			// shared intent.
			IntPtr[] profiles = new IntPtr[2] { source, target };
			if ( RuntimeInformation.IsOSPlatform( OSPlatform.Linux ) ) {
				// The color spaces are read again from the native handles rather than from
				// ProfileInfo. They are mapped through ToColorSpaceType and ToWindowsColorSpace to
				// the format words given to cmsCreateTransform.
				ImGearColorSpace sourceSpace = new ImGearColorSpace( ColorSpaceMap.FromSignature( NativeColor.cmsGetColorSpace( source ) ) );
				ImGearColorSpace targetSpace = new ImGearColorSpace( ColorSpaceMap.FromSignature( NativeColor.cmsGetColorSpace( target ) ) );
				UInt32 sourceFormat = (UInt32)ColorSpaceMap.ToWindowsColorSpace( ColorSpaceMap.ToColorSpaceType( sourceSpace.Value ) );
				UInt32 targetFormat = (UInt32)ColorSpaceMap.ToWindowsColorSpace( ColorSpaceMap.ToColorSpaceType( targetSpace.Value ) );
				using ( NativeColor.ErrorScope scope = new NativeColor.ErrorScope() ) {
					transform = NativeColor.cmsCreateTransform( source, sourceFormat, target, targetFormat, intent, 0 );
					if ( transform == IntPtr.Zero ) {
						ImGearException.ThrowError( ImGearErrorCodes.CANT_READ_PROFILE, Resources.ResourceStrings.QW() + scope.ErrorMessage, (int)scope.ErrorCode );
					}
				}
			} else if ( RuntimeInformation.IsOSPlatform( OSPlatform.Windows ) ) {
				transform = NativeColor.CreateMultiProfileTransform( profiles, (UInt32)profiles.Length, ref intent, 1, 2, 0 );
				if ( transform == IntPtr.Zero ) {
					ImGearException.ThrowError( ImGearErrorCodes.CANT_READ_PROFILE, Resources.ResourceStrings.Qw(), Marshal.GetLastWin32Error() );
				}
			} else {
				throw new PlatformNotSupportedException();
			}
			return transform;
		}
	}
}
