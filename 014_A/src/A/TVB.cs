using System.Collections.Generic;

namespace A
{
	/// <summary>
	/// Code tables of the CCITT Group 3/4 fax coder (ITU-T T.4 and T.6), used by the decoder GWB and
	/// the encoders in HWB. Bits are read and written most significant first.
	/// J (white) and K (black) hold one row per code: length, code value, run length. Rows 0 to 63
	/// are the terminating codes (run = row), 64 to 103 the make-up codes (run = (row - 63) * 64, the
	/// common extended make-up codes from 1792 on), 104 the end-of-line code.
	/// D (white) and B (black) decode a byte at a time: row F (0 to 7) starts at bit F of the byte,
	/// rows from 8 on continue a code begun in an earlier byte. An entry is the code's row, 120 for
	/// end-of-line, 121 for an invalid code, or minus the row that continues it in the next byte.
	/// E (white) and C (black) give the bit position after a code: E[row, F] is (F + length) mod 8,
	/// where 0 means the byte is used up.
	/// A decodes the two-dimensional mode codes: an entry holds the next bit position in its high
	/// byte and the mode in its low byte (3 to 5 vertical left 3 to 1, 6 vertical 0, 7 to 9 vertical
	/// right 1 to 3, 11 horizontal, 12 pass, 14 end-of-line, 16 extension, 15 uncompressed or
	/// invalid). Mode 10 means the code goes on in the next byte; its bit position is then 8 plus
	/// the row (from 8 on) that continues it.
	/// F holds the mask of each bit position; G (horizontal), H (pass) and the rows of I (vertical,
	/// by b1 - a1 + 3) hold length and code value of the mode codes.
	/// </summary>
	internal static class TVB
	{
		internal static readonly short[,] A;
		internal static readonly short[,] B;
		internal static readonly byte[,] C;
		internal static readonly short[,] D;
		internal static readonly byte[,] E;
		internal static readonly byte[] F = { 0x80, 0x40, 0x20, 0x10, 0x08, 0x04, 0x02, 0x01 };
		internal static readonly short[] G = { 3, 1 };
		internal static readonly short[] H = { 4, 1 };
		internal static readonly short[,] I =
		{
			{ 7, 3 }, { 6, 3 }, { 3, 3 }, { 1, 1 }, { 3, 2 }, { 6, 2 }, { 7, 2 }
		};
		internal static readonly short[,] J;
		internal static readonly short[,] K;

		private const int EndOfLineRow = 104;
		private const short EndOfLine = 120;
		private const short Invalid = 121;

		private static readonly string[] WhiteTerminating =
		{
			"00110101", "000111", "0111", "1000", "1011", "1100", "1110", "1111",
			"10011", "10100", "00111", "01000", "001000", "000011", "110100", "110101",
			"101010", "101011", "0100111", "0001100", "0001000", "0010111", "0000011", "0000100",
			"0101000", "0101011", "0010011", "0100100", "0011000", "00000010", "00000011", "00011010",
			"00011011", "00010010", "00010011", "00010100", "00010101", "00010110", "00010111", "00101000",
			"00101001", "00101010", "00101011", "00101100", "00101101", "00000100", "00000101", "00001010",
			"00001011", "01010010", "01010011", "01010100", "01010101", "00100100", "00100101", "01011000",
			"01011001", "01011010", "01011011", "01001010", "01001011", "00110010", "00110011", "00110100"
		};

		private static readonly string[] WhiteMakeUp =
		{
			"11011", "10010", "010111", "0110111", "00110110", "00110111", "01100100", "01100101",
			"01101000", "01100111", "011001100", "011001101", "011010010", "011010011", "011010100", "011010101",
			"011010110", "011010111", "011011000", "011011001", "011011010", "011011011", "010011000", "010011001",
			"010011010", "011000", "010011011"
		};

		private static readonly string[] BlackTerminating =
		{
			"0000110111", "010", "11", "10", "011", "0011", "0010", "00011",
			"000101", "000100", "0000100", "0000101", "0000111", "00000100", "00000111", "000011000",
			"0000010111", "0000011000", "0000001000", "00001100111", "00001101000", "00001101100", "00000110111", "00000101000",
			"00000010111", "00000011000", "000011001010", "000011001011", "000011001100", "000011001101", "000001101000", "000001101001",
			"000001101010", "000001101011", "000011010010", "000011010011", "000011010100", "000011010101", "000011010110", "000011010111",
			"000001101100", "000001101101", "000011011010", "000011011011", "000001010100", "000001010101", "000001010110", "000001010111",
			"000001100100", "000001100101", "000001010010", "000001010011", "000000100100", "000000110111", "000000111000", "000000100111",
			"000000101000", "000001011000", "000001011001", "000000101011", "000000101100", "000001011010", "000001100110", "000001100111"
		};

		private static readonly string[] BlackMakeUp =
		{
			"0000001111", "000011001000", "000011001001", "000001011011", "000000110011", "000000110100", "000000110101", "0000001101100",
			"0000001101101", "0000001001010", "0000001001011", "0000001001100", "0000001001101", "0000001110010", "0000001110011", "0000001110100",
			"0000001110101", "0000001110110", "0000001110111", "0000001010010", "0000001010011", "0000001010100", "0000001010101", "0000001011010",
			"0000001011011", "0000001100100", "0000001100101"
		};

		/// <summary>
		/// Make-up codes from 1792 to 2560, the same for both colours.
		/// </summary>
		private static readonly string[] ExtendedMakeUp =
		{
			"00000001000", "00000001100", "00000001101", "000000010010", "000000010011", "000000010100", "000000010101",
			"000000010110", "000000010111", "000000011100", "000000011101", "000000011110", "000000011111"
		};

