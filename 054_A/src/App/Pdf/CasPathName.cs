/*
 * Holds a native path-name handle, from CasFileSystem.GetTempPath or CasFile.GetPathName, so it
 * can be passed to other native calls.
 */
using System;
using System.Runtime.InteropServices;
using App.Pdf;

// Disable warnings raised for missing XML comments
#pragma warning disable 1591

namespace App.Pdf
{
	class CasPathName : ImageGear.Formats.PDF.ImGearPDFObject
	{
		#region External methods declaration

		[DllImport("igpdfnu")]
		private static extern void CASPathName_Delete(System.IntPtr param0);

		#endregion
		#region Methods
		public CasPathName(IntPtr s)
		{
			NativeHandle = s;
		}

		internal override void ReleaseNative()
		{
			try
			{
				// Deleting the handle releases the native path when the wrapper is released.
				CASPathName_Delete(NativeHandle);
			}
			catch (Exception s)
			{
				ThrowNativeError(s);
			}
		}
		#endregion
	}
}
