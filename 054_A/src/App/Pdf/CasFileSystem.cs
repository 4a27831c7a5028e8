/*
 * Wraps a native file-system handle from the igpdfnu library, which issues temporary path names,
 * releases paths and removes files. Each call passes NativeHandle to its native function, checks
 * the native error state and forwards exceptions through ThrowNativeError. Paths are exchanged as
 * CasPathName wrappers around native handles.
 */
using System;
using System.Runtime.InteropServices;
using App.Pdf;

// Disable warnings raised for missing XML comments
#pragma warning disable 1591

namespace App.Pdf
{
	class CasFileSystem : ImageGear.Formats.PDF.ImGearPDFObject
	{
		#region External methods declaration

		[DllImport("igpdfnu")]
		private static extern IntPtr CASFileSys_Create();
		[DllImport("igpdfnu")]
		private static extern IntPtr CASFileSys_Delete(System.IntPtr param0);
		[DllImport("igpdfnu")]
		private static extern IntPtr CASFileSys_GetTempPathName(System.IntPtr param0, System.IntPtr param1);
		[DllImport("igpdfnu")]
		private static extern void CASFileSys_ReleasePath(System.IntPtr param0, System.IntPtr param1);
		[DllImport("igpdfnu")]
		private static extern int CASFileSys_RemoveFile(System.IntPtr param0, System.IntPtr param1);


		#endregion

		#region Methods
		public CasFileSystem()
		{
			NativeHandle = CASFileSys_Create();
			CheckNativeError(false);
		}

		/// <summary>
		/// Adopts an existing handle, such as the one returned by CasFile.GetFileSystem.
		/// </summary>
		internal CasFileSystem(IntPtr s)
		{
			NativeHandle = s;
		}

		internal override void ReleaseNative()
		{
			try
			{
				CASFileSys_Delete(NativeHandle);
			}
			catch (Exception s)
			{
				ThrowNativeError(s);
			}
		}

		public CasPathName GetTempPath(CasPathName s)
		{
			System.IntPtr t = System.IntPtr.Zero;
			System.IntPtr u = System.IntPtr.Zero;
			if (s != null)
			{
				// A null argument is passed to the native call as a zero pointer.
				u = s.NativeHandle;
			}
			try
			{
				t = CASFileSys_GetTempPathName(NativeHandle, u);
				CheckNativeError(false);
			}
			catch (Exception v)
			{
				ThrowNativeError(v);
			}
			// A wrapper is returned even when the native call gives a zero pointer.
			return new CasPathName(t);
		}

		public void ReleasePath(CasPathName s)
		{
			try
			{
				CASFileSys_ReleasePath(NativeHandle, s.NativeHandle);
				CheckNativeError(false);
			}
			catch (Exception t)
			{
				ThrowNativeError(t);
			}
		}

		public int RemoveFile(CasPathName s)
		{
			int t = 0;
			try
			{
				t = CASFileSys_RemoveFile(NativeHandle, s.NativeHandle);
				CheckNativeError(false);
			}
			catch (Exception u)
			{
				ThrowNativeError(u);
			}
			// The native result is returned as it is.
			return t;
		}
		#endregion
	}
}
