namespace App.ByteConversion
{
	/// <summary>
	/// Each byte with its bit order reversed (0x01 becomes 0x80, 0x0F becomes 0xF0): the TIFF
	/// fill order LSB to MSB, used by the LZW, PackBits and fax coders.
	/// </summary>
	internal static class BitReversal
	{
		public static readonly byte[] Table = CreateTable();

		private static byte[] CreateTable()
		{
			byte[] table = new byte[256];
			for (int value = 0; value < 256; value++)
			{
				int reversed = 0;
				for (int bit = 0; bit < 8; bit++)
				{
					if ((value & (1 << bit)) != 0)
					{
						reversed |= 0x80 >> bit;
					}
				}
				table[value] = (byte)reversed;
			}
			return table;
		}
	}
}
