/*
 * Decodes one row of 4-bit pixels packed two per byte, high nibble first, using the same two-byte
 * codes, modes and carried state as the byte decoder. count counts pixels and position counts
 * bytes. When count is odd, position stays on a byte whose high nibble is filled and whose low
 * nibble is still pending. A run that would cross the row end is cut to fit, and the excess is
 * dropped rather than carried.
 */
using ImageGear.Core;

namespace ColorSpaces
{
	internal class NibbleRunDecoder : Accessors.RunDecoderBase
	{
		public NibbleRunDecoder()
		{
			this.State.Table = new byte[2];
			this.State.Mode = 3;
		}
		public override void Decode(Palettes.BinaryStream stream, byte[] buffer, int offset, int length)
		{
			int count = 0;
			int position = offset;
			byte mode = this.State.Mode;
			if (mode == 1)
			{
				count = length;
				App.ByteConversion.ArrayCodec.FillByteRange(buffer, position, (count + 1) / 2, 0);
			}
			else if (mode == 2)
			{
				if (--this.State.Table[1] == 0)
				{
					count = (int)this.State.Table[0];
					if (count <= length)
					{
						App.ByteConversion.ArrayCodec.FillByteRange(buffer, position, (count + 1) / 2, 0);
						// Only whole bytes are stepped over, so with an odd count position stays
						// on the last, half-used byte.
						position += count / 2;
						this.State.Mode = 3;
					}
					else
					{
						ImGearException.ThrowError(ImGearErrorCodes.INVALID_COMPRESSION, Resources.ResourceStrings.InvalidRleData());
					}
				}
				else
				{
					count = length;
					App.ByteConversion.ArrayCodec.FillByteRange(buffer, position, (count + 1) / 2, 0);
				}
			}
			else
			{
				this.State.Mode = 3;
				count = 0;
			}
			while (this.State.Mode == 3)
			{
				this.State.Table = stream.ReadBytes(2);
				if (this.State.Table[0] != 0)
				{
					if (count + (int)this.State.Table[0] > length)
					{
						this.State.Table[0] = (byte)(length - count);
						if (this.State.Table[0] == 0)
						{
							continue;
						}
					}
					if (count % 2 != 0)
					{
						// When the run starts on a low nibble, the value's nibbles are swapped so
						// the pattern continues. Value 0xAB (pixels A,B,A,...) becomes 0xBA; its
						// low nibble A completes the current byte and the following bytes read
						// B,A.
						this.State.Table[1] = (byte)((int)this.State.Table[1] << 4 | (int)this.State.Table[1] >> 4);
						buffer[position] &= 240;
						buffer[position++] |= (byte)((int)this.State.Table[1] & 15);
						this.State.Table[0] -= 1;
						count++;
					}
					App.ByteConversion.ArrayCodec.FillByteRange(buffer, position, ((int)this.State.Table[0] + 1) / 2, this.State.Table[1]);
					position += (int)this.State.Table[0] / 2;
					count += (int)this.State.Table[0];
				}
				else
				{
					switch (this.State.Table[1])
					{
					case 0:
						// Masking with 240 keeps the pixel already in the high nibble and zeroes
						// the low one, so the fill that follows starts on a byte boundary.
						if (count % 2 > 0)
						{
							buffer[position++] &= 240;
							count++;
						}
						App.ByteConversion.ArrayCodec.FillByteRange(buffer, position, (length - count + 1) / 2, 0);
						this.State.Mode = 0;
						break;
					case 1:
						if (count % 2 > 0)
						{
							buffer[position++] &= 240;
							count++;
						}
						App.ByteConversion.ArrayCodec.FillByteRange(buffer, position, (length - count + 1) / 2, 0);
						this.State.Mode = 1;
						break;
					case 2:
						this.State.Table = stream.ReadBytes(2);
						if (this.State.Table[1] == 0)
						{
							if (count + (int)this.State.Table[0] <= length)
							{
								// A half-filled byte is finished first, so the skipped pixels are zeroed from
								// a byte boundary.
								if (count % 2 > 0 && this.State.Table[0] > 0)
								{
									buffer[position++] &= 240;
									count++;
									this.State.Table[0] -= 1;
								}
								App.ByteConversion.ArrayCodec.FillByteRange(buffer, position, ((int)this.State.Table[0] + 1) / 2, 0);
								count += (int)this.State.Table[0];
								position += (int)this.State.Table[0] / 2;
								break;
							}
							ImGearException.ThrowError(ImGearErrorCodes.INVALID_COMPRESSION, Resources.ResourceStrings.InvalidRleData());
							this.State.Mode = 2;
							break;
						}
						else
						{
							if (count % 2 > 0)
							{
								buffer[position++] &= 240;
								count++;
							}
							App.ByteConversion.ArrayCodec.FillByteRange(buffer, position, (length - count + 1) / 2, 0);
							this.State.Mode = 2;
							break;
						}
					default:
						if (count + (int)this.State.Table[1] <= length)
						{
							// A literal of n pixels takes (n+1)/2 bytes and is read padded to an
							// even count: n=5 gives 3 bytes, read as 4.
							int byteCount = ((int)this.State.Table[1] + 1) / 2;
							byte[] data = stream.ReadBytes(byteCount + byteCount % 2);
							// For an unaligned copy, each source byte's high nibble completes the
							// current byte and its low nibble starts the next. For odd n the last
							// low nibble is padding and is not written.
							if (count % 2 > 0)
							{
								buffer[position] &= 240;
								for (int i = 0; i < byteCount; i++)
								{
									buffer[position++] |= (byte)((int)data[i] >> 4);
									if (i + 1 < byteCount || (int)this.State.Table[1] % 2 == 0)
									{
										buffer[position] = (byte)((int)data[i] << 4);
									}
								}
							}
							else
							{
								for (int i = 0; i < byteCount; i++)
								{
									buffer[position + i] = data[i];
								}
								position += (int)this.State.Table[1] / 2;
							}
							count += (int)this.State.Table[1];
						}
						else
						{
							ImGearException.ThrowError(ImGearErrorCodes.INVALID_COMPRESSION, Resources.ResourceStrings.InvalidRleData());
							this.State.Mode = 2;
						}
						break;
					}
				}
			}
		}
	}
}
