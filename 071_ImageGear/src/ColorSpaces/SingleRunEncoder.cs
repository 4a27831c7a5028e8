/*
 * Encodes one row of byte pixels into (count, value) runs and (0, count) literal blocks padded to
 * an even length, then a closing escape chosen by rowIndex. Runs and literals are capped at 255
 * pixels.
 */
namespace ColorSpaces
{
	internal class SingleRunEncoder : Accessors.RowCodecBase
	{
		public SingleRunEncoder(int rowWidth)
		{
			this.RowWidth = rowWidth;
		}
		public override void Encode(Palettes.BinaryStream stream, byte[] buffer, int offset, int length)
		{
		}
		public void EncodeRows2(Palettes.BinaryStream stream, byte[] buffer, int offset, int length, int rowIndex)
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
					if (start < length - 3)
					{
						if (data[start] == data[start + 1])
						{
							mode = 1;
						}
						else if (data[start + 1] == data[start + 2])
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
					// The run extends while pixels equal the first one, so a lone pixel becomes
					// (1, value).
					while (end < length && data[end] == data[start] && end - start < 255)
					{
						end++;
					}
					pair[1] = data[start];
					pair[0] = (byte)(end - start);
					stream.WriteBytes(pair);
					mode = 0;
					continue;
				case 2:
					break;
				default:
					continue;
				}
				end = start + 1;
				bool differentSequence = true;
				while (differentSequence)
				{
					// Literal mode is picked only with at least four pixels left, so forcing a
					// minimum of three stays inside the row. Example: row 1,2,3,4,4 grows to end
					// 4, then the one-pixel-left rule moves end to 5. That gives (0,5), five bytes
					// and one zero pad byte.
					while ((end < length && data[end] != data[end - 1] && end - start < 255) || end - start < 3)
					{
						end++;
					}
					if (end - start > 253)
					{
						if (end < length - 1 && data[end + 1] != data[end] && end - start == 254)
						{
							end++;
						}
						differentSequence = false;
					}
					else if (end == length || end + 1 == length)
					{
						differentSequence = false;
					}
					else if (data[end] != data[end + 1])
					{
						end++;
					}
					else
					{
						differentSequence = false;
					}
					if (end == length - 1 && end - start < 255)
					{
						end++;
						differentSequence = false;
					}
				}
				pair[0] = 0;
				pair[1] = (byte)(end - start);
				stream.WriteBytes(pair);
				int index = 0;
				while (index < end - start + (end - start) % 2)
				{
					if (start + index < length)
					{
						stream.WriteByte(data[start + index]);
					}
					else
					{
						stream.WriteByte(0);
					}
					index++;
				}
				mode = 0;
			}
			pair[0] = 0;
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