		private const string EndOfLineCode = "000000000001";

		static TVB()
		{
			string[] white = Codes(WhiteTerminating, WhiteMakeUp);
			string[] black = Codes(BlackTerminating, BlackMakeUp);
			J = CodeTable(white);
			K = CodeTable(black);
			D = RunTable(white);
			E = PositionTable(white);
			B = RunTable(black);
			C = PositionTable(black);

			Dictionary<string, short> modes = new Dictionary<string, short>();
			modes.Add("0000010", 3);
			modes.Add("000010", 4);
			modes.Add("010", 5);
			modes.Add("1", 6);
			modes.Add("011", 7);
			modes.Add("000011", 8);
			modes.Add("0000011", 9);
			modes.Add("001", 11);
			modes.Add("0001", 12);
			modes.Add(EndOfLineCode, 14);
			for (int extension = 0; extension < 8; extension++)
			{
				string bits = "0000001" + Bits(extension, 3);
				modes.Add(bits, (short)(extension == 7 ? 15 : 16));
			}
			A = ModeTable(modes);
		}

		/// <summary>
		/// The code of each row 0 to 104 of one colour.
		/// </summary>
		private static string[] Codes(string[] terminating, string[] makeUp)
		{
			string[] codes = new string[EndOfLineRow + 1];
			terminating.CopyTo(codes, 0);
			makeUp.CopyTo(codes, 64);
			ExtendedMakeUp.CopyTo(codes, 64 + makeUp.Length);
			codes[EndOfLineRow] = EndOfLineCode;
			return codes;
		}

		private static short[,] CodeTable(string[] codes)
		{
			short[,] table = new short[codes.Length, 3];
			for (int row = 0; row < codes.Length; row++)
			{
				table[row, 0] = (short)codes[row].Length;
				table[row, 1] = (short)System.Convert.ToInt32(codes[row], 2);
				table[row, 2] = (short)(row < 64 ? row : row < EndOfLineRow ? (row - 63) * 64 : 0);
			}
			return table;
		}

		private static byte[,] PositionTable(string[] codes)
		{
			byte[,] table = new byte[codes.Length, 8];
			for (int row = 0; row < codes.Length; row++)
			{
				for (int position = 0; position < 8; position++)
				{
					table[row, position] = (byte)((position + codes[row].Length) % 8);
				}
			}
			return table;
		}

		/// <summary>
		/// The proper prefixes of the codes, each with the table row (from 8 on) that continues it.
		/// </summary>
		private static Dictionary<string, int> Prefixes(IEnumerable<string> codes)
		{
			Dictionary<string, int> rows = new Dictionary<string, int>();
			foreach (string code in codes)
			{
				for (int length = 1; length < code.Length; length++)
				{
					string prefix = code.Substring(0, length);
					if (!rows.ContainsKey(prefix))
					{
						rows.Add(prefix, 8 + rows.Count);
					}
				}
			}
			return rows;
		}

		private static short[,] RunTable(string[] codes)
		{
			Dictionary<string, short> values = new Dictionary<string, short>();
			for (int row = 0; row < codes.Length; row++)
			{
				values.Add(codes[row], row == EndOfLineRow ? EndOfLine : (short)row);
			}
			Dictionary<string, int> prefixes = Prefixes(codes);
			short[,] table = new short[8 + prefixes.Count, 256];
			foreach (KeyValuePair<string, int> start in Starts(prefixes))
			{
				for (int value = 0; value < 256; value++)
				{
					table[start.Value, value] = Walk(start.Key, start.Value, value, values, prefixes, false);
				}
			}
			return table;
		}

		private static short[,] ModeTable(Dictionary<string, short> modes)
		{
			Dictionary<string, int> prefixes = Prefixes(modes.Keys);
			short[,] table = new short[8 + prefixes.Count, 256];
			foreach (KeyValuePair<string, int> start in Starts(prefixes))
			{
				for (int value = 0; value < 256; value++)
				{
					table[start.Value, value] = Walk(start.Key, start.Value, value, modes, prefixes, true);
				}
			}
			return table;
		}

		/// <summary>
		/// The rows of a table with the bits each starts from: rows 0 to 7 start empty at that bit
		/// position, the rows from 8 on start with their prefix at bit 0.
		/// </summary>
		private static IEnumerable<KeyValuePair<string, int>> Starts(Dictionary<string, int> prefixes)
		{
			for (int position = 0; position < 8; position++)
			{
				yield return new KeyValuePair<string, int>(string.Empty, position);
			}
			foreach (KeyValuePair<string, int> prefix in prefixes)
			{
				yield return prefix;
			}
		}

		/// <summary>
		/// Reads the bits of value from the row's start position on, after the row's prefix.
		/// </summary>
		private static short Walk(string prefix, int row, int value, Dictionary<string, short> codes, Dictionary<string, int> prefixes, bool modes)
		{
			int position = row < 8 ? row : 0;
			string bits = prefix;
			while (position < 8)
			{
				bits += ((value >> (7 - position)) & 1) == 1 ? "1" : "0";
				position++;
				short code;
				if (codes.TryGetValue(bits, out code))
				{
					return modes ? (short)(((position % 8) << 8) | (ushort)code) : code;
				}
				if (!prefixes.ContainsKey(bits))
				{
					return modes ? (short)(((position % 8) << 8) | 15) : Invalid;
				}
			}
			return modes ? (short)((prefixes[bits] << 8) | 10) : (short)-prefixes[bits];
		}

		private static string Bits(int value, int count)
		{
			return System.Convert.ToString(value, 2).PadLeft(count, '0');
		}
	}
}
