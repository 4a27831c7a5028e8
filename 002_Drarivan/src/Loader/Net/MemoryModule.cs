using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Drarivan.Loader.Net
{
	/// <summary>
	/// Loads a native library from a byte buffer, without writing it to a file on disk. On Linux the bytes go
	/// into an anonymous in-memory file (memfd) that is then opened with dlopen. Only handles this class handed
	/// out are looked up or freed; for any other handle the calls return IntPtr.Zero or false.
	/// </summary>
	internal static class MemoryModule
	{
		private const uint MFD_CLOEXEC = 1;
		private const int RTLD_NOW = 2;

		[DllImport("libc", SetLastError = true)]
		private static extern int memfd_create(string name, uint flags);

		[DllImport("libc", SetLastError = true)]
		private static extern IntPtr write(int fd, byte[] buffer, IntPtr count);

		[DllImport("libc")]
		private static extern int close(int fd);

		[DllImport("libdl.so.2")]
		private static extern IntPtr dlopen(string fileName, int flags);

		[DllImport("libdl.so.2")]
		private static extern IntPtr dlsym(IntPtr handle, string name);

		[DllImport("libdl.so.2")]
		private static extern int dlclose(IntPtr handle);

		private static readonly HashSet<IntPtr> s_Loaded = new HashSet<IntPtr>();

		/// <summary>Loads the library image in data; IntPtr.Zero when it can't be loaded.</summary>
		internal static IntPtr LoadLibrary(byte[] data)
		{
			int fd = memfd_create("memorymodule", MFD_CLOEXEC);
			if (fd < 0)
				return IntPtr.Zero;
			try
			{
				int written = 0;
				while (written < data.Length)
				{
					byte[] rest = data;
					if (written > 0)
					{
						rest = new byte[data.Length - written];
						Buffer.BlockCopy(data, written, rest, 0, rest.Length);
					}
					long n = write(fd, rest, (IntPtr)rest.Length).ToInt64();
					if (n <= 0)
						return IntPtr.Zero;
					written += (int)n;
				}
				IntPtr handle = dlopen("/proc/self/fd/" + fd, RTLD_NOW);
				if (handle != IntPtr.Zero)
				{
					lock (s_Loaded)
						s_Loaded.Add(handle);
				}
				return handle;
			}
			finally
			{
				close(fd);
			}
		}

		internal static IntPtr GetProcAddress(IntPtr module, string procName)
		{
			lock (s_Loaded)
			{
				if (!s_Loaded.Contains(module))
					return IntPtr.Zero;
			}
			return dlsym(module, procName);
		}

		/// <summary>Unloads a library this class loaded; false when the handle is not (or no longer) loaded.</summary>
		internal static bool FreeLibrary(IntPtr module)
		{
			lock (s_Loaded)
			{
				if (!s_Loaded.Remove(module))
					return false;
			}
			dlclose(module);
			return true;
		}
	}
}
