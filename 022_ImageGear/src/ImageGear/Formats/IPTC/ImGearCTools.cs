using System;
using System.Text;

namespace ImageGear.Formats.IPTC
{
	/// <summary>Byte order of a multi-byte value in a byte array.</summary>
	internal enum ByteOrder
	{
		LittleEndian,
		BigEndian
	}

	/// <summary>The byte and hex-text conversions the IPTC metadata class uses for its binary datasets.</summary>
	internal static class ImGearCTools
	{
		internal static class Utils
		{
			/// <summary>Two upper-case hex digits per byte.</summary>
			internal static string HexStringFromArray(byte[] data)
			{
				StringBuilder text = new StringBuilder(data.Length * 2);
				foreach (byte value in data)
				{
					text.Append(value.ToString("X2"));
				}
				return text.ToString();
			}

			/// <summary>The bytes of a hex text, two digits each; an odd last digit is dropped.</summary>
			internal static byte[] ArrayFromHexString(string text)
			{
				byte[] data = new byte[text.Length / 2];
				for (int i = 0; i < data.Length; i++)
				{
					data[i] = Convert.ToByte(text.Substring(i * 2, 2), 16);
				}
				return data;
			}

			internal static uint GetUInt32Array(byte[] data, int offset, ByteOrder order)
			{
				if (order == ByteOrder.BigEndian)
				{
					return ((uint)data[offset] << 24) | ((uint)data[offset + 1] << 16) | ((uint)data[offset + 2] << 8) | data[offset + 3];
				}
				return ((uint)data[offset + 3] << 24) | ((uint)data[offset + 2] << 16) | ((uint)data[offset + 1] << 8) | data[offset];
			}

			internal static void SetUInt32Array(uint value, byte[] data, int offset, ByteOrder order)
			{
				for (int i = 0; i < 4; i++)
				{
					int shift = order == ByteOrder.BigEndian ? 24 - 8 * i : 8 * i;
					data[offset + i] = (byte)(value >> shift);
				}
			}
		}
	}
}
