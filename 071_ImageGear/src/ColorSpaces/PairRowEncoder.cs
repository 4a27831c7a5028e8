/*
 * Encodes one row of 4-bit pixels, one pixel per input byte, into (count, nibble pair) run codes
 * and (0, count) literal blocks, then ends the row with an escape pair. A state loop over a copy
 * of the row alternates between choosing a mode and emitting one run or one literal. Because the
 * for step sets start to end and the choosing step leaves end unchanged, the emitting step then
 * runs at the same start.
 */
namespace ColorSpaces
{
	internal class PairRowEncoder : Accessors.RowCodecBase
	{
		public PairRowEncoder(int rowWidth)
		{
			this.RowWidth = rowWidth;
		}
		public override void Encode(Palettes.BinaryStream stream, byte[] buffer, int offset, int length)
		{
		}
		public void EncodeRows3(Palettes.BinaryStream stream, byte[] buffer, int offset, int length, int rowIndex)
		{
			byte[] data = this.Slice(buffer, offset, length);
			int start;
			int end;
			short mode = 0;
			byte[] pair = new byte[2];
			for (start = end = 0; start < length; start = end)
			{
				switch (mode)
				{
				case 0:
					// With at least four pixels left, a run is chosen when either of the two
					// interleaved pixel sequences repeats, since a run code repeats a pair of
					// nibbles. Fewer than four pixels always go out as runs.
					if (start < length - 3)
					{
						if (data[start] == data[start + 2])
						{
							mode = 1;
						}
						else if (data[start + 1] == data[start + 3])
						{
							mode = 1;
						}
						else
						{
							mode = 2;
						}
					}
					else
					{
						mode = 1;
					}
					continue;
				case 1:
					end = start + 1;
					while (end < length && data[end] == data[start + (end - start) % 2] && end - start < 255)
					{
						end++;
					}
					if (end > start + 1)
					{
						pair[1] = (byte)((int)data[start] << 4 | (int)data[start + 1]);
					}
					else
					{
						pair[1] = (byte)((int)data[start] << 4);
					}
					pair[0] = (byte)(end - start);
					stream.WriteBytes(pair);
					mode = 0;
					continue;
				case 2:
					break;
				default:
					continue;
				}
				end = start + 2;
				bool differentSequence = true;
				while (differentSequence)
				{
					while ((end < length && data[end] != data[end - 2] && end - start < 255) || end - start < 3)
					{
						end++;
					}
					if (end - start > 252)
					{
						if (end < length - 1 && data[end + 1] != data[end] && end - start == 254)
						{
							end++;
						}
						differentSequence = false;
					}
					else if (end == length)
					{
						differentSequence = false;
					}
					else if (length <= end + 2)
					{
						differentSequence = false;
					}
					else if (data[end] != data[end + 2])
					{
						end++;
					}
					else
					{
						differentSequence = false;
					}
					if (end == length - 2 && end - start < 254)
					{
						end += 2;
						differentSequence = false;
					}
				}
				pair[0] = 0;
				pair[1] = (byte)(end - start);
				stream.WriteBytes(pair);
				int source;
				// Packs pixel pairs into bytes in place over the copy, high nibble first. target
				// never passes source, so each pixel is read before its byte is overwritten.
				int target = (source = start);
				while (source < end)
				{
					if ((source - start) % 2 > 0)
					{
						data[target++] |= data[source];
					}
					else
					{
						data[target] = (byte)((int)data[source] << 4);
					}
					source++;
				}
				target = (end - start + 1) / 2;
				source = 0;
				while (source < target + target % 2)
				{
					stream.WriteByte(data[start + source]);
					source++;
				}
				mode = 0;
			}
			pair[0] = 0;
			// The closing pair is (0,1) when rowIndex equals the width given to the constructor,
			// otherwise (0,0).
			if (rowIndex == this.Width)
			{
				pair[1] = 1;
			}
			else
			{
				pair[1] = 0;
			}
			stream.WriteBytes(pair);
		}
	}
}
