/*
 * Managed mirrors of Win32 structures for interop: a notification header, an open-file-dialog
 * notification that embeds it, the open-file-dialog parameter block with its hook callback type,
 * and point and rectangle records.
 */
using System;
using System.Runtime.InteropServices;

namespace ImageGear.Windows.Forms
{
	/// <summary>
	/// Fields sit at fixed byte offsets 0, 4 and 8, whatever their sizes.
	/// </summary>
	[StructLayout(LayoutKind.Explicit)]
	internal struct NMHDR
	{
		[FieldOffset(0)]
		public IntPtr hWndFrom;
		[FieldOffset(4)]
		public ushort idFrom;
		[FieldOffset(8)]
		public ushort code;
	}

	[StructLayout(LayoutKind.Explicit)]
	internal struct OfNotify
	{
		[FieldOffset(0)]
		public NMHDR hdr;
		/// <summary>
		/// The header takes offsets 0 to 11, so the two pointers follow at 12 and 16.
		/// </summary>
		[FieldOffset(12)]
		public IntPtr ipOfn;
		[FieldOffset(16)]
		public IntPtr ipFile;
	}

	internal delegate IntPtr OfnHookProc( IntPtr hWnd, ushort msg, int wParam, int lParam );

	internal struct OpenFileName
	{
		public int lStructSize;
		public IntPtr hwndOwner;
		public IntPtr hInstance;
		public IntPtr lpstrFilter;
		public IntPtr lpstrCustomFilter;
		public int nMaxCustFilter;
		public int nFilterIndex;
		public IntPtr lpstrFile;
		public int nMaxFile;
		public IntPtr lpstrFileTitle;
		public int nMaxFileTitle;
		public IntPtr lpstrInitialDir;
		public IntPtr lpstrTitle;
		public int Flags;
		public short nFileOffset;
		public short nFileExtension;
		public IntPtr lpstrDefExt;
		public int lCustData;
		public OfnHookProc lpfnHook;
		public IntPtr lpTemplateName;
		public IntPtr pvReserved;
		public int dwReserved;
		public int FlagsEx;
	}

	internal struct POINT
	{
		public int X;
		public int Y;
	}

	internal struct RECT
	{
		public int left;
		public int top;
		public int right;
		public int bottom;
	}
}
