using System;
using System.Text;
using ImageGear.Vector.Internal;

namespace ImageGear.Vector
{
	/// <summary>Text and entity handles passed to and from the vector engine.</summary>
	internal static class UtilString
	{
		/// <summary>The UTF-8 text up to the first zero byte (or the whole buffer).</summary>
		internal static string UTF8ToString(byte[] buffer)
		{
			int length = 0;
			while (length < buffer.Length && buffer[length] != 0)
				length++;
			return Encoding.UTF8.GetString(buffer, 0, length);
		}

		/// <summary>The text as zero-terminated UTF-8.</summary>
		internal static byte[] FromStringToUTF8(string text)
		{
			byte[] bytes = Encoding.UTF8.GetBytes(text ?? "");
			byte[] result = new byte[bytes.Length + 1];
			Array.Copy(bytes, result, bytes.Length);
			return result;
		}

		/// <summary>Wraps a native entity handle in the managed entity class for its type (null for none).</summary>
		internal static ImGearVectorEntity ImGearVectorEntityFromPointer(IntPtr entity)
		{
			return VectorEntityFactory.VectorEntity_createByEntityHandle(entity);
		}
	}
}
