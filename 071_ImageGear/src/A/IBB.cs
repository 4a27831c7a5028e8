namespace A
{
	using System.Text;

	/// <summary>
	/// Byte strings of the licence certificate: one byte per character (ISO 8859-1), a zero byte ends a string.
	/// A makes the bytes of a string, E reads a string back, G and H read a number written in decimal digits.
	/// </summary>
	internal static partial class IBB
	{
		private static readonly Encoding Latin1 = Encoding.GetEncoding(28591);

		internal static byte[] A(string text)
		{
			return Latin1.GetBytes(text);
		}

		/// <summary>The string up to the first zero byte, or the whole buffer when there is none.</summary>
		internal static string E(byte[] buffer)
		{
			int length = System.Array.IndexOf(buffer, (byte)0);
			return Latin1.GetString(buffer, 0, length < 0 ? buffer.Length : length);
		}

		internal static string E(int count, byte[] buffer, int offset)
		{
			return Latin1.GetString(buffer, offset, count);
		}

		/// <summary>The decimal number in count digits from offset; characters that are not digits stop it.</summary>
		internal static int G(byte[] buffer, int offset, int count)
		{
			return (int)H(buffer, offset, count);
		}

		internal static uint H(byte[] buffer, int offset, int count)
		{
			uint value = 0;
			for (int i = offset; i < offset + count && i < buffer.Length; i++)
			{
				byte digit = buffer[i];
				if (digit < (byte)'0' || digit > (byte)'9')
				{
					break;
				}
				value = value * 10 + (uint)(digit - '0');
			}
			return value;
		}
	}
}
