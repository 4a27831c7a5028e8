/*
 * Expands PackBits data into a byte buffer, counting lengths in pixels of bytesPerPixel bytes: a
 * header with the high bit clear copies header+1 pixels from the input, and one with it set
 * repeats the single pixel read after the header. When a span crosses the end of the requested
 * range, the leftover is saved in pending and written first by the next Decode call, so a stream
 * can be decoded one range at a time.
 */
using App.ByteConversion;
using ImageGear.Formats;

namespace Annotations.Model
{
	internal class PackBitsDecoder : ScanlineDecoder
	{
		private const ImGearFormats InvertedFlagFormat = (ImGearFormats)18;

		private const ImGearFormats ExtendedRepeatFormat = ImGearFormats.TGA;

		private void ResetPending()
		{
			this.pending.Kind = PackBitsDecoder.PendingKind.None;
			this.pending.Remaining = 0;
			this.pending.Pattern = new byte[this.bytesPerPixel];
		}

		public PackBitsDecoder()
		{
			this.ResetPending();
		}

		public PackBitsDecoder(ImGearFormats format, int bytesPerPixel)
		{
			this.format = format;
			if (this.format == InvertedFlagFormat)
			{
				// XOR with 128 on every header flips its high bit, which swaps the header values
				// that mean copy with those that mean repeat.
				this.literalFlag = 128;
			}
			this.bytesPerPixel = ((bytesPerPixel == 0) ? 1 : bytesPerPixel);
			// Set before ResetPending, which sizes the pending pattern to bytesPerPixel; zero is
			// treated as 1.
			this.ResetPending();
		}

		public override void Decode(Palettes.BinaryStream input, byte[] output, int offset, int count)
		{
			byte[] array = new byte[this.bytesPerPixel];
			if (this.pending.Kind != PackBitsDecoder.PendingKind.None)
			{
				int num;
				// The leftover is split again when it is still longer than this call's range: 10
				// pending bytes with count 4 writes 4 and keeps 6.
				if (this.pending.Remaining > count)
				{
					num = count;
				}
				else
				{
					num = this.pending.Remaining;
				}
				this.pending.Remaining -= num;
				if (this.pending.Kind == PackBitsDecoder.PendingKind.Raw)
				{
					input.ReadFully(output, offset, num);
				}
				else if (this.pending.Kind == PackBitsDecoder.PendingKind.Repeat)
				{
					ArrayCodec.RepeatBytes(output, offset, num, this.pending.Pattern);
				}
				if (this.pending.Remaining == 0)
				{
					this.pending.Kind = PackBitsDecoder.PendingKind.None;
				}
				count -= num;
				offset += num;
			}
			int num2 = 0;
			while (num2 < count)
			{
				sbyte b = (sbyte)(input.ReadByte() ^ this.literalFlag);
				int num;
				if ((b & 128) == 0)
				{
					num = (int)(b + 1);
					num *= this.bytesPerPixel;
					if (num2 + num > count)
					{
						this.pending.Kind = PackBitsDecoder.PendingKind.Raw;
						this.pending.Remaining = num - (count - num2);
						num = count - num2;
					}
					input.ReadFully(output, offset + num2, num);
				}
				else
				{
					if (this.format == ExtendedRepeatFormat)
					{
						// For this format a repeat header covers 1 to 128 pixels: the sign-extended
						// header gives 0x80 as 1 and 0xFF as 128.
						num = 256 + ((int)(b ^ 128) + 1);
					}
					else
					{
						// Header -1 gives 2 pixels and -127 gives 128.
						num = (int)(-(int)b + 1);
					}
					num *= this.bytesPerPixel;
					array = input.ReadBytes(this.bytesPerPixel);
					if (num2 + num > count)
					{
						this.pending.Kind = PackBitsDecoder.PendingKind.Repeat;
						this.pending.Remaining = num - (count - num2);
						num = count - num2;
						for (int i = 0; i < this.bytesPerPixel; i++)
						{
							this.pending.Pattern[i] = array[i];
						}
					}
					ArrayCodec.RepeatBytes(output, offset + num2, num, array);
				}
				num2 += num;
			}
		}

		private ImGearFormats format;

		private PackBitsDecoder.PendingRun pending;

		private byte literalFlag;

		private int bytesPerPixel = 1;

		private enum PendingKind : int
		{
			None,
			Raw,
			Repeat
		}

		private struct PendingRun
		{
			public PackBitsDecoder.PendingKind Kind;

			public int Remaining;

			public byte[] Pattern;
		}
	}
}
