/*
 * Declares Unicode P/Invoke bindings to kernel32 for loading and freeing native libraries,
 * locating a file along the system search path, and setting the DLL search directory; TBB uses
 * them to load a native library.
 */
using System;
using System.Text;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace A
{
	internal class Kernel32Imports
	{
		#region Static Import Functions
		[DllImport("kernel32", CharSet=CharSet.Unicode)]
		public static extern IntPtr LoadLibrary(string pPath);

		[DllImport("kernel32", CharSet=CharSet.Unicode)]
		public static extern int FreeLibrary(IntPtr pHMod);

		[DllImport("kernel32", CharSet=CharSet.Unicode)]
		public static extern uint SearchPath(string lpPath, 
			string lpFileName,
			string lpExtension,
			int nBufferLength,
			StringBuilder lpBuffer,
			string lpFilePart);

		[DllImport("kernel32", CharSet=CharSet.Unicode)]
		public static extern int SetDllDirectory(string lpPathName);			
		#endregion
	}
}
