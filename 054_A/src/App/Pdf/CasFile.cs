/*
 * Wraps a native file handle from the igpdfnu library so managed code can open, size, seek, read
 * and write it. Each call passes NativeHandle to a native function, then calls CheckNativeError,
 * and routes any exception through ThrowNativeError. The file is created from a CasFileSystem and
 * a CasPathName. Bulk transfers go through a Palettes.BinaryStream in fixed-size chunks:
 * CopyToStream reads the file into the stream, and WriteFromStream writes the stream's remaining
 * bytes into the file.
 */
using System;
using System.Runtime.InteropServices;
using App.Pdf;

// Disable warnings raised for missing XML comments
#pragma warning disable 1591

namespace App.Pdf
{
	class CasFile : ImageGear.Formats.PDF.ImGearPDFObject
	{
		#region External methods declaration

		[DllImport("igpdfnu")]
		private static extern IntPtr CASFile_Create(System.IntPtr param0, System.IntPtr param1, global::Core.Capabilities param2);
		[DllImport("igpdfnu")]
		private static extern void CASFile_Delete(System.IntPtr param0);
		[DllImport("igpdfnu")]
		private static extern System.IntPtr CASFile_GetFileSys(System.IntPtr param0);
		[DllImport("igpdfnu")]
		private static extern System.IntPtr CASFile_GetPathName(System.IntPtr param0);
		[DllImport("igpdfnu")]
		private static extern int CASFile_GetEOF(System.IntPtr param0);
		[DllImport("igpdfnu")]
		private static extern void CASFile_SetPos(System.IntPtr param0, int param1);
		[DllImport("igpdfnu")]
		private static extern int CASFile_Read(System.IntPtr param0, [MarshalAs(UnmanagedType.LPArray)] System.Byte[] param1, int param2);
		[DllImport("igpdfnu")]
		private static extern int CASFile_Write(System.IntPtr param0, [MarshalAs(UnmanagedType.LPArray)] System.Byte[] param1, int param2);


		#endregion

		#region Methods
		/// <summary>
		/// Adopts an existing native handle without creating a new native file.
		/// </summary>
		public CasFile(System.IntPtr s)
		{
			NativeHandle = s;
		}

		/// <summary>
		/// Creates the native file from the handles of the file system and path and the given
		/// capabilities.
		/// </summary>
		public CasFile(CasFileSystem s, CasPathName t, global::Core.Capabilities u)
		{
			try
			{
				NativeHandle = CASFile_Create(s.NativeHandle, t.NativeHandle, u);
				CheckNativeError(false);
			}
			catch (Exception v)
			{
				ThrowNativeError(v);
			}
		}

		internal override void ReleaseNative()
		{
			try
			{
				CASFile_Delete(NativeHandle);
			}
			catch (Exception s)
			{
				ThrowNativeError(s);
			}
		}

		internal CasFileSystem GetFileSystem()
		{
			CasFileSystem s = null;
			try
			{
				IntPtr t = CASFile_GetFileSys(NativeHandle);
				CheckNativeError(false);
				// A zero pointer yields null rather than a wrapper around a zero handle.
				if (t != IntPtr.Zero)
				{
					s = new CasFileSystem(t);
				}
			}
			catch (Exception u)
			{
				ThrowNativeError(u);
			}
			return s;
		}

		internal CasPathName GetPathName()
		{
			CasPathName s = null;
			try
			{
				IntPtr t = CASFile_GetPathName(NativeHandle);
				CheckNativeError(false);
				if (t != IntPtr.Zero)
				{
					s = new CasPathName(t);
				}
			}
			catch (Exception u)
			{
				ThrowNativeError(u);
			}
			return s;
		}

		public int GetLength()
		{
			int s = 0;
			try
			{
				s = CASFile_GetEOF(NativeHandle);
				CheckNativeError(false);
			}
			catch (Exception t)
			{
				ThrowNativeError(t);
			}
			return s;
		}

		public void SetPosition(int s)
		{
			try
			{
				CASFile_SetPos(NativeHandle, s);
				CheckNativeError(false);
			}
			catch (Exception t)
			{
				ThrowNativeError(t);
			}
		}

		public void CopyToStream(int s, global::Palettes.BinaryStream t)
		{
			int u = 32768;
			byte[] v = new byte[u];
			// Reads s bytes in chunks of at most 32768, shrinking the last one; 70000 bytes go as
			// 32768, 32768 and 4464.
			while (s > 0)
			{
				if (s < u)
				{
					u = s;
				}
				int x = 0;
				try
				{
					x = CASFile_Read(NativeHandle, v, u);
					CheckNativeError(false);
				}
				catch (Exception z)
				{
					ThrowNativeError(z);
				}
				// Only the bytes actually read are written, and s falls by that amount. A read
				// that returns 0 ends the loop, as no further progress can be made.
				if (x <= 0)
					break;
				t.Write(v, 0, x);
				s -= x;
			}
			// The stream is rewound to its start, so the caller reads the copied data from the
			// beginning.
			t.Seek(0, global::Palettes.Compression.Begin);
		}

		public int WriteFromStream(global::Palettes.BinaryStream s)
		{
			long t = 0;
			int u = 0;
			int v = 0;
			try
			{
				t = s.Position();
				s.Seek(0, global::Palettes.Compression.End);
				// Only the bytes from the current position to the end are counted; at position 100
				// in a 70100-byte stream, u is 70000.
				u = (int)(s.Position() - t);
				int x = 64 * 1024;
				byte[] z = new byte[x];
				while (u > 0)
				{
					if (u < x)
					{
						x = u;
					}
					// Each chunk is read from the start offset plus the bytes written so far, so a
					// short write is retried from the right place.
					s.Seek(t + v, global::Palettes.Compression.Begin);
					s.Read(z, 0, x);
					try
					{
						var written = CASFile_Write(NativeHandle, z, x);
						v += written;
						CheckNativeError(false);
						// A write of no bytes ends the loop, which would otherwise never end.
						u = written > 0 ? u - written : 0;
					}
					catch (Exception aa)
					{
						ThrowNativeError(aa);
						// If ThrowNativeError returns instead of throwing, this ends the loop.
						u = 0;
					}
				}
			}
			finally
			{
				// The caller's position is restored even when a read or write fails.
				s.Seek(t, global::Palettes.Compression.Begin);
			}
			return v;
		}

		public int WriteBytes(System.Byte[] s)
		{
			int t = 0;
			try
			{
				t = CASFile_Write(NativeHandle, s, s.Length);
				CheckNativeError(false);
			}
			catch (Exception u)
			{
				ThrowNativeError(u);
			}
			return t;
		}

		#endregion
	}
}
