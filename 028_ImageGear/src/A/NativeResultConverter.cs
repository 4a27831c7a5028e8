using System;
using System.Text;
using ImageGear.Vector;
using ImageGear.Vector.Internal;

namespace A
{
	/// <summary>Strings the native engines write into byte buffers, and entity handles they give back.</summary>
	internal static class NativeResultConverter
	{
		/// <summary>The text up to the first zero byte (or the whole buffer), in the system's ANSI code page.</summary>
		internal static string B(byte[] buffer)
		{
			int length = 0;
			while (length < buffer.Length && buffer[length] != 0)
				length++;
			return Encoding.Default.GetString(buffer, 0, length);
		}

		/// <summary>Wraps a native entity handle in the managed entity class for its type (null for none).</summary>
		internal static ImGearVectorEntity A(IntPtr handle)
		{
			return VectorEntityFactory.VectorEntity_createByEntityHandle(handle);
		}
	}
}
