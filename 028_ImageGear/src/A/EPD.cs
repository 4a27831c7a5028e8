using System.Text;

namespace A
{
	/// <summary>Strings the native engines write into byte buffers.</summary>
	internal static class EPD
	{
		/// <summary>The text up to the first zero byte (or the whole buffer), in the system's ANSI code page.</summary>
		internal static string B(byte[] buffer)
		{
			int length = 0;
			while (length < buffer.Length && buffer[length] != 0)
				length++;
			return Encoding.Default.GetString(buffer, 0, length);
		}
	}
}
