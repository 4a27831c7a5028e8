using System;
using System.Runtime.InteropServices;

namespace A
{
	/// <summary>
	/// What the U3D engine's U3D_read_memory_dotnet fills in: the page size and colour space, and the vector
	/// document it built (F), which the new page takes over.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	internal struct DPD
	{
		public int A;
		public int B;
		public int C;
		public IntPtr F;
		public IntPtr G;
	}
}
