/*
 * Compresses bytes, or whole rows, into PackBits-style headers followed by data. Encode walks the
 * input once, emitting a run where equal bytes start at i and a literal otherwise; header bytes
 * come from two delegates picked by the constructor, so one loop writes either header convention.
 * EncodeRows applies the same idea to rows of rowStride bytes with a three-state machine, and
 * EncodeWords packs shorts into bytes in byteOrder before calling Encode.
 */
using App.ByteConversion;

namespace Annotations.Model
{
	internal class PackBitsEncoder : ScanlineEncoder
	{
		public PackBitsEncoder()
		{
			this.maxRunLength = 127;
			this.literalHeader = new PackBitsEncoder.LiteralHeaderCoder(this.LiteralHeader);
			this.runHeader = new PackBitsEncoder.RunHeaderCoder(this.NegativeRunHeader);
		}

		public PackBitsEncoder(DrawMode maps)
		{
			this.byteOrder = maps;
			this.maxRunLength = 127;
			this.literalHeader = new PackBitsEncoder.LiteralHeaderCoder(this.LiteralHeader);
			this.runHeader = new PackBitsEncoder.RunHeaderCoder(this.NegativeRunHeader);
		}

		/// <summary>
		/// Alternate writes literal headers as the plain length and run headers as length XOR 128,
		/// capped at 127; any other mode uses length-1 and 1-length headers with a cap of 128.
		/// </summary>
		public PackBitsEncoder(PackBitsEncoder.RunLimitMode rowIdentificationInTheFirstByte)
		{
			if (rowIdentificationInTheFirstByte == PackBitsEncoder.RunLimitMode.Alternate)
			{
				this.maxRunLength = 127;
				this.literalHeader = new PackBitsEncoder.LiteralHeaderCoder(this.RawLiteralHeader);
				this.runHeader = new PackBitsEncoder.RunHeaderCoder(this.FlaggedRunHeader);
				return;
			}
			this.maxRunLength = 128;
			this.literalHeader = new PackBitsEncoder.LiteralHeaderCoder(this.LiteralHeader);
			this.runHeader = new PackBitsEncoder.RunHeaderCoder(this.NegativeRunHeader);
		}

		public int GetMaxRunLength()
		{
			return this.maxRunLength;
		}

		public override void EncodeWords(Palettes.BinaryStream output, short[] s, int offset, int count)
		{
			byte[] source = ArrayCodec.PackShorts(count * 2, s, offset, this.byteOrder);
			this.Encode(output, source, 0, count * 2);
		}

		public override void Encode(Palettes.BinaryStream output, byte[] b, int offset, int count)
		{
			int i = 0;
			while (i < count)
			{
				bool flag = false;
				if (i < count - 2 && b[offset + i] == b[offset + i + 1])
				{
					flag = true;
				}
				if (flag)
				{
					int num;
					if (count - i > this.GetMaxRunLength())
					{
						num = this.GetMaxRunLength() + i;
					}
					else
					{
						num = count;
					}
					int j = i + 2;
					while (j < num && b[offset + i] == b[offset + j])
					{
						j++;
					}
					// Example: five equal bytes from i give j=i+5, so NegativeRunHeader writes -4
					// and the byte follows once.
					output.WriteSByte(this.runHeader(j, i));
					output.WriteByte(b[offset + i]);
					i = j;
				}
				else
				{
					// Example with the default coders and bytes 1,2,3,3,3: k stops at 3 where two
					// equal bytes meet, the k-- below leaves k=2, so header 1 and bytes 1,2 are
					// written and the 3s then go out as a run.
					int k = i + 1;
					do
					{
						int num;
						if (k < count - this.GetMaxRunLength())
						{
							num = this.GetMaxRunLength() + i;
						}
						else if (count - i > this.GetMaxRunLength())
						{
							num = this.GetMaxRunLength() + i;
						}
						else
						{
							num = count;
						}
						k++;
						while (k < num && b[offset + k] != b[offset + k - 1])
						{
							k++;
						}
					}
					while (k < count - 1 && (k - i < 127 && b[offset + k] != b[offset + k + 1]));
					k--;
					output.WriteSByte(this.literalHeader(k - i));
					output.Write(b, offset + i, k - i);
					i = k;
				}
			}
		}

