/*
 * Decodes one row of byte-per-pixel run-length data per Decode call, reading two-byte codes into
 * buffer from offset for length pixels. State.Mode and State.Table persist between calls. Mode 3
 * means keep reading codes, 0 follows an end-of-row escape, 1 zeroes every later row, and 2 counts
 * rows still to skip after a jump. The entry switch first finishes whatever the previous call left
 * pending.
 */
using ImageGear.Core;

namespace ColorSpaces
{
	internal class ByteRunDecoder : Accessors.RunDecoderBase
	{
		public ByteRunDecoder()
		{
			this.State.Table = new byte[2];
			this.State.Mode = 3;
		}
		public override void Decode(Palettes.BinaryStream stream, byte[] buffer, int offset, int length)
		{
			int count = 0;
			int position = offset;
			switch (this.State.Mode)
			{
			case 3:
				if (this.State.Table[0] > 0)
				{
					if ((int)this.State.Table[0] <= length)
					{
						this.FillRun(buffer, ref position, this.State.Table[1], (int)this.State.Table[0]);
						count = (int)this.State.Table[0];
					}
					else
					{
						this.FillRun(buffer, ref position, this.State.Table[1], length);
						count = length;
						this.State.Table[0] -= (byte)length;
					}
				}
				break;
			// After a jump that stored 2 in Table[1], the next call counts down to 1 and zeroes
			// the whole row. The call after that reaches 0, zeroes Table[0] pixels and then reads
			// codes again.
			case 2:
				if (--this.State.Table[1] == 0)
				{
					count = (int)this.State.Table[0];
					if (count <= length)
					{
						this.FillRun(buffer, ref position, 0, count);
						this.State.Mode = 3;
					}
					else
					{
						ImGearException.ThrowError(ImGearErrorCodes.INVALID_COMPRESSION, Resources.ResourceStrings.InvalidRleData());
					}
				}
				else
				{
					this.FillRun(buffer, ref position, 0, count = length);
				}
				break;
			case 1:
				this.FillRun(buffer, ref position, 0, count = length);
				break;
			default:
				this.State.Mode = 3;
				count = 0;
				break;
			}
			while (this.State.Mode == 3)
			{
				this.State.Table = stream.ReadBytes(2);
				if (this.State.Table[0] != 0)
				{
					if (count + (int)this.State.Table[0] <= length)
					{
						this.FillRun(buffer, ref position, this.State.Table[1], (int)this.State.Table[0]);
						count = count + (int)this.State.Table[0];
					}
					else
					{
						// A run reaching past the row end fills to the end and keeps the unused
						// count in Table[0] with mode 3, so the next call's entry switch continues
						// it. Example: with 10 pixels left, code (25, v) fills 10 and leaves 15.
						this.FillRun(buffer, ref position, this.State.Table[1], length - count);
						this.State.Table[0] -= (byte)(length - count);
						count = length;
						return;
					}
				}
				else
				{
					switch (this.State.Table[1])
					{
					case 0:
						this.FillRun(buffer, ref position, 0, length - count);
						this.State.Mode = 0;
						break;
					case 1:
						this.FillRun(buffer, ref position, 0, length - count);
						this.State.Mode = 1;
						break;
					case 2:
						this.State.Table = stream.ReadBytes(2);
						if (this.State.Table[1] == 0)
						{
							if (count + (int)this.State.Table[0] <= length)
							{
								this.FillRun(buffer, ref position, 0, (int)this.State.Table[0]);
								count = count + (int)this.State.Table[0];
								break;
							}
							ImGearException.ThrowError(ImGearErrorCodes.INVALID_COMPRESSION, Resources.ResourceStrings.InvalidRleData());
							this.State.Mode = 2;
							break;
						}
						this.FillRun(buffer, ref position, 0, length - count);
						this.State.Mode = 2;
						break;
					default:
						if (count + (int)this.State.Table[1] <= length)
						{
							// A literal of Table[1] bytes is read padded to an even count: 5
							// pixels read 6 bytes and copy 5.
							byte[] data = stream.ReadBytes((int)(this.State.Table[1] + this.State.Table[1] % 2));
							for (int i = 0; i < (int)this.State.Table[1]; i++)
							{
								buffer[position++] = data[i];
							}
							count += (int)this.State.Table[1];
							break;
						}
						ImGearException.ThrowError(ImGearErrorCodes.INVALID_COMPRESSION, Resources.ResourceStrings.InvalidRleData());
						this.State.Mode = 2;
						break;
					}
				}
			}
		}
	}
}
