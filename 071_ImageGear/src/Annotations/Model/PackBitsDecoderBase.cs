/*
 * Runs a PackBits-style decode loop whose header meaning comes from subclasses: Reset is called at
 * the start of each Decode, ShouldContinue can stop on any header, and GetRunLength or
 * GetLiteralLength sizes each span, which is clamped to count with nothing carried over to the
 * next call. bitReversed passes headers through BitReversal.Table and usesTable does the same for
 * data bytes.
 */
using App.ByteConversion;

namespace Annotations.Model
{
	internal abstract class PackBitsDecoderBase : ScanlineDecoder
	{
		public PackBitsDecoderBase()
		{
		}

		public PackBitsDecoderBase(bool monoChrome)
		{
			if (monoChrome)
			{
				this.bitReversed = true;
				this.usesTable = true;
			}
		}

		public abstract void Reset();

		public abstract bool ShouldContinue(sbyte code, long currentInPosition);

		public abstract int GetRunLength(sbyte code);

		public abstract int GetLiteralLength(sbyte code);

		public override void Decode(Palettes.BinaryStream input, byte[] output, int offset, int count)
		{
			long num = input.Position();
			this.Reset();
			int num2 = 0;
			while (num2 < count)
			{
				sbyte b = (sbyte)input.ReadByte();
				if (!this.ShouldContinue(b, input.Position() - num))
				{
					break;
				}
				if (this.bitReversed)
				{
					b = (sbyte)BitReversal.Table[(int)((byte)b)];
				}
				int num3;
				// runFlag is 0 unless set, so by default headers with the high bit clear copy
				// bytes from the input and the others fill with one byte.
				if ((b & 128) == this.runFlag)
				{
					num3 = this.GetRunLength(b);
					if (num2 + num3 > count)
					{
						num3 = count - num2;
					}
					if (this.usesTable)
					{
						for (int i = 0; i < num3; i++)
						{
							output[offset + num2 + i] = BitReversal.Table[(int)input.ReadByte()];
						}
					}
					else
					{
						input.ReadFully(output, offset + num2, num3);
					}
				}
				else
				{
					num3 = this.GetLiteralLength(b);
					if (num2 + num3 > count)
					{
						num3 = count - num2;
					}
					byte b2 = input.ReadByte();
					if (this.usesTable)
					{
						b2 = BitReversal.Table[(int)b2];
					}
					ArrayCodec.FillByteRange(output, offset + num2, num3, b2);
				}
				num2 += num3;
			}
		}

		protected bool bitReversed;

		protected bool usesTable;

		protected byte runFlag;
	}
}
