/*
 * Pins a managed array with a GCHandle and returns the address of a chosen element. The caller
 * must Free the handle, and the pointer is valid only while the array stays pinned.
 */
using ImageGear.Core;

using System;
using System.Runtime.InteropServices;

namespace Palettes
{
	internal sealed class PinnedArrayHelper
	{
		// Methods
		public static IntPtr PinArray( Array array, out GCHandle handle )
		{
			return PinArray( array, 0, out handle );
		}

		public static IntPtr PinArray( ImGearArrayRef arrayRef, out GCHandle handle )
		{
			return PinArray(arrayRef.Content, arrayRef.Offset, out handle);
		}

		public static IntPtr PinArray( Array array, int index, out GCHandle handle )
		{
			handle = GCHandle.Alloc( array, GCHandleType.Pinned );
			return Marshal.UnsafeAddrOfPinnedArrayElement( array, index );
		}
	}
}
