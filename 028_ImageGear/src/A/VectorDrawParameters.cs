using System;
using System.Runtime.InteropServices;

namespace A
{
	/// <summary>
	/// A vector document's drawing parameters: page size, colour space, bit depth, palette (256 BGRA entries for
	/// indexed pages), the document, and the output buffer. A vector page rasterizes through it; the U3D engine's
	/// U3D_read_memory_dotnet fills in the size, colour space and the document it built (F), which the new page
	/// takes over.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	internal struct VectorDrawParameters
	{
		public int A;
		public int B;
		public int C;
		public int D;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 1024)]
		public byte[] E;
		public IntPtr F;
		public IntPtr G;
	}
}