		public override void EncodeRows(Palettes.BinaryStream output, byte[] b, int offset, int count, int rowStride)
		{
			PackBitsEncoder.EncoderState b2 = PackBitsEncoder.EncoderState.Start;
			int num = 0;
			int num5 = 0;
			// Each state sets num5 as the next row index and num as the bytes to skip; continue
			// goes through the iterator, so Start, with num=0, moves nothing and only picks a
			// state.
			for (int num2 = 0; num2 < count; num2 = num5, offset += num)
			{
				switch (b2)
				{
				case PackBitsEncoder.EncoderState.Start:
					if (num2 + 1 < count)
					{
						if (this.RowsEqual(b, offset, 0, rowStride, rowStride))
						{
							b2 = PackBitsEncoder.EncoderState.Run;
						}
						else
						{
							b2 = PackBitsEncoder.EncoderState.Literal;
						}
					}
					else
					{
						// A last row on its own is written as a run of one.
						b2 = PackBitsEncoder.EncoderState.Run;
					}
					num5 = num2;
					num = 0;
					continue;
				case PackBitsEncoder.EncoderState.Run:
					num5 = num2 + 1;
					num = rowStride;
					while (num5 < count && (num5 - num2 < 128 && this.RowsEqual(b, offset, 0, num, rowStride)))
					{
						num5++;
						num += rowStride;
					}
					// Example: three equal rows give header (3-1)|128 = 0x82, followed by a single
					// copy of the row.
					output.WriteByte((byte)(num5 - num2 - 1 | 128));
					output.Write(b, offset, rowStride);
					b2 = PackBitsEncoder.EncoderState.Start;
					continue;
				case PackBitsEncoder.EncoderState.Literal:
					num5 = num2 + 1;
					num = rowStride;
					// A literal grows while its newest row differs from the one before it or from
					// the one after it, up to 128 rows, and is written as header rows-1 followed
					// by all those rows.
					while ((num5 < count && num5 - num2 < 128 && !this.RowsEqual(b, offset, num, num - rowStride, rowStride)) || (num5 < count - 1 && num5 - num2 < 127 && !this.RowsEqual(b, offset, num, num + rowStride, rowStride)))
					{
						num5++;
						num += rowStride;
					}
					output.WriteByte((byte)(num5 - num2 - 1));
					output.Write(b, offset, num);
					b2 = PackBitsEncoder.EncoderState.Start;
					continue;
				default:
					continue;
				}
			}
		}

		/// <summary>
		/// Compares the given number of bytes of the rows at currRow+shift and currRow+nextRow,
		/// from last byte to first; zero bytes gives true.
		/// </summary>
		private bool RowsEqual(byte[] source, int currRow, int shift, int nextRow, int bytes)
		{
			bytes--;
			while (bytes >= 0)
			{
				if (source[currRow + shift + bytes] != source[currRow + nextRow + bytes])
				{
					return false;
				}
				bytes--;
			}
			return true;
		}

		private sbyte NegativeRunHeader(int cnt, int row)
		{
			return (sbyte)(-(cnt - row) + 1);
		}

		private sbyte FlaggedRunHeader(int cnt, int row)
		{
			return (sbyte)(cnt - row ^ 128);
		}

		private sbyte RawLiteralHeader(int cnt)
		{
			return (sbyte)cnt;
		}

		private sbyte LiteralHeader(int cnt)
		{
			return (sbyte)(cnt - 1);
		}

		protected DrawMode byteOrder;

		protected int maxRunLength = 127;

		private PackBitsEncoder.LiteralHeaderCoder literalHeader;

		private PackBitsEncoder.RunHeaderCoder runHeader;

		public enum RunLimitMode : int
		{
			Standard = 1,
			Alternate
		}

		private delegate sbyte LiteralHeaderCoder(int literalLength);

		private delegate sbyte RunHeaderCoder(int cnt, int row);

		private enum EncoderState : int
		{
			Start,
			Run,
			Literal
		}
	}
}
